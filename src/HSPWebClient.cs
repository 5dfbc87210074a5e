public class HSPWebClient {
    /// <summary>
    /// OnResult hands back a JavaScript string together with the result of Process.
    /// </summary>
    public interface HSPWebClientCB {
        void OnResult(string javaScript, HSPResult result);
    }

    public HSPWebClient() {
    }

    /// <summary>
    /// 専用プロトコルをサポートするかどうかを返す
    /// Checks to see if it supports proprietary protocol
    /// </summary>
    /// <returns><c>true</c>, if the URI is supported, <c>false</c> otherwise.</returns>
    /// <param name="url">URL string</param>
    public static bool IsSupportedURI(string url) {
        HSPUnityPlugin.Log("[HSPWebClient] IsSupportedURI");
        return HSPUnityPluginController.hsp_webClient_isSupportedURI(url);
    }

    /// <summary>
    /// 専用プロトコルを使ったリクエストを処理する
    /// Processes the request using proprietary protocol
    /// </summary>
    /// <param name="url">URL string</param>
    public static void Process(string url, HSPWebClient.HSPWebClientCB callback) {
        HSPUnityPlugin.Log("[HSPWebClient] Process");
        // The callback is stored under this number before the native call, so the result for this
        // URL can be matched back to it.
        int handlerNum = HSPUnityPluginController.getHandlerNum();
        if (callback != null) {
            HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
        }
        HSPUnityPluginController.hsp_webClient_process(url, handlerNum);
    }
}
