// Stand-in for NGUI, the interface kit: the widget values that the game's scripts set. No drawing.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public float alpha = 1;
	public int height;

	// There is no collider here to match to the height.
	public void ResizeCollider() { }
}

public class UISprite : UIWidget { }

public class UILabel : UIWidget
{
	public string text = "";
}

public class UIButton : MonoBehaviour { }

public class TweenAlpha : MonoBehaviour
{
	public void PlayForward() { enabled = true; }
}

public class TweenRotation : MonoBehaviour
{
	public void PlayForward() { enabled = true; }
}

public class Localization
{
	public static string language;
}
