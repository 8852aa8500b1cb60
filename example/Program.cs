// Does the engine's part on a console: builds each scene's objects as its scene file would hold them,
// plays frames and feeds typed input, one command a line, one frame after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Scene names mapped to builders that create that scene's objects; main and main2 build the
	/// same title scene, and a name with no builder, such as intro2, loads empty apart from its log
	/// line.
	/// </summary>
	public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action> {
		{ "boot", Boot }, { "loading", Loading }, { "main", Title }, { "main2", Title }, { "store", Store }, { "credits", Credits },
	};

	// The store's buttons and the message each sends to the store.
	static readonly Dictionary<string, string> clicks = new Dictionary<string, string> {
		{ "NoAds", "PurchasesNoAds" }, { "Ep2", "PurchasesEp2" }, { "Ep3", "PurchasesEp3" }, { "Full", "PurchasesGetFullver" }, { "Restore", "RestorePurchases" }, { "Exit", "Exit" },
	};

	/// <summary>
	/// Creates the object under parent, or at the root when parent is null, and returns its one
	/// added component; a root object is destroyed by the next load that is not additive, unless
	/// DontDestroyOnLoad keeps it.
	/// </summary>
	static T Add<T>(string name, Transform parent = null) where T : Component, new()
	{
		GameObject obj = new GameObject(name);
		obj.transform.parent = parent;
		return obj.AddComponent<T>();
	}

	static void Boot()
	{
		Add<MainManager>("MainManager");
		SceneManager settings = Add<SceneManager>("SceneManager");
		settings.scenes = new[] { "boot", "loading", "intro2", "main", "main2", "store", "credits" };
		settings.DefaultLanguage = "English";
		MainSceneLoader loader = Add<MainSceneLoader>("MainSceneLoader");
		loader.Quotation = Add<UILabel>("Quotation", loader.transform);
	}

	static void Loading() { Add<SceneLoading>("Spinner"); }

	static void Title()
	{
		Add<TitleManager>("TitleManager");
		Add<Camera>("Camera").gameObject.AddComponent<TransparencySortOrder>();
		OverrideRigidBodyConstraints body = Add<Rigidbody>("Body").gameObject.AddComponent<OverrideRigidBodyConstraints>();
		body.freezePosition.z = true;
		body.freezeRotation.x = true;
		body.freezeRotation.y = true;
	}

	/// <summary>
	/// A clickable store button: sprite and UIButton share one object, so Click finds it by name,
	/// and a Price label sits under it as a child.
	/// </summary>
	static UISprite Button(string name, Transform parent)
	{
		UISprite sprite = Add<UISprite>(name, parent);
		sprite.gameObject.AddComponent<UIButton>();
		Add<UILabel>("Price", sprite.transform);
		return sprite;
	}

	static void Store()
	{
		IAPshop shop = Add<IAPshop>("Store");
		// The five purchase buttons share this parent, so hiding it makes each of them inactive in
		// hierarchy and unclickable, while Exit, parented straight to the store, stays clickable.
		shop.Buttons = new GameObject("Buttons");
		shop.Buttons.transform.parent = shop.transform;
		shop.NoAdsButton = Button("NoAds", shop.Buttons.transform);
		shop.Ep2Button = Button("Ep2", shop.Buttons.transform);
		shop.Ep3Button = Button("Ep3", shop.Buttons.transform);
		shop.FullButton = Button("Full", shop.Buttons.transform);
		shop.RestoreButton = Button("Restore", shop.Buttons.transform);
		shop.ExitButton = Add<UISprite>("Exit", shop.transform);
		shop.ExitButton.gameObject.AddComponent<UIButton>();
		shop.LoadingTr = Add<TweenAlpha>("Loading", shop.transform).transform;
		shop.LoadingTr.gameObject.AddComponent<TweenRotation>();
		shop.LoadingTr.gameObject.SetActive(false);
		shop.AdSucceedTimerLabel = Add<UILabel>("Countdown", shop.transform);
		shop.AdSucceedTimerLabel.text = "3";
		shop.AdSucceedTimerLabel.gameObject.SetActive(false);
	}

	static void Credits()
	{
		MainCredit credits = Add<MainCredit>("Credits");
		credits.creditTransform = credits.transform;
		credits.endPositionY = 500;
		credits.startSpeed = 250;
		credits.plusSpeed = 400;
		credits.exit = Add<UISprite>("Exit", credits.transform);
	}

	/// <summary>Sends a store button's message, as NGUI does, only while the button can be clicked.</summary>
	public static void Click(string name)
	{
		// Objects are searched in creation order for the first with this name and a UIButton; the
		// credits' Exit sprite has no UIButton, so only the store's Exit matches.
		GameObject button = PlayerLoop.objects.FirstOrDefault(obj => obj.name == name && obj.GetComponent<UIButton>() != null);
		// An inactive object or parent, a disabled UIButton, or a name with no button refuses the
		// click.
		if (button == null || !button.activeInHierarchy || !button.GetComponent<UIButton>().enabled) {
			Debug.Log(name + " cannot be clicked");
			return;
		}
		// The name must be a key of clicks and a store must exist, or this throws.
		PlayerLoop.objects.First(obj => obj.GetComponent<IAPshop>() != null).SendMessage(clicks[name]);
	}

	static void Run(string command)
	{
		// Runs of spaces count as one, and an empty or blank line gives no words and falls to the
		// empty case.
		string[] words = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		switch (words.Length == 0 ? "" : words[0]) {
		// Plays whole frames at 30 a second: wait 1.5 gives 45 frames, and Main adds one more
		// after.
		case "wait": PlayerLoop.Play(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
		case "open": Application.LoadLevelAdditive(words[1]); break;
		// The key counts only during the frame that Main runs next, since each frame clears
		// pressed keys at its end.
		case "escape": PlayerLoop.Press(KeyCode.Escape); break;
		case "touch": PlayerLoop.touching = true; break;
		case "release": PlayerLoop.touching = false; break;
		case "click": Click(words[1]); break;
		case "ad": AdMediationManager.Instance.adSucceeded = true; break;
		case "call":
			// Takes a public static SocialGameService method by name and passes words[2] for every
			// parameter, parsed as an enum name or converted in invariant culture; an unknown
			// name, or a missing value where there are parameters, throws.
			MethodInfo method = typeof(SocialGameService).GetMethod(words[1], BindingFlags.Public | BindingFlags.Static);
			ParameterInfo[] parameters = method.GetParameters();
			object[] args = parameters.Select(p => p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, words[2]) : Convert.ChangeType(words[2], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
			method.Invoke(null, args);
			break;
		case "screen": ShowScreen(); break;
		case "": break;
		default: Debug.Log("Unknown command: " + command); break;
		}
	}

	static void ShowScreen()
	{
		Debug.Log("== level " + Application.loadedLevelName + ", nextStage " + MainManager.nextStage + ", language " + Localization.language
			+ ", notConnected " + SocialGameService.notConnected + ", writingToCloud " + SocialGameService.writingToCloud + ", forPaid " + SocialGameService.forPaid);
		foreach (GameObject obj in PlayerLoop.objects.Where(obj => obj.activeInHierarchy)) {
			string shown = "  " + obj.name + (obj.transform.localPosition.Equals(new Vector3()) ? "" : " at " + obj.transform.localPosition);
			UIWidget widget = obj.GetComponent<UIWidget>();
			// Alpha keeps at most two decimals: 0.5 prints as 0.5 and 1 as 1.
			if (widget != null) shown += ", alpha " + widget.alpha.ToString("0.##", CultureInfo.InvariantCulture) + ", height " + widget.height;
			if (widget is UILabel) shown += ", text \"" + ((UILabel)widget).text + "\"";
			if (obj.GetComponent<UIButton>() != null && !obj.GetComponent<UIButton>().enabled) shown += ", disabled";
			if (obj.GetComponent<Camera>() != null) shown += ", sort mode " + obj.GetComponent<Camera>().transparencySortMode;
			if (obj.GetComponent<Rigidbody>() != null) shown += ", constraints " + obj.GetComponent<Rigidbody>().constraints;
			Debug.Log(shown);
		}
	}

	public static void Main(string[] args)
	{
		PlayerLoop.NewWorld(Scenes);
		// The first argument picks the starting scene, boot by default, loaded as a full level.
		PlayerLoop.Load(args.Length > 0 ? args[0] : "boot", false);
		string line;
		while ((line = Console.ReadLine()) != null) {
			Debug.Log("> " + line);
			// Each line is echoed, run, and followed by exactly one frame, so the Awake and Start
			// of objects it creates both run in that frame.
			Run(line.Trim());
			PlayerLoop.Frame();
		}
		// Five more seconds, the screen shown after each.
		for (int second = 0; second < 5; second++) {
			PlayerLoop.Play(1);
			ShowScreen();
		}
	}
}
