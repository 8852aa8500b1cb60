using UnityEngine;

public class SceneManager : MonoBehaviour
{
	/// <summary>
	/// The currently loaded level.
	/// </summary>
	public static string loadedlevel;

	public TextAnchor textAnchor = TextAnchor.UpperCenter;

	public Color textColor = Color.white;

	public string DefaultLanguage;

	/// <summary>
	/// The levels. (Name in project)
	/// </summary>
	public static string[] level;

	public string[] scenes;

	/// <summary>
	/// Indicates new level requested.
	/// </summary>
	public static bool newLevelRequested;

	/// <summary>
	/// The new level.
	/// </summary>
	public static string newLevel;

	/// <summary>
	/// The current level.
	/// </summary>
	public static string currentLevel;

	/// <summary>
	/// The new level load delay.
	/// </summary>
	public static float newLevelLoadDelay;
	
	public static bool writingToGooglePlus;

	/// <summary>
	/// Exposes the inspector scene array through static level; both refer to one array, so element
	/// changes show in either. Also sets the starting language.
	/// </summary>
	void Awake()
	{
		level = scenes;
		Localization.language = DefaultLanguage;
	}
}
