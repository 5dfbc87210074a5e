/*
 * Animates one reward icon flying across the result popup and applies its effect when it arrives.
 * Start picks the path, texture and sound from _type. Cherry and exp icons add _count to their
 * totals in End and then destroy themselves. A clover icon spends one clover, queues the start
 * command, and then waits in a loop. The loop ends only when End has set arriveClover and
 * CommandDelegate_GameStart has set sendClover, and at that point the Game scene loads. _type,
 * _count, _startPos and _targetPos are NonSerialized, so they must be set by code before Start
 * runs.
 */
using JsonFx.Json;
using System;
using System.Collections;
using UnityEngine;

#pragma warning disable 219
#pragma warning disable 162
#pragma warning disable 168
#pragma warning disable 164

public class FlyItem : UnityEngine.MonoBehaviour
{
        /// <summary>
        /// Selects the path, texture, sound and arrival effect. A value outside these three skips
        /// the per-type setup, but the tween still restarts.
        /// </summary>
        public enum FlyItemType
        {
                eCherry = 0,
                eExp = 1,
                eClover = 2
        }

        public UnityEngine.Texture _textureCherry;

        public UnityEngine.Texture _textureExp;

        public UnityEngine.Texture _textureClover;

        [System.NonSerialized]
        public FlyItem.FlyItemType _type;

        [System.NonSerialized]
        public int _count;

        public UnityEngine.AudioClip _audio;

        private TweenColor tweenColor;

        private TweenPosition tweenPosition;

        private TweenScale tweenScale;

        private UITexture sprite;

        [System.NonSerialized]
        public UnityEngine.Transform _startPos;

        [System.NonSerialized]
        public UnityEngine.Transform _targetPos;

        /// <summary>
        /// The clover flow needs both flags. End sets arriveClover when the icon lands, and the
        /// start command's success callback sets sendClover.
        /// </summary>
        private bool arriveClover;

        private bool sendClover;

        public FlyItem()
        {
        }

        /// <summary>
        /// Caches components from the same GameObject. Start and EndMove use them directly, so the
        /// prefab must carry a TweenColor, TweenPosition, TweenScale and UITexture.
        /// </summary>
        private void Awake()
        {
                tweenColor = GetComponent<TweenColor>();

                tweenPosition = GetComponent<TweenPosition>();

                tweenScale = GetComponent<TweenScale>();

                sprite = GetComponent<UITexture>();
        }

        private System.Collections.IEnumerator Start()
        {
                if (_type == FlyItem.FlyItemType.eCherry)
                {
                        tweenPosition.from = new UnityEngine.Vector3(-200f, -687f, -100f);

                        tweenPosition.to = new UnityEngine.Vector3(-68f, 1f, -100f);

                        sprite.mainTexture = _textureCherry;

                        Global.AudioPlay(_audio);
                }
                else if (_type == FlyItem.FlyItemType.eExp)
                {
                        tweenPosition.from = new UnityEngine.Vector3(-182f, -630f, -100f);

                        tweenPosition.to = new UnityEngine.Vector3(144f, 1f, -100f);

                        sprite.mainTexture = _textureExp;

                        Global.AudioPlay(_audio);
                }
                else if (_type == FlyItem.FlyItemType.eClover)
                {
                        // The transform itself converts the two anchors' world positions into
                        // local coordinates. Placing it at _targetPos gives the end point. Placing
                        // it at _startPos gives the start point and leaves the icon there. Both
                        // points are shifted 100 units toward -z.
                        transform.position = _targetPos.position;

                        tweenPosition.to = (transform.localPosition) + (UnityEngine.Vector3.back * 100f);

                        transform.position = _startPos.position;

                        tweenPosition.from = (transform.localPosition) + (UnityEngine.Vector3.back * 100f);

                        // Spends one clover. The reload timer starts only when this leaves exactly
                        // 4. For example, going from 5 to 4 sets _cloverTimer to the current time
                        // plus cloverReloadDelta, while going from 3 to 2 leaves it as it was.
                        Global._cloverCount = ((Global._cloverCount) - (1));

                        if ((Global._cloverCount) == 4)
                        {
                                Global._cloverTimer = ((Global.GetTime()) + (Global.cloverReloadDelta));
                        }

                        Global.AudioPlay(_audio);

                        sprite.mainTexture = _textureClover;
                }

                // Reset before Play(true) makes the tween run from the new from value instead of
                // continuing an earlier run.
                tweenPosition.Reset();

                tweenPosition.Play(true);

                sprite.MakePixelPerfect();

                if (_type == FlyItem.FlyItemType.eClover)
                {
                        // Input stays locked until the clover has arrived and the start command
                        // has succeeded. If the command fails, the callback unlocks input and
                        // ends this icon, and no round starts.
                        UICamera.LockInput();
                        // Builds a comma-separated payload, with each field prefixed by a comma.
                        // For example, with coins 100, points 0, a clover count of 4, free items
                        // at indexes 0 and 2, and a paid item at index 1, the result is
                        // ",100,0,2,1|3,2".
                        string data = string.Empty;

                        data = data + "," + Global._itemCoin;
                        data = data + "," + Global._itemFPoint;

                        if ((Global._cloverCount) == 4)
                        {
                                // The flag is 2 under the same condition that started the reload
                                // timer above; otherwise it is 0.
                                data = data + ",2";
                        }
                        else
                        {
                                data = data + ",0";
                        }

                        {
                                // For each flagged free item, the stock in Global._freeItem is
                                // decremented at send time, and its 1-based index is appended.
                                // Indexes are joined by '|'.
                                bool first = true;
                                int index = 0;
                                while (index < Global._freeItemUseTemp.Length)
                                {
                                        if (Global._freeItemUseTemp[index])
                                        {
                                                --Global._freeItem[index];

                                                if (first)
                                                {
                                                        first = false;

                                                        data = data + "," + (index + 1).ToString();
                                                }
                                                else
                                                {
                                                        data = data + "|" + (index + 1).ToString();
                                                }
                                        }

                                        ++index;
                                }

                                // With no free items, an empty field keeps the paid-item list in
                                // its position. The paid block below has no such filler, so with
                                // no paid items the string simply ends.
                                if (first)
                                {
                                        data = data + ",";
                                }
                        }

                        {
                                bool first = true;
                                int index = 0;
                                while (index < Global._ItemUseTemp.Length)
                                {
                                        if (Global._ItemUseTemp[index])
                                        {
                                                if (first)
                                                {
                                                        first = false;

                                                        data = data + "," + (index + 1).ToString();
                                                }
                                                else
                                                {
                                                        data = data + "|" + (index + 1).ToString();
                                                }
                                        }

                                        ++index;
                                }
                        }

                        // The reply goes to CommandDelegate_GameStart. On failure that callback
                        // destroys this GameObject, which also stops this coroutine, so the loop
                        // below never finishes.
                        CommandManager.instanse.AddCommend("startgame_.php", data, CommandDelegate_GameStart, true);
                        // Polls once per frame. Once both flags are set, it waits one more frame
                        // and then unlocks input, loads the Game scene and destroys the icon.
                        // Destroy takes effect at the end of the frame, so HideAll still runs and
                        // the coroutine stops before the next pass.
                        while (true)
                        {
                                if ((arriveClover) && (sendClover))
                                {
                                        yield return null;

                                        UICamera.UnlockInput();

                                        Global.LoadingScene("Game");

                                        UnityEngine.Object.Destroy(gameObject);

                                        TopUIManager.instance.HideAll();
                                }

                                yield return null;
                        }
                }

                // Cherry and exp icons finish here. Their totals are applied later, in End.
                yield return null;
        }

        private System.Collections.IEnumerator CommandDelegate_GameStart(int in_result, string in_data)
        {
                // The event values are reset to 1, 1 and false before the response is read. A
                // failed call, or a response without events, therefore leaves these defaults in
                // place.
                Global._gameEventCherry = 1f;

                Global._gameEventEx = 1f;

                Global._gameEventBlueberry = false;

                if ((in_result) == (1))
                {
                        Global._gameStartEvent = JsonFx.Json.JsonReader.Deserialize<Protocol_Start>(in_data);
                        // etype 1 sets the cherry value, 2 sets the exp value, and 3 turns
                        // blueberry on. Other types are ignored, and a repeated type keeps the
                        // last value.
                        foreach (Protocol_StartEvent startEvent in Global._gameStartEvent.type)
                        {
                                if ((startEvent.etype) == (1))
                                {
                                        Global._gameEventCherry = startEvent.evalue;
                                }
                                else if ((startEvent.etype) == (2))
                                {
                                        Global._gameEventEx = startEvent.evalue;
                                }
                                else if ((startEvent.etype) == (3))
                                {
                                        Global._gameEventBlueberry = true;
                                }
                        }

                        sendClover = true;
                }
                else
                {
                        UICamera.UnlockInput();

                        UnityEngine.Object.Destroy(gameObject);
                }

                yield return null;
        }

        /// <summary>
        /// Starts the fade and grows the icon to 1.5 times its current scale. For example, a
        /// pixel-perfect 64×64 icon tweens to 96×96.
        /// </summary>
        private void EndMove()
        {
                tweenColor.Reset();

                tweenColor.Play(true);

                tweenScale.from = transform.localScale;

                tweenScale.to = (tweenScale.from) * (1.5f);

                tweenScale.Reset();

                tweenScale.Play(true);
        }

        /// <summary>
        /// Applies the icon's reward. Cherry and exp destroy the icon here, while a clover only
        /// sets arriveClover and leaves the destroy to Start's loop.
        /// </summary>
        private void End()
        {
                if (_type == FlyItem.FlyItemType.eCherry)
                {
                        Global._allCherryCount = ((Global._allCherryCount) + (_count));

                        PopupResult.instanse.arriveCherry = true;

                        UnityEngine.Object.Destroy(gameObject);
                }
                else if (_type == FlyItem.FlyItemType.eExp)
                {
                        Global._userExp = ((Global._userExp) + (_count));
                        // A single threshold check against GetExData(). For example, exp 90 plus
                        // 30 with a threshold of 100 gives 120, which sets exp to 0 and raises the
                        // level by one; the 20 above the threshold is not kept.
                        if ((Global._userExp) >= (Global.instanse.GetExData()))
                        {
                                Global._userExp = 0;

                                Global._level = ((Global._level) + (1));
                        }

                        PopupResult.instanse.arriveExp = true;

                        UnityEngine.Object.Destroy(gameObject);
                }
                else if (_type == FlyItem.FlyItemType.eClover)
                {
                        arriveClover = true;
                }
        }

        private void Update()
        {
        }
}
