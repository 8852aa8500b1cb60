using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The stand-ins keep static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts a scene of the example's in a fresh world, with a save file and a captured log.</summary>
public abstract class Scenes
{
	protected static readonly string SavePath = Path.Combine(Application.persistentDataPath, "savedata.txt");
	StringWriter log;

	protected string Log { get { return log.ToString(); } }

	protected void Begin(string scene, string save = null)
	{
		PlayerLoop.NewWorld(Program.Scenes);
		MainManager.nextStage = null;
		TutorialManager.showTutorialLevel = 0;
		SocialGameService.writingToCloud = SocialGameService.bLoginComplete = false;
		if (Directory.Exists(Application.persistentDataPath)) Directory.Delete(Application.persistentDataPath, true);
		if (save != null) {
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(SavePath, save);
		}
		System.Console.SetOut(log = new StringWriter());
		PlayerLoop.Load(scene, false);
	}

	protected static GameObject Find(string name) { return PlayerLoop.objects.FirstOrDefault(obj => obj.name == name); }

	protected static T Find<T>(string name) where T : Component { return Find(name).GetComponent<T>(); }
}
