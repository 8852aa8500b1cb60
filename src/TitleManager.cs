using UnityEngine;

/// <summary>
/// On the title scenes (main, main2): marks them open, so the store knows it was called from the title.
/// </summary>
public class TitleManager : MonoBehaviour
{
	public static bool TitleSceneCalled;
	public static bool CreditOn;
	
	void Awake () {
		TitleSceneCalled = true;
	}
	
	void OnDestroy () {
		TitleSceneCalled = false;
	}
}
