/*
 * Runs a purchase screen in two modes chosen by TitleManager.TitleSceneCalled. Opened from the
 * title, it shows every product button and greys out the ones already owned. Opened elsewhere, it
 * plays an ad, offers only the no-ads and full-version buttons, and runs AdTimer to keep the exit
 * button hidden until a countdown ends or the ad succeeds. Each purchase or restore hides the
 * buttons, shows a spinning loader and subscribes a one-shot handler before calling the store, and
 * that handler puts the UI back. Exit loads the "loading" scene additively and never unloads this
 * one.
 */
using UnityEngine;
using System.Collections;

public class IAPshop : MonoBehaviour 
{
	public GameObject Buttons;
	public UISprite NoAdsButton;
	public UISprite Ep2Button;
	public UISprite Ep3Button;
	public UISprite FullButton;
	public UISprite RestoreButton;
	public UISprite ExitButton;
	public Transform LoadingTr;
	
	public UILabel AdSucceedTimerLabel;
	Transform AdSucceedTimerLabelTr;
	
	UM_InAppProduct noAdsProduct;
	UM_InAppProduct getFullverProduct;
	
	/// <summary>
	/// Seconds left in AdTimer's current phase, counted down with unscaled time so Time.timeScale
	/// does not slow it.
	/// </summary>
	float AdSucceed_timer = 0f;
	/// <summary>
	/// Whole seconds left in the three-tick countdown shown on AdSucceedTimerLabel.
	/// </summary>
	int AdSucceedTime;
	/// <summary>
	/// Label fade and shrink for the current tick; both go back to 1 on every tick.
	/// </summary>
	float alpha;
	float scale;
	
	void Awake () {
		if (TitleManager.TitleSceneCalled) {
			ExitButton.gameObject.SetActive(true);
			
			
			InitializeButtons();
			
			
		} else {
			// The exit button starts visible only if an ad has already succeeded; otherwise
			// AdTimer reveals it later.
			if (!AdMediationManager.Instance.adSucceeded) {
				ExitButton.gameObject.SetActive(false);
			} else {
				ExitButton.gameObject.SetActive(true);
			}
			
			
			
			
			// The int overload of Random.Range excludes its maximum, so this gives 0 to 4: 0 and 1
			// (2 in 5) show an interstitial, and 2 to 4 (3 in 5) show a rewarded ad.
			int rndAd = Random.Range(0, 5);
			if (rndAd < 2) {
				AdMediationManager.Instance.ShowInterstitial();
			} else {
				AdMediationManager.Instance.ShowRewarded();
			}		
			
			// If either episode is owned, the full-version button is hidden and no-ads takes a
			// single centred 250-high slot. Otherwise both buttons are 200 high, stacked at y =
			// +100 and y = -100. ResizeCollider follows each height change so the touch area
			// matches the sprite.
			if (UM_InAppPurchaseManager.Client.IsProductPurchased("unlock_ep2") || UM_InAppPurchaseManager.Client.IsProductPurchased("unlock_ep3")) {
				FullButton.gameObject.SetActive(false);
				NoAdsButton.height = 250;
				NoAdsButton.transform.localPosition = new Vector3 (0, 0, 0);
				NoAdsButton.ResizeCollider();
				NoAdsButton.transform.FindChild ("Price").GetComponent<UILabel> ().text =UM_InAppPurchaseManager.GetProductById ("no_ads").LocalizedPrice;
				
			} else {
				FullButton.height = 200;
				FullButton.transform.localPosition = new Vector3 (0, -100, 0);
				FullButton.ResizeCollider();
				FullButton.transform.FindChild ("Price").GetComponent<UILabel> ().text =UM_InAppPurchaseManager.GetProductById ("get_fullver").LocalizedPrice;
				NoAdsButton.height = 200;
				NoAdsButton.transform.localPosition = new Vector3 (0, 100, 0);
				NoAdsButton.ResizeCollider();
				NoAdsButton.transform.FindChild ("Price").GetComponent<UILabel> ().text =UM_InAppPurchaseManager.GetProductById ("no_ads").LocalizedPrice;
			}
			
			Ep2Button.gameObject.SetActive(false);
			Ep3Button.gameObject.SetActive(false);
			
			AdMediationManager.Instance.adtimer = 0;
			// Cached here because AdTimer scales this transform every frame; the title-mode path
			// never runs AdTimer and never sets it.
			AdSucceedTimerLabelTr = AdSucceedTimerLabel.transform;
			StartCoroutine ("AdTimer");
		}
	}
	
	/// <summary>
	/// Owned products are shown at alpha 0.1, labelled PURCHASED and have their UIButton disabled;
	/// the others show their LocalizedPrice. Owning no_ads, unlock_ep2 or unlock_ep3 also locks the
	/// full-version button, so get_fullver can only be bought while none of them is owned.
	/// </summary>
	void InitializeButtons () {
		if (UM_InAppPurchaseManager.Client.IsProductPurchased("get_fullver")) {
			NoAdsButton.alpha = 0.1f;
			NoAdsButton.transform.FindChild("Price").GetComponent<UILabel>().text = "PURCHASED";
			NoAdsButton.transform.GetComponent<UIButton>().enabled = false;
			
			Ep2Button.alpha = 0.1f;
			Ep2Button.transform.FindChild("Price").GetComponent<UILabel>().text = "PURCHASED";
			Ep2Button.transform.GetComponent<UIButton>().enabled = false;
			
			Ep3Button.alpha = 0.1f;
			Ep3Button.transform.FindChild("Price").GetComponent<UILabel>().text = "PURCHASED";
			Ep3Button.transform.GetComponent<UIButton>().enabled = false;
			
			FullButton.alpha = 0.1f;
			FullButton.transform.FindChild("Price").GetComponent<UILabel>().text = "PURCHASED";
			FullButton.transform.GetComponent<UIButton>().enabled = false;
		} else {
			FullButton.transform.FindChild("Price").GetComponent<UILabel>().text = UM_InAppPurchaseManager.GetProductById("get_fullver").LocalizedPrice;
			if (UM_InAppPurchaseManager.Client.IsProductPurchased("no_ads")) {
				NoAdsButton.alpha = 0.1f;
				NoAdsButton.transform.FindChild("Price").GetComponent<UILabel>().text = "PURCHASED";
				NoAdsButton.transform.GetComponent<UIButton>().enabled = false;
				FullButton.alpha = 0.1f;
				FullButton.transform.FindChild("Price").GetComponent<UILabel>().text = "PURCHASED";
				FullButton.transform.GetComponent<UIButton>().enabled = false;
			} else {
				NoAdsButton.transform.FindChild("Price").GetComponent<UILabel>().text = UM_InAppPurchaseManager.GetProductById("no_ads").LocalizedPrice;
			}
			
			if (UM_InAppPurchaseManager.Client.IsProductPurchased("unlock_ep2")) {
				Ep2Button.alpha = 0.1f;
				Ep2Button.transform.FindChild("Price").GetComponent<UILabel>().text = "PURCHASED";
				Ep2Button.transform.GetComponent<UIButton>().enabled = false;
				FullButton.alpha = 0.1f;
				FullButton.transform.FindChild("Price").GetComponent<UILabel>().text = "PURCHASED";
				FullButton.transform.GetComponent<UIButton>().enabled = false;
			} else {
				Ep2Button.transform.FindChild("Price").GetComponent<UILabel>().text = UM_InAppPurchaseManager.GetProductById("unlock_ep2").LocalizedPrice;
			}
			
			if (UM_InAppPurchaseManager.Client.IsProductPurchased("unlock_ep3")) {
				Ep3Button.alpha = 0.1f;
				Ep3Button.transform.FindChild("Price").GetComponent<UILabel>().text = "PURCHASED";
				Ep3Button.transform.GetComponent<UIButton>().enabled = false;
				FullButton.alpha = 0.1f;
				FullButton.transform.FindChild("Price").GetComponent<UILabel>().text = "PURCHASED";
				FullButton.transform.GetComponent<UIButton>().enabled = false;
			} else {
				Ep3Button.transform.FindChild("Price").GetComponent<UILabel>().text = UM_InAppPurchaseManager.GetProductById("unlock_ep3").LocalizedPrice;
			}
		}		
	}
	
	/// <summary>
	/// If the ad has already succeeded, nothing happens. Otherwise it waits up to 0.5 s, then runs
	/// a countdown from AdSucceedTime = 3 with one tick per second. The label text is written only
	/// after each decrement, so it reads 2, 1, 0, and the loop ends at 0 after about 3 s. Within
	/// each second the alpha falls from 1 to about 0 and the scale from 1 to about 0.8.
	/// </summary>
	IEnumerator AdTimer () {
		if (AdMediationManager.Instance.adSucceeded) {
			yield break;
		}
		
		AdSucceed_timer = 0.5f;
		while (AdSucceed_timer > 0) {
			AdSucceed_timer -= Time.unscaledDeltaTime;
			// Breaking here still enters the countdown, whose first pass sees the flag below,
			// clears it and stops after one frame.
			if (AdMediationManager.Instance.adSucceeded) {
				break;
			}
			yield return null;
		}
		
		AdSucceed_timer = 1;
		alpha = 1;
		scale = 1;
		AdSucceedTimerLabel.gameObject.SetActive (true);
		AdSucceedTime = 3;
		while (AdSucceedTime > 0) {
			if (AdSucceed_timer > 0) {
				AdSucceed_timer -= Time.unscaledDeltaTime;
			} else {
				AdSucceed_timer = 1;
				alpha = 1;
				scale = 1;
				AdSucceedTime--;
				
				AdSucceedTimerLabel.text = AdSucceedTime.ToString ();
			}
			
			AdSucceedTimerLabelTr.localScale = Vector3.one * scale;
			
			AdSucceedTimerLabel.alpha = alpha;
			alpha -= 1 * Time.unscaledDeltaTime;
			scale -= 0.2f * Time.unscaledDeltaTime;
			
			if (AdMediationManager.Instance.adSucceeded) {
				// Consumes the success flag so the next wait looks for a new success.
				AdMediationManager.Instance.adSucceeded = false;
				break;
			} else {
				yield return null;
			}
		}
		AdSucceedTimerLabel.gameObject.SetActive (false);
		// The exit button appears once the countdown runs out or an ad succeeds.
		ExitButton.gameObject.SetActive (true);
		
		// After that it waits for a later success and clears that flag as well.
		while (!AdMediationManager.Instance.adSucceeded) {
			yield return null;
		}

		AdMediationManager.Instance.adSucceeded = false;
	}
	
	void Update () {
		// Escape works only while the exit button is visible, so it cannot skip the ad wait or
		// leave during a purchase.
		if (ExitButton.gameObject.activeSelf && Input.GetKeyDown (KeyCode.Escape)) {
			Exit ();
		}
	}
	
	public void PurchasesNoAds () {
		Buttons.SetActive (false);
		ExitButton.gameObject.SetActive (false);
		
		LoadingTr.gameObject.SetActive (true);
		LoadingTr.GetComponent<TweenAlpha> ().PlayForward ();
		LoadingTr.GetComponent<TweenRotation> ().PlayForward ();
		// The handler is subscribed before Purchase so the result is caught; the same pattern
		// repeats in each purchase method.
		UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnPurchaseFlowFinishedAction; 
		UM_InAppPurchaseManager.Client.Purchase("no_ads");
	}
	
	
	public void PurchasesEp2 () {
		Buttons.SetActive (false);
		ExitButton.gameObject.SetActive (false);
		
		LoadingTr.gameObject.SetActive (true);
		LoadingTr.GetComponent<TweenAlpha> ().PlayForward ();
		LoadingTr.GetComponent<TweenRotation> ().PlayForward ();
		UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnPurchaseFlowFinishedAction; 
		UM_InAppPurchaseManager.Client.Purchase("unlock_ep2");
	}
	
	public void PurchasesEp3 () {
		Buttons.gameObject.SetActive (false);
		ExitButton.gameObject.SetActive (false);
		
		LoadingTr.gameObject.SetActive (true);
		LoadingTr.GetComponent<TweenAlpha> ().PlayForward ();
		LoadingTr.GetComponent<TweenRotation> ().PlayForward ();
		UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnPurchaseFlowFinishedAction; 
		UM_InAppPurchaseManager.Client.Purchase("unlock_ep3");
	}
	
	public void PurchasesGetFullver () {
		Buttons.gameObject.SetActive (false);
		ExitButton.gameObject.SetActive (false); 
		
		LoadingTr.gameObject.SetActive (true);
		LoadingTr.GetComponent<TweenAlpha> ().PlayForward ();
		LoadingTr.GetComponent<TweenRotation> ().PlayForward ();
		UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnPurchaseFlowFinishedAction; 
		UM_InAppPurchaseManager.Client.Purchase("get_fullver");
	}
	
	void OnPurchaseFlowFinishedAction(UM_PurchaseResult res) {
		// Unsubscribing first makes the handler run once per Purchase call.
		UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnPurchaseFlowFinishedAction;
		
		if(res.IsSucceeded) {
			Debug.Log("Product " + res.product.id + " purchase Success");
			
			// On success in title mode the buttons are refreshed and the screen stays open; in the
			// other mode the shop leaves through Exit and returns before the UI is restored.
			if (TitleManager.TitleSceneCalled) {
				InitializeButtons();
			} else {
				LoadingTr.gameObject.SetActive (false);
				Exit ();
				return;
			}
		} else {
			Debug.Log("Product " + res.product.id + " purchase Failed");
		}
		
		// Reached on failure or on title-mode success, and brings the buttons back.
		Buttons.gameObject.SetActive (true);
		ExitButton.gameObject.SetActive (true);
		
		LoadingTr.gameObject.SetActive (false);
	}
	
	public void RestorePurchases () {
		Buttons.gameObject.SetActive (false);
		ExitButton.gameObject.SetActive (false);
		
		LoadingTr.gameObject.SetActive (true);
		LoadingTr.GetComponent<TweenAlpha> ().PlayForward ();
		LoadingTr.GetComponent<TweenRotation> ().PlayForward ();
		UM_InAppPurchaseManager.Client.OnRestoreFinished += OnRestoreFinished;
		UM_InAppPurchaseManager.Client.RestorePurchases();
	}
	
	void OnRestoreFinished(UM_BaseResult res) {
		UM_InAppPurchaseManager.Client.OnRestoreFinished -= OnRestoreFinished;
		
		
		if(res.IsSucceeded) {
			Debug.Log("Restore Purchases Success");
			
			// A successful restore refreshes the buttons in either mode, and both mode paths stay
			// on the screen.
			InitializeButtons();
		} else {
			Debug.Log("Restore Purchases Failed");
		}
		
		Buttons.gameObject.SetActive (true);
		ExitButton.gameObject.SetActive (true);
		
		LoadingTr.gameObject.SetActive (false);
	}

	void Exit () {
		// Only title mode picks the next stage, from the save tag ep0complete: "main" if it is
		// absent, "main2" if present. In the other mode MainManager.nextStage keeps whatever value
		// it already has.
		if (TitleManager.TitleSceneCalled) {
			if (!ES2.Exists("savedata.txt?tag=ep0complete")) {
				MainManager.nextStage = "main";
			} else {
				MainManager.nextStage = "main2";
			}
		}
		
		Buttons.gameObject.SetActive (false);
		ExitButton.gameObject.SetActive (false);
		
		Application.LoadLevelAdditive ("loading");
	}
}
