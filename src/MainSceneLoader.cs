/*
 * Runs the startup scene. It starts the social login, fades a quotation in and out, and waits for
 * the game service connection or the login. It then loads the option values, or creates them with
 * defaults, and picks the first stage.
 */
using UnityEngine;
using System.Collections;

public class MainSceneLoader : MonoBehaviour 
{
	public UILabel Quotation;
	string QuotationText;

	int QuotationIndex;
	private Vector3 vec3;
	bool flag;
	
	void Awake () {
		Quotation.alpha = 0;
	}
	
	IEnumerator Start () {
		yield return new WaitForEndOfFrame ();
		
		SocialGameService.LogIn ();
		
		// WaitForSeconds uses scaled time, while the fades use unscaled time; at 2 alpha per
		// second, each fade takes about 0.5 s.
		yield return new WaitForSeconds (0.5f);
		while (Quotation.alpha < 1) {
			yield return null;
			Quotation.alpha += Time.unscaledDeltaTime * 2;
		}
		yield return new WaitForSeconds (2.5f); 
		while (Quotation.alpha > 0) {
			yield return null;
			Quotation.alpha -= Time.unscaledDeltaTime * 2;
		}
		
		// The loop keeps going while neither condition holds, so either a CONNECTED state or
		// bLoginComplete lets it continue.
		while (UM_GameServiceManager.Instance.ConnectionSate != UM_ConnectionState.CONNECTED && !SocialGameService.bLoginComplete) {
			yield return null;
		}
		
		// Each option is loaded if it is saved; otherwise it gets the default 1 and is saved at
		// once so later loads find it.
		if (ES2.Exists("savedata.txt?tag=OptionSFX")) {
			SaveData.SoundPower = ES2.Load<float>("savedata.txt?tag=OptionSFX");
		}
		else {
			SaveData.SoundPower = 1; 
			ES2.Save<float>(SaveData.SoundPower, "savedata.txt?tag=OptionSFX");
		}
		
		if (ES2.Exists("savedata.txt?tag=OptionBGM")) {
			SaveData.music_power = ES2.Load<float>("savedata.txt?tag=OptionBGM");
		}
		else {
			SaveData.music_power = 1; 
			ES2.Save<float>(SaveData.music_power, "savedata.txt?tag=OptionBGM");
		}
		
		if (ES2.Exists("savedata.txt?tag=OptionAccelerometerControl")) {
			SaveData.ControlType = ES2.Load<int>("savedata.txt?tag=OptionAccelerometerControl");
		}
		else {
			SaveData.ControlType = 1; 
			ES2.Save<int>(SaveData.ControlType, "savedata.txt?tag=OptionAccelerometerControl");
		}
		
		if (ES2.Exists("savedata.txt?tag=OptionSensitivity")) {
			SaveData.AccelerometerSensitivity = ES2.Load<float>("savedata.txt?tag=OptionSensitivity");
		}
		else {
			SaveData.AccelerometerSensitivity = 1; 
			ES2.Save<float>(SaveData.AccelerometerSensitivity, "savedata.txt?tag=OptionSensitivity");
		}
		
		ResolutionManager.Instance.SetRes();
		
		// A saved difficulty marks a returning player, who goes to "main" or, with ep0complete
		// saved, to "main2" with an achievement unlocked. Everyone else starts at "intro2".
		if (ES2.Exists("savedata.txt?tag=OptionDifficultyLevel")) {
			SaveData.DifficultyLevel = ES2.Load<int>("savedata.txt?tag=OptionDifficultyLevel");	
			if (!ES2.Exists("savedata.txt?tag=ep0complete")) {
				MainManager.nextStage = "main";
			} else {
				MainManager.nextStage = "main2";
				SocialGameService.UnlockAchievement (SocialGameService.AchievementIDs.A100_WorldOfTools);
			}
			Application.LoadLevelAdditive ("loading");
		} else {
			MainManager.nextStage = "intro2";
			Application.LoadLevelAdditive ("loading");
		}
	}
}
