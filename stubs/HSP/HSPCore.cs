// Stand-in for the HSP SDK: HSPCore, the SDK singleton (login, session state, ticket, game number and version).
public class HSPCore
{
	public enum HSPState { HSP_STATE_INVALID, HSP_STATE_LOGINED, HSPState_Logged = HSP_STATE_LOGINED }

	public interface HSPLoginCB { void OnLogin(HSPResult result, bool isPlayable); }
	public interface HSPLogoutCB { void OnLogout(HSPResult result); }
	public interface HSPSuspendCB { void OnSuspend(HSPResult result); }
	public interface HSPRequestMappingToAccountCB { void OnIdpIDMap(HSPResult result); }

	internal static HSPCore instance;
	int gameNo, logins;
	string gameID, gameVersion;
	HSPState state = HSPState.HSP_STATE_INVALID;
	HSPServiceProperties properties = new HSPServiceProperties();

	public static void CreateInstance(int gameNo, string gameID, string gameVersion)
	{
		if (instance != null) return;
		instance = new HSPCore();
		instance.gameNo = gameNo; instance.gameID = gameID; instance.gameVersion = gameVersion;
	}
	public static HSPCore GetInstance() { return instance; }

	public void Login(bool manualLogin, HSPLoginCB callback)
	{
		HSPStandIn.Later(() => {
			state = HSPState.HSP_STATE_LOGINED;
			logins++;
			HSPStandIn.Print("login " + HSPStandIn.Current.login + " member " + HSPStandIn.Current.memberNo);
			if (callback != null) callback.OnLogin(HSPResult.Success(), true);
		});
	}
	public void Logout(HSPLogoutCB callback)
	{
		state = HSPState.HSP_STATE_INVALID;
		HSPStandIn.Print("logout");
		if (callback != null) HSPStandIn.Later(() => callback.OnLogout(HSPResult.Success()));
	}
	public void Suspend(HSPSuspendCB callback)
	{
		HSPStandIn.Print("suspend");
		if (callback != null) HSPStandIn.Later(() => callback.OnSuspend(HSPResult.Success()));
	}
	// A guest's account is mapped to LINE: from now on the login is "line".
	public void RequestMappingToAccount(HSPRequestMappingToAccountCB callback)
	{
		HSPStandIn.Later(() => {
			HSPStandIn.Current.login = "line";
			HSPStandIn.Print("mapped to LINE, member " + HSPStandIn.Current.memberNo);
			if (callback != null) callback.OnIdpIDMap(HSPResult.Success());
		});
	}

	public HSPState GetState() { return state; }
	public string GetTicket() { return state == HSPState.HSP_STATE_LOGINED ? "ticket-" + HSPStandIn.Current.memberNo + "-" + logins : ""; }
	public int GetGameNo() { return gameNo; }
	public string GetGameVersion() { return gameVersion; }
	public HSPServiceProperties GetServiceProperties() { return properties; }
}
