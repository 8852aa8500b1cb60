// Stand-ins for Ultimate Mobile: billing, Google Play sign-in, achievements, leaderboard, cloud saves,
// Android dialogs, the status bar, immersive mode and the licence check. No store, server or device is
// behind them: each keeps what it was given in memory and answers from that.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using SA.Common.Pattern;

namespace SA.Common.Pattern
{
	/// <summary>One T, made on first use on an object that scene loads keep.</summary>
	public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour, new()
	{
		static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null) {
					GameObject holder = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(holder);
					instance = holder.AddComponent<T>();
				}
				return instance;
			}
		}
	}
}

public class UM_InAppProduct
{
	public string id;
	public string LocalizedPrice;
}

public class UM_BaseResult
{
	public bool IsSucceeded;
}

public class UM_PurchaseResult : UM_BaseResult
{
	public UM_InAppProduct product;
}

public class UM_BillingConnectionResult
{
	public bool isSuccess;
}

/// <summary>
/// The store answers unpaid: nothing is owned and a purchase fails, unless a test's own call makes it
/// own a product or approve purchases. Purchases and restores answer after half a second.
/// </summary>
public class UM_InAppPurchaseManager : Singleton<UM_InAppPurchaseManager>
{
	static readonly UM_InAppProduct[] catalogue = {
		new UM_InAppProduct { id = "no_ads", LocalizedPrice = "$1.99" },
		new UM_InAppProduct { id = "unlock_ep2", LocalizedPrice = "$2.99" },
		new UM_InAppProduct { id = "unlock_ep3", LocalizedPrice = "$2.99" },
		new UM_InAppProduct { id = "get_fullver", LocalizedPrice = "$4.99" },
	};
	readonly HashSet<string> owned = new HashSet<string>();
	bool approving;

	public event Action<UM_BillingConnectionResult> OnServiceConnected;
	public event Action<UM_PurchaseResult> OnPurchaseFinished;
	public event Action<UM_BaseResult> OnRestoreFinished;

	public static UM_InAppPurchaseManager Client { get { return Instance; } }

	public static UM_InAppProduct GetProductById(string id) { return catalogue.First(product => product.id == id); }

	public void Connect() { OnServiceConnected?.Invoke(new UM_BillingConnectionResult { isSuccess = true }); }

	public bool IsProductPurchased(string id) { return owned.Contains(id); }

	public void Purchase(string id) { StartCoroutine(Answer(id)); }

	public void RestorePurchases() { StartCoroutine(Answer(null)); }

	IEnumerator Answer(string id)
	{
		yield return new WaitForSeconds(0.5f);
		if (id == null) {
			OnRestoreFinished?.Invoke(new UM_BaseResult { IsSucceeded = true });
		} else {
			if (approving) owned.Add(id);
			OnPurchaseFinished?.Invoke(new UM_PurchaseResult { IsSucceeded = approving, product = GetProductById(id) });
		}
	}

	/// <summary>For tests only: the store holds this product as owned.</summary>
	public void OwnForTest(string id) { owned.Add(id); }

	/// <summary>For tests only: the store approves purchases from now on.</summary>
	public void ApprovePurchasesForTest() { approving = true; }
}

public enum UM_ConnectionState { DISCONNECTED, CONNECTED }

public enum UM_TimeSpan { ALL_TIME }

public enum UM_CollectionType { GLOBAL }

public class UM_Score
{
	public long LongScore;
}

public class UM_Leaderboard
{
	internal UM_Score score;
	public UM_Score GetCurrentPlayerScore(UM_TimeSpan span, UM_CollectionType collection) { return score; }
}

public class UM_Error
{
	public int Code;
	public string Description;
}

public class UM_LeaderboardResult : UM_BaseResult
{
	public UM_Leaderboard Leaderboard;
	public UM_Error Error;
}

/// <summary>
/// Sign-in connects a local player. Achievement progress and each board's best score are kept in
/// memory; the Show calls print them.
/// </summary>
public class UM_GameServiceManager : Singleton<UM_GameServiceManager>
{
	public static event Action OnPlayerConnected;
	public static event Action OnPlayerDisconnected;
	public static event Action<UM_LeaderboardResult> ActionScoreSubmitted;

	readonly Dictionary<string, float> achievements = new Dictionary<string, float>();
	readonly Dictionary<string, long> best = new Dictionary<string, long>();

	public UM_ConnectionState ConnectionSate { get; private set; }

	public void Connect()
	{
		ConnectionSate = UM_ConnectionState.CONNECTED;
		Debug.Log("Signed in: local player");
		OnPlayerConnected?.Invoke();
	}

	public void IncrementAchievement(string id, float percent)
	{
		float progress;
		achievements.TryGetValue(id, out progress);
		achievements[id] = Math.Min(100, progress + percent);
		Debug.Log("Achievement " + id + ": " + achievements[id] + "%");
	}

	public void ResetAchievements()
	{
		achievements.Clear();
		Debug.Log("Achievements reset");
	}

	public void ShowAchievementsUI()
	{
		Debug.Log("Achievements:" + string.Concat(achievements.Select(a => " " + a.Key + " " + a.Value + "%")));
	}

	public void ShowLeaderBoardUI(string id)
	{
		long score;
		best.TryGetValue(id, out score);
		Debug.Log("Leaderboard " + id + ": best " + score);
	}

	public void SubmitScore(string id, long score)
	{
		UM_LeaderboardResult result = new UM_LeaderboardResult();
		if (ConnectionSate != UM_ConnectionState.CONNECTED) {
			result.Error = new UM_Error { Code = 4, Description = "not signed in" };
		} else {
			long kept;
			best.TryGetValue(id, out kept);
			best[id] = Math.Max(kept, score);
			result.IsSucceeded = true;
			result.Leaderboard = new UM_Leaderboard { score = new UM_Score { LongScore = best[id] } };
		}
		ActionScoreSubmitted?.Invoke(result);
	}
}

public class GP_SnapshotMeta
{
	public string Title;
	public string Description;
	public string CoverImageUrl = "";
	public long LastModifiedTimestamp;
}

public class GP_Snapshot
{
	public GP_SnapshotMeta Metadata;
	public byte[] Bytes;
	public string StringData { get { return Encoding.UTF8.GetString(Bytes); } }
}

public class GooglePlayResult
{
	public bool IsSucceeded;
	public string Message;
}

public class GP_SpanshotLoadResult : GooglePlayResult
{
	public GP_Snapshot Snapshot;
}

public class GP_SnapshotConflict
{
	public GP_Snapshot Snapshot;
	public GP_Snapshot ConflictingSnapshot;
	internal Action<GP_Snapshot> keep;
	public void Resolve(GP_Snapshot snapshot) { keep(snapshot); }
}

/// <summary>
/// Snapshots are kept in memory by title, stamped in milliseconds of the player loop's clock. Saving
/// under a kept title raises ActionConflict and keeps the snapshot that Resolve is given.
/// </summary>
public class GooglePlaySavedGamesManager : Singleton<GooglePlaySavedGamesManager>
{
	public static event Action ActionNewGameSaveRequest;
	public static event Action<GP_SpanshotLoadResult> ActionGameSaveLoaded;
	public static event Action<GP_SnapshotConflict> ActionConflict;
	public static event Action<GooglePlayResult> ActionAvailableGameSavesLoaded;
	public static event Action<GP_SpanshotLoadResult> ActionGameSaveResult;

	readonly Dictionary<string, GP_Snapshot> kept = new Dictionary<string, GP_Snapshot>();

	public List<GP_SnapshotMeta> AvailableGameSaves { get { return kept.Values.Select(snapshot => snapshot.Metadata).ToList(); } }

	public void LoadAvailableSavedGames()
	{
		ActionAvailableGameSavesLoaded?.Invoke(new GooglePlayResult { IsSucceeded = true, Message = kept.Count + " saves" });
	}

	public void LoadSpanshotByName(string name)
	{
		GP_Snapshot snapshot;
		bool found = kept.TryGetValue(name, out snapshot);
		ActionGameSaveLoaded?.Invoke(new GP_SpanshotLoadResult { IsSucceeded = found, Message = found ? "loaded " + name : "no save named " + name, Snapshot = snapshot });
	}

	public void CreateNewSnapshot(string name, string description, Texture2D coverImage, byte[] bytes, long playedTime)
	{
		GP_Snapshot snapshot = new GP_Snapshot { Bytes = bytes, Metadata = new GP_SnapshotMeta { Title = name, Description = description, LastModifiedTimestamp = (long)(PlayerLoop.realTime * 1000) } };
		GP_Snapshot old;
		if (kept.TryGetValue(name, out old)) {
			ActionConflict?.Invoke(new GP_SnapshotConflict { Snapshot = old, ConflictingSnapshot = snapshot, keep = chosen => kept[name] = chosen });
		} else {
			kept[name] = snapshot;
		}
		ActionGameSaveResult?.Invoke(new GP_SpanshotLoadResult { IsSucceeded = true, Message = "saved " + name, Snapshot = snapshot });
	}
}

public enum AndroidDialogResult { CLOSED }

/// <summary>Prints the dialog; it closes on the next frame, as a tap on OK would.</summary>
public class AndroidMessage : MonoBehaviour
{
	public event Action<AndroidDialogResult> ActionComplete;

	public static AndroidMessage Create(string title, string message)
	{
		Debug.Log("Dialog \"" + title + "\": " + message);
		return new GameObject("AndroidMessage").AddComponent<AndroidMessage>();
	}

	void Start()
	{
		ActionComplete?.Invoke(AndroidDialogResult.CLOSED);
		Destroy(gameObject);
	}
}

public class SA_StatusBar
{
	public static string text { set { Debug.Log("Status bar: " + value); } }
}

/// <summary>The device's bars: hiding them is recorded and printed.</summary>
public class ImmersiveMode : Singleton<ImmersiveMode>
{
	bool immersive;

	public void EnableImmersiveMode()
	{
		immersive = true;
		Debug.Log("Immersive mode: the device's bars are hidden");
	}
}

public class AndroidNativeSettings
{
	public static readonly AndroidNativeSettings Instance = new AndroidNativeSettings();
	public string ServicesPublicKey = "";
}

public enum AN_LicenseStatusCode { LICENSED, NOT_LICENSED }

public class AN_LicenseRequestResult
{
	public AN_LicenseStatusCode Status;
}

/// <summary>There is no licence server here: every request is refused, whatever key or setting.</summary>
public class AN_LicenseManager : Singleton<AN_LicenseManager>
{
	public static event Action<AN_LicenseRequestResult> GoogleLicenseRequestResult;

	public void StartLicenseRequest(string publicKey)
	{
		Debug.Log("Licence check: NOT_LICENSED");
		GoogleLicenseRequestResult?.Invoke(new AN_LicenseRequestResult { Status = AN_LicenseStatusCode.NOT_LICENSED });
	}
}
