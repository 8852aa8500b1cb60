/*
 * Spins this object while asynchronously loading MainManager.nextStage, first pausing about one
 * second of unscaled time when a cloud write is flagged, and lets the new scene activate once
 * loading is done.
 */
using UnityEngine;
using System.Collections;

public class SceneLoading : MonoBehaviour
{
	Transform tr;
	// Use this for initialization
	void Awake ()
	{
		tr = transform;
	}
	
	// Update is called once per frame
	void Update ()
	{
		tr.Rotate (Vector3.forward * 360 * Time.deltaTime);
	}

	public IEnumerator Start()
	{
		if(SocialGameService.writingToCloud)
		{
			float temp = 1f;
			while(temp>0)
			{
				temp-=Time.unscaledDeltaTime;
				yield return true;
			}
			SocialGameService.writingToCloud = false;
		}
		System.GC.Collect(0,System.GCCollectionMode.Forced);
		AsyncOperation async = Application.LoadLevelAsync (MainManager.nextStage);
		async.allowSceneActivation = false;
		// With activation held back, progress stops at 0.9 until allowSceneActivation is set.
		while(async.progress < 0.9f)
		{
			yield return null;
		}
		async.allowSceneActivation = true;
	}
}
