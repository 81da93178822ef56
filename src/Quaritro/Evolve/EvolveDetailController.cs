/*
 * Shows what evolving one card costs and yields. Entry reads the card number passed by the list
 * scene, wires back and quit to return to the list, then posts evolve/detail. The reply fills the
 * screen: card art, before and after stats, the point balance before and after paying, and the
 * non-point items in a lister. When the server allows evolving, a yes/no confirm moves to the
 * animation scene with the whole reply; otherwise the button stays grayed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.Evolve
{
    public class EvolveDetailController : SceneControllerBase
    {
        [UnityEngine.HeaderAttribute("Text")]
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Text _beforePoint;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Text _afterPoint;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Text _attentionPointText;
        [UnityEngine.SerializeField]
        private UnityEngine.GameObject _attetionLimitBreakText;
        [UnityEngine.SerializeField]
        private UnityEngine.GameObject _barShortagePoint;

        [UnityEngine.HeaderAttribute("Button")]
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Button _evolveButton;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Button _quitButton;

        [UnityEngine.HeaderAttribute("Images")]
        [UnityEngine.SerializeField]
        private Card.CardImageController _cardImage;

        [UnityEngine.HeaderAttribute("子コントローラ")]
        [UnityEngine.SerializeField]
        private EvolveDetailParameter _beforeParam;
        [UnityEngine.SerializeField]
        private EvolveDetailParameter _afterParam;
        [UnityEngine.SerializeField]
        private EvolveCostItemLister _itemLister;
        [UnityEngine.SerializeField]
        private GraphicColorTransition _grayscale;

        /// <summary>
        /// Reply of evolve/detail, set in GetAndRefresh and reused by the confirm handler.
        /// </summary>
        private EvolveDetailDto _dto;
        private int card_number;

        /// <summary>
        /// 入場時に呼ばれます
        /// </summary>
        public override IEnumerator OnEnterScene()
        {
            yield return base.OnEnterScene();

            // The list scene passes the card number as an int; a param of another type would fail
            // this cast.
            card_number = (int)SceneTransitionManager.currentSceneParam;

            // Back and quit lead to the list scene the same way, passing no param.
            Common.NavigationController.Instance.SetBackButtonCallback(() => {
                SceneTransitionManager.GotoScene(SceneType.EvolveCardList);
            });
            _quitButton.onClick.AddListener(() => {
                SceneTransitionManager.GotoScene(SceneType.EvolveCardList);
            });

            yield return GetAndRefresh();
        }

        /// <summary>
        /// API接続＆描画
        /// </summary>
        private IEnumerator GetAndRefresh()
        {
            var api = new EvolveDetailApi();
            api.PostParameter.Add("card_number", card_number);
            bool succeeded = false;
            yield return api.ConnectAndWait<EvolveDetailDto>((suc, dto) =>
            {
                succeeded = suc;
                _dto = dto;
            });
            // On failure nothing below runs, so the screen keeps its prefab state.
            if (!succeeded) yield break;

            yield return _cardImage.DownloadAllImage(_dto.card_info);
            _cardImage.ShowFullImage();

            //カード情報 - 進化前後
            _beforeParam.Initialize(_dto.card_info);
            _afterParam.Initialize(_dto.evolved_card_info);

            //進化キャンセルポップアップ - ポイント所持数とポイント消費量
            var costPoint = _dto.cost_info.FirstOrDefault(d => Model.MasterDataRepository.item.FindOne(d.cost_id).item_type == ItemType.point);
            // Takes the first cost whose master item type is point; cost_info must hold one,
            // because costPoint is dereferenced here.
            int pointPosession = ItemManager.CountOwnItems(costPoint.cost_id);
            _beforePoint.text = StringUtil.CreateCommaSeparatedNumber(pointPosession);
            // Example: with 1,200 owned and 500 needed, the after value shows 700; with 300 owned,
            // a shortage of 200 shows and the after value is hidden.
            bool isPointShortage = (costPoint.cost_count > pointPosession);
            _afterPoint.gameObject.SetActive(!isPointShortage);

            //進化キャンセルポップアップ - ポイント不足バー
            _barShortagePoint.SetActive(isPointShortage);
            _attentionPointText.gameObject.SetActive(isPointShortage);

            if (isPointShortage)
            {
                _attentionPointText.text = string.Format(
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("common_shortage_point_attention"),
                    costPoint.cost_count - pointPosession);
            }
            else
            {
                _afterPoint.text = StringUtil.CreateCommaSeparatedNumber(pointPosession - costPoint.cost_count);
            }

            //進化キャンセルポップアップ-リスター
            List<EvolveCost> costItemList = _dto.cost_info.Where(d => d.cost_id != costPoint.cost_id).ToList();
            // The point cost was split off above, so the lister gets only the item costs.
            _itemLister.SetItemList(costItemList);

            //進化アニメボタン
            _evolveButton.interactable = _dto.is_enable_evolve;

            // Only the server flag decides whether evolving is offered; the point check above
            // changes only the labels.
            if (_dto.is_enable_evolve)
            {
                // Clearing first keeps a single confirm handler on the button.
                _evolveButton.onClick.RemoveAllListeners();
                _evolveButton.onClick.AddListener(() =>
                {
                    var popup = AlertManager.ShowYesNoAlert(
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("card_evolve_confirm_text"),
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_yes"),
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_no"),
                    (isYes) => {
                        if (isYes)
                        {
                            // The full reply goes on to the animation scene, which posts the
                            // evolve and plays the effect from it.
                            SceneTransitionManager.GotoScene(SceneType.EvolvePlay, _dto, TransitionType.FadeBlack);
                        }
                    });
                });
            }
            else
            {
                // The limit break notice shows only while the card is below its max limit break
                // count.
                _attetionLimitBreakText.SetActive(_dto.card_info.limit_break < _dto.card_info.max_limit_break_count);
                _grayscale.SetMaterialImmediate();
            }

            yield break;
        }
    }
}
