using UnityEngine;

public class ResolutionManager
{
	public static readonly ResolutionManager Instance = new ResolutionManager();
	
	/// <summary>
	/// Lowers the screen to a height of 720, keeping its aspect. A screen at or below that is left alone.
	/// </summary>
	public void SetRes () {
		if (Screen.height > 720) {
			Screen.SetResolution (Screen.width * 720 / Screen.height, 720, true);
		}
	}
}
