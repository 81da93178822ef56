/*
 * Shows an event's ranking bonus tiers as rows in a recycling scroll list. Each cell writes the
 * rank range, the border rank and the border point from localized templates, and highlights the
 * frame when the player's current rank falls inside the tier. It then rebuilds its icon row from a
 * hidden template icon, one clone for each of the tier's first four bonus ids. Tapping a clone
 * opens a popup that describes that bonus and quotes the tier's range text. The list controller
 * itself does no per-cell setup.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Common;
using Quaritro.Model;
using Quaritro.Fes;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;

namespace Quaritro.EventRanking
{

    public class EventRankingBonusCell : ItemListerCell<FesBonusDto.FesBonusLists.RankingBonus>
    {
        /// <summary> ランキング範囲テキスト </summary>
        [SerializeField] Text _lbRankingRange = default;
        /// <summary> ボーダーランキングテキスト </summary>
        [SerializeField] Text _lbBorderRanking = default;
        /// <summary> ボーダーポイントテキスト </summary>
        [SerializeField] Text _lbBorderPoint = default;
        /// <summary> ボーナスアイコン </summary>
        [SerializeField] BonusIcon _bonusIcon = default;
        /// <summary> 自分のランキング枠 </summary>
        [SerializeField] GameObject _frame = default;


        protected override IEnumerator DrawData(FesBonusDto.FesBonusLists.RankingBonus data)
        {
            var etc = SingletonBehaviour<ExternalTextController>.Instance;

            _lbRankingRange.text = string.Format(etc.GetText("event_ranking_ranking_bonus_range"), StringUtil.CreateCommaSeparatedNumber(data.rank_min), StringUtil.CreateCommaSeparatedNumber(data.rank_max));
            // The border is the tier's lowest rank, rank_max. For example, a 1–100 tier shows 100
            // as its border.
            _lbBorderRanking.text = string.Format(etc.GetText("event_ranking_ranking_bonus_ranking"), StringUtil.CreateCommaSeparatedNumber(data.rank_max));
            _lbBorderPoint.text = string.Format(etc.GetText("event_ranking_point_bonus_point"), StringUtil.CreateCommaSeparatedNumber(data.hurdle_point));

            // Reads fes_rank from the ranking scene controller's instance, so that scene must be
            // loaded while these cells are drawn.
            _frame.SetActive(data.IsTarget(EventRankingSceneController.Instance.FesStatus.fes_rank));

            // Runs after the range label is set, because each icon's popup text copies
            // _lbRankingRange.text.
            DrawBonusIcons(data);

            yield break;
        }

        /// <summary>
        /// 自分のランクに応じたボーナス描画
        /// </summary>
        /// <param name="data"></param>
        void DrawBonusIcons(FesBonusDto.FesBonusLists.RankingBonus data)
        {
            // Cells are recycled, so icons cloned for an earlier row are removed first and only
            // the template survives. Unity defers Destroy to the end of the frame, so walking the
            // children while destroying them is not disturbed.
            foreach (Transform child in _bonusIcon.transform.parent)
            {
                if (child != _bonusIcon.transform)
                {
                    Destroy(child.gameObject);    
                }
                
            }

            // The index filter keeps at most the first four ids. For example, a tier with six
            // bonus ids shows four icons.
            foreach (var id in data.m_fes_ranking_bonus_id_list.Where((id, index) => index < 4))
            {
                // First throws if an id has no entry in the current fes's ranking bonus master, so
                // every id in the list must exist there.
                MFesRankingBonus bonusData = SingletonBehaviour<ContentsDataManager>.Instance.CurrentMFes.MFesRankingBonuses.First(bonus => bonus.m_fes_ranking_bonus_id == id);
                var bonus = Instantiate(_bonusIcon, _bonusIcon.transform.parent);
                // The tap callback captures this iteration's bonusData, so each clone opens a
                // popup for its own bonus.
                StartCoroutine(bonus.DrawData(bonusData, true, false, true, () =>
                 {
                     var popupBody = new PopupBody
                     {
                         popup_type = PopupBody.PopupType.bonus,
                         title = SingletonBehaviour<ExternalTextController>.Instance.GetText("ranking_bonus_detail_popup_title_label"),
                         sub_title = string.Empty,
                         bonus_list = new List<GiveBonus>() { bonusData },
                         contents = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("ranking_bonus_detail_popup_description_label"), _lbRankingRange.text)
                     };
                     CommonPopupManager.Show(popupBody);
                 }));
                // Clones are activated explicitly because the template is hidden at the end of
                // every draw, and clones made after the first draw start out inactive.
                bonus.gameObject.SetActive(true);
            }

            _bonusIcon.gameObject.SetActive(false);
        }

    }

    public class EventRankingBonusListController : RecycleScrollItemLister<EventRankingBonusCell, FesBonusDto.FesBonusLists.RankingBonus>
    {
        /// <summary>
        /// Cells read everything they need from their row data and singletons, so nothing has to be
        /// injected here.
        /// </summary>
        protected override void OnCreateCell(EventRankingBonusCell cell)
        {
        }
    }
}
