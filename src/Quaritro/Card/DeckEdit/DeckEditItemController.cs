using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;

namespace Quaritro.Card.DeckEdit
{
    /// <summary>
    /// Deck-edit card cell showing name, icons, level, rarity frame, attribute icon and thumbnail,
    /// greyed out when not selectable.
    /// </summary>
    public class DeckEditItemController : ItemSelectorCell<CardSummaryDto>
    {
        /// <summary>カードアイテム</summary>
        [SerializeField]
        private LongTapButton LongTapButton;
        [SerializeField]
        private CommonButtonAction commonButtonAction;
        [SerializeField]
        private RawImage CardImage;
        [SerializeField]
        private Text NameLabel;
        [SerializeField]
        private Image ProtectIcon;
        [SerializeField]
        private GameObject TeamIcon;
        [SerializeField]
        private Image PowerUpIcon;
        [SerializeField]
        private Text LevelLabel;
        /// <summary>レアリティ別フレームアイテムリスト</summary>
        [SerializeField]
        List<GameObject> FrameList;
        [SerializeField]
        private GameObject Power;
        [SerializeField]
        private GameObject Tech;
        [SerializeField]
        private GameObject Speed;

        [SerializeField]
        private Texture DefaultImage;

        private bool IsGrayOut;

        void Awake()
        {
            // Relays long-tap button events to this cell's own events.
            LongTapButton.onClick.AddListener(() => this.onClick.Invoke());
            LongTapButton.onLongTap.AddListener(() => this.onLongTap.Invoke());
        }

        protected override IEnumerator DrawData(CardSummaryDto data)
        {
            // IsGrayOut keeps halving and doubling to one each, so reused cells do not darken
            // repeatedly.
            if (!IsGrayOut && !data.IsSelectable)
            {
                var graphics = this.gameObject.GetComponentsInChildren<UnityEngine.UI.Graphic>(true);
                foreach (var graphic in graphics)
                {
                    // Halving forces alpha to 1; doubling later can only restore channels that
                    // were at most 1.
                    graphic.color = new Color(graphic.color.r / 2, graphic.color.g / 2, graphic.color.b / 2, 1f);
                    if(commonButtonAction)
                    {
                        commonButtonAction.enabled = false;
                    }
                }
                IsGrayOut = true;
            }
            else if (IsGrayOut && data.IsSelectable)
            {
                var graphics = this.gameObject.GetComponentsInChildren<UnityEngine.UI.Graphic>(true);
                foreach (var graphic in graphics)
                {
                    // Colors changed elsewhere while greyed are doubled too, so they may not
                    // return to their originals.
                    graphic.color = new Color(graphic.color.r * 2, graphic.color.g * 2, graphic.color.b * 2, 1f);
                    if (commonButtonAction)
                    {
                        commonButtonAction.enabled = true;
                    }
                }
                IsGrayOut = false;
            }
            NameLabel.text = data.chara_name;
            ProtectIcon.enabled = data.protect_flag;
            TeamIcon.gameObject.SetActive(data.InDeck);
            PowerUpIcon.enabled = data.power_up_flag;
            LevelLabel.text = string.Format(ExternalTextController.Instance.GetText("level"), data.card_level);

            for (var i = 0; i < FrameList.Count; i++)
            {
                // Frames are indexed by rarity value minus one; a rarity beyond the list shows no
                // frame.
                FrameList[i].SetActive((i+1) == (int)data.rarity);
            }

            // Other card types leave the icons as the previous data set them.
            switch (data.card_type)
            {
                case CardType.red:
                    Power.SetActive(true);
                    Tech.SetActive(false);
                    Speed.SetActive(false);
                    break;
                case CardType.green:
                    Power.SetActive(false);
                    Tech.SetActive(true);
                    Speed.SetActive(false);
                    break;
                case CardType.blue:
                    Power.SetActive(false);
                    Tech.SetActive(false);
                    Speed.SetActive(true);
                    break;
            }

            // 画像表示
            CardImage.texture = DefaultImage;
            // The thumbnail may load asynchronously; DefaultImage is shown until the callback
            // replaces it.
            TextureLoader.CardThumb.LoadOrDownload(new CardLoadInfo(data.m_card_id, data.display_limit_break_flag, CardImageType.thumb_rectangle), texture =>
            {
                CardImage.texture = texture;
            });

            // 画像読み込み完了まで待機
            while (CardImage.texture == DefaultImage)
            {
                // Waits one frame at a time; if loading never calls back or returns DefaultImage,
                // the coroutine never ends.
                yield return 0;
            }
        }

        public override void DrawSelection(bool selected, bool selectable, int selectionCount, bool changeSelectionFlag)
        {
        }
    }
}
