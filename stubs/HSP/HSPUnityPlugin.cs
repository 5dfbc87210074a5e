// Stand-in for the HSP SDK: HSPUnityPlugin (its log) and HSPUnityPluginController (the native bridge that HSPUtil and HSPWebClient call).
using System.Collections.Generic;

public class HSPUnityPlugin
{
	public static void Log(string message) { HSPStandIn.Print(message); }
}

public class HSPUnityPluginController
{
	public static Dictionary<int, object> sHandlerMap = new Dictionary<int, object>();
	static int handlerNum;

	public static int getHandlerNum() { return ++handlerNum; }

	public static string hsp_util_getHSPVersion() { return HSPStandIn.Current.hspVersion; }
	public static string hsp_util_getUniqueDeviceID() { return HSPStandIn.Current.deviceId; }
	public static string hsp_util_getCountryCode() { return HSPStandIn.Current.countryCode; }
	public static string hsp_util_getCarrierName() { return HSPStandIn.Current.carrierName; }
	public static string hsp_util_getCarrierCode() { return HSPStandIn.Current.carrierCode; }

	// The device stand-in is neither cracked nor cheating; the answer goes to the callback registered under the number.
	public static void hsp_util_checkCrackedDevice(int handlerNum)
	{
		HSPStandIn.Later(() => { HSPUtil.HSPCheckCrackedDeviceCB cb = Take(handlerNum) as HSPUtil.HSPCheckCrackedDeviceCB; if (cb != null) cb.OnCrackedDeviceCheck(false, HSPResult.Success()); });
	}
	public static void hsp_util_checkCheating(int handlerNum)
	{
		HSPStandIn.Later(() => { HSPUtil.HSPCheckCheatingCB cb = Take(handlerNum) as HSPUtil.HSPCheckCheatingCB; if (cb != null) cb.OnCheatingCheck(false, HSPResult.Success()); });
	}

	// The SDK's own scheme is "hsp://".
	public static bool hsp_webClient_isSupportedURI(string url)
	{
		return url != null && url.StartsWith("hsp://", System.StringComparison.OrdinalIgnoreCase);
	}
	// A supported URI succeeds with no JavaScript for the page to run; any other fails.
	public static void hsp_webClient_process(string url, int handlerNum)
	{
		HSPStandIn.Print("web client " + url);
		HSPStandIn.Later(() => {
			HSPWebClient.HSPWebClientCB cb = Take(handlerNum) as HSPWebClient.HSPWebClientCB;
			if (cb == null) return;
			if (hsp_webClient_isSupportedURI(url)) cb.OnResult("", HSPResult.Success());
			else cb.OnResult("", HSPResult.Fail(HSPResult.Code.HSP_ERROR_UNKNOWN, "unsupported URI: " + url));
		});
	}

	static object Take(int num)
	{
		object cb;
		if (!sHandlerMap.TryGetValue(num, out cb)) return null;
		sHandlerMap.Remove(num);
		return cb;
	}
}
