/*
 * Shows one thumbnail cell bound to a character id set in the inspector. SetData stores the card
 * and draws it with the character id fixed on the draw data. A click reports the stored card
 * together with that character id through onSelect.
 */
using UnityEngine;
using UnityEngine.UI;
using Quaritro.Card;

namespace Quaritro.MilkHall
{
    /// <summary>
    /// 所属員選択の際に表示するキャラカードのセル
    /// </summary>
    public class SelectMemberCharaCell : MonoBehaviour
    {
        /// <summary>
        /// カードのサムネイル
        /// </summary>
        [SerializeField]
        SmallThumbnailItemController _cardThumb;

        /// <summary>
        /// キャラのID
        /// </summary>
        [SerializeField]
        int _charaId;
        public int charaId { get { return _charaId; } }

        /// <summary>
        /// Stays null until SetData is called, so a click before that reports a null card.
        /// </summary>
        CardSummaryDto _data;
        public System.Action<CardSummaryDto, int> onSelect { private get; set; }

        /// <summary>
        /// カードデータ
        /// </summary>
        public CardSummaryDto data { get { return _data; } }

        const float THUMB_SCALE = 0.78f;

        void Awake()
        {
            _cardThumb.onClick.AddListener(() =>
            {
                // Reads _data and onSelect when the click happens, so later SetData calls and
                // handler assignments take effect without rewiring.
                onSelect?.Invoke(_data, _charaId);
            });
        }
        
        /// <summary>
        /// カードデータを設定
        /// </summary>
        public void SetData(CardSummaryDto cardData)
        {
            _data = cardData;
            // Draws at 0.78 scale, and the status shown is the total.
            var drawData = new ThumbnailDrawData(cardData, THUMB_SCALE, DefaultThumbnailType.NotSet,
                                new bool[] { true, true }) 
            { 
                fixed_chara_id = this._charaId
            };
            _cardThumb.DrawData(drawData, CardStatusType.total);
        }
    }
}
