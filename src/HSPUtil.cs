using UnityEngine;

public class HSPUtil {
    /// <summary>
    /// Implemented by the game to receive the result of CheckCrackedDevice; the call is routed by
    /// the handler number it was registered under.
    /// </summary>
    public interface HSPCheckCrackedDeviceCB {
        void OnCrackedDeviceCheck(bool isCracked, HSPResult result);
    }

    public interface HSPCheckCheatingCB {
        void OnCheatingCheck(bool isCheated, HSPResult result);
    }

    public HSPUtil() {}

    /// <summary>
    /// Gets the HSP version.
    /// HSPのバージョンを取得する.
    /// </summary>
    /// <returns>バージョン文字列</returns>
    public static string GetHSPVersion() {
        HSPUnityPlugin.Log("[HSPUtil] GetHSPVersion");
        return HSPUnityPluginController.hsp_util_getHSPVersion();
    }

    /// <summary>
    /// 探査機により、チート・改造端末であるかどうかをチェックする
    /// Cheat detector checks to see if this device is cheated or cracked
    /// </summary>
    /// <param name="callback">非同期な結果取得のためのコールバック / Callback to receive the result asynchronously</param>
    public static void CheckCrackedDevice(HSPUtil.HSPCheckCrackedDeviceCB callback) {
        HSPUnityPlugin.Log("[HSPUtil] CheckCrackedDevice");
        // A fresh handler number is taken even when callback is null, so the native call always
        // gets an id; with no callback nothing is registered to receive the result.
        int handlerNum = HSPUnityPluginController.getHandlerNum();
        if (callback != null) {
            // Dictionary.Add throws if this number is already registered, so handler numbers must
            // not repeat while a callback is still pending.
            HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
        }
        // The native call is made only after registration, so a quick answer still finds its
        // callback in the map.
        HSPUnityPluginController.hsp_util_checkCrackedDevice(handlerNum);
    }

    /// <summary>
    /// Cheat detectorが検出したデータに基づいて端末を診断し、潜在的にチートかどうかを返す
    /// Evaluates the device based on a data detected by Cheat Detector
    /// </summary>
    /// <param name="callback">非同期な結果取得のためのコールバック / Callback to receive the result asynchronously</param>
    public static void CheckCheating(HSPUtil.HSPCheckCheatingCB callback) {
        HSPUnityPlugin.Log("[HSPUtil] CheckCheating");
        // Same registration rule as CheckCrackedDevice: the number is always sent, the callback is
        // stored only when given.
        int handlerNum = HSPUnityPluginController.getHandlerNum();
        if (callback != null) {
            HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
        }
        HSPUnityPluginController.hsp_util_checkCheating(handlerNum);
    }

    /// <summary>
    /// 端末を一意に識別するためのIDを取得する
    /// Gets unique ID for that device
    /// </summary>
    /// <returns>The unique device ID.</returns>
    public static string GetUniqueDeviceID() {
        HSPUnityPlugin.Log("[HSPUtil] GetUniqueDeviceID");
        return HSPUnityPluginController.hsp_util_getUniqueDeviceID();
    }

    /// <summary>
    /// そのデバイスの国識別コードを取得する
    /// Gets country code of the device
    /// </summary>
    /// <returns>The country code.</returns>
    public static string GetCountryCode() {
        HSPUnityPlugin.Log("[HSPUtil] GetCountryCode");
        return HSPUnityPluginController.hsp_util_getCountryCode();
    }

    /// <summary>
    /// そのデバイスのキャリア名を返す
    /// Gets name of the carrier
    /// </summary>
    /// <returns>The carrier name.</returns>
    public static string GetCarrierName() {
        HSPUnityPlugin.Log("[HSPUtil] GetCarrierName");
        return HSPUnityPluginController.hsp_util_getCarrierName();
    }

    /// <summary>
    /// そのデバイスのキャリアコードを取得する
    /// Gets carrier code of the device
    /// </summary>
    /// <returns>The carrier code.</returns>
    public static string GetCarrierCode() {
        HSPUnityPlugin.Log("[HSPUtil] GetCarrierCode");
        return HSPUnityPluginController.hsp_util_getCarrierCode();
    }
}
