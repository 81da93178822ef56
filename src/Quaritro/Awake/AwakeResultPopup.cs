/*
 * Shows the result of an awakening as a popup. SetData fills names, before and after level labels
 * and bell rows from an AwakeResultPopupData built by the awakening screen, then loads the
 * awakened card's full image in a coroutine. The detail button fetches current details by card
 * number and opens a card detail popup. The list button, also triggered by the back key, closes
 * the popup and returns to the awake card list scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using RALDATOR.UpperView;
using RALDATOR.ResourceLoader;
using Quaritro.Card;
using System.Collections.Generic;
using RALDATOR.UI;
using Quaritro.Common;

namespace Quaritro.Awake
{
    /// <summary>
    /// Carries the result values; the levels and after count come from the server response, and
    /// SetData does not read isAgain.
    /// </summary>
    public class AwakeResultPopupData
    {
        public string race { get; set; }
        public string charaName { get; set; }
        public int awakeCountBefore { get; set; }
        public int awakeCountAfter { get; set; }
        public int levelBefore { get; set; }
        public int levelAafter { get; set; }
        public int evolveCount { get; set; }
        public bool isAgain { get; set; }
        /// <summary>
        /// Only its id and limitBreakFlag are read here, to rebuild the card image.
        /// </summary>
        public RALDATOR.ResourceLoader.CardFullLoadInfo cardInfo { get; set; }
    }
    
    public class AwakeResultPopup : PopupBase
    {
        [SerializeField, Header("Buttons")]
        private Button DetailButton;
        [SerializeField]
        private Button ListButton;

        [SerializeField, Header("Labels")]
        Text RaceText;
        [SerializeField]
        Text CharaNameText;
        [SerializeField]
        Text _beforeLevelText;
        [SerializeField]
        Text _afterLevelText;

        [SerializeField, Header("Images")]
        CardImageController CardImage;

        [SerializeField, Header("Other")]
        GameObject BeforeBell;

        [SerializeField]
        GameObject AfterBell;

        [SerializeField]
        CardDetailController DetailPopup;

        public void SetData(AwakeResultPopupData data, int cardNumber)
        {
            RaceText.text = data.race;
            CharaNameText.text = data.charaName;
            // The label's current text is the format string, so the prefab text must hold a {0}
            // placeholder, which is gone after one call.
            _beforeLevelText.text = string.Format(_beforeLevelText.text, data.levelBefore.ToString());
            _afterLevelText.text = string.Format(_afterLevelText.text, data.levelAafter.ToString());

            // 覚醒数分の鐘オブジェクトを生成.
            for (int i = 0; i < data.awakeCountBefore; i++)
            {
                // Bells are cloned from the template 60 units apart, then the template is hidden.
                var b = Instantiate(BeforeBell, BeforeBell.transform.parent);
                b.transform.localPosition += new Vector3(60f * i, 0f);
                b.SetActive(true);
            }

            BeforeBell.SetActive(false);

            for (int i = 0; i < data.awakeCountAfter; i++)
            {
                var b = Instantiate(AfterBell, AfterBell.transform.parent);
                b.transform.localPosition += new Vector3(60f * i, 0f);
                b.SetActive(true);
            }

            AfterBell.SetActive(false);
            // The image loads asynchronously; SetData returns before it appears.
            StartCoroutine(CoShowCardImage(data));

            this.DetailButton.onClick.RemoveAllListeners();
            this.DetailButton.onClick.AddListener(()=>{
                // Each click sends a new request; failure or a missing detail is reported and no
                // popup opens.
                new CardDetailApi(cardNumber).Connect<CardDetailDto>((success, dto)=>{
                    if (!success || dto == null || dto.card_detail == null)
                    {
                        ErrorReportApi.SendClientErrorReport("card data is null, so could not show detail popup.");
                        return;
                    }
                    var controller = UpperViewManager.CreateAndShow<CardDetailController>(DetailPopup, UpperViewMode.Popup, UpperViewLayer.Popup);
                    controller.Initialize(dto.card_detail, false, null, false, CardManager.UCardList, dto.is_enable_evolve);
                });
            });

            this.ListButton.onClick.RemoveAllListeners();
            this.ListButton.onClick.AddListener(()=>
            {
                // The popup hides itself first and changes scene in the completion callback.
                HideAndDestroySelf(() =>
                {
                    SceneTransitionManager.GotoScene(RALDATOR.UpperView.SceneType.AwakeCardList, null, TransitionType.FadeBlack);
                });
            });
        }

        private IEnumerator CoShowCardImage(AwakeResultPopupData data)
        {
            // The summary carries only these four values from the popup data.
            var card = new CardSummaryDto()
            {
                m_card_id = data.cardInfo.id,
                limit_break = data.awakeCountAfter,
                evolve_count = data.evolveCount,
                display_limit_break_flag = data.cardInfo.limitBreakFlag,
            };
            yield return CardImage.DownloadAllImage(card);
            CardImage.ShowFullImage();
        }

        public override void OnClickBackKey()
        {
            base.OnClickBackKey();
            // After the base handling, the back key acts like the list button when one is
            // assigned.
            if (ListButton != null)
            {
                ListButton.onClick.Invoke();
            }
        }
    }
}
