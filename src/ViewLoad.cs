using System.Collections;
using UnityEngine;

public class ViewLoad : MonoBehaviour
{
	public UILabel textLoading;

	public GameObject btnStart;

	public UITexture _title;

	public UITexture _texRabbit;

	public UITexture _texSheep;

	public UITexture _ttCopyRight;

	public UITexture _ttHightLight;

	public UITexture _btnStart;

	private Texture _textureRabbit;

	private Texture _textureSheep;

	private Texture _textureTitle;

	private Texture _textureCopyright;

	private Texture _textureHightLight;

	private Texture _textureStartButton;

	/// <summary>
	/// Set only by BtnStart; Start polls it each frame to leave the wait for the start button.
	/// </summary>
	private bool _startBtn;

	/// <summary>
	/// Static and never set here; when false, Start skips showing the button and the wait.
	/// </summary>
	public static bool _buttonStart;

	private void Awake()
	{
		CameraFade.StartAlphaFade(Color.black, true, 1.5f, 0f);

		// Stays hidden until the sound in Start has finished, and is shown only when _buttonStart
		// is true.
		btnStart.SetActiveRecursively(false);
	}

	private void BtnStart()
	{
		_startBtn = true;
	}

	private IEnumerator Start()
	{
		ViewRank.firstRank = true;

		_textureCopyright = (Texture)Resources.Load("Texture/Load/cp");
		_ttCopyRight.mainTexture = _textureCopyright;
		_ttCopyRight.MakePixelPerfect();

		_textureHightLight = (Texture)Resources.Load("Texture/Load/ani");
		_ttHightLight.mainTexture = _textureHightLight;

		_textureRabbit = (Resources.Load("Texture/Load/Summer/rabbit") as Texture);
		_textureSheep = (Resources.Load("Texture/Load/Summer/sheep") as Texture);
		_texRabbit.mainTexture = _textureRabbit;
		_texSheep.mainTexture = _textureSheep;

		_title.material = null;
		_btnStart.material = null;



		// 言語
		if (Global.systemLanguage == SystemLanguage.Japanese)
		{
			_textureStartButton = (Texture)Resources.Load("Texture/Load/btnLoadStart_J");
			_textureTitle = (Texture)Resources.Load("Texture/Load/title_j");
		}
		else
		{
			_textureTitle = (Texture)Resources.Load("Texture/Load/title_e");
			_textureStartButton = (Texture)Resources.Load("Texture/Load/btnLoadStart_e");
		}

		_title.mainTexture = _textureTitle;
		_btnStart.mainTexture = _textureStartButton;
		_title.MakePixelPerfect();
		_btnStart.MakePixelPerfect();

		yield return null;
		yield return null;
		yield return new WaitForSeconds(0.35f);

		if (!Global.instanse._soundEffect)
		{
			// The clip still plays at zero volume, so the wait below still lasts the clip's
			// length.
			audio.volume = 0f;
		}
		audio.Play();

		while (true)
		{
			if (!audio.isPlaying)
			{
				break;
			}

			yield return null;
		}

		yield return new WaitForSeconds(0.5f);

		// Startボタンあったら
		if (_buttonStart)
		{
			btnStart.SetActiveRecursively(true);

			// 開始ボタンの反応待ち
			while (true)
			{
				if (_startBtn)
				{
					break;
				}

				yield return null;
			}

			yield return new WaitForSeconds(0.5f);
			btnStart.SetActiveRecursively(false);
		}


		// Counts only the data wait and the scene load, not the sound or the button wait.
		float takeTime = 0f;

		DataManager._state = DataLoadState.eHSPLogin;

		while (true)
		{
			// データマネージャーの初期化が終わったら
			if (DataManager._instance != null && DataManager._instance._isDataManagerInfoLoaded)
			{
				break;
			}

			takeTime += Global._deltaTime;
			yield return null;
		}

		yield return null;
		System.GC.Collect();
		yield return null;

		AsyncOperation async = null;
		// Level 1 with zero experience goes to Prologue; anything else goes to Menu.
		if(1==Global._level && 0 == Global._userExp)//チュートリアル
		{
			async = Application.LoadLevelAsync("Prologue");
		}
		else//メニュー	
		{
			async = Application.LoadLevelAsync("Menu");
		}

		// 読み込みが終わるまで待つ
		while (!async.isDone)
		{
			takeTime += Global._deltaTime;
			yield return null;
		}

		// Keeps the counted time at least 2.5 s: after 1.0 s it waits 1.5 s more, after 3.0 s it
		// waits none.
		if (takeTime < 2.5f)
		{
			yield return new WaitForSeconds(2.5f - takeTime);
		}

		CameraFade.StartAlphaFade(Color.black, true, 1.5f, 0f);
	}

	private void Update()
	{
		if (DataManager._state == DataLoadState.eNone)
		{
			textLoading.text = string.Empty;
			return;
		}

		string str = string.Empty;

		if (DataManager._state == DataLoadState.eHSPLogin)
		{
			str = "INITIALIZING";
		}
		else if (DataManager._state == DataLoadState.eUpdataData)
		{
			str = "UPDATING";
		}
		else if (DataManager._state == DataLoadState.eHSPFriendsData)
		{
			str = "LOADING FRIENDS";
		}
		else if (DataManager._state == DataLoadState.eHSPScoreData)
		{
			str = "LOADING RANKINGS";
		}
		else
		{
			// Any state not named above, other than eNone, shows this text.
			str = "LOADING USERINFO";
		}

		// PingPong moves between 0 and 3 as time passes, giving 0 to 3 dots that rise and fall; at
		// Time.time 0.3 the value is 1.5, which rounds to 2 dots.
		int dotCount = Mathf.RoundToInt(Mathf.PingPong(Time.time * 5f, 3f));
		
		for (int i = 0; i < dotCount; i++)
		{
			str += '.';
		}

		textLoading.text = str;
	}

	private void ObjAniEnd()
	{
	}

	private void EndAnimation()
	{
	}

	private void OnDestroy()
	{
		Resources.UnloadAsset(_textureStartButton);
		Resources.UnloadAsset(_textureRabbit);
		Resources.UnloadAsset(_textureSheep);
		Resources.UnloadAsset(_textureTitle);
		Resources.UnloadAsset(_textureCopyright);
		Resources.UnloadAsset(_textureHightLight);
	}
}
