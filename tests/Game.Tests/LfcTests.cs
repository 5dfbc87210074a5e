/*
 * Registers a Load scene that creates the LFC behaviour object and loads it twice; the first load
 * sets the plugin controller's current activity to the loader object, and the second keeps that
 * same object rather than making another.
 */
using LFC;
using UnityEngine;
using Xunit;

public class LfcTests
{
	[Fact]
	public void LfcObjectLoadsTheAndroidLoaderOnce()
	{
		Engine.Reset();
		Engine.RegisterScene("Load", () => new GameObject(LFCUnityBehavior.gGameObjectName).AddComponent<LFCUnityBehavior>());
		Engine.LoadScene("Load");
		AndroidJavaObject activity = LFCPluginController.Instance.mCurrentActivity;
		Assert.Equal("jp.naver.line.freecoin.sdk.unity.LFCActivityLoader.__instance__", activity.javaName);

		Engine.LoadScene("Load");
		Assert.Same(activity, LFCPluginController.Instance.mCurrentActivity);
	}
}
