/*
 * A result item whose rotation tween also scrolls the result window. Each frame, Update takes how
 * far _tweenRot's factor has advanced and moves _window._dragPanel by that amount times _move
 * along -x, so a full 0-to-1 run scrolls _move units in total. If _score is positive, Start
 * schedules ShowScore 0.4 seconds after the tween's delay. ShowScore adds the score to the window
 * and spawns a rising ScoreText label above the item.
 */
using JsonFx.Json;
using System;
using UnityEngine;

#pragma warning disable 219
#pragma warning disable 162
#pragma warning disable 168
#pragma warning disable 164

public class ItemBoss : UnityEngine.MonoBehaviour
{
        public UITexture _spriteBoss;

        public UISprite _spriteNew;

        public TweenRotation _tweenRot;

        public TweenPosition _tweenPos;

        [System.NonSerialized]
        public PopupResult _window;

        [System.NonSerialized]
        public float _move;

        private float mFactor;

        [System.NonSerialized]
        public int _score;

        public ItemBoss()
        {
        }

        private void Start()
        {
                if ((_score) > (0))
                {
                        Invoke("ShowScore", ((_tweenRot.delay) + (0.4f)));
                }
        }

        private void Update()
        {
                // Example: the factor goes from 0.25 to 0.4 with _move at 200. The delta is 0.15,
                // so the panel moves 30 units left. mFactor starts at 0, and a frame with no
                // change skips the move.
                float delta = (_tweenRot.mFactor) - (mFactor);

                mFactor = _tweenRot.mFactor;
                if ((delta) != (0f))
                {
                        _window._dragPanel.MoveRelative((((UnityEngine.Vector3.left) * (delta)) * (_move)));
                }
        }

        private void ShowScore()
        {
                _window.AddScore(_score);
                // The ScoreText prefab must carry a UILabel, a TweenPosition and a TweenColor,
                // because all three are read below without checks.
                UnityEngine.GameObject prefab = (UnityEngine.Resources.Load("Prefab/ScoreText")) as UnityEngine.GameObject;

                UnityEngine.GameObject scoreText = NGUITools.AddChild(_window.gameObject, prefab);

                scoreText.transform.localScale = ((UnityEngine.Vector3.one) * (60f));

                UILabel label = scoreText.GetComponent<UILabel>();

                label.text = _score.ToString();
                TweenPosition scoreTweenPosition = scoreText.GetComponent<TweenPosition>();

                scoreTweenPosition.delay = 0f;

                // The start point adds the local positions of this item, its parent and its
                // grandparent, then offsets by 40 up and -30 in z. The label then rises 60 units,
                // and both tweens have their delay set to 0.
                scoreTweenPosition.from = ((((transform.parent.parent.localPosition) + (transform.parent.localPosition)) + (transform.localPosition)) + (new UnityEngine.Vector3(0f, 40f, -30f)));

                scoreTweenPosition.to = ((scoreTweenPosition.from) + ((UnityEngine.Vector3.up) * (60f)));
                TweenColor scoreTweenColor = scoreText.GetComponent<TweenColor>();

                scoreTweenColor.delay = 0f;
        }
}
