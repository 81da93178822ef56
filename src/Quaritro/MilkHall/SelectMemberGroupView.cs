/*
 * Shows a group of character cells, hides the cells it has no data for, and greys out the group
 * while any assigned card is missing. Cell selections are forwarded through the group's own
 * onSelect. Callers read charaIdList and cardNumberArray to find which character slots exist and
 * which cards fill them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;
using Quaritro.Card;


namespace Quaritro.MilkHall
{
    /// <summary>
    /// 所属員選択画面の各グループの表示部分
    /// </summary>
    public class SelectMemberGroupView : MonoBehaviour
    {
        /// <summary>
        /// カードの表示用セル
        /// </summary>
        [SerializeField]
        SelectMemberCharaCell[] _cells;

        /// <summary>
        /// グループが未完成な場合はグレーアウトする対象の画像
        /// </summary>
        [SerializeField]
        Image[] _grayoutImages;

        /// <summary>
        /// グループ名表示用のテキスト
        /// </summary>
        [SerializeField]
        Text _groupNameText;


        /// <summary>
        /// グループに割り当てているカードのデータリスト
        /// </summary>
        List<CardSummaryDto> _cardDataList;

        /// <summary>
        /// Built on first access and then reused; it has one entry per cell, in cell order.
        /// </summary>
        List<int> _charaIdList;

        public List<int> charaIdList
        {
            get
            {
                if (_charaIdList == null)
                {
                    _charaIdList = _cells.Select(cell => cell.charaId).ToList();
                }
                return _charaIdList;
            }
        }

        /// <summary>
        /// Has one entry per cell, including hidden cells, which still hold whatever card they last
        /// received. A cell that never got data yields 0.
        /// </summary>
        public int[] cardNumberArray
        {
            get
            {
                return _cells.Select(cell =>
                {
                    if (cell.data == null)
                    {
                        return 0;
                    }
                    return cell.data.card_number;
                }).ToArray();
            }
        }

        /// <summary>
        /// キャラクター選択時のイベント
        /// </summary>
        public System.Action<CardSummaryDto, int> onSelect { private get; set; }

        void Awake()
        {
            for (var i = 0; i < _cells.Length; i++)
            {
                // Wraps the call instead of copying the delegate, so an onSelect assigned to the
                // group after Awake is still used.
                _cells[i].onSelect = (charaData, charaId) => {
                    onSelect?.Invoke(charaData, charaId); 
                };
            }
        }

        /// <summary>
        /// キャラクターのデータを設定
        /// </summary>
        public void SetData(List<CardSummaryDto> cardList)
        {
            // The list must not be longer than _cells, or indexing past the last cell throws. Null
            // entries are passed to their cells as they are.
            _cardDataList = cardList;
            int i;

            for (i = 0; i < _cardDataList.Count; i++)
            {
                _cells[i].gameObject.SetActive(true);
                _cells[i].SetData(_cardDataList[i]);
            }
            // Continues from where the first loop stopped; for example, 3 cells and 2 cards show
            // cells 0 and 1 and hide cell 2.
            for( ; i < _cells.Length; i++)
            {
                _cells[i].gameObject.SetActive(false);
            }

            // For example, a list of [card, null] makes the images and the name gray, while a full
            // list makes them white.
            var color = IsReady() ? Color.white : Color.gray;
            foreach (var image in _grayoutImages)
            {
                image.color = color;
            }
            _groupNameText.color = color;
        }

        /// <summary>
        /// 必要なカードが揃っているかのチェック
        /// </summary>
        public bool IsReady()
        {
            // An unset or empty list counts as not ready.
            if (_cardDataList == null || _cardDataList.Count == 0)
            {
                return false;
            }

            foreach (var cardData in _cardDataList)
            {
                if (cardData == null)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
