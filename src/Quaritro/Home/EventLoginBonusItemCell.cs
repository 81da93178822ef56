/*
 * Draws one reward day of an event login bonus list. DrawData decides from the stored
 * "LOGIN_COUNT" whether the day is today, already received (greyed out with a received icon) or
 * still ahead, then shows either a card thumbnail or an item icon depending on give_type. The
 * controller reads isToday to pick which cells get PlayLoginBonusEffect, which shows the halo,
 * starts the thumbnail animation and moves the cell to the end of its siblings.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using RALDATOR.UI;
using Quaritro.Card;
using RALDATOR.ResourceLoader;

namespace Quaritro.Home
{
    public class EventLoginBonusItemCell : ItemListerCell<LoginBonus.LoginGiveBonus>
    {
        #region Field

        [Header("Objects")]
        [SerializeField]
        GameObject _itemThumbnail;
        [SerializeField]
        GameObject _valueLabelBase;
        [SerializeField]
        GameObject _getIcon;
        [SerializeField]
        GameObject _itemIconRoot;

        [Header("CardThumb")]
        [SerializeField]
        SmallThumbnailItemController _cardThumbPrefab;
        [SerializeField]
        Transform _cardThumbRoot;

        [Header("Image")]
        [SerializeField]
        Image _itemThumnailImage;
        [SerializeField]
        RawImage _itemIcon;
        [SerializeField]
        Image _valueLabel;

        [Header("Effect")]
        [SerializeField]
        GameObject _haloEffect;
        [SerializeField]
        Animator _animThumb;

        /// <summary>
        /// Scale handed to the card thumbnail drawing data.
        /// </summary>
        [SerializeField]
        private float _thumbScale = 0.8f;

        private int _clearLoginCount;

        [Header("Text")]
        [SerializeField]
        Text _itemValue;

        private bool _isToday;

        public bool isToday
        {
            get
            {
                return this._isToday;
            }
        }

        HomeDto HomeDto;

        #endregion

        #region Public Method

        public void PlayLoginBonusEffect()
        {
            _haloEffect.SetActive(true);
            _animThumb.enabled = true;
            // The last sibling is drawn above the other cells in UI rendering, so the halo is not
            // covered by neighbours; this is why the list's layout group is disabled first.
            this.transform.SetAsLastSibling();
        }

        protected override IEnumerator DrawData(LoginBonus.LoginGiveBonus data)
        {
            // With LOGIN_COUNT 3, the item whose clear_login_count is 3 is today's, 1 and 2 are
            // greyed as received, and 4 onward are drawn normally; today's own item is not greyed
            // because 3 > 3 is false.
            _isToday = PlayerPrefs.GetInt("LOGIN_COUNT") == data.clear_login_count;
            // A give_count of 5 shows as "×5".
            _itemValue.text = string.Format("×{0}", data.give_count);

            // Half-grey opaque tint multiplied into the thumbnail, icon and count label of
            // received days.
            Color col = new Color(0.5f, 0.5f, 0.5f, 1f);
            if (PlayerPrefs.GetInt("LOGIN_COUNT") > data.clear_login_count)
            {
                _getIcon.SetActive(true);
                _itemThumnailImage.color = col;
                _itemIcon.color = col;
                _valueLabel.color = col;
            }
            else
            {
                _getIcon.SetActive(false);
            }

            // For any other give_type neither the card root nor the icon root is changed.
            switch (data.give_type)
            {
                case GiveType.card:
                    _cardThumbRoot.gameObject.SetActive(true);
                    _itemIconRoot.SetActive(false);
                    // A new thumbnail instance is created under the card root every time this cell
                    // draws.
                    var thumb = Instantiate(_cardThumbPrefab, _cardThumbRoot);
                    var card = new CardSummaryDto { m_card_id = data.give_id };
                    var parameter = new ThumbnailDrawData(card, _thumbScale, DefaultThumbnailType.NoImage);
                    thumb.DrawData(parameter, CardStatusType.none, false);

                    break;
                case GiveType.item:
                    _cardThumbRoot.gameObject.SetActive(false);
                    _itemIconRoot.SetActive(true);
                    // The texture arrives through the callback, so the icon may appear after
                    // DrawData has finished; the scene controller registers every item id for
                    // download beforehand.
                    TextureLoader.Item.LoadOrDownload(data.give_id, delegate (Texture2D texture) { _itemIcon.texture = texture; });
                    break;
            }
            yield break;
        }

        #endregion
    }
}
