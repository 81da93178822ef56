/*
 * Popup that the card list opens after an evolve, fed with the evolve/detail reply. It shows the
 * card and character names, the before and after stats and the evolved card art. Its detail button
 * fetches the evolved card's detail into a card detail popup.
 */
using Quaritro.Card;
using RALDATOR.UpperView;

namespace Quaritro.Evolve
{
    public class EvolveResultPopup : PopupBase
    {
        [UnityEngine.HeaderAttribute("Buttons")]
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Button _cardDetaiButton;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Button _closeButton;

        [UnityEngine.HeaderAttribute("Labels")]
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Text _cardName;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Text _charaName;

        [UnityEngine.HeaderAttribute("Images")]
        [UnityEngine.SerializeField]
        private CardImageController _cardImage;

        [UnityEngine.HeaderAttribute("Other")]
        [UnityEngine.SerializeField]
        private EvolveDetailParameter _beforeParam;
        [UnityEngine.SerializeField]
        private EvolveDetailParameter _afterParam;
        [UnityEngine.SerializeField]
        private CardDetailController _detailPopup;

        public void SetData(EvolveDetailDto data)
        {
            // The names come from the card before evolving.
            _cardName.text = data.card_info.card_name;
            _charaName.text = data.card_info.chara_name;

            // パラメータ描画
            _beforeParam.Initialize(data.card_info);
            _afterParam.Initialize(data.evolved_card_info);

            // カード表示
            StartCoroutine(ShowCard(data.evolved_card_info));

            // Listeners are cleared first, so calling SetData again leaves one handler per button.
            _cardDetaiButton.onClick.RemoveAllListeners();
            _cardDetaiButton.onClick.AddListener(() => {
                new CardDetailApi(data.evolved_card_info.card_number).Connect((bool success, CardDetailDto dto) => {
                    // A failed request or a missing detail sends an error report and opens no
                    // popup.
                    if (!success || dto == null || dto.card_detail == null)
                    {
                        ErrorReportApi.SendClientErrorReport("card data is null, so could not show detail popup.");
                        return;
                    }
                    CardDetailController popup = UpperViewManager.CreateAndShow(_detailPopup);
                    // Passes the card list from CardManager and the evolve flag of the detail
                    // reply.
                    popup.Initialize(dto.card_detail, false, null, false, CardManager.UCardList, dto.is_enable_evolve);
                });
            });

            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(() => {
                HideAndDestroySelf();
            });
        }

        private System.Collections.IEnumerator ShowCard(CardSummaryDto dto)
        {
            // The art is downloaded before the full image is shown.
            yield return _cardImage.DownloadAllImage(dto);
            _cardImage.ShowFullImage();
        }

        public override void OnClickBackKey()
        {
            // After the base handling, the close button's handlers run, and they destroy this
            // popup.
            base.OnClickBackKey();
            if (_closeButton != null)
            {
                _closeButton.onClick.Invoke();
            }
        }
    }
}
