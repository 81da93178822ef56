/*
 * Scripts the milk hall tutorial as a set of coroutines, each running one stage of on-screen
 * guidance through the static TutorialManager. GetPhase maps the stored milk hall guide step to
 * Phase, and RegisterDownloadImages queues the textures the scripted messages use.
 * GetTutorialMessageInfo pairs an external text ID with a character portrait chosen by 1-based
 * indexes. Each stage that guides a tap lifts one object above the overlay, places an arrow a
 * fixed offset from the button's canvas position, and waits for that button's first click through
 * UniRx; it then lowers objects or ends the tutorial. PlayEndTutorial advances the guide step and
 * finishes by opening a paged explanation popup, with map input locked until the popup is closed.
 */
using Quaritro.Tutorial;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using RALDATOR;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;
using RALDATOR.Sound;
namespace Quaritro.MilkHall
{
    public class MilkHallTutorialScenario : MonoBehaviour
    {
        [SerializeField]
        private Button _callButton;
        [SerializeField]
        private Button _execCallButton;
        [SerializeField]
        private Button _endImmediateButton;
        [SerializeField]
        private TutorialPopup _tutorialPopupPrototype;
        [SerializeField]
        private TutorialSpecificBalloon _specificBalloonPrototype;
        /// <summary>
        /// Portrait paths per character: row 0 holds eight expressions and row 1 holds five.
        /// GetTutorialMessageInfo reaches them with 1-based (chara, type) pairs.
        /// </summary>
        private readonly string[][] _tutorialCharaImageNames;
        /// <summary>
        /// Shown as the inner image on the last message of PlayEndTutorial, and also queued by
        /// RegisterDownloadImages.
        /// </summary>
        private readonly string _tutorialMessageImageName;
        /// <summary>
        /// Mirrors the guide step number stored for the milk hall; Start is 9, so steps 4 to 8 have
        /// no Phase.
        /// </summary>
        public enum Phase
        {
            Done,
            EditDeck,
            DoneCall,
            ForceFinish,
            Start = 9
        }
        public MilkHallTutorialScenario()
        {
            // The readonly fields can only be assigned here, so both image path tables are fixed
            // once the component is constructed.
            _tutorialCharaImageNames = new string[][]
            {
            new string[]
            {
                "tutorial/chara/tutorial_chara_oj00hb.png",
                "tutorial/chara/tutorial_chara_oj00he.png",
                "tutorial/chara/tutorial_chara_oj00bc.png",
                "tutorial/chara/tutorial_chara_oj00ba.png",
                "tutorial/chara/tutorial_chara_oj00ha.png",
                "tutorial/chara/tutorial_chara_oj00fe.png",
                "tutorial/chara/tutorial_chara_oj00bb.png",
                "tutorial/chara/tutorial_chara_oj00fb.png"
            },
            new string[]
            {
                "tutorial/chara/tutorial_chara_ai00hd.png",
                "tutorial/chara/tutorial_chara_ai00cd.png",
                "tutorial/chara/tutorial_chara_ai00ba.png",
                "tutorial/chara/tutorial_chara_ai00ab.png",
                "tutorial/chara/tutorial_chara_ai00aa.png"
            }
            };
            _tutorialMessageImageName = "tutorial/body/tutorial_milkhall_message_01.png";
        }
        public Phase GetPhase()
        {
            int guideStep = ContentsDataManager.Instance.UserData.GetGuideStep(Guide.GuideType.MilkHall);
            Phase phase = Phase.Done;
            // Any step not defined in Phase falls back to Done: a stored 9 gives Start, while 5 or
            // -1 gives Done.
            if (System.Enum.IsDefined(typeof(Phase), guideStep))
            {
                phase = (Phase)guideStep;
            }
            return phase;
        }
        public void RegisterDownloadImages()
        {
            string[][] tutorialCharaImageNames = _tutorialCharaImageNames;
            // Queues every portrait in both rows, then the message image and the four popup pages,
            // all on the default queue.
            for (int i = 0; i < tutorialCharaImageNames.Length; i++)
            {
                foreach (string path in tutorialCharaImageNames[i])
                {
                    TextureLoader.Default.RegisterDownloadInfo(path, ResourceDownloader.QueueType.Default);
                }
            }
            TextureLoader.Default.RegisterDownloadInfo(_tutorialMessageImageName, ResourceDownloader.QueueType.Default);
            TextureLoader.Default.RegisterDownloadInfo("tutorial/body/tutorial_milkhall_popup_01.png", ResourceDownloader.QueueType.Default);
            TextureLoader.Default.RegisterDownloadInfo("tutorial/body/tutorial_milkhall_popup_02.png", ResourceDownloader.QueueType.Default);
            TextureLoader.Default.RegisterDownloadInfo("tutorial/body/tutorial_milkhall_popup_03.png", ResourceDownloader.QueueType.Default);
            TextureLoader.Default.RegisterDownloadInfo("tutorial/body/tutorial_milkhall_popup_04.png", ResourceDownloader.QueueType.Default);
        }
        private TutorialMessageInfo GetTutorialMessageInfo(string messageId, int charaIndex, int typeIndex, string innerImage = null)
        {
            string text = SingletonBehaviour<ExternalTextController>.Instance.GetText(messageId);
            // Indexes are 1-based, so (2, 2) reads row 1, element 1, which is the ai00cd portrait.
            // A type index past the row length throws, so character 2 accepts types 1 to 5 only.
            Texture2D texture2D = TextureLoader.Default.Load(_tutorialCharaImageNames[charaIndex - 1][typeIndex - 1]);
            Texture texture = null;
            // With a null or empty innerImage, the message carries no inner texture.
            if (!string.IsNullOrEmpty(innerImage))
            {
                texture = TextureLoader.Default.Load(innerImage);
            }
            return new TutorialMessageInfo(text, Vector2.zero, texture, texture2D, false);
        }

        public IEnumerator PlayStartTutorial()
        {
            TutorialManager.StartTutorial();
            TutorialManager.ShowOverlay();
            // Each ShowMessageAndWait is yielded, so the steps after it run only once that
            // enumerator has finished.
            yield return TutorialManager.ShowMessageAndWait(
                GetTutorialMessageInfo("tutorial_milkhall_start1_1", 1, 1),
                GetTutorialMessageInfo("tutorial_milkhall_start1_2", 2, 1),
                GetTutorialMessageInfo("tutorial_milkhall_start1_3", 1, 1),
                GetTutorialMessageInfo("tutorial_milkhall_start1_4", 2, 2),
                GetTutorialMessageInfo("tutorial_milkhall_start1_5", 1, 5)
            );
            TutorialManager.HideMessage();
            yield return new WaitForSeconds(0.5f);
            SoundManager.SE.Play("se_502", 0f, false, 1f);
            // A modal balloon appears with a sound effect and stays for two seconds before it is
            // destroyed. A further 0.8 seconds pass before the next messages.
            TutorialSpecificBalloon tutorialSpecificBalloon = UpperViewManager.CreateAndShow<TutorialSpecificBalloon>(_specificBalloonPrototype, UpperViewMode.Modal, UpperViewLayer.Tutorial);
            tutorialSpecificBalloon.SetText(SingletonBehaviour<ExternalTextController>.Instance.GetText("tutorial_milkhall_balloon"));
            yield return new WaitForSeconds(2f);
            UpperViewManager.HideAndDestroy(tutorialSpecificBalloon.gameObject);
            yield return new WaitForSeconds(0.8f);
            yield return TutorialManager.ShowMessageAndWait(
                GetTutorialMessageInfo("tutorial_milkhall_start2_1", 1, 3),
                GetTutorialMessageInfo("tutorial_milkhall_start2_2", 1, 4),
                GetTutorialMessageInfo("tutorial_milkhall_start2_3", 2, 1),
                GetTutorialMessageInfo("tutorial_milkhall_start2_4", 1, 3),
                GetTutorialMessageInfo("tutorial_milkhall_start2_5", 1, 8)
            );
            TutorialManager.HideMessage();
            Vector2 buttonPosition = TransformUtil.GetRelativePositionFromCanvas(_callButton.transform);
            TutorialManager.LiftUpObject(_callButton.gameObject);
            // The arrow sits 40 units below the call button and points up at it. First() completes
            // the observable after one click, so only the first click resumes the coroutine.
            TutorialManager.ShowArrow(new Vector2(buttonPosition.x, buttonPosition.y - 40f), TutorialArrowDirection.Up);
            yield return _callButton.OnClickAsObservable().First().ToYieldInstruction();
            TutorialManager.LiftDownAllObject();
            TutorialManager.HideArrow();
            // The overlay is off during the one-second pause after the call click and shown again
            // before the deck editing messages.
            TutorialManager.HideOverlay();
            yield return new WaitForSeconds(1f);
            TutorialManager.ShowOverlay();
            yield return TutorialManager.ShowMessageAndWait(
                GetTutorialMessageInfo("tutorial_milkhall_edit1", 1, 5),
                GetTutorialMessageInfo("tutorial_milkhall_edit2", 1, 5)
            );
            TutorialManager.HideMessage();
            buttonPosition = TransformUtil.GetRelativePositionFromCanvas(_execCallButton.transform);
            TutorialManager.LiftUpObject(_execCallButton.gameObject);
            // For the execute button, the arrow is placed 40 units above it and points down.
            TutorialManager.ShowArrow(new Vector2(buttonPosition.x, buttonPosition.y + 40f), TutorialArrowDirection.Down);
            yield return _execCallButton.OnClickAsObservable().First().ToYieldInstruction();
            yield return TutorialManager.EndTutorialAndWait();
        }
        /// <summary>
        /// This coroutine does not call EndTutorialAndWait, so the tutorial it starts stays running
        /// after the click. Of the coroutines here, only those taking a popup and PlayEndTutorial
        /// end it.
        /// </summary>
        public IEnumerator PlayGetRewardTutorial()
        {
            TutorialManager.StartTutorial();
            yield return new WaitForSeconds(1f);
            TutorialManager.ShowOverlay();
            yield return TutorialManager.ShowMessageAndWait(GetTutorialMessageInfo("tutorial_milkhall_reward1", 1, 3), GetTutorialMessageInfo("tutorial_milkhall_reward2", 2, 3));
            TutorialManager.HideMessage();
            Vector2 buttonPosition = TransformUtil.GetRelativePositionFromCanvas(_endImmediateButton.transform);
            TutorialManager.LiftUpObject(_endImmediateButton.gameObject);
            TutorialManager.ShowArrow(new Vector2(buttonPosition.x, buttonPosition.y - 40f), TutorialArrowDirection.Up);
            yield return _endImmediateButton.OnClickAsObservable().First().ToYieldInstruction();
            TutorialManager.LiftDownAllObject();
            TutorialManager.HideArrow();
        }
        
        public IEnumerator PlayShortenTimeItemTutorial(MilkHallItemUsePopup itemPopup)
        {
            // Scrolls first so the button's canvas position is read after the list has moved;
            // reading it earlier would place the arrow at the old position.
            itemPopup.ScrollToBottom();
            Button useButton = itemPopup.finishItemUseButton;
            Vector2 posUseButton = TransformUtil.GetRelativePositionFromCanvas(useButton.transform);
            TutorialManager.LiftUpObject(useButton.gameObject);
            TutorialManager.ShowArrow(new Vector2(posUseButton.x, posUseButton.y - 20.0f), TutorialArrowDirection.Up);
            yield return useButton.OnClickAsObservable().First().ToYieldInstruction();
            TutorialManager.LiftDownAllObject();
            TutorialManager.HideArrow();
        }
        public IEnumerator PlayShortenTimeConfirmTutorial(MilkHallShortenTimeItemConfirmPopup confirmPopup)
        {
            Button yesButton = confirmPopup.GetYesButton();
            Vector2 posYesButton = TransformUtil.GetRelativePositionFromCanvas(yesButton.transform);
            // Lifts the whole confirmation popup above the overlay, not only its Yes button, then
            // points from 20 units below Yes.
            TutorialManager.LiftUpObject(confirmPopup.gameObject);
            TutorialManager.ShowArrow(new Vector2(posYesButton.x, posYesButton.y - 20.0f), TutorialArrowDirection.Up);
            yield return yesButton.OnClickAsObservable().First().ToYieldInstruction();
            yield return TutorialManager.EndTutorialAndWait();
        }
        public IEnumerator PlayEndImmediateTutorial(ConfirmForceFinishPopup popup)
        {
            // When the popup was given isTutorial, its Cancel button and back key are disabled,
            // leaving this Yes button as the only way forward.
            var yesButton = popup.GetYesButton();
            Vector2 buttonPosition = TransformUtil.GetRelativePositionFromCanvas(yesButton.transform);
            TutorialManager.LiftUpObject(yesButton.gameObject);
            TutorialManager.ShowArrow(new Vector2(buttonPosition.x, buttonPosition.y - 20.0f), TutorialArrowDirection.Up);
            yield return yesButton.OnClickAsObservable().First().ToYieldInstruction();
            yield return TutorialManager.EndTutorialAndWait();
        }
        public IEnumerator PlayEndTutorial()
        {
            TutorialManager.StartTutorial();
            TutorialManager.ShowOverlay();
            // The last message uses character 2, type 3, and adds the milk hall message image as
            // its inner texture.
            yield return TutorialManager.ShowMessageAndWait(
                GetTutorialMessageInfo("tutorial_milkhall_end1", 1, 8),
                GetTutorialMessageInfo("tutorial_milkhall_end2", 1, 7),
                GetTutorialMessageInfo("tutorial_milkhall_end3", 2, 1),
                GetTutorialMessageInfo("tutorial_milkhall_end4", 2, 5),
                GetTutorialMessageInfo("tutorial_milkhall_end5", 2, 3, _tutorialMessageImageName)
            );
            TutorialManager.HideMessage();
            // The guide step advances before the tutorial ends, and the yield waits for it.
            // Afterwards DestroyAll clears the tutorial objects and the explanation popup opens.
            yield return ContentsDataManager.Instance.UserData.ProceedGuideStep(Guide.GuideType.MilkHall);
            yield return TutorialManager.EndTutorialAndWait();
            TutorialManager.DestroyAll();
            ShowTutorialPopup();
        }
        /// <summary>
        /// Locks map input for as long as the popup is open. The close listener captures the same
        /// mapController, destroys the popup and unlocks the input. Can be called on its own as
        /// well as from PlayEndTutorial.
        /// </summary>
        public void ShowTutorialPopup()
        {
            MapController mapController = FindObjectOfType<MapController>();
            if (mapController != null)
            {
                mapController.LockInput();
            }
            TutorialPopup popup = UpperViewManager.CreateAndShow(_tutorialPopupPrototype, UpperViewMode.Popup, UpperViewLayer.Popup);
            // Four pages, given by file name only, shown in list order.
            List<TutorialPopupData> data = new List<TutorialPopupData>
        {
            new TutorialPopupData("tutorial_milkhall_popup_01.png"),
            new TutorialPopupData("tutorial_milkhall_popup_02.png"),
            new TutorialPopupData("tutorial_milkhall_popup_03.png"),
            new TutorialPopupData("tutorial_milkhall_popup_04.png")
        };
            popup.tutorialPopupListerView.SetItemList(data);
            popup.onTapCloseButton.AddListener(delegate
            {
                UpperViewManager.HideAndDestroy(popup.gameObject);
                if (mapController != null)
                {
                    mapController.UnlockInput();
                }
            });
        }
    }
}
