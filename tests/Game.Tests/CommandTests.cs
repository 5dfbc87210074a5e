using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Server commands through CommandManager as the game sends them.</summary>
[Collection("Engine")]
public class CommandTests
{
	[Fact]
	public void FriendsCloversAndARequestAreAnsweredInTheGiftBoxOneByOneAndAllAtOnce()
	{
		Play.Lobby("commands");
		long me = HSPStandIn.Current.memberNo;
		foreach (long friend in new long[] { 1002, 1003, 1004 })
		{
			Host.Server.Join(friend);
			Assert.Equal(1, (int)Host.Server.Call("sendclover_.php", friend, "," + me + ",0")["ret"]);
		}
		Host.Server.Members[me].messages.Add(new GameServer.Message { id = Host.Server.NextMessageId++, fsno = 1005, ts = Host.Server.Clock(), type = 10 });
		// older gifts, more than the six rows shown at first: the rest wait in the list
		for (long friend = 1006; friend <= 1010; friend++)
			Host.Server.Members[me].messages.Add(new GameServer.Message { id = Host.Server.NextMessageId++, fsno = friend, ts = Host.Server.Clock() - 60 });
		int clovers = Global._cloverCount;
		List<string> log = Play.Printed();

		Host.Command("click ViewRank BtnGift");
		Host.Command("wait 2");
		Assert.Equal(9, Global._messagCount);
		// a gift taken and one sent back
		UICamera.Click(Item(1002), "BtnAccept");
		Host.Command("wait 1");
		Host.Command("click PopupMessage BtnYes");
		Host.Command("wait 1");
		Assert.Equal(clovers + 1, Global._cloverCount);
		Assert.Single(Host.Server.Members[1002].messages);
		// the request declined by the box's second button
		UICamera.Click(Item(1005), "BtnAccept");
		Host.Command("wait 1");
		UICamera.Click(Engine.Behaviours().OfType<UIButtonPoko>().First(b => b.functionName == "PopupSendNo"), "OnClick");
		Host.Command("wait 1");
		Assert.Equal(7, Host.Server.Members[me].messages.Count);
		Assert.False(Host.Server.Members.ContainsKey(1005));	// no clover went back
		// the rows left close up in a column, the next waiting ones added below
		List<MessageItem> rows = Engine.Behaviours().OfType<MessageItem>().OrderBy(r => r.name).ToList();
		Assert.Equal(new[] { 0f, -120f, -240f, -360f, -480f, -600f }, rows.Select(r => r.transform.localPosition.y));
		Assert.All(rows, r => Assert.Equal(0f, r.transform.localPosition.x));

		// all at once, refused by the server: nothing is taken and the list stays
		Host.Server.Refused.UnionWith(new[] { "getallclover.php", "getallclover_.php", "getallclover__.php" });
		AcceptAll();
		Assert.Null(PopupMessage.instance);
		Assert.Equal(7, Global._messagCount);
		Assert.Equal(6, Engine.Behaviours().OfType<MessageItem>().Count());

		Host.Server.Refused.Clear();
		AcceptAll();
		Assert.Equal(0, Global._messagCount);
		Assert.Equal(clovers + 8, Global._cloverCount);
		Assert.Empty(Host.Server.Members[me].messages);
		// scrolling on brings back no row of what was taken
		PopupGift.instance._gridTransform.localPosition = new Vector3(0, 240, 0);
		Host.Command("wait 1");
		Assert.Empty(Engine.Behaviours().OfType<MessageItem>());
		Assert.DoesNotContain(log, l => l.StartsWith("[exception]"));
	}

	/// <summary>The gift box's accept-all, answered Yes.</summary>
	static void AcceptAll()
	{
		Host.Command("click PopupGift BtnGetAll");
		Host.Command("wait 1");
		Host.Command("click PopupMessage BtnYes");
		Host.Command("wait 3");
	}

	static MessageItem Item(long sender) { return Engine.Behaviours().OfType<MessageItem>().First(r => r._data.fsno == sender); }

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
