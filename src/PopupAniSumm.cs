/*
 * Runs the animal summon popup. ActionLoad plays the sound and, 0.5 s later, posts either the
 * tutorial summon or the normal summon command. The command delegates write the result into
 * Global.instanse._animalLevelData, update _selectIndex and set receiveResult. EndNoise starts
 * CoCallAnimal, which waits for that flag, plays the lane and reveal animations, reports a new
 * best animal and shows OK. Closing the popup opens the detail window for the summoned animal, and
 * OnDestroy clears PopupUpgradeShop.freeSummon.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

public class PopupAniSumm : PopupBase
{
    public static PopupAniSumm _instance = null;
    public UILabel _title; // タイトル

    public UITexture _highLight; // ハイライト
    public UITexture _s1; // レーンの中央線１
    public UITexture _s2; // レーンの中央線２
    public UITexture _s3; // レーンの中央線３
    public UITexture _s4; // レーンの中央線４
    public UITexture _s;
    public GameObject _animalAnimation;
    public UITexture _animal;// 召喚された動物
    public UITexture _animal_;// 召喚された動物
    public GameObject _btnOk;
    public UISprite _btnText;

    [System.NonSerialized]
    public int _selectIndex; // 選択された動物のインデックス

    public AudioClip _audioEnd;
    private bool receiveResult = false; // 受信結果
	/// <summary>
	/// Stays -1 except on the tutorial path, which uses 0. The value is posted to the server and
	/// copied into the animal's _slot when the animal is first obtained.
	/// </summary>
	int _slot = -1; // 使用code

    void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        PopupUpgradeShop.freeSummon = false;
        PopupUpgradeShop._instance.RefleshEventSummon();
        if(PopupAnimalList._instance != null)
        {
            PopupAnimalList._instance.RefleshEventSummon();
        }
        _instance = null;
    }
	
	void Start ()
    {
        if(Global.systemLanguage == SystemLanguage.Japanese)
        {
            _title.font = Global.instanse._titleFont_j;
            _title.text = "召喚";
            _btnText.spriteName = "ok_j";
            _btnText.MakePixelPerfect();
        }
        _btnOk.SetActiveRecursively(false);
        _animalAnimation.SetActiveRecursively(false);
        PopupBaseStart(false);
        _s.transform.localScale = new Vector3(445, 260, -1);
	}

    void ActionLoad()
    {
        if(Global.instanse._soundEffect == true)
        {
            audio.Play();
        }
		_slot = -1;
		Invoke("SeverCommend", 0.5f);
    }

    void SeverCommend()
    {
		_slot = -1; // 使用code
        // An upgrade of 0 on the first animal selects the tutorial path, which posts only the
        // slot.
        if(Global.instanse._animalLevelData[0]._upgrade == 0)
        {
			_slot = 0; // 使用code
            //チュートリアルだった場合、召喚師匠を出す
            string post = string.Empty;
            post += "," + _slot;
            CommandManager.instanse.AddCommend("addanib101.php", post, new CommandDelegate(CommandDelegate_SummonsTu), true);
        }
        else
        {
            // 動物の召喚
            string post = string.Empty;
            post += "," + _slot;
            // For example, with a price of 300 the post is ",-1,300", while a free summon posts
            // ",-1,0".
            if(PopupUpgradeShop.freeSummon) post+=",0";
            else  post += ","  + Global._summonsPrice;
            CommandManager.instanse.AddCommend("getanib.php", post, new CommandDelegate(CommandDelegate_Summons), true);
        }
    }


    /// <summary>
    /// Takes the first animal in _animalLevelDataOrder with an upgrade above 0 as the best one. It
    /// reports the ranking score only when that type differs from the stored best and lies above
    /// eAnimalStart. It then refreshes the own rank row's icon if that row exists.
    /// </summary>
    public static void CommitBestAnimal()
    {
        BlockType bestType = BlockType.eNone;
        foreach(AnimalInfo animal in Global.instanse._animalLevelDataOrder)
        {
            if(animal._upgrade > 0)
            {
                bestType = animal._type;
                break;
            }
        }

        if(bestType != DataManager._instance._myGameScore._bestAnimal &&
           (int)bestType > (int)BlockType.eAnimalStart)
        {
            DataManager._instance._myGameScore._bestAnimal = bestType;
            //最高の動物更新
            HSPRanking.ReportRankingScore(0, 1, DataManager._instance._myGameScore.GetExdataInfo(), null);

            if(ViewRank._instance != null && ViewRank._instance._myUpRankItem != null)
            {
                ViewRank._instance._myUpRankItem.bestAnimal = bestType;
                ViewRank._instance._myUpRankItem.AnimalIconReflesh();
            }
        }

    }

    /// <summary>
    /// Marks the first animal as owned at upgrade 1 and refreshes the shop before releasing
    /// CoCallAnimal.
    /// </summary>
    IEnumerator CommandDelegate_SummonsTu(int in_result, string in_data)
    {
        if(in_result == (int)Result.COMMAND_END)
        {
            Global.instanse._animalLevelData[0]._upgrade = 1;
            Global.instanse._animalLevelData[0]._slot = _slot;
            PopupUpgradeShop._instance.RefleshAnimal();
            receiveResult = true;

            CommitBestAnimal();
        }
        yield return null;
    }
    IEnumerator CommandDelegate_Summons(int in_result, string in_data)
    {
        // When CheckJson returns true, the handler stops without touching any state, so
        // receiveResult is not set.
        if (CommandManager.CheckJson<Protocol_GetAnimal>(in_data)) {
            yield break;
        }

        if(in_result == (int)Result.COMMAND_END)
        {
            Protocol_GetAnimal receive = JsonReader.Deserialize<Protocol_GetAnimal>(in_data);
            // Matches the returned animal number against each entry's type. The slot is recorded
            // only when the upgrade is 1, and cherries are deducted only when the summon was not
            // free.
            for(int i = 0; i < Global.instanse._animalLevelData.Length;++i)
            {
                if((int)Global.instanse._animalLevelData[i]._type == receive.ano)// idがあっていたら
                {
                    Global.instanse._animalLevelData[i]._upgrade = receive.upg;
                    if(receive.upg == 1)
                    {
                        Global.instanse._animalLevelData[i]._slot = _slot;
                    }
                    _selectIndex = i;
                    break;
                }
            }
            receiveResult = true;
            if(!PopupUpgradeShop.freeSummon)Global._allCherryCount -= Global._summonsPrice;
        }
        yield return null;
    }

    IEnumerator CoCallAnimal()
    {
        /* 通信中 */
        while(true)
        {
            // Polls every frame until a command delegate sets receiveResult.
            if(receiveResult == true)
                break;
            yield return null;
        }
        /* レーンの移動 */
        Hashtable table = new Hashtable();
        table.Add("time", 0.7f);
        table.Add("position", new Vector3(-512, 0, -4));
        table.Add("islocal", true);
        table.Add("easetype", iTween.EaseType.easeInBack);
        // The four lane lines start one frame apart and reuse one Hashtable, with only the target
        // position changed between calls.
        iTween.MoveTo(_s1.gameObject, table);

        yield return null;
        table["position"] = new Vector3(512, 0, -6);

        iTween.MoveTo(_s2.gameObject, table);
        yield return null;
        table["position"] = new Vector3(-512, -150, -8);

        iTween.MoveTo(_s3.gameObject, table);
        yield return null;
        table["position"] = new Vector3(512, -150, -10);
        iTween.MoveTo(_s4.gameObject, table);
        
        if(Global.instanse._soundEffect == true)
        {
            audio.Stop();
        }
        yield return null;

        yield return new WaitForSeconds(0.4f);
        _animalAnimation.SetActiveRecursively(true);

        TweenScale tScale = _animalAnimation.GetComponent<TweenScale>();
        tScale.Reset();
        tScale.Play(true);

        _animal.material = null;
        _animal.mainTexture = Resources.Load("Texture/Animal/" + Global.instanse._animalLevelData[_selectIndex]._type.ToString()) as Texture;
        _animal.MakePixelPerfect();
        _animal.transform.localScale *= 1.6f;

        _animal_.material = null;
        _animal_.mainTexture = _animal.mainTexture;
        _animal_.transform.localScale = _animal.transform.localScale;

        // The animal sits at its scaled x offset. Its y is set so a sprite of scaled height h gets
        // -(130 - h/2); for example, h of 200 gives -30.
        _animalAnimation.transform.parent.localPosition = new Vector3(Global.instanse._animalLevelData[_selectIndex]._offsetX * 1.6f, -(130.0f - _animal.transform.localScale.y * 0.5f), 0);

        Global.AudioPlay(_audioEnd);

        TweenColor color = _animal.GetComponent<TweenColor>();
        color.Reset();
        color.Play(true);

        TweenColor color_ = _animal_.GetComponent<TweenColor>();
        color_.Reset();
        color_.Play(true);
        
        yield return new WaitForSeconds(0.1f);
        _animalAnimation.animation.Play();
        yield return new WaitForSeconds(0.2f);
        
        /* 背景の光 */
        _highLight.transform.localScale = Vector3.one * 400;
        _highLight.color = new Color(1.0f, 1.0f, 1.0f, 0.7f);


        CommitBestAnimal();
        

        yield return new WaitForSeconds(1.0f);
        // The lists refresh only after the reveal has played for about a second, then the OK
        // button appears.
        PopupUpgradeShop._instance.RefleshAnimal();
        if(PopupAnimalList._instance != null)
        {
            PopupAnimalList._instance.Reflesh();
        }
        _btnOk.SetActiveRecursively(true);
    }

    void EndNoise()
    {
        StartCoroutine(CoCallAnimal());
    }

    void BtnOk()
    {
        PopupBaseDestroy(false); // +ボタンを押すと消滅(falseはAlpha) 
    }

    /// <summary>
    /// Copies _selectIndex into PopupAnimalDetail before opening the window, so the detail view
    /// shows the summoned animal.
    /// </summary>
    void ActionDestroy()
    {
        base.ActionDestroy();
        PopupAnimalDetail._selectIndex = _selectIndex;
        TopUIManager.instance.OpenAnimalDetailWindow();
    }
	// Update is called once per frame
	void Update ()
    {
        // Spins the highlight about its z axis at 100 degrees per second.
        _highLight.transform.Rotate(Vector3.forward * Time.deltaTime * 100.0f);
	}
}
