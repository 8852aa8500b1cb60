using UnityEngine;
using SA.Common.Pattern;

public class SocialGameService : MonoBehaviour
{
	public enum AchievementIDs{A001_FinishEp1,A002_FinishEp2,A003_FinishEp3,A100_WorldOfTools,A201_LegendaryArrow,A202_LegendaryShuriken,A203_LegendaryBullet
	,A300_MasterOfRedden,A400_Headshot,A401_EleventhHour,A402_Cakewalk,A403_PorkHock,A404_DisarmingTechnique,A405_TurnOffTheLight,A406_ForWhomTheBellTolls,A407_Grenade}
	
	public GameObject Achievement;

	public static AchievementIDs achievementID;

	/// <summary>
	/// Bytes of the snapshot that the current cloud load brought; null until it arrives, then
	/// written to savedata.txt by OnLoadComplete.
	/// </summary>
	static byte[] loadedSnapshotBytes;

	/// <summary>
	/// If valid copy of app installed
	/// </summary>
	public static bool forPaid;

	/// <summary>
	/// Indicates player not connected to google plus
	/// </summary>
	public static bool notConnected = false;
	
	/// <summary>
	/// Indicates writing to cloud
	/// </summary>
	public static bool writingToCloud = false;

	/// <summary>
	/// Set once the sign-in attempt has its answer, connected or not
	/// </summary>
	public static bool bLoginComplete;

	public static void LogIn()
	{
		// Each call adds another subscription of each handler.
		UM_GameServiceManager.OnPlayerConnected += OnPlayerConnected;
		UM_GameServiceManager.OnPlayerDisconnected += OnPlayerDisconnected;
		UM_GameServiceManager.Instance.Connect ();

		GooglePlaySavedGamesManager.ActionNewGameSaveRequest += ActionNewGameSaveRequest;
		GooglePlaySavedGamesManager.ActionGameSaveLoaded += ActionGameSaveLoaded;
		GooglePlaySavedGamesManager.ActionConflict += ActionConflict;

		// Read right after Connect, so a connection still in progress counts as not connected
		// until OnPlayerConnected clears the flag.
		if(UM_GameServiceManager.Instance.ConnectionSate!=UM_ConnectionState.CONNECTED)
		{
			notConnected = true;
		}
		CheckAppLicense ();
	}

	void OnDestroy()
	{
		UM_GameServiceManager.OnPlayerConnected -= OnPlayerConnected;
		UM_GameServiceManager.OnPlayerDisconnected -= OnPlayerDisconnected;
		
		GooglePlaySavedGamesManager.ActionNewGameSaveRequest -= ActionNewGameSaveRequest;
		GooglePlaySavedGamesManager.ActionGameSaveLoaded -= ActionGameSaveLoaded;
		GooglePlaySavedGamesManager.ActionConflict -= ActionConflict;
	}

	static void OnPlayerConnected() 
	{
		Debug.Log("Player Connected");
		notConnected = false;
		bLoginComplete = true;
	}
	
	static void OnPlayerDisconnected()
	{
		Debug.Log("Player Disconnected");
		notConnected = true;
		bLoginComplete = true;
	}

	/// <summary>
	/// Shows achievements in AchievementUI
	/// </summary>
	public static void ShowAchievementUI()
	{
		UM_GameServiceManager.Instance.ShowAchievementsUI ();
	}
	/// <summary>
	/// Unlocks the achievement.
	/// </summary>
	/// <param name="achID">Achievement Id.</param>
	public static void UnlockAchievement(AchievementIDs achID)
	{
		// Only outside the tutorial. The enum name is sent as the achievement id, so names must
		// match the ids on the service.
		if (TutorialManager.showTutorialLevel == 0) {
			UM_GameServiceManager.Instance.IncrementAchievement (achID.ToString (), 100f);
		}
	}
	/// <summary>
	/// Resets the achievement.
	/// </summary>
	public static void ResetAchievement()
	{
		UM_GameServiceManager.Instance.ResetAchievements ();
	}
	/// <summary>
	/// Shows Leaderboard UI
	/// </summary>
	public static void ShowLeaderboardUI()
	{
		UM_GameServiceManager.Instance.ShowLeaderBoardUI("L1_TotalScore");
	}
	/// <summary>
	/// Posts the score.
	/// </summary>
	/// <param name="score">Score.</param>
	public static void PostScore(int score)
	{
		// Subscribed per post and removed by the handler after its result.
		UM_GameServiceManager.ActionScoreSubmitted += HandleActionScoreSubmitted;
		UM_GameServiceManager.Instance.SubmitScore("L1_TotalScore", score);
	}


	/// <summary>
	/// Saves game data by Google Plus
	/// </summary>
	public static void SaveToCloud()
	{
		// Cleared when the result dialog closes, or by SceneLoading after its one-second wait.
		writingToCloud = true;
		SA_StatusBar.text = "New  Game Save Requested, Creating new save..";

		Debug.Log("New  Game Save Requested, Creating new save..");
		MakeScreenshotAndSaveGameData ();
	}
	/// <summary>
	/// Loads game data by Google Plus and replaces ES2 SaveData with it.
	/// </summary>
	public static void LoadFromCloud()
	{
		writingToCloud = true;
		GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded += ActionAvailableGameSavesLoaded;
		GooglePlaySavedGamesManager.Instance.LoadAvailableSavedGames();
		SA_StatusBar.text = "Loading saved games.. ";
	}
	
	/// <summary>
	/// Captures the whole screen at call time as an RGB24 texture. The snapshot is titled REDDEN,
	/// the name LoadFromCloud later asks for, and carries the raw bytes of savedata.txt.
	/// </summary>
	static void MakeScreenshotAndSaveGameData() {
		
		int width = Screen.width;
		int height = Screen.height;
		Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false);
		texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		texture.Apply();

		string gameName = "REDDEN";
		// Month/day/year with a 24-hour clock, in local time.
		string desc = "Modified data at: " + System.DateTime.Now.ToString("MM/dd/yyyy H:mm:ss");



	    GooglePlaySavedGamesManager.ActionGameSaveResult += ActionGameSaveResult;
		GooglePlaySavedGamesManager.Instance.CreateNewSnapshot(gameName, desc, texture,ES2.LoadRaw("savedata.txt"),	0);

		Object.Destroy(texture);
	}

	static void HandleActionScoreSubmitted(UM_LeaderboardResult result) 
	{
		if(result.IsSucceeded)
		{
			UM_Score score = result.Leaderboard.GetCurrentPlayerScore(UM_TimeSpan.ALL_TIME, UM_CollectionType.GLOBAL);       
			
			Debug.Log ("Score submitted, new player high score: " + score.LongScore);
			
		} else {
			Debug.Log ("Score submission failed: " + result.Error.Code + " / " + result.Error.Description);
		}	
		
		UM_GameServiceManager.ActionScoreSubmitted -= HandleActionScoreSubmitted;
	}

	static void ActionNewGameSaveRequest() {


		SA_StatusBar.text = "New  Game Save Requested, Creating new save..";

		Debug.Log("New  Game Save Requested, Creating new save..");
		MakeScreenshotAndSaveGameData ();
	}
	
	
	/// <summary>
	/// Keeps the bytes for OnLoadComplete; a failed load leaves none, so the local save is kept.
	/// </summary>
	static void ActionGameSaveLoaded(GP_SpanshotLoadResult result){
		Debug.Log("ActionGameSaveLoaded: " + result.Message);
		if(result.IsSucceeded) {

			Debug.Log("Snapshot.Title: " + result.Snapshot.Metadata.Title);
			Debug.Log("Snapshot.Description: " + result.Snapshot.Metadata.Description);
			Debug.Log("Snapshot.CoverImageUrl): " + result.Snapshot.Metadata.CoverImageUrl);
			Debug.Log("Snapshot.LastModifiedTimestamp: " + result.Snapshot.Metadata.LastModifiedTimestamp);
			Debug.Log("Snapshot.stringData: " + result.Snapshot.StringData);
			Debug.Log("Snapshot.bytes.Length: " + result.Snapshot.Bytes.Length);

			loadedSnapshotBytes = result.Snapshot.Bytes;
		} else {

			AndroidMessage.Create("Failed", "Available Game Saves Load failed");
		}
	}

	public static void CheckAppLicense()
	{
		AN_LicenseManager.GoogleLicenseRequestResult += LicenseRequestResult;
		AN_LicenseManager.Instance.StartLicenseRequest(AndroidNativeSettings.Instance.ServicesPublicKey);
	}
	
	/// <summary>
	/// Any status other than LICENSED clears forPaid.
	/// </summary>
	static void LicenseRequestResult (AN_LicenseRequestResult result)
	{
		if(result.Status == AN_LicenseStatusCode.LICENSED)
		{
			forPaid = true;
		}
		else
		{
			forPaid = false;
		}
	}

	static void ActionAvailableGameSavesLoaded(GooglePlayResult result) {
		// Removed first so each LoadFromCloud call gets one result.
		GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded -= ActionAvailableGameSavesLoaded;

		if(result.IsSucceeded) {
			
			// Any non-empty list leads to loading REDDEN; OnLoadComplete runs when the dialog
			// closes, and restores only if this load's snapshot has arrived by then.
			if(GooglePlaySavedGamesManager.Instance.AvailableGameSaves.Count > 0) {
				loadedSnapshotBytes = null;
				GooglePlaySavedGamesManager.Instance.LoadSpanshotByName("REDDEN");
				AndroidMessage msg = AndroidMessage.Create("Complete", "Game will be restarted");
				msg.ActionComplete += OnLoadComplete;

			} else {
				AndroidMessage msg = AndroidMessage.Create("Failed", "Can't find Available Game Saves");
				msg.ActionComplete += OnMessageClose;
			}
		} else {
			AndroidMessage msg = AndroidMessage.Create("Failed", "Available Game Saves Load failed");
			msg.ActionComplete += OnMessageClose;
		}
	}
	
	static void ActionGameSaveResult(GP_SpanshotLoadResult result){
		GooglePlaySavedGamesManager.ActionGameSaveResult -= ActionGameSaveResult;
		Debug.Log("ActionGameSaveResult: " + result.Message);
		if(result.IsSucceeded) {
			AndroidMessage msg = AndroidMessage.Create("Complete", "Games Saved");
			msg.ActionComplete += OnMessageClose;
		} else {
			AndroidMessage msg = AndroidMessage.Create("Game Save Result", "Games Save Failed");
			msg.ActionComplete += OnMessageClose;
		}
	}

	/// <summary>
	/// Replaces the local save with loadedSnapshotBytes, then picks main2 when the restored data
	/// has the ep0complete tag. The loading scene follows with writingToCloud still set, so SceneLoading
	/// waits before switching. Without a loaded snapshot the local save is kept.
	/// </summary>
	static void OnLoadComplete(AndroidDialogResult result)
	{
		if(loadedSnapshotBytes == null)
		{
			OnMessageClose(result);
			return;
		}
		ES2.Delete ("savedata.txt");
		ES2.SaveRaw (loadedSnapshotBytes, "savedata.txt");
		
		if(ES2.Exists("savedata.txt?tag=ep0complete"))
		{
			MainManager.nextStage = "main2";
		}
		else
		{
			MainManager.nextStage = "main";
		}
		Application.LoadLevelAdditive("loading");
	}

	static void OnMessageClose(AndroidDialogResult result)
	{
		writingToCloud = false;
	}

	static void ActionConflict(GP_SnapshotConflict conflict) {
		Debug.Log("Conflict Detected: ");
		
		GP_Snapshot mostRecentSnapshot = conflict.Snapshot;
		GP_Snapshot conflictSnapshot = conflict.ConflictingSnapshot;

		
		GP_Snapshot snapshotToKeep = mostRecentSnapshot;
		// Keeps the later-modified snapshot; on equal timestamps conflict.Snapshot wins.
		if(mostRecentSnapshot.Metadata.LastModifiedTimestamp < conflictSnapshot.Metadata.LastModifiedTimestamp) {
			snapshotToKeep = conflictSnapshot;
		}
		
		conflict.Resolve(snapshotToKeep);
	}
}
