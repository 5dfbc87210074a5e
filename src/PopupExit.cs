using UnityEngine;

/// <summary>
/// Quit confirmation (Prefab/UIRootExit) that Global opens with the Back key outside a round. Yes
/// quits the application, close goes back to the game.
/// </summary>
public class PopupExit : PopupBase {

	// open now: Global opens no second one
	public static bool _show = false;

	public UISysFontLabel _text;

	GameObject _root;	// the object Global instantiated (Prefab/UIRootExit), this one or its root

	void Awake()
	{
		_show = true;
		_root = transform.root.gameObject;
		base.Awake();
	}

	void Start()
	{
		_text.Text = Global.instanse.GetString(EString.eMessageBox_Exit);
		PopupBaseStart();
	}

	void OnDestroy()
	{
		_show = false;
	}

	void ActionLoad()
	{
	}

	void BtnYes()
	{
		Application.Quit();
	}

	void BtnClose()
	{
		PopupBaseDestroy();
	}

	/// <summary>
	/// The window came with a root of its own (it opens in the title scene too), so it closes
	/// that root instead of going through TopUIManager.
	/// </summary>
	void ActionDestroy()
	{
		if(PopupBase.sDepthCount > 0)
			PopupBase.sDepthCount--;
		Destroy(_root);
	}
}
