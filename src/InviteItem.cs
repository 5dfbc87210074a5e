/*
 * One row in the invite list. Start waits a random 1 to 1.2 seconds and then loads the photo from
 * _url. Update deactivates the row once it has stayed off-screen for more than half a second.
 * BtnInvite opens a confirmation popup whose yes action calls PopupSendClover, which queues the
 * addinvite command. CommandDelegate_Invite then grants cherries, sends an app-link message,
 * records the invite, may upgrade an animal, and removes the row from PopupInvite.
 */
using JsonFx.Json;
using System;
using System.Collections;
using UnityEngine;

#pragma warning disable 219
#pragma warning disable 414
#pragma warning disable 168
#pragma warning disable 164

public class InviteItem : UnityEngine.MonoBehaviour
{
        public UITexture _photo;

        public UISysFontLabel _nickName;

        public UILabel _contents;

        [System.NonSerialized]
        public string _url;

        [System.NonSerialized]
        public long _fsno;

        [System.NonSerialized]
        public string _mid;

        private UnityEngine.Texture _photoTexture;

        public UISprite _btnText;

        private float hideTimer;

        private PopupMessage _popup;

        public InviteItem()
        {
        }

        private void Awake()
        {
                // On a Japanese system, the button uses the inviteB_j sprite resized to its pixel
                // size; otherwise the prefab's sprite stays.
                if (Global.systemLanguage == UnityEngine.SystemLanguage.Japanese)
                {
                        _btnText.spriteName = "inviteB_j";

                        _btnText.MakePixelPerfect();
                }
        }

        private System.Collections.IEnumerator Start()
        {
                // The random delay means rows created together do not all start their image loads
                // in the same frame.
                yield return new UnityEngine.WaitForSeconds(UnityEngine.Random.Range(1f, 1.2f));
                System.Collections.IEnumerator loadImage = DataManager.WWW_LoadImage(_url);
                // Steps WWW_LoadImage's enumerator by hand and yields each step. Its final Current
                // is taken as the result, and a null result leaves the photo untouched.
                while (loadImage.MoveNext())
                {
                        yield return loadImage.Current;
                }
                if ((loadImage.Current) != null)
                {
                        // Kept so that OnDestroy can free the downloaded texture with the row.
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
                        // A row counts as off-screen when its world y is above 2 or below -2. It
                        // is deactivated only after 0.5 seconds off-screen, and only when Add
                        // reports the row was newly put in PopupInvite's _itemHideSet. Coming back
                        // inside the band resets the timer.
                        if ((hideTimer) > (0.5f) && PopupInvite.instance._itemHideSet.Add(gameObject))
                        {
                                gameObject.SetActiveRecursively(false);
                        }
                }
                else if ((transform.position.y) < (-2f))
                {
                        hideTimer = ((hideTimer) + (UnityEngine.Time.deltaTime));
                        if ((hideTimer) > (0.5f) && PopupInvite.instance._itemHideSet.Add(gameObject))
                        {
                                gameObject.SetActiveRecursively(false);
                        }
                }
                else
                {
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

        private void BtnInvite()
        {
                // _autoYesDestroy is false, so the popup stays open until the command callback
                // calls ActionEnd. receiveObj and functionYes route the yes press to
                // PopupSendClover on this row.
                _popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_InviteSendSuccess), BoxType.eImageText_OK, "Cherry", false);

                _popup._autoYesDestroy = false;

                _popup.receiveObj = gameObject;

                _popup.functionYes = "PopupSendClover";
        }

        private void PopupSendClover()
        {
                string data = string.Empty;

                // The payload is a single comma-prefixed field holding the target's _mid.
                data = data + "," + _mid;

                CommandManager.instanse.AddCommend("addinvite.php", data, CommandDelegate_Invite, true);
        }

        private System.Collections.IEnumerator CommandDelegate_Invite(int in_result, string in_data)
        {
                // The popup closes on both success and failure.
                _popup.ActionEnd();
                if ((in_result) == (1))
                {
                        Protocol_Invite invite = JsonFx.Json.JsonReader.Deserialize<Protocol_Invite>(in_data);

                        // A success adds a fixed 1000 to the local cherry total, then sends an
                        // app-link message with the sender's display name substituted for [0].
                        Global._allCherryCount = ((Global._allCherryCount) + (1000));
                        System.Collections.Generic.List<string> receiverMidList = new System.Collections.Generic.List<string>();

                        receiverMidList.Add(_mid);

                        string message = Global.instanse.GetString(EString.eLineMessage_Invite);

                        message = message.Replace("[0]", DataManager._instance._myProfile._displayName);

                        string sub = Global.instanse.GetString(EString.eLineMessageSub_Invite);

                        string alt = Global.instanse.GetString(EString.eLineMessageAlt_Invite);

                        alt = alt.Replace("[0]", DataManager._instance._myProfile._displayName);

                        HSPLine.SendAppLinkMessageWithMid(receiverMidList, message, string.Empty, sub, alt, string.Empty, string.Empty, string.Empty, null);

                        // Marks this _mid as invited, stores the server's invite count, and writes
                        // both to storage.
                        SaveManager.SetInt("Invite_" + _mid, 1);

                        SaveManager.SetInt("Invite_List", invite.cnt);

                        SaveManager.Save();
                        int animalIndex = 0;
                        // A positive ano looks up the animal whose _type equals it and sets that
                        // animal's _upgrade to 1. If nothing matches, animalIndex stays 0 and the
                        // popup names the first animal. For example, a match at index 3 uses
                        // eAnimalName00 + 3.
                        if ((invite.ano) > (0))
                        {
                                int index = 0;
                                while (index < Global.instanse._animalLevelData.Length)
                                {
                                        if ((int)(Global.instanse._animalLevelData[index]._type) == (invite.ano))
                                        {
                                                animalIndex = index;

                                                Global.instanse._animalLevelData[index]._upgrade = 1;

                                                break;
                                        }

                                        ++index;
                                }

                                PopupAniSumm.CommitBestAnimal();

                                string presentText = Global.instanse.GetString(EString.eInvitePresent);

                                presentText = presentText.Replace("[0]", invite.cnt.ToString());

                                presentText = presentText.Replace("[1]", Global.instanse.GetString(EString.eAnimalName00 + animalIndex));

                                // The popup image is named after the BlockType whose value is ano,
                                // loaded from Texture/Animal/.
                                PopupMessage presentPopup = TopUIManager.instance.OpenPopupMessage("INFO", presentText, BoxType.eImageText_OK, ((BlockType)(invite.ano)).ToString(), false);

                                presentPopup._imageDir = "Texture/Animal/";
                                Global.AudioPlay((UnityEngine.Resources.Load("Audio/fanfare_S")) as UnityEngine.AudioClip);
                        }
                        // The list takes the new count, refreshes, and drops this row.
                        PopupInvite.instance.inviteCount = invite.cnt;

                        PopupInvite.instance.Reflesh();

                        PopupInvite.instance.RemoveItem(gameObject);
                }
                else
                {
                        // On failure the stored invite count is deleted and a failure message is
                        // shown. The row stays in the list.
                        SaveManager.DeleteKey("Invite_List");

                        TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_InviteSendFail), BoxType.eAllText_OK, string.Empty, false);
                }

                yield return null;
        }
}
