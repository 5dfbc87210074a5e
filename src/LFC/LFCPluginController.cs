/*
 * Holds one lazily created controller whose first access loads an Android Java class and reads its
 * static "__instance__" field, keeping both as handles for native calls.
 */
using UnityEngine;

// Singleton LFCPluginController for calling plugin native

namespace LFC {

	public sealed class LFCPluginController  {

		private LFCPluginController() { }

		private static LFCPluginController instance = null;
		private static readonly object padlock = new object();

		public static LFCPluginController Instance {
			get {
				lock (padlock) {
					if (instance == null) {
						instance = new LFCPluginController();
						instance.initialize ();
					}
					return instance;
				}
			}
		}

		public 	AndroidJavaClass mPlayer;

		public AndroidJavaObject mCurrentActivity;

		public void initialize_native() {

			// Skips the lookup once both handles are set, so repeated initialize calls reuse them.
			if (mPlayer == null && mCurrentActivity == null) {
				Debug.Log("initialize_native__0");
				mPlayer = new AndroidJavaClass("jp.naver.line.freecoin.sdk.unity.LFCActivityLoader");
				mCurrentActivity = mPlayer.GetStatic<AndroidJavaObject>("__instance__");
				Debug.Log("initialize_native__1");
			}
		}

		public void initialize() {
			initialize_native ();
		}
	}
}
