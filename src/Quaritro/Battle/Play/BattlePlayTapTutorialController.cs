/*
 * Handles the first-time tutorial for the tap bonus. It reads the player's guide step to decide
 * whether the tutorial is due, queues and loads the character and message images, and plays four
 * messages through TutorialManager. It also advances the guide step and shows the retry prompt,
 * with every text taken from ExternalTextController by key.
 */
using System.Collections;
using System.Collections.Generic;
using Quaritro.Guide;
using UnityEngine;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;

namespace Quaritro.Battle.Play
{
    /// <summary>
    /// バトルプレイの残パワー演出チュートリアルを担当するクラス
    /// </summary>
    public class BattlePlayTapTutorialController : MonoBehaviour
    {
        // ガイドステップの進捗
        public enum Phase
        {
            /// <summary>フェイズ 完了</summary>
            Done = 0,

            /// <summary>フェイズ 説明</summary>
            Explan = 1,

            /// <summary>フェイズ 開始</summary>
            Start = 9,
        }

        /// <summary> 画像のファイル名が格納されるリスト </summary>
        private readonly string[] _tutorialCharaImageNames =
        {
            "tutorial/chara/tutorial_chara_nn00ae.png",
            "tutorial/chara/tutorial_chara_nn00aa.png",
            "tutorial/chara/tutorial_chara_nn00ac.png"
        };

        /// <summary> メッセージの小窓の画像のファイル名 </summary>
        private readonly string _tutorialMessageImageName01 = "tutorial/body/tutorial_battleplay_message_01.png";

        /// <summary> メッセージの小窓の画像のファイル名 </summary>
        private readonly string _tutorialMessageImageName02 = "tutorial/body/tutorial_battleplay_message_02.png";


        /// <summary>
        /// チュートリアルのフェイズを取得
        /// </summary>
        public Phase GetPhase()
        {
            var guideStep = SingletonBehaviour<ContentsDataManager>.Instance.UserData.GetGuideStep(GuideType.FirstExtraBattle);
            // Guide steps other than 0, 1 and 9 are treated as Done. Example: a stored step of 5
            // returns Done, so the tutorial is skipped.
            if (System.Enum.IsDefined(typeof(Phase), guideStep))
            {
                return (Phase) guideStep;
            }
            else
            {
                return Phase.Done;
            }
        }

        /// <summary>
        /// 画像をダウンロードのキューに追加
        /// </summary>
        public void RegisterDownloadImages()
        {
            // The same five files that PlayTapTutorial later loads through GetTutorialMessageInfo.
            foreach (var fileName in _tutorialCharaImageNames)
            {
                TextureLoader.Default.RegisterDownloadInfo(fileName);
            }

            TextureLoader.Default.RegisterDownloadInfo(_tutorialMessageImageName01);
            TextureLoader.Default.RegisterDownloadInfo(_tutorialMessageImageName02);
        }

        /// <summary>
        /// チュートリアルを再生します
        /// </summary>
        public IEnumerator PlayTapTutorial()
        {
            TutorialManager.StartTutorial();
            TutorialManager.ShowOverlay();

            // Half a second with the overlay up before the first message.
            yield return new WaitForSeconds(0.5f);

            // Four messages in order. The typeIndex values 1, 2, 3 and 2 choose the character
            // image, and messages 2 and 3 also show a message window image.
            yield return TutorialManager.ShowMessageAndWait(new TutorialMessageInfo[]
            {
                GetTutorialMessageInfo(messageId: 1, typeIndex: 1),
                GetTutorialMessageInfo(messageId: 2, typeIndex: 2, innerImage: _tutorialMessageImageName01),
                GetTutorialMessageInfo(messageId: 3, typeIndex: 3, innerImage: _tutorialMessageImageName02),
                GetTutorialMessageInfo(messageId: 4, typeIndex: 2)
            });

            TutorialManager.HideMessage();
            TutorialManager.HideOverlay();

            yield return new WaitForSeconds(0.5f);

            TutorialManager.HideMessage();

            // The tutorial ends only after the overlay is gone and another 0.5 s has passed.
            yield return TutorialManager.EndTutorialAndWait();
        }

        /// <summary>
        /// ガイドを次に進める
        /// </summary>
        public IEnumerator ProceedGuideStep()
        {
            // Yields the user-data call, so the caller's coroutine continues only once that call
            // has finished.
            yield return SingletonBehaviour<ContentsDataManager>.Instance.UserData
                .ProceedGuideStep(GuideType.FirstExtraBattle);
        }

        /// <summary>
        /// リスタート確認ポップアップを表示する
        /// </summary>
        /// <param name="onClickYes">ポップアップでYesを押されたときに実行される処理</param>
        /// <param name="onClickNo">ポップアップでNoを押されたときに実行される処理</param>
        public void ShowRetryPopup(System.Action onClickYes, System.Action onClickNo)
        {
            // The fifth battle-play tutorial text is reused as the retry question.
            AlertManager.ShowYesNoAlert(
                SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                SingletonBehaviour<ExternalTextController>.Instance.GetText("tutorial_battleplay_message5"),
                SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_yes"),
                SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_no"), 
                (isPositive) => {
                    // A negative answer runs only onClickNo and returns; either callback may be
                    // null.
                    if (!isPositive)
                    {
                        if (onClickNo != null) onClickNo();
                        return;
                    }
                    if (onClickYes != null) onClickYes();
                },
                layer : UpperViewLayer.Alert, 
                sizeType : AlertManager.SizeType.Small);
        }

        /// <summary>
        /// 引数の値に該当するチュートリアルメッセージ情報を作りだす
        /// </summary>
        /// <param name="messageId">メッセージID</param>
        /// <param name="typeIndex">タイプインデックス</param>
        /// <param name="innerImage">中窓の画像</param>
        /// <returns></returns>
        private TutorialMessageInfo GetTutorialMessageInfo(int messageId, int typeIndex, string innerImage = null)
        {
            // Example: messageId 2 reads the key tutorial_battleplay_message2, and typeIndex 2
            // picks the second character file, since the array is indexed by typeIndex minus 1.
            // typeIndex must be 1 to 3.
            var text = SingletonBehaviour<ExternalTextController>.Instance.GetText(string.Format("tutorial_battleplay_message{0}", messageId));
            var characterImage = TextureLoader.Default.Load(_tutorialCharaImageNames[typeIndex - 1]);
            Texture texture = null;
            // A null or empty innerImage leaves the window texture null.
            if (!string.IsNullOrEmpty(innerImage))
            {
                texture = TextureLoader.Default.Load(innerImage);
            }

            return new TutorialMessageInfo(text, Vector2.zero, texture, characterImage);
        }
    }
}
