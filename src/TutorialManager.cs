using UnityEngine;

public class TutorialManager
{
	/// <summary>
	/// The tutorial level being shown; 0 when not in the tutorial.
	/// </summary>
	public static int showTutorialLevel;
}
