// Stand-in for the HSP SDK: HSPLine, the LINE friends from the settings; app-link messages and timeline posts are recorded and printed.
using System.Collections.Generic;

public class HSPLine
{
	public interface HSPQueryLineFriendsCB { void OnFriendsReceive(List<HSPLineProfile> lineFriends, int totalLineFriendCount, HSPResult result); }
	public interface HSPSendAppLinkMessageCB { void OnMessageSend(HSPResult result); }
	public interface HSPRegisterLineTimelineActivityCB { void OnLineTimelineActivityRegistered(HSPResult result); }

	public class HSPLineProfile
	{
		string mid, displayName, photoUrl;
		long memberNo;
		public HSPLineProfile(HSPStandIn.Friend f) { mid = f.mid ?? ""; displayName = f.name ?? ""; photoUrl = f.photoUrl ?? ""; memberNo = f.memberNo; }
		public string GetMid() { return mid; }
		public string GetDisplayName() { return displayName; }
		public string GetPhotoUrl(bool isThumbnail) { return photoUrl; }
		public long GetMemberNo() { return memberNo; }
	}

	// true when logged in with a LINE account (false for a guest)
	public static bool IsAccountAuthorized()
	{
		HSPCore core = HSPCore.GetInstance();
		return core != null && core.GetState() == HSPCore.HSPState.HSP_STATE_LOGINED && HSPStandIn.IsLine();
	}

	// One page of the settings' friends, from offset (0-based); a guest has no LINE friends to ask for.
	public static void QueryLineFriends(int offset, int count, HSPQueryLineFriendsCB callback)
	{
		if (callback == null) return;
		HSPStandIn.Later(() => {
			List<HSPLineProfile> page = new List<HSPLineProfile>();
			if (!HSPStandIn.IsLine()) { callback.OnFriendsReceive(page, 0, HSPResult.Fail(HSPResult.Code.HSP_ERROR_IDP_NOT_LOGINED, "not logged in with LINE")); return; }
			List<HSPStandIn.Friend> all = HSPStandIn.Current.friends;
			for (int i = System.Math.Max(offset, 0); i < all.Count && page.Count < count; i++) page.Add(new HSPLineProfile(all[i]));
			callback.OnFriendsReceive(page, all.Count, HSPResult.Success());
		});
	}

	public static void SendAppLinkMessageWithMid(List<string> receiverMids, string message, string baseType, string subText, string altText, string launchMessage, string registrationId, string language, HSPSendAppLinkMessageCB callback)
	{
		HSPStandIn.Record("message to " + string.Join(",", receiverMids ?? new List<string>()) + ": " + message + " / " + subText + " / " + altText);
		if (callback != null) HSPStandIn.Later(() => callback.OnMessageSend(HSPResult.Success()));
	}

	public static void RegisterLineTimelineActivity(long templateId, List<long> receiverMemberNos, Dictionary<string, string> templateParams, string title, string text, string subText, string a1, string a2, string a3, string a4, string imageUrl, int imageWidth, int imageHeight, HSPRegisterLineTimelineActivityCB callback)
	{
		List<string> pars = new List<string>();
		if (templateParams != null) foreach (KeyValuePair<string, string> p in templateParams) pars.Add(p.Key + "=" + p.Value);
		HSPStandIn.Record("timeline " + templateId + ": " + title + " / " + text + " / " + subText + " / " + string.Join(",", pars) + " / " + imageUrl);
		if (callback != null) HSPStandIn.Later(() => callback.OnLineTimelineActivityRegistered(HSPResult.Success()));
	}
}
