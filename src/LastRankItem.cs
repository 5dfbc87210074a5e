/*
 * One row of the previous ranking list. Start fills it in over several frames: the name and
 * message when _userName and _userMessage are non-empty, the best-animal icon when bestAnimal lies
 * strictly between eAnimalStart and eAnimalNum, and then the photo downloaded from _url. Update
 * deactivates the row after it has stayed more than 2 units above or below centre in world y for
 * over 0.5 seconds, and registers it in PopupLastWeekRanking's _itemHideSet. OnDestroy frees the
 * downloaded texture.
 */
using JsonFx.Json;
using System;
using System.Collections;
using UnityEngine;

#pragma warning disable 219
#pragma warning disable 414
#pragma warning disable 168

public class LastRankItem : UnityEngine.MonoBehaviour
{
        public UITexture _rankMedal;

        public UILabel textGrade;

        public UILabel textScore;

        public UITexture textureAnimal;

        public UISprite textureMedal;

        public UISysFontLabel textMessage;

        public UISysFontLabel _name;

        public UITexture _photo;

        public bool myRank;

        [System.NonSerialized]
        public BlockType bestAnimal;

        private UnityEngine.Transform _transform;

        [System.NonSerialized]
        public string _url;

        [System.NonSerialized]
        public string _userName;

        [System.NonSerialized]
        public string _userMessage;

        private bool _loadData;

        private UnityEngine.Texture _photoTexture;

        private float hideTimer;

        private float shotStart = -1.8f;

        public LastRankItem()
        {
        }

        private System.Collections.IEnumerator Start()
        {
                yield return null;
                if (((_userName) != null) && (_userName.Length > 0))
                {
                        _name.Text = _userName;

                        yield return null;

                        yield return null;
                }

                if (((_userMessage) != null) && (_userMessage.Length > 0))
                {
                        textMessage.Text = _userMessage;

                        yield return null;

                        yield return null;
                }

                yield return null;
                if (((int)(bestAnimal) > (int)BlockType.eAnimalStart) && ((int)(bestAnimal) < (int)BlockType.eAnimalNum))
                {
                        textureAnimal.material = null;

                        textureAnimal.mainTexture = ((UnityEngine.Resources.Load("AnimalIcon/" + ((bestAnimal).ToString()))) as UnityEngine.Texture);

                        textureAnimal.MakePixelPerfect();
                }

                yield return null;
                System.Collections.IEnumerator loadImage = DataManager.WWW_LoadImage(_url);
                // Steps WWW_LoadImage's enumerator by hand. Its final Current is the result, and a
                // null result leaves the photo unchanged.
                while (loadImage.MoveNext())
                {
                        yield return loadImage.Current;
                }
                if ((loadImage.Current) != null)
                {
                        _photoTexture = (loadImage.Current) as UnityEngine.Texture;

                        _photo.material = null;

                        _photo.mainTexture = _photoTexture;

                        _photo.color = UnityEngine.Color.white;
                }
        }

        private void Update()
        {
                if ((transform.position.y) > (2f))
                {
                        hideTimer = ((hideTimer) + (UnityEngine.Time.deltaTime));
                        // The row is deactivated only when Add reports it was newly added to the
                        // set, which keeps each row in the set once.
                        if ((hideTimer) > (0.5f) && PopupLastWeekRanking.instance._itemHideSet.Add(gameObject))
                        {
                                gameObject.SetActiveRecursively(false);
                        }
                }
                else if ((transform.position.y) < (-2f))
                {
                        hideTimer = ((hideTimer) + (UnityEngine.Time.deltaTime));
                        if ((hideTimer) > (0.5f) && PopupLastWeekRanking.instance._itemHideSet.Add(gameObject))
                        {
                                gameObject.SetActiveRecursively(false);
                        }
                }
                else
                {
                        // Returning to within ±2 restarts the 0.5-second count.
                        hideTimer = 0f;
                }
        }

        private void OnDestroy()
        {
                if ((_photoTexture) != null)
                {
                        UnityEngine.Object.Destroy(_photoTexture);
                }
        }
}
