using LFC;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LfcTests
{
	[Fact]
	public void LoaderReadsTheActivityOnceThroughTheAndroidBridge()
	{
		AndroidJavaObject activity = LFCPluginController.Instance.mCurrentActivity;
		Assert.Equal("jp.naver.line.freecoin.sdk.unity.LFCActivityLoader.__instance__", activity.javaName);

		LFCPluginController.Instance.initialize();
		Assert.Same(activity, LFCPluginController.Instance.mCurrentActivity);
	}
}
