/*
 * Celebrates a new best score and lets the player share it. Start sets the depth, localizes
 * labels, loads two frames for each of three animals, starts CoAnimal, spawns a particle prefab
 * and plays a sound. Sharing runs in order: BtnShare sends guests to the LINE login, and otherwise
 * opens a confirm box that calls PopupSendYes by name. PopupSendYes shows loading, registers the
 * timeline post with this object as callback and closes the box. OnLineTimelineActivityRegistered
 * reports the outcome and hides loading, and OnDestroy unloads the frame textures and clears
 * PopupResult's wait flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Best-score celebration with looping animal frames, a particle effect and timeline sharing.
/// </summary>
public class PopupNewBestRecord : PopupBase,HSPLine.HSPRegisterLineTimelineActivityCB
{
	public UITexture _sheep;
	public UITexture _mole;
	public UITexture _rabbit;
	public UISprite _close;
	public UISprite _share;
	public UISlicedSprite _btnShare;
	public UILabel _title;
	public UILabel _score;
	public AudioClip _audio;

	private Texture _ttSheep1;
	private Texture _ttSheep2;
	private Texture _ttMole1;
	private Texture _ttMole2;

	private Texture _ttrabbit1;
	private Texture _ttrabbit2;

	private GameObject particle;

	private PopupMessage _popup;

	void Start()
	{
		transform.localPosition = new Vector3(0,0,-100);
		PopupBaseStart(true);

		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_title.font = Global.instanse._titleFont_j;
			_title.text = "ニューベストスコア";
			_close.spriteName = "close_j";
			_share.spriteName = "share_j";
			_close.MakePixelPerfect();
			_share.MakePixelPerfect();
		}



		_ttSheep1 = Resources.Load("Texture/NewBestRecord/ltSheep1") as Texture;
		_ttSheep2 = Resources.Load("Texture/NewBestRecord/ltSheep2") as Texture;
		_ttMole1 = Resources.Load("Texture/NewBestRecord/ltMole1") as Texture;
		_ttMole2 = Resources.Load("Texture/NewBestRecord/ltMole2") as Texture;

		_ttrabbit1 = Resources.Load("Texture/Result/rabbitBest1") as Texture;
		_ttrabbit2 = Resources.Load("Texture/Result/rabbitBest2") as Texture;

		// Clearing the material makes each widget draw from the loaded texture.
		_sheep.material = null;
		// MakePixelPerfect is not called here, so frame 1 keeps the widget's existing size until
		// CoAnimal's first swap resizes it.
		_sheep.mainTexture = _ttSheep1;
		_mole.material = null;
		_mole.mainTexture = _ttMole1;
		_rabbit.material = null;
		_rabbit.mainTexture = _ttrabbit1;

		_score.text = string.Format("{0:N0}",Global._bestScore);

		StartCoroutine(CoAnimal());

		GameObject prefab = Resources.Load("Prefab/Particle") as GameObject;
        // The particle is spawned as a separate object, so BtnClose destroys it itself.
        particle = Instantiate(prefab) as GameObject;
        // Setting position uses world coordinates, so the particle's placement does not follow
        // this popup's transform.
        particle.transform.position = new Vector3(0, 2.5f, 2.4f);

		Global.AudioPlay(_audio);
	}

	IEnumerator CoAnimal()
	{
		// Endless frame swap: 0.5 s on frame 1, then 1.0 s on frame 2; it runs until this object
		// is destroyed.
		while (true)
		{
			yield return new WaitForSeconds(0.5f);
			_sheep.mainTexture = _ttSheep2;
			_mole.mainTexture = _ttMole2;
			_rabbit.mainTexture = _ttrabbit2;
			_sheep.MakePixelPerfect();
			_mole.MakePixelPerfect();
			_rabbit.MakePixelPerfect();

			yield return new WaitForSeconds(1.0f);
			_sheep.mainTexture = _ttSheep1;
			_mole.mainTexture = _ttMole1;
			_rabbit.mainTexture = _ttrabbit1;

			_sheep.MakePixelPerfect();
			_mole.MakePixelPerfect();
			_rabbit.MakePixelPerfect();
		}
	}


	public void OnLineTimelineActivityRegistered (HSPResult result)
	{
		if(result.IsSuccess())
		{
			TopUIManager.instance.OpenPopupMessage("INFO",Global.instanse.GetString(EString.eTimeLine_SendSuccess),BoxType.eImageText_OK,"Ok");
			// The collider disabled is on the sliced sprite's grandparent; with it off and both
			// sprites greyed to 0.8, a second share cannot be started.
			_btnShare.cachedTransform.parent.parent.collider.enabled = false;
			_share.color = new Color(0.8f,0.8f,0.8f);
			_btnShare.color = new Color(0.8f,0.8f,0.8f);
		}
		else
		{
			TopUIManager.instance.OpenPopupMessage("INFO",Global.instanse.GetString(EString.eTimeLine_SendFail),BoxType.eImageText_OK,"Error");
		}
		// Runs on both outcomes, closing the loading overlay that PopupSendYes opened.
		DataManager._instance.HideLoading();
	}

	private void BtnShare()
	{
		if(DataManager._instance._isGuestLogin)
		{
			TopUIManager.instance.OpenLoginLine();
		}
		else
		{
			_popup = TopUIManager.instance.OpenPopupMessage("INFO",Global.instanse.GetString(EString.eTimeLine_Send),BoxType.eImageText_OK,"Happy");
			// With auto-destroy off, the confirm box only freezes its buttons on Yes and stays
			// open until PopupSendYes calls ActionEnd.
			_popup._autoYesDestroy = false;
			_popup.receiveObj = gameObject;
			// Called through SendMessage with DontRequireReceiver, so this string must match the
			// method name; a mismatch is silently ignored.
			_popup.functionYes = "PopupSendYes";
		}
	}
	
	void PopupSendYes()
	{
		DataManager._instance.ShowLoading(1);
		
		List<long> receiverIds = new List<long>();
		Dictionary<string, string> templateParams = new Dictionary<string, string>();
		// The score is sent formatted with group separators, matching the on-screen label.
		templateParams.Add("object", string.Format("{0:N0}",Global._bestScore));
		// Unlike the monster share, the image is always the fixed Pokopang_101.png; passing this
		// routes the result to OnLineTimelineActivityRegistered.
		HSPLine.RegisterLineTimelineActivity(7000054L, receiverIds, templateParams, Global.instanse.GetString(EString.eLineTitle),Global.instanse.GetString(EString.eLineText),Global.instanse.GetString(EString.eLineSubText) ,string.Empty ,string.Empty ,string.Empty ,string.Empty,Global.timeLineAddress +"Pokopang_101.png",200,200, this);
		// The confirm box is closed right after the request is made, without waiting for the
		// callback.
		_popup.ActionEnd();
	}

	void OnDestroy()
	{
		// Each unload is guarded because Resources.Load yields null when an asset is missing.
		if(_ttSheep1 != null)Resources.UnloadAsset(_ttSheep1);
		if(_ttSheep2 != null)Resources.UnloadAsset(_ttSheep2);
		if(_ttMole1 != null)Resources.UnloadAsset(_ttMole1);
		if(_ttMole2 != null)Resources.UnloadAsset(_ttMole2);

		if(_ttrabbit1 != null)Resources.UnloadAsset(_ttrabbit1);
		if(_ttrabbit2 != null)Resources.UnloadAsset(_ttrabbit2);
		// The wait flag is cleared in OnDestroy, so it is released however the popup is removed.
		PopupResult.instanse._waitNewBestScorePopup = false;
	}
	
	private void BtnClose()
	{

		PopupBaseDestroy();

		if(particle != null)
		{
			Destroy(particle);
		}
	}

}
