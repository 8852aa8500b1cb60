/*
 * Keeps a persistent object that turns on immersive mode, stops the screen from sleeping and
 * starts the billing connection. It also holds static stage and level state that other scenes read
 * and write, such as nextStage.
 */
using UnityEngine;

public class MainManager : MonoBehaviour 
{
	public static int prevClearedLevel;
	public static int nowPlayingLevel;
	public static string nextStage;
	public static bool FromRecordScreen;
	
	public static int totalCompleted = 0;
	
	void Awake () {
		ImmersiveMode.Instance.EnableImmersiveMode();
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		DontDestroyOnLoad (this.gameObject);
		
		UM_InAppPurchaseManager.Client.OnServiceConnected += OnBillingConnectFinishedAction;
		UM_InAppPurchaseManager.Client.Connect();
		
		// adtimer is reset only for players who own neither no_ads nor get_fullver.
		if (!UM_InAppPurchaseManager.Client.IsProductPurchased("no_ads") && !UM_InAppPurchaseManager.Client.IsProductPurchased("get_fullver")) {
			AdMediationManager.Instance.adtimer = 0;
		}
	}
	
	void OnBillingConnectFinishedAction(UM_BillingConnectionResult result) {
		UM_InAppPurchaseManager.Client.OnServiceConnected -= OnBillingConnectFinishedAction;
		
		if(result.isSuccess) {
			Debug.Log("Connected");
		} else {
			Debug.Log("Failed to connect");
		}
	}
}
