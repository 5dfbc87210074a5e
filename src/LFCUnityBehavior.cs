/*
 * A Unity component whose Awake creates the LFC controller and runs its native setup.
 */
using UnityEngine;

using HSP.DataResolver;

using NELO;

using LFC;

public class LFCUnityBehavior : MonoBehaviour
{
	public static readonly string gGameObjectName = "LFC";

	void Start() {
	}

	void Awake()
	{
		LFCPluginController.Instance.initialize();
		Debug.Log("LFCUnityBehavior Awake() called!!!!!!!!!!!!");
	}
}
