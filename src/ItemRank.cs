/*
 * One row of the ranking list: either the player's own row (myRank) or another member's. Start
 * builds it in stages with short random waits. It handles the clover button, removes comment UI
 * when Global._rankComment is off, fills in the name and comment, sets the best-animal icon, and
 * loads the photo. For other members, Reflesh turns the saved clover time into a send button or a
 * countdown button. BtnClover, PopupSendClover and CommandDelegate_Sendclover then send a clover
 * and store a one-hour cooldown. Update ticks and fades the countdown, re-runs Reflesh when the
 * cooldown expires, and hides off-screen rows. OnSubmit saves the player's comment.
 */
using JsonFx.Json;
using System;
using System.Collections;
using UnityEngine;

#pragma warning disable 219
#pragma warning disable 414
#pragma warning disable 168
#pragma warning disable 164

public class ItemRank : UnityEngine.MonoBehaviour
{
        public UILabel textGrade;

        public UILabel textScore;

        public UITexture textureAnimal;

        public UISprite textureMedal;

        public UISysFontLabel textMessage;

        public bool myRank;

        [System.NonSerialized]
        public BlockType bestAnimal;

        public UITexture _photo;

        public UISysFontLabel _name;

        [System.NonSerialized]
        public string _userMessage;

        private UnityEngine.Texture _photoTexture;

        [System.NonSerialized]
        public string _mid;

        public UnityEngine.GameObject btnClover;

        public UILabel textTime;

        public UnityEngine.GameObject _commentIcon;

        public UIInputSysFont inputText;

        /// <summary>
        /// The Global.GetTime value at which the clover cooldown for this member ends, saved under
        /// "Clover_" plus the member number. A value of 0 means no cooldown is saved.
        /// </summary>
        [System.NonSerialized]
        public int _timer;

        [System.NonSerialized]
        public UserProfile _profile;

        private bool _showText;

        /// <summary>
        /// Set whenever the countdown button is shown, so that Update can call Reflesh again once
        /// Global.LeftTime(_timer) goes below 0.
        /// </summary>
        private bool needReflesh;

        private PopupMessage _popup;

        /// <summary>
        /// The last whole second of Time.time at which the countdown text was rebuilt. This limits
        /// updates to once per second.
        /// </summary>
        private int shownSecond;

        private float hideTimer;

        /// <summary>
        /// Seconds left before the countdown text hides. BtnTimer sets it to 5.5, and Update counts
        /// it down.
        /// </summary>
        private float textTimeTimer = -1f;

        public ItemRank()
        {
        }

        private System.Collections.IEnumerator Start()
        {
                // On another member's row, the countdown text starts hidden. If that row is the
                // player's own member entry, the clover button is destroyed. Reflesh and Update
                // skip that case by the same member-number test, so they never touch the destroyed
                // button.
                if (!(myRank))
                {
                        textTime.gameObject.SetActiveRecursively(false);
                        if ((_profile._memberNo) == (DataManager._instance._myProfile._memberNo))
                        {
                                UnityEngine.Object.Destroy(btnClover);
                        }
                        else
                        {
                                Reflesh();
                        }
                }
                else
                {
                        // The player's own row limits the comment input to 32 characters and sets
                        // its placeholder text.
                        inputText.maxChars = 32;

                        inputText.mDefaultText = Global.instanse.GetString(EString.eRanking_Comment);
                }

                // With comments disabled, the comment icon, the input and the message label are
                // destroyed. The own row's name and score move to fixed positions. The message
                // label is read later only when _rankComment is true.
                if (!(Global._rankComment))
                {
                        UnityEngine.Object.Destroy(_commentIcon);
                        if (((myRank) && ((inputText) != null)))
                        {
                                UnityEngine.Object.Destroy((inputText.gameObject));
                        }
                        if ((myRank))
                        {
                                _name.cachedTransform.localPosition = new UnityEngine.Vector3(-80f, 33.5f, -5f);

                                textScore.cachedTransform.localPosition = new UnityEngine.Vector3(-80f, 0f, 0f);
                        }
                        UnityEngine.Object.Destroy((textMessage.gameObject));
                }

                yield return new UnityEngine.WaitForSeconds(UnityEngine.Random.Range(0.2f, 0.3f));
                if (((_profile._displayName) != null) && (_profile._displayName.Length > 0))
                {
                        _name.Text = _profile._displayName;

                        // The name and message steps each add two frames of waiting after setting
                        // their label.
                        yield return null;

                        yield return null;
                }

                if (Global._rankComment)
                {
                        if (((myRank) && ((_userMessage) != null)) && (_userMessage.Length > 0))
                        {
                                inputText.text = _userMessage;
                        }

                        if (((_userMessage) != null) && (_userMessage.Length > 0))
                        {
                                textMessage.Text = _userMessage;

                                yield return null;

                                yield return null;
                        }

                        // If there is still no message, only the own row shows the comment prompt;
                        // other rows stay blank.
                        if (textMessage.Text.Length == 0)
                        {
                                if ((myRank))
                                {
                                        textMessage.Text = Global.instanse.GetString(EString.eRanking_Comment);
                                }
                        }
                }

                yield return new UnityEngine.WaitForSeconds(UnityEngine.Random.Range(0.4f, 0.5f));
                AnimalIconReflesh();

                yield return new UnityEngine.WaitForSeconds(UnityEngine.Random.Range(0.2f, 0.3f));
                System.Collections.IEnumerator loadImage = DataManager.WWW_LoadImage(_profile._photoURL);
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

        public void AnimalIconReflesh()
        {
                // The bounds are exclusive, so eAnimalStart, eAnimalNum and values outside the
                // range keep the prefab's icon. Otherwise the icon is loaded from AnimalIcon/ plus
                // the enum name.
                if (((int)(bestAnimal) > (int)BlockType.eAnimalStart) && ((int)(bestAnimal) < (int)BlockType.eAnimalNum))
                {
                        textureAnimal.material = null;

                        textureAnimal.mainTexture = ((UnityEngine.Resources.Load("AnimalIcon/" + ((bestAnimal).ToString()))) as UnityEngine.Texture);

                        textureAnimal.MakePixelPerfect();
                }
        }

        /// <summary>
        /// Reloads the saved cooldown and picks one of three states. A saved value of 0 shows the
        /// send button. A saved time already passed (LeftTime ≤ 0) shows the send button and
        /// deletes the key. Otherwise the button becomes the sent sprite wired to BtnTimer, and
        /// needReflesh is set.
        /// </summary>
        public void Reflesh()
        {
                if (!(myRank) && ((_profile._memberNo) != (DataManager._instance._myProfile._memberNo)))
                {
                        _timer = SaveManager.GetInt("Clover_" + ((_profile._memberNo)), 0);

                        // The button's first child's first child must carry a UISprite.
                        UISprite buttonSprite = ((btnClover.transform.GetChild(0).GetChild(0))).GetComponent<UISprite>();

                        if ((_timer) == 0)
                        {
                                btnClover.GetComponent<UIButtonPoko>().functionName = "BtnClover";

                                buttonSprite.spriteName = "btnClover";

                                buttonSprite.cachedTransform.localScale = new UnityEngine.Vector3(72f, 84f, 0f);

                                textTime.gameObject.SetActiveRecursively(false);
                        }
                        else if ((Global.LeftTime(_timer)) <= (0))
                        {
                                btnClover.GetComponent<UIButtonPoko>().functionName = "BtnClover";

                                buttonSprite.spriteName = "btnClover";

                                buttonSprite.cachedTransform.localScale = new UnityEngine.Vector3(72f, 84f, 0f);

                                SaveManager.DeleteKey("Clover_" + ((_profile._memberNo)));

                                textTime.gameObject.SetActiveRecursively(false);
                        }
                        else
                        {
                                needReflesh = true;
                                btnClover.GetComponent<UIButtonPoko>().functionName = "BtnTimer";

                                textTime.color = UnityEngine.Color.white;

                                buttonSprite.spriteName = "btnSended";

                                buttonSprite.cachedTransform.localScale = new UnityEngine.Vector3(73f, 64f, 0f);
                        }
                }
        }

        private void BtnProfile()
        {
                // The profile, timer and clover buttons do nothing until ViewRank.startWorkEnd is
                // set.
                if (!(ViewRank.startWorkEnd))
                {
                        return;
                }

                PopupProfile profilePopup = TopUIManager.instance.OpenPopupProfile().GetComponent<PopupProfile>();
                profilePopup._profile = _profile;
                Global.AudioPlayButton();
        }

        private void BtnTimer()
        {
                if (!(ViewRank.startWorkEnd))
                {
                        return;
                }
                // Each press toggles the countdown. Showing it gives the text 5.5 seconds of life,
                // and Update fades it out over the last 0.5 seconds.
                _showText = !(_showText);
                if ((_showText))
                {
                        textTimeTimer = 5.5f;

                        textTime.color = UnityEngine.Color.white;

                        textTime.gameObject.SetActiveRecursively(true);

                        textTime.text = GetTime();
                }
                else
                {
                        textTime.gameObject.SetActiveRecursively(false);
                }
        }

        private void BtnClover()
        {
                if (!(ViewRank.startWorkEnd))
                {
                        return;
                }

                // fpEnable selects the text variant here, and PopupSendClover uses it to choose
                // the command.
                if ((Global.fpEnable))
                {
                        _popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_CloverSendSuccess_vFP), BoxType.eImageText_OK, "Clover", false);
                }
                else
                {
                        _popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_CloverSendSuccess), BoxType.eImageText_OK, "Clover", false);
                }
                // As with invites, the popup stays open until the command callback calls
                // ActionEnd, and yes routes to PopupSendClover on this row.
                _popup._autoYesDestroy = false;

                _popup.receiveObj = gameObject;

                _popup.functionYes = "PopupSendClover";
        }

        private void PopupSendClover()
        {
                string data = string.Empty;

                // The payload is the target member number followed by a 0 field, for example
                // ",12345,0".
                data = data + "," + _profile._memberNo;

                data = data + ",0";
                if ((Global.fpEnable))
                {
                        CommandManager.instanse.AddCommend("sendclover.php", data, CommandDelegate_Sendclover, true);
                }
                else
                {
                        CommandManager.instanse.AddCommend("sendclover_.php", data, CommandDelegate_Sendclover, true);
                }
        }

        /// <summary>
        /// If in_result is not 1, only the popup closes. If sent is 0, the clover went out: the
        /// button switches to its sent state, and a cooldown ending 3600 seconds from now is saved.
        /// If sent is any other value, it is used as the start of the cooldown, so sent 1000 gives
        /// _timer 4600. The button is then reloaded and a failure message is shown.
        /// </summary>
        private System.Collections.IEnumerator CommandDelegate_Sendclover(int in_result, string in_data)
        {
                _popup.ActionEnd();
                if ((in_result) == (1))
                {
                        Protocol_CloverSend cloverSend = JsonFx.Json.JsonReader.Deserialize<Protocol_CloverSend>(in_data);
                        if ((cloverSend.sent) == (0))
                        {
                                UISprite buttonSprite = ((btnClover.transform.GetChild(0).GetChild(0))).GetComponent<UISprite>();

                                buttonSprite.spriteName = "btnSended";

                                buttonSprite.cachedTransform.localScale = new UnityEngine.Vector3(73f, 64f, 0f);

                                btnClover.GetComponent<UIButtonPoko>().functionName = "BtnTimer";

                                _timer = ((Global.GetTime()) + (3600));

                                SaveManager.SetInt("Clover_" + ((_profile._memberNo)), _timer);
                                // The app-link message is sent only when DataManager allows
                                // messaging this _mid. Its text and alt text substitute the
                                // player's display name for [0].
                                if ((DataManager._instance.CanSendMessage(_mid)))
                                {
                                        System.Collections.Generic.List<string> receiverMidList = new System.Collections.Generic.List<string>();

                                        receiverMidList.Add(_mid);
                                        EString messageKey = EString.eLineMessage_SendClover;
                                        if ((Global.fpEnable))
                                        {
                                                messageKey = EString.eLineMessage_SendClover_vFP;
                                        }

                                        string message = Global.instanse.GetString(messageKey);

                                        message = message.Replace("[0]", DataManager._instance._myProfile._displayName);

                                        string sub = Global.instanse.GetString(EString.eLineMessageSub_SendClover);

                                        string alt = Global.instanse.GetString(EString.eLineMessageAlt_SendClover);

                                        alt = alt.Replace("[0]", DataManager._instance._myProfile._displayName);

                                        HSPLine.SendAppLinkMessageWithMid(receiverMidList, message, string.Empty, sub, alt, string.Empty, string.Empty, string.Empty, null);
                                }

                                // Clearing _showText first makes the BtnTimer toggle show the
                                // countdown instead of hiding it.
                                _showText = false;
                                BtnTimer();
                        }
                        else
                        {
                                _timer = ((cloverSend.sent) + (3600));

                                SaveManager.SetInt("Clover_" + ((_profile._memberNo)), _timer);

                                Reflesh();

                                TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_CloverSendFail), BoxType.eAllText_OK, string.Empty, false);
                        }

                        // Points and clovers are taken from the reply in both sent branches.
                        Global._FPoint = cloverSend.fp;

                        Global.instanse.CloverSet(cloverSend.clover);
                }

                yield return null;
        }

        private void OnDestroy()
        {
                if ((_photoTexture) != null)
                {
                        // Destroys the downloaded texture immediately. allowDestroyingAssets is
                        // true, so the texture can be destroyed even if Unity treats it as an
                        // asset.
                        UnityEngine.Object.DestroyImmediate(_photoTexture, true);
                }
        }

        private void Update()
        {
                if (!(myRank) && ((_profile._memberNo) != (DataManager._instance._myProfile._memberNo)))
                {
                        // The text is rebuilt only when the whole-second value of Time.time
                        // changes.
                        if ((textTime.active) && ((_timer) != (0)))
                        {
                                int seconds = (int)UnityEngine.Time.time;
                                if ((seconds) != (shownSecond))
                                {
                                        shownSecond = seconds;

                                        textTime.text = GetTime();
                                }
                        }
                        if ((textTime.active))
                        {
                                textTimeTimer = ((textTimeTimer) - (UnityEngine.Time.deltaTime));
                                if ((textTimeTimer) <= (0f))
                                {
                                        _showText = false;

                                        textTime.gameObject.SetActiveRecursively(false);
                                }
                                else if ((textTimeTimer) <= (0.5f))
                                {
                                        // Alpha is twice the remaining time: 0.5 seconds left
                                        // gives full opacity, and 0.25 seconds gives half.
                                        textTime.color = new UnityEngine.Color(1f, 1f, 1f, (textTimeTimer) * (2f));
                                }
                        }
                        if (((needReflesh) && ((Global.LeftTime(_timer)) < (0))))
                        {
                                // Reflesh reloads the saved time. Once that time has passed it
                                // deletes the key, and a later call reads 0, which restores the
                                // send button.
                                Reflesh();
                        }
                }
                if ((transform.position.y) > (2f))
                {
                        hideTimer = ((hideTimer) + (UnityEngine.Time.deltaTime));
                        // The same off-screen rule as the other rows: more than 0.5 seconds beyond
                        // ±2 in world y, with the row newly added to ViewRank's _itemHideSet.
                        if ((hideTimer) > (0.5f) && ViewRank._instance._itemHideSet.Add(gameObject))
                        {
                                gameObject.SetActiveRecursively(false);
                        }
                }
                else if ((transform.position.y) < (-2f))
                {
                        hideTimer = ((hideTimer) + (UnityEngine.Time.deltaTime));
                        if ((hideTimer) > (0.5f) && ViewRank._instance._itemHideSet.Add(gameObject))
                        {
                                gameObject.SetActiveRecursively(false);
                        }
                }
                else
                {
                        hideTimer = 0f;
                }
        }

        private void OnSubmit(string in_text)
        {
                if ((in_text) != null)
                {
                        in_text = DataManager.ClipString(in_text, 0);
                        // Text that matches the current comment or the placeholder is ignored, so
                        // the comment is not reported again.
                        if ((!(string.Equals(in_text, DataManager._instance._myGameScore._comment))) && (!(string.Equals(in_text, inputText.mDefaultText))))
                        {
                                _userMessage = in_text;

                                DataManager._instance._myGameScore._comment = in_text;

                                inputText.text = in_text;

                                textMessage.Text = in_text;
                                // The player's second row in the ranking, when present, gets the
                                // same text.
                                if (ViewRank._instance._myDownRankItem != null)
                                {
                                        ViewRank._instance._myDownRankItem.textMessage.Text = in_text;
                                }

                                // Reports a score of 0d with the updated GameScore's extra data.
                                HSPRanking.ReportRankingScore(0d, 1, DataManager._instance._myGameScore.GetExdataInfo(), null);
                        }
                }
        }

        /// <summary>
        /// Formats the remaining seconds as two-digit minutes and seconds. For example, 125 seconds
        /// becomes "02:05".
        /// </summary>
        private string GetTime()
        {
                int leftTime = Global.LeftTime(_timer);
                string timeText = string.Format("{0:D2}", ((leftTime) / (60)));

                timeText = timeText + ":";

                timeText = timeText + string.Format("{0:D2}", ((leftTime) % (60)));
                return timeText;
        }
}
