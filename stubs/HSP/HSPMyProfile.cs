// Stand-in for the HSP SDK: HSPMyProfile, the player's own profile from the settings.
public class HSPMyProfile
{
	public interface HSPLoadMyProfileCB { void OnMyProfileLoad(HSPMyProfile myProfile, HSPResult result); }

	long memberNo;
	string nickname, photoUrl;

	public static void LoadMyProfile(HSPLoadMyProfileCB callback)
	{
		if (callback == null) return;
		HSPStandIn.Later(() => {
			HSPStandIn.Settings s = HSPStandIn.Current;
			HSPMyProfile profile = new HSPMyProfile();
			profile.memberNo = s.memberNo; profile.nickname = s.nickname ?? ""; profile.photoUrl = s.photoUrl ?? "";
			callback.OnMyProfileLoad(profile, HSPResult.Success());
		});
	}

	public long GetMemberNo() { return memberNo; }
	public string GetNickname() { return nickname; }
	public string GetProfileImageURL(bool isThumbnail) { return photoUrl; }
}
