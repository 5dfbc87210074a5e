using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Server command queue. Commands go one at a time to Global.gameServerAddress with the member
/// number and the query; the reply's ret and its JSON go to the callback, which runs as a
/// coroutine. A failed request gives -1 and no JSON, then the network error popup.
/// </summary>
public class CommandManager : MonoBehaviour
{
	public static CommandManager instanse = null;

	// True while the retry popup waits for the player.
	public static bool _networkErrorRetry = false;

	class Command
	{
		public string _command;
		public string _data;
		public CommandDelegate _callback;
		public bool _showLoading;
	}

	Queue<Command> _commands = new Queue<Command>();
	bool _sending = false;

	void Awake()
	{
		if(instanse != null)
		{
			DestroyImmediate(gameObject);
			return;
		}
		instanse = this;
		DontDestroyOnLoad(gameObject);
	}

	public void AddCommend(string in_command, string in_data, CommandDelegate in_callback, bool in_showLoading = false)
	{
		Command command = new Command();
		command._command = in_command;
		command._data = in_data;
		command._callback = in_callback;
		command._showLoading = in_showLoading;
		_commands.Enqueue(command);

		if(!_sending)
		{
			StartCoroutine(CoSend());
		}
	}

	IEnumerator CoSend()
	{
		_sending = true;
		while(_commands.Count > 0)
		{
			Command command = _commands.Dequeue();
			if(command._showLoading) DataManager._instance.ShowLoading();

			string url = Global.gameServerAddress + command._command + "?mno=" + DataManager._instance._myProfile._memberNo + "&data=" + Uri.EscapeDataString(command._data);
			WWW www = new WWW(url);
			yield return www;

			int result = -1;
			string json = null;
			if(www.error == null)
			{
				json = www.text;
				if(CheckJson<Protocol_Check>(json)) json = null;
				else result = JsonFx.Json.JsonReader.Deserialize<Protocol_Check>(json).ret;
			}
			www.Dispose();

			if(command._showLoading) DataManager._instance.HideLoading();
			if(command._callback != null) yield return StartCoroutine(command._callback(result, json));
			if(result == -1) OpenPopupNetworkError(EString.eMessageBox_ErrorNetwork);
		}
		_sending = false;
	}

	/// <summary>
	/// True when the reply does not read as T: the caller then drops it.
	/// </summary>
	public static bool CheckJson<T>(string in_json)
	{
		try
		{
			return in_json == null || JsonFx.Json.JsonReader.Deserialize<T>(in_json) == null;
		}
		catch(Exception)
		{
			return true;
		}
	}

	public void OpenPopupNetworkError(EString in_message)
	{
		// One error popup at a time; its OK reboots the game.
		if(PopupError._show) return;

		GameObject obj = Instantiate(Resources.Load("Prefab/PopupError")) as GameObject;
		obj.GetComponent<PopupError>().errorCode = in_message;
	}

	public void OpenPopupNetworkErrorRetry()
	{
		_networkErrorRetry = true;

		PopupMessage popup = TopUIManager.instance.OpenPopupMessage("ERROR", Global.instanse.GetString(EString.eMessageBox_ErrorNetworkRetry), BoxType.eAllText_OK);
		popup.receiveObj = gameObject;
		popup.functionYes = "NetworkErrorRetry";
		popup.functionClose = "NetworkErrorRetry";
	}

	void NetworkErrorRetry()
	{
		_networkErrorRetry = false;
	}

	/// <summary>
	/// Restarts from scene Load: the objects kept across scenes go, so Load makes them anew and
	/// logs in again.
	/// </summary>
	public static void ReBoot()
	{
		if(DataManager._instance != null) Destroy(DataManager._instance.gameObject);
		if(Global.instanse != null) Destroy(Global.instanse.gameObject);
		if(instanse != null) Destroy(instanse.gameObject);
		Application.LoadLevelAsync("Load");
	}
}
