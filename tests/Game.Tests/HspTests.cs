/*
 * Makes the test class the receiver of two HSP callbacks, each writing its outcome into answer so
 * an assert can see which callback ran and with what result. Engine.Reset clears engine state
 * first, and Engine.Step runs one frame.
 */
using UnityEngine;
using Xunit;

public class HspTests : HSPUtil.HSPCheckCrackedDeviceCB, HSPWebClient.HSPWebClientCB
{
	string answer;

	public void OnCrackedDeviceCheck(bool isCracked, HSPResult result) { answer = "cracked " + isCracked + " " + result.IsSuccess(); }
	public void OnResult(string javaScript, HSPResult result) { answer = "web " + result.IsSuccess(); }

	[Fact]
	public void DeviceCheckAnswersThroughTheRegisteredCallbackOnALaterFrame()
	{
		Engine.Reset();
		HSPUtil.CheckCrackedDevice(this);
		// Null here shows the answer comes on a later frame, not inside the call; the empty
		// sHandlerMap afterwards shows the handler was removed once used.
		Assert.Null(answer);
		Engine.Step();
		Assert.Equal("cracked False True", answer);
		Assert.Empty(HSPUnityPluginController.sHandlerMap);
	}

	[Fact]
	public void WebClientProcessesOnlyTheSdkScheme()
	{
		Engine.Reset();
		Assert.True(HSPWebClient.IsSupportedURI("hsp://close"));
		// An http address is not the supported scheme, so the callback gets a failed result.
		HSPWebClient.Process("http://127.0.0.1/page", this);
		Engine.Step();
		Assert.Equal("web False", answer);
	}
}
