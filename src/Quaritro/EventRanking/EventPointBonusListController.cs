/*
 * Shows an event's point bonuses as rows in a recycling scroll list. The list controller reads the
 * point bonus master rows for one fes through a DAO and hands that list to every cell it creates.
 * Each cell matches its row to a master entry by fes_point_bonus_id, then fills the point,
 * description, remark and icon, and marks the row as achieved or not. A cell that was never given
 * a list falls back to the current fes's master list. ScrollTo turns a row index into a normalized
 * scroll position, assuming a fixed row height.
 */
using Quaritro.Common;
using Quaritro.Fes;
using Quaritro.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.EventRanking
{
    public class EventPointBonusCell : ItemListerCell<FesBonusDto.FesBonusLists.PointBonus>
    {
        /// <summary> 報酬のアイコン </summary>
        [SerializeField] BonusIcon _bonusIcon = default;
        /// <summary> 必要になるポイントテキスト </summary>
        [SerializeField] Text _lbRequirePoint = default;
        /// <summary> ボーナス内容テキスト </summary>
        [SerializeField] Text _lbDescription = default;
        /// <summary> 備考欄テキスト </summary>
        [SerializeField] Text _lbRemark = default;
        /// <summary> 未到達ラベル </summary>
        [SerializeField] GameObject _goUnachievedLabel = default;
        /// <summary> 到達済ラベル </summary>
        [SerializeField] GameObject _goAchievedLabel = default;
        /// <summary> ライン </summary>
        [SerializeField] GameObject _goLine = default;

        /// <summary> FesPointBonusリスト </summary>
        List<FesPointBonus> _FesPointBonuses;

        /// <summary>
        /// Selects the layout. When true, the row shows achieved or unachieved labels and greys
        /// itself out once achieved. When false, the only change is hiding the divider line on the
        /// last row.
        /// </summary>
        [SerializeField] bool _isPointBonusList = true;


        protected override IEnumerator DrawData(FesBonusDto.FesBonusLists.PointBonus data)
        {
            var etc = SingletonBehaviour<ExternalTextController>.Instance;

            // The row data holds only ids and progress, so the text and icon come from the
            // matching master entry.
            FesPointBonus bonusData = FesPointBonuses.Find(bonus => bonus.fes_point_bonus_id == data.fes_point_bonus_id);
            if (_lbRequirePoint != null)
            {
                // The localized template's first placeholder receives need_point, formatted by
                // StringUtil.CreateCommaSeparatedNumber.
                _lbRequirePoint.text = string.Format(etc.GetText("event_ranking_point_bonus_point"), StringUtil.CreateCommaSeparatedNumber(data.need_point));
            }
            if (_lbDescription != null)
            {
                _lbDescription.text = bonusData.Description;
            }
            if (_lbRemark != null)
            {
                // The remark is only shown for bonuses whose loop_flag is set.
                _lbRemark.gameObject.SetActive(bonusData.loop_flag);
            }

            // Waits for the icon to finish drawing, so the recolouring below also reaches the
            // graphics the icon has just set up.
            yield return _bonusIcon.DrawData(bonusData, true, true, false, null);

            // バナーの場合色などが変わる
            if (_isPointBonusList)
            {
                if (_goAchievedLabel != null)
                {
                    _goAchievedLabel.SetActive(data.get_flag);
                }
                if (_goUnachievedLabel != null)
                {
                    _goUnachievedLabel.SetActive(!data.get_flag);
                }

                // Only graphics that are exactly gray or white are touched, so a recycled cell can
                // switch back and forth between the two states while other colours stay as they
                // are. For example, an achieved row turns its white graphics gray, and later reuse
                // for an unachieved row turns them white again.
                foreach (var graphic in GetComponentsInChildren<Graphic>().Where(g => g.color == Color.gray || g.color == Color.white))
                {
                    graphic.color = data.get_flag ? Color.gray : Color.white;
                }
                // The achieved label sits inside the cell, so the loop above has just greyed it.
                // This line restores it to white so the label stays readable.
                _goAchievedLabel.GetComponent<Image>().color = Color.white;
            }
            else
            {
                if (_goLine != null && data.isLast)
                {
                    _goLine.SetActive(false);
                }
            }

            yield break;
        }

        /// <summary>
        /// If a list has been assigned it wins; otherwise the getter reads ContentsDataManager's
        /// current fes on every access.
        /// </summary>
        public List<FesPointBonus> FesPointBonuses
        {
            get
            {
                if (_FesPointBonuses != null)
                    return _FesPointBonuses;
                return SingletonBehaviour<ContentsDataManager>.Instance.CurrentMFes.FesPointBonuses;
            }
            set
            {
                this._FesPointBonuses = value;
            }
        }
    }

    public class EventPointBonusListController : RecycleScrollItemLister<EventPointBonusCell, FesBonusDto.FesBonusLists.PointBonus>
    {
        private List<FesPointBonus> _fesPointBonuses;
        public void SetItemListWithData(List<FesBonusDto.FesBonusLists.PointBonus> dataList, bool isRevival, int fesId)
        {

            // ポイントボーナスマスタデータ全量
            FesPointBonusGetDao _filter = new FesPointBonusGetDao(isRevival);
            // The fes id filters the DAO's read. The isRevival flag given to the DAO's constructor
            // selects which source it reads.
            _filter.AddParameter(fesId);
            // Reads the master list before SetItemList, so any cell created after this point
            // receives the list in OnCreateCell.
            _fesPointBonuses = _filter.Read<FesPointBonus>().ToList();
            SetItemList(dataList);

        }
        protected override void OnCreateCell(EventPointBonusCell cell)
        {
            // Leaves the cell on its fallback source when SetItemListWithData has not run yet.
            if(_fesPointBonuses == null)
            {
                return;
            }
            cell.FesPointBonuses = _fesPointBonuses;
        }

        public IEnumerator ScrollTo(int index)
        {
            // サイズ合わせて使用時はずれる
            const int OneElementHeight = 144;
            float contentAreaHeight = currentDataList.Count * OneElementHeight;
            float scrollAreaHeight = _recycleGridScroll.scrollRect.viewport.sizeDelta.y;
            // Assumes 144 units per row. For example, with 20 rows the content is 2880 high; with
            // a 720 viewport the scrollable range is 2160; index 5 gives 720/2160 ≈ 0.333, so the
            // position is 1 − 0.333 ≈ 0.667. When the content is shorter than the viewport, the
            // denominator is negative, the value goes above 1 and is clamped to the top.
            float scrollPosition = Mathf.Clamp(1 - ((index * OneElementHeight) / (contentAreaHeight - scrollAreaHeight)), 0, 1);
            // レイアウトリビルドさせる
            _recycleGridScroll.scrollRect.verticalNormalizedPosition = 1;
            // Waits one frame so the top position has been applied before the computed position is
            // set.
            yield return null;
            _recycleGridScroll.scrollRect.verticalNormalizedPosition = scrollPosition;
        }
    }
}
