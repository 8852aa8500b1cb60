using UnityEngine;

/// <summary>
/// The options and difficulty as loaded from the save file at boot.
/// </summary>
public class SaveData
{
	public static float SoundPower;
	public static float music_power;
	public static float AccelerometerSensitivity;
	public static int ControlType;
	public static int DifficultyLevel;
}
