// Stand-in for the HSP SDK: HSPUiUri, HSPUiFactory and HSPUiLauncher; a web view only prints and records its URL.
using System.Collections.Generic;

public class HSPUiUri
{
	public string name;
	public Dictionary<string, string> parameters = new Dictionary<string, string>();
	public HSPUiUri(string name) { this.name = name; }
	public void SetParameter(string key, string value) { parameters[key] = value; }
}

public class HSPUiFactory
{
	public static HSPUiUri GetUiUri(string name) { return new HSPUiUri(name); }
}

public class HSPUiLauncher
{
	internal static HSPUiLauncher instance;
	bool shown;

	public static HSPUiLauncher GetInstance() { if (instance == null) instance = new HSPUiLauncher(); return instance; }

	// Nothing is fetched: the URL (trimmed) is printed as "[HSP] webview <url>" and recorded.
	public void Launch(HSPUiUri uri)
	{
		string url;
		uri.parameters.TryGetValue("weburl", out url);
		HSPStandIn.Record(uri.name + " " + (url ?? "").Trim());
		shown = true;
	}
	public bool IsShow() { return shown; }
	public void CloseAllView() { shown = false; }
}
