/*
 * Shows one notice entry with an optional image and a clickable URL area. Start loads the image
 * either from Resources, when the path contains "Texture/Notice/", or by download from the server
 * base. It adds a "J" suffix for Japanese, then sizes the click collider to the image. The URL
 * collider and BtnUrl both take their data from PopupNotice.instance._notice. OnDestroy releases
 * the texture in the way that matches where it came from.
 */
using UnityEngine;
using System.Collections;

public class NoticeItem : MonoBehaviour
{
    public BoxCollider _boxCollider;
    public UISysFontLabel _text; // 英数字が表示できるテキスト用
    public UISysFontLabel _text_;
    public UISysFontLabel _title;
    public UISysFontLabel _title_;
    public UITexture _image;
    public GameObject _urlObj;
    private Texture2D textureResource = null;
    private Texture2D textureWWW = null;
    [System.NonSerialized]
    public string imagePath;
    [System.NonSerialized]
    public string text;
    [System.NonSerialized]
    public bool titleImage;

    // Use this for initialization
    IEnumerator Start ()
    {
        if(imagePath != null)
        {
            _image.material = null;
            if(imagePath.Contains("Texture/Notice/") == true)
            {
                if(titleImage == false && Global.systemLanguage == SystemLanguage.Japanese)
                {
                    // Title images get no language variant; other resource images under Japanese
                    // load the path with "J" appended.
                    imagePath += "J";
                }
                textureResource = Resources.Load(imagePath) as Texture2D;
                _image.mainTexture = textureResource;
            }
            else
            {
                PopupNotice.instance._loading.gameObject.SetActiveRecursively(true);
                // Builds the download URL from the CDN base, or from the test server when
                // koreaTest is on. For example, "a/b" under Japanese becomes base + "a/bJ.png",
                // and base + "a/b.png" otherwise.
                string path = Global.cdnAddress + imagePath;
                if(Global.instanse.koreaTest == true)
                    path = Global.testDataServer + imagePath;
                if(Global.systemLanguage == SystemLanguage.Japanese)
                {
                    path += "J.png";
                }
                else
                {
                    path += ".png";
                }
                IEnumerator e = DataManager.WWW_LoadImage(path);
                // Drives the loader by hand while the loading indicator shows, then hides the
                // indicator even if no texture came back.
                while(e.MoveNext())
                    yield return e.Current;
                
                PopupNotice.instance._loading.gameObject.SetActiveRecursively(false);
                
                if(e.Current != null)
                {
                    textureWWW = e.Current as Texture2D;
                    _image.mainTexture = textureWWW;
                }
            }

            if(_image.mainTexture != null)
            {
                _image.MakePixelPerfect();
                // A centre at minus half the height makes the box span from y 0 down to the
                // image's full height. A 300-pixel image gives centre -150 and a size of 500 by
                // 300.
                _boxCollider.center = new Vector3(0, -(_image.mainTexture.height / 2.0f), -1);
                _boxCollider.size = new Vector3(500, _image.mainTexture.height, 1);
            }
        }

        // Sizes the URL hotspot only when the notice has a URL and a positive height; otherwise
        // its collider keeps its prefab size.
        if(_urlObj != null && PopupNotice.instance._notice != null && PopupNotice.instance._notice.url_height > 0 && PopupNotice.instance._notice.url != null)
        {
            BoxCollider coll = _urlObj.GetComponent<BoxCollider>();
            coll.size = new Vector3(PopupNotice.instance._notice.url_width, PopupNotice.instance._notice.url_height, 0);
            coll.center = new Vector3(PopupNotice.instance._notice.url_x, PopupNotice.instance._notice.url_y, -10);            
        }
    }


    void BtnUrl()
    {
        if(PopupNotice.instance._notice.url != null && PopupNotice.instance._notice.url.Length > 0)
        {
            HSPUiUri uri = HSPUiFactory.GetUiUri ("webview");
            if(Global.systemLanguage == SystemLanguage.Japanese)
            {
                uri.SetParameter("weburl", PopupNotice.instance._notice.urlJ);
            }
            else
            {
                uri.SetParameter("weburl", PopupNotice.instance._notice.url);
            }
            HSPUiLauncher.GetInstance().Launch(uri);
        }
    }

    /// <summary>
    /// Resource textures are unloaded and downloaded ones destroyed. With else-if, at most one of
    /// the two is released, and resource textures take precedence.
    /// </summary>
    void OnDestroy()
    {
        if(textureResource != null)
        {
            Resources.UnloadAsset(textureResource);
        }
        else if(textureWWW != null)
        {
              DestroyImmediate(textureWWW, true);
        }
    }

}
