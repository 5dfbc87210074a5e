/*
 * Runs a loading screen that survives scene changes. Start first loads the "Empty" scene, then the
 * scene named in Global._stageLoadingName, starts a black CameraFade alpha fade and destroys
 * itself. Awake keeps the tip anchor only for a non-bonus "Game" load, and Update animates the
 * label.
 */
using UnityEngine;
using System.Collections;

public class Loading : MonoBehaviour
{
    public UILabel _textLoad;
    public UIAnchor _uiAnchorTip;
    void Awake()
    {
        if (Global._stageLoadingName != "Game" || Global.instanse._bonusStage)
        {
            DestroyImmediate (_uiAnchorTip.gameObject);
        }
    }
   // Use this for initialization
   IEnumerator Start ()
    {
        DontDestroyOnLoad(gameObject);
        
        // Starts at 0.1 to count the first fixed wait. For "Game", the timer keeps the screen up
        // about 2.5 s before the stage load and 3 s overall. For example, an "Empty" load of 0.4 s
        // gives 0.5, so the coroutine waits 2.0 s more.
        float _timer = 0.1f;
        yield return new WaitForSeconds(0.1f);
        AsyncOperation async = Application.LoadLevelAsync("Empty");
        while (!async.isDone)
        {
            _timer += Global._deltaTime;
            yield return null;
        }
        yield return null;
        yield return null;
        if (Global._stageLoadingName == "Game" && _timer < 2.5f)
        {
            yield return new WaitForSeconds(2.5f - _timer);
            _timer = 2.5f;
        }
        async = Application.LoadLevelAsync(Global._stageLoadingName);
        while (!async.isDone)
        {
            _timer += Time.deltaTime;
            yield return null;
        }
        if (Global._stageLoadingName == "Game" && _timer < 3.0f)
        {
            yield return new WaitForSeconds(3.0f - _timer);
        }

        CameraFade.StartAlphaFade(Color.black, true, 1, 0);
        DestroyImmediate(gameObject);
    }
	
    void Update()
    {
        string _text = "LOADING";
        // PingPong keeps the value in 0 to 3, so the label shows zero to three dots. At Time.time
        // 0.26 the value is 1.3, which rounds to one dot.
        for(int i = Mathf.RoundToInt(Mathf.PingPong(Time.time * 5, 3));i > 0; --i)
        {
            _text += '.';
        }
        
        _textLoad.text = _text;
    }
}
