// Stand-in for the HSP SDK: HSPResult, the result of every SDK call.
public class HSPResult
{
	public enum Code
	{
		HSP_SUCCESS,
		HSP_ERROR_REQUIRED_IDP_ACCOUNT_MAPPING, HSP_ERROR_REQUIRED_GAME_USER_CREATION, HSP_ERROR_BLOCKED_IDP_ACCOUNT,
		HSP_ERROR_BLOCKED_GAME_USER, HSP_ERROR_UNREGISTERED_GAME_USER, HSP_ERROR_WITHDRAWN_GAME_USER, HSP_ERROR_IDP_NOT_LOGINED,
		HSP_ERROR_APP_VERSION_OUTDATED, HSP_ERROR_BLOCKED_DEVICE, HSP_ERROR_NOT_USABLE_DEVICE, HSP_ERROR_INTERNAL_SERVER_ERROR,
		HSP_ERROR_INVALID_TICKET,
		HSP_ERROR_UNKNOWN
	}

	Code code;
	string detail;

	public HSPResult(Code code, string detail) { this.code = code; this.detail = detail; }
	public static HSPResult Success() { return new HSPResult(Code.HSP_SUCCESS, "success"); }
	public static HSPResult Fail(Code code, string detail) { return new HSPResult(code, detail); }

	public bool IsSuccess() { return code == Code.HSP_SUCCESS; }
	public Code GetCode() { return code; }
	public string GetDetail() { return detail; }
}
