/*
 * Manages the lobby menu and publishes itself through the static _instance while it is alive.
 * Start hides every TopUIManager view and polls each frame until DataManager reports its info
 * loaded. Only then does it play the attached audio, and only when BGM is enabled. The Btn methods
 * are button handlers that open TopUIManager windows or set _isRankViewRotation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class M_UIManager : MonoBehaviour
{
    public static M_UIManager _instance = null;
    public UIRoot _root;
    
    /// <summary>
    /// Kept out of serialization, so the flag always starts false and is set only by BtnClose.
    /// </summary>
    [System.NonSerialized]
    public bool _isRankViewRotation;

    void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        // Clears the singleton so nothing keeps reaching a destroyed manager.
        _instance = null;
    }

    IEnumerator Start()
    {
        
        TopUIManager.instance.ShowAll(false);

        // データマネージャー準備ができるまで待機
        while(DataManager._instance._isDataManagerInfoLoaded == false)
        {
            yield return null;
        }
        
        if(Global.instanse._soundBgm)
        {
            audio.Play();
        }
        yield return null;
    }

    // Update is called once per frame
    void Update ()
    {
	
	}

    void BtnOption()
    {
        TopUIManager.instance.OpenOptionWindow();
    }

    void BtnPowerUp()
    {

    }

    void BtnCloverShop()
    {
        TopUIManager.instance.OpenCloverShopWindow();
    }

    void BtnClose()
    {
        _isRankViewRotation = true;
    }

    void BtnStart()
    {
        // Starts the coroutine by its string name, so renaming StartClick means changing this
        // string too.
        StartCoroutine("StartClick");
    }

    /// <summary>
    /// As the lobby's start button: the item shop with a clover left, else the clover-empty box.
    /// </summary>
    IEnumerator StartClick()
    {
        if (Global._cloverCount > 0)
        {
            TopUIManager.instance.OpenItemShopWindow();
        }
        else
        {
            TopUIManager.instance.OpenCloverEmpty();
        }
        yield return null;
    }

}
