// Stand-in for the HSP SDK: HSPServiceProperties, the server addresses (the game server is HSPStandIn.GameServerAddress).
public class HSPServiceProperties
{
	public enum HSPServerName { HSP_SERVER_GAME }

	public string GetServerAddress(HSPServerName serverName)
	{
		return serverName == HSPServerName.HSP_SERVER_GAME ? HSPStandIn.GameServerAddress : "";
	}
}
