/*
 * Draws one reward icon from a GiveBonus. By give_type it picks a card thumbnail, an item texture,
 * a story icon, a lot box or a background thumbnail, and it then sets the count text, the root
 * scale and the new badge. Textures arrive through TextureLoader callbacks, so images can appear
 * after Initialize has returned. IsAnimating is true only while a lot box animation runs, and
 * ResultBonusListController waits on it.
 */
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using Quaritro.Model;
using Quaritro.Card;

namespace Quaritro {
    public class ResultBonusController : MonoBehaviour {
        [Header("Labels")]
        [SerializeField]
        private Text _itemCountLabel;
        [SerializeField]
        private GameObject _countLabelBase;

        [Header("Image")]
        [SerializeField]
        private GameObject _itemBase;
        [SerializeField]
        private RawImage _itemImage;
        [SerializeField]
        private GameObject _bgThumbnailRoot;
        [SerializeField]
        private RawImage _bgThumbnailImage;

        [Header("Badge")]
        [SerializeField]
        private GameObject _badgeNewCard;
        [SerializeField]
        private GameObject _treasureBox;
        [SerializeField]
        private RectTransform _rootScale;
        [SerializeField]
        private Animator _animator;

        [Header("CardThumb")]
        [SerializeField]
        private SmallThumbnailItemController _cardThumbPrefab;
        [SerializeField]
        private Transform _cardThumbRoot;


        /// <summary>
        /// Set by the lot_box branch and cleared by the AnimationEventCommon end callback; it stays
        /// false for every other type.
        /// </summary>
        public bool IsAnimating {
            get {
                return _IsAnimating;
            }
        }

        private bool _IsAnimating = false;

        /// <summary>
        /// Scale placed in the card thumbnail's draw data, separate from the scale argument applied
        /// to _rootScale.
        /// </summary>
        private const float THUMB_SCALE = 0.78f;

        /// <summary>
        /// The shared visuals are reset first, so each case only changes what differs for its type.
        /// </summary>
        public void Initialize(GiveBonus bonusInfo, float scale = 1f) {
            _itemImage.gameObject.SetActive(true);
            _bgThumbnailRoot.SetActive(false);
            _cardThumbRoot.gameObject.SetActive(false);

            switch (bonusInfo.give_type) {
                case GiveType.card: {
                        _itemBase.SetActive(false);
                        _countLabelBase.SetActive(false);

                        _cardThumbRoot.gameObject.SetActive(true);

                        // The thumbnail is built from the card id alone, with NoImage as its
                        // default type and an empty flag array.
                        var cardController = Instantiate(_cardThumbPrefab, _cardThumbRoot);
                        var card = new CardSummaryDto {
                            m_card_id = bonusInfo.give_id,
                        };
                        var data = new ThumbnailDrawData(
                            card,
                            THUMB_SCALE,
                            DefaultThumbnailType.NoImage,
                            new bool[0]
                        );
                        cardController.DrawData(data, CardStatusType.none, false);
                    }
                    break;

                case GiveType.item: {
                        TextureLoader
                            .Item
                            .LoadOrDownload(bonusInfo.give_id, (texture) => {
                                _itemImage.texture = texture;
                            });
                    }
                    break;

                case GiveType.story: {
                        _itemBase.SetActive(false);
                        _countLabelBase.SetActive(false);

                        // 該当コンテンツアイテムがないのでダミー画像を出しておく
                        var imgPath = "common/Icon_Square_Story.png";
                        // Stories in an event series with a positive story_number get a numbered
                        // icon; for example, number 3 loads fes/common/Icon_Square_FesStory_3.png.
                        // All others keep the generic story icon. Only the series is null-checked,
                        // so MSubStory and its route must be set.
                        var series = bonusInfo.MSubStory.MSubStoryRoute.MSubStorySeries;
                        if (
                            series != null &&
                            series.series_type == SeriesType.events &&
                            bonusInfo.MSubStory.story_number > 0
                        ) {
                            _itemBase.SetActive(true);
                            imgPath = string.Format("fes/common/Icon_Square_FesStory_{0}.png", bonusInfo.MSubStory.story_number);
                        }

                        TextureLoader
                            .Default
                            .LoadOrDownload(imgPath, (texture) => {
                                _itemImage.texture = texture;
                            });
                    }
                    break;

                case GiveType.lot_box: {
                        // The treasure box animation sets the flag, and its end event clears it
                        // through AnimationEventCommon.
                        _IsAnimating = true;
                        _treasureBox.SetActive(true);
                        _animator.enabled = true;
                        gameObject.GetComponent<AnimationEventCommon>().endCallback = () => {
                            _IsAnimating = false;
                        };

                        if (bonusInfo.lot_item != null) {
                            // Calls Initialize again with the box's contents, which draws the
                            // inner reward on this same object and sets its count, scale and
                            // badge. The return below skips those steps for the box itself, so
                            // they stay unchanged when lot_item is null.
                            Initialize(bonusInfo.lot_item.ToGiveBonus(), scale);
                        }
                    }
                    return;

                case GiveType.background: {
                        _itemBase.SetActive(false);
                        _countLabelBase.SetActive(false);
                        // A background uses its own thumbnail root, which is shown only after the
                        // texture loads.
                        _itemImage.gameObject.SetActive(false);

                        TextureLoader
                            .Default
                            .LoadOrDownload(
                                BackgroundImageManager.GetBackgroundThumbnailImagePath(bonusInfo.MBackground.background_file_name)
                                , (texture) => {
                                    _bgThumbnailImage.texture = texture;
                                    _bgThumbnailRoot.SetActive(true);
                                })
                        ;
                    }
                    break;
            }

            _itemCountLabel.text = string.Format(ExternalTextController.Instance.GetText("routine_deck_select_bonus_count"), bonusInfo.give_count.ToString());

            // The two-argument constructor leaves z at 0.
            _rootScale.localScale = new Vector3(scale, scale);

            // The new badge is optional on the prefab, so an unset reference is skipped.
            if (_badgeNewCard != null)
                _badgeNewCard.SetActive(bonusInfo.new_flag);
        }
    }
}
