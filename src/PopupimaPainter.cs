/*
 * Runs the popup for the painter random item, with a paid mode and a free mode. Start loads two
 * textures and sets the language. In free mode it removes the buy button and turns the close
 * button into a free trial that applies the paint with no payment. BtnBuy sends useitem.php, and
 * on COMMAND_END its callback charges gems, applies the paint and closes the popup. Each button
 * path clears GameManager.bShowRandomItem, and OnDestroy unloads the textures and resets _free.
 */
using UnityEngine;
using System.Collections;

public class PopupimaPainter : PopupBase
{
    /// <summary>
    /// Static flag set before the popup opens. Start reads it, and OnDestroy resets it so the next
    /// popup defaults to paid.
    /// </summary>
    public static bool _free = false;
    public UILabel  _title;
    public UISprite _event;
    public UISysFontLabel _description;
    public UILabel _price;
    public UISprite _btnBackground;
    public UISlicedSprite _btnBg;
    public UITexture[] _textureList;
    private Texture _texture1;
    private Texture _texture2;
    public UIButtonPoko _closeButton;
    public UIButtonPoko _buyButton;
    
    void Start()
    {
        _texture1 = (Texture)Resources.Load("Texture/Public/light");
        _texture2 = (Texture)Resources.Load("Texture/ImaPainter/painterRabbit");
        _textureList[0].mainTexture = _texture1;
        _textureList[1].mainTexture = _texture2;
        if (Global.systemLanguage == SystemLanguage.Japanese)
        {
            _btnBackground.spriteName = "close_j";
            _btnBackground.MakePixelPerfect();  
        }
        transform.localPosition = new Vector3(0.0f,0.0f,600.0f);
        // Free mode centres the close button at x 0, sends it to BtnFree, and removes the buy
        // button and the event badge.
        if(_free)
        {
            Destroy(_buyButton.gameObject);
            if (Global.systemLanguage == SystemLanguage.Japanese)
            {
                _btnBackground.spriteName = "freetrial_j";
                _btnBackground.MakePixelPerfect();
            }
            else
            {
                _btnBackground.spriteName = "freetrial_e";
                _btnBackground.MakePixelPerfect();
            }
            _btnBg.spriteName = "nemo2";
           
            
            _closeButton.transform.localPosition = new Vector3(0,_closeButton.transform.localPosition.y,_closeButton.transform.localPosition.z);
            _closeButton.functionName = "BtnFree";
            Destroy(_event.gameObject);
        }
        else if(Global._randomItemCost >= 5)
        {
            Destroy(_event.gameObject);
        }
		
		PopupBaseStart(true);
		_price.text = Global._randomItemCost.ToString();   
		_description.Text = Global.instanse.GetString(EString.eRandomItem_IamPainter);
    }
    void OnDestroy()
    {
        TopUIManager.instance.HideAll();
        // Unloads the textures Start loaded. The null checks cover a popup destroyed before Start
        // ran.
        if(_texture1 != null)
        {
            Resources.UnloadAsset(_texture1);
        }
        if(_texture2 != null)
        {
            Resources.UnloadAsset(_texture2);
        }
        _free = false;
    }
    void BtnFree()
    {
        GameManager.bShowRandomItem = false;
        BlockManager.instanse.UseItemPaint();
        PopupBaseDestroy(false);
    }
    
    void BtnBuy()
    {
        if (Global._gemCount >= Global._randomItemCost)
        {
            string post = string.Empty;
            // Cost goes before the platform code, the reverse of addslot; cost 5 on a non-iPhone
            // device sends ",5,J1".
            post += "," + Global._randomItemCost;
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                post += ",J0";
            }
            else
            {
                post += ",J1";
            }
            CommandManager.instanse.AddCommend("useitem.php", post, new CommandDelegate(CommandDelegate_UseItem), true);

        }
        else
        {
            TopUIManager.instance.OpenGemEmpty();
        }

    }

    private IEnumerator CommandDelegate_UseItem(int in_result, string in_data)
    {
        if (in_result == (int)Result.COMMAND_END)
        {
            // サーバーで終了したコマンドの結果処理
            GameManager.bShowRandomItem = false;

            // Gems are charged here only after the server succeeds; on any other result the popup
            // stays open with nothing charged.
            Global._gemCount -= Global._randomItemCost;
            BlockManager.instanse.UseItemPaint();
            PopupBaseDestroy(false);
        }
        yield return null;
    }  
    void BtnClose()
    {
        GameManager.bShowRandomItem = false;
        PopupBaseDestroy(false);
    
    }
	
}
