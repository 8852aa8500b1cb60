/*
 * Sets this object's camera to the chosen transparency sort mode on wake.
 */
using UnityEngine;

public class TransparencySortOrder : MonoBehaviour {
	public TransparencySortMode transparencySortMode = TransparencySortMode.Orthographic;

	void Awake()
	{
		camera.transparencySortMode = transparencySortMode;
	}
}
