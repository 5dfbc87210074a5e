using System.Collections;
using UnityEngine;
using Xunit;

/// <summary>Server commands through CommandManager as the game sends them.</summary>
[Collection("Engine")]
public class CommandTests
{
	[Fact]
	public void AFriendsCloverReachesTheGiftBoxAndAcceptingItCounts()
	{
		Play.Lobby("commands");
		long me = HSPStandIn.Current.memberNo;
		Host.Server.Join(1002);
		Assert.Equal(1, (int)Host.Server.Call("sendclover_.php", 1002, "," + me + ",0")["ret"]);
		int clovers = Global._cloverCount;

		Host.Command("click ViewRank BtnGift");
		Host.Command("wait 2");
		Assert.Equal(1, Global._messagCount);
		Host.Command("click MessageItem BtnAccept");
		Host.Command("wait 1");
		Host.Command("click PopupMessage BtnYes");
		Host.Command("wait 1");
		Assert.Equal(0, Global._messagCount);
		Assert.Equal(clovers + 1, Global._cloverCount);
		Assert.Empty(Host.Server.Members[me].messages);
	}

	int result;
	IEnumerator Answer(int in_result, string in_data) { result = in_result; yield return null; }

	[Fact]
	public void WithNoServerTheCallbackGetsMinusOneAndTheErrorPopupOpens()
	{
		Play.Lobby("commands");
		Host.Stop();
		result = 0;
		CommandManager.instanse.AddCommend("gettime.php", string.Empty, Answer);
		Host.Command("wait 1");
		Assert.Equal(-1, result);
		Assert.True(PopupError._show);

		Host.Command("click PopupError BtnOk");
		Host.Command("wait 1");
		Assert.Equal("Load", Application.loadedLevelName);
	}
}
