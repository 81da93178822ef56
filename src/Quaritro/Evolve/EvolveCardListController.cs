/*
 * Drives the card list screen of the evolve flow. On entry it fetches the evolvable card numbers
 * and then lets the base list load. Each repaint flags the cards found in that set and sorts them
 * first, and choosing a card opens the detail scene with its card number. When the scene was
 * entered with an EvolveDetailDto, as the animation scene passes on tap, a result popup opens once
 * the list appears. A one-image tutorial popup appears at a single guide step.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Card;
using Quaritro.Card.CardList;
using Quaritro.Guide;
using Quaritro.Tutorial;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;

namespace Quaritro.Evolve
{
    /// <summary>
    /// カード進化機能、カードリストのコントローラー.
    /// </summary>
    public class EvolveCardListController : CardListController
    {
        [UnityEngine.SerializeField]
        private EvolveResultPopup _resultPopup;

        EvolveListDto _dto;
        EvolveDetailDto _resultDetail;

        [UnityEngine.HeaderAttribute("Prefab")]
        [UnityEngine.SerializeField]
        private TutorialPopup pfTutorialPopup = null;

        /// <summary>
        /// 入場時に呼ばれます.
        /// </summary>
        public override IEnumerator OnEnterScene()
        {
            // Holds the finished evolve when the previous scene passed one; OnAppearScene opens
            // the result popup only when this is non-null.
            _resultDetail = (EvolveDetailDto)SceneTransitionManager.currentSceneParam;
            bool succeeded = false;
            yield return new EvolveListApi().ConnectAndWait<EvolveListDto>((suc, dto) =>
            {
                succeeded = suc;
                _dto = dto;
            });
            // On a failed request the base entry and the tutorial are skipped, so the list never
            // draws with an unset _dto.
            if (!succeeded) yield break;

            yield return base.OnEnterScene();

            yield return ShowTutorialPopupIfNeeded();
        }

        /// <summary>
        /// 表示時に呼ばれます.
        /// </summary>
        public override IEnumerator OnAppearScene()
        {
            yield return base.OnAppearScene();
            if (_resultDetail != null)
            {
                var popup = UpperViewManager.CreateAndShow(_resultPopup);
                popup.SetData(_resultDetail);
            }
        }

        /// <summary>
        /// カードを選択した
        /// </summary>
        protected override void OnSelectCard(CardSummaryDto detail, bool isEnableEvolve)
        {
            SceneTransitionManager.GotoScene(SceneType.EvolveDetail, detail.card_number, TransitionType.FadeBlack);
        }

        protected override void RepaintItems(bool resetSelection)
        {
            foreach (var dto in CardList)
            {
                // A linear search runs for each card; a null card_list marks no card as evolvable.
                var curentEvolveCard = _dto.card_list != null ?
                    _dto.card_list.FirstOrDefault(d => d.card_number == dto.card_number) : null;

                dto.isEnableEvolve = curentEvolveCard != null;
                // Cards already at their max rarity cannot be picked.
                dto.IsSelectable = dto.rarity != dto.max_rarity;
            }

            base.RepaintItems(resetSelection);
        }

        protected override void SortCustom(out List<CardSummaryDto> cardList)
        {
            // True sorts above false and the sort is stable, so evolvable cards come first and
            // keep their previous order.
            cardList = DisplayCardList.OrderByDescending(d => d.isEnableEvolve).ToList();
        }

        private IEnumerator ShowTutorialPopupIfNeeded()
        {
            // Runs only when the evolve guide step is exactly 9, and the step is advanced after
            // the popup opens.
            if (ContentsDataManager.Instance.UserData.GetGuideStep(GuideType.Evolve) != 9) yield break;

            RALDATOR.ResourceLoader.TextureLoader.Default.RegisterDownloadInfo("tutorial/body/Img_Tutorial_Popup_evolve_2-1.png");
            // The image is downloaded before the popup is built so that the popup can show it.
            yield return RALDATOR.ResourceLoader.ResourceDownloader.StartDownloadAndWait(true, RALDATOR.ResourceLoader.ResourceDownloader.LoadingResourceViewType.Default);

            var popup = UpperViewManager.CreateAndShow(pfTutorialPopup);
            var popupDataList = new List<TutorialPopupData>()
            {
                new TutorialPopupData("Img_Tutorial_Popup_evolve_2-1.png"),
            };
            popup.tutorialPopupListerView.SetItemList(popupDataList);

            popup.onTapCloseButton.AddListener(() =>
            {
                UpperViewManager.HideAndDestroy(popup.gameObject);
            });

            yield return ContentsDataManager.Instance.UserData.ProceedGuideStep(GuideType.Evolve);
        }
    }
}
