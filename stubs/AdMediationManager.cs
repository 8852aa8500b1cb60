// Stand-in for the ad network's mediation manager. There is no ad network here: it prints which ad it
// shows, and an ad reports success (adSucceeded) only when the host says so: the example's `ad`
// command, or a test.
using UnityEngine;

public class AdMediationManager : SA.Common.Pattern.Singleton<AdMediationManager>
{
	public bool adSucceeded;
	public float adtimer;

	public void ShowInterstitial() { Debug.Log("Ad shown: interstitial"); }

	public void ShowRewarded() { Debug.Log("Ad shown: rewarded"); }
}
