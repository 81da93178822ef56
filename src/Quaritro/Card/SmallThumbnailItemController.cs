/*
 * Draws one small card thumbnail cell from a ThumbnailDrawData. DrawData sets the scale, power-up
 * icon, colour marker, leader mark, status label and limit-break marks. It then sets the gray-out
 * state, the button state and the images, which load asynchronously. Awake forwards the long-tap
 * button's click and long tap to this component's own events, so callers subscribe here. IsGrayOut
 * remembers whether the colours are currently halved, so repeated DrawData calls darken or restore
 * the cell only once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using RALDATOR.UI;
using RALDATOR.UpperView;
using RALDATOR.ResourceLoader;
using UniRx;
using DG.Tweening;
using Quaritro.Story;
using Quaritro.Common;
using Quaritro.Card;

namespace Quaritro.Card
{
    public class SmallThumbnailItemController : MonoBehaviour
    {
        /// <summary>
        /// Callers add listeners to these events; Awake routes the button's events into them.
        /// </summary>
        UnityEvent _onClick = new UnityEvent();
        UnityEvent _onLongTap = new UnityEvent();

        public UnityEvent onClick { get { return _onClick; } }
        public UnityEvent onLongTap { get { return _onLongTap; } }

        [SerializeField]
        RALDATOR.UI.LongTapButton longTapButton;

        [SerializeField]
        RawImage cardImage;

        [SerializeField]
        RawImage frameImage;

        [SerializeField]
        GameObject powerUpIcon;

        [SerializeField]
        Text levelLabel;

        // 限界突破のアイコン。個数分instantiate
        [SerializeField]
        GameObject awakeMark;

        // リーダーアイコン。
        [SerializeField]
        GameObject leaderMark;

        [SerializeField]
        RawImage defaultImage;
        [SerializeField]
        List<Texture> defaultImages;


        /// <summary>
        /// カード色ごとの、色に塗られた表示オブジェクト
        /// </summary>
        [SerializeField]
        List<GameObject> attributes;

        /// <summary>
        /// グレーアウト中かどうか
        /// </summary>
        bool IsGrayOut = false;


        void Awake()
        {
            // Without a long-tap button, neither event is ever raised.
            if (longTapButton == null) return;

            longTapButton.onClick.AddListener(() =>
            {
                onClick.Invoke();
            });
            longTapButton.onLongTap.AddListener(() =>
            {
                onLongTap.Invoke();
            });
        }

        #region データ受け渡し

        public void DrawData(ThumbnailDrawData data, CardStatusType displayStatus, bool isInteractable = true)
        {
            transform.localScale = Vector3.one * data.scale;
            if (powerUpIcon != null)
            {
                // Because && binds tighter than ||, the icon shows for a non-empty specify card,
                // or for any cell in the EventOverview scene.
                powerUpIcon.SetActive((!data.is_empty && (true == data.is_specify)
                                       || SceneTransitionManager.currentScene == SceneType.EventOverview));
            }
            if (powerUpIcon != null && powerUpIcon.activeSelf)
            {
                var icon = powerUpIcon.GetComponent<RawImage>();
                // The icon texture is chosen by rarity and specify icon type.
                CardPartsLoadInfo info = new CardPartsLoadInfo(
                    data.rarity.ToString(), CardPartsImageType.specify_icon, null, 0, data.specify_icon_type.ToString());
                TextureLoader.CardParts.LoadOrDownload(info, icon);
            }


            if (attributes != null)
            {
                // force_color is a 1-based CardType turned into a 0-based index. For example,
                // green (2) lights index 1, and null gives -1, which hides every marker.
                int activeIndex = (data.force_color == null) ? -1 : ((int)(CardType)data.force_color - 1);
                for (int i = 0; i < attributes.Count; i++)
                {
                    if (attributes[i] != null)
                    {
                        attributes[i].SetActive(i == activeIndex);
                    }
                }
            }

            // リーダーマークの表示
            if (leaderMark != null)
            {
                leaderMark.SetActive(data.is_leader == true);
            }

            // レベルの表示
            if (!data.is_empty && levelLabel != null && data.is_status_display == true)
            {
                levelLabel.transform.parent.gameObject.SetActive(true);
                switch (displayStatus)
                {
                    case CardStatusType.level:
                        // The template key is built from the status name, such as
                        // small_thumbnail_status_power, and the value is filled in by
                        // string.Format.
                        levelLabel.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.
                            GetText("small_thumbnail_status_" + displayStatus), data.level);
                        break;
                    case CardStatusType.power:
                        levelLabel.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.
                            GetText("small_thumbnail_status_" + displayStatus), data.power);
                        break;
                    case CardStatusType.tech:
                        levelLabel.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.
                            GetText("small_thumbnail_status_" + displayStatus), data.tech);
                        break;
                    case CardStatusType.speed:
                        levelLabel.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.
                            GetText("small_thumbnail_status_" + displayStatus), data.speed);
                        break;
                    case CardStatusType.total:
                        // The total uses a plain comma-separated number with no text template.
                        levelLabel.text = StringUtil.CreateCommaSeparatedNumber(data.total);
                        break;
                    default:
                        levelLabel.transform.parent.gameObject.SetActive(false);
                        break;
                }
                levelLabel.transform.parent.gameObject.SetActive(true);
            }
            else if (levelLabel != null)
            {
                levelLabel.transform.parent.gameObject.SetActive(false);
            }

            if (!data.is_empty && awakeMark != null && data.limit_break != null)
            {
                // This removes the marks from an earlier call while keeping the template. Unity
                // defers Destroy to the end of the frame, so the iteration is not disturbed.
                foreach (Transform t in awakeMark.transform.parent)
                {
                    if (awakeMark != t.gameObject) Destroy(t.gameObject);
                }
                // One clone is made per limit break, so a value of 3 draws three marks.
                for (int i = 0; i < data.limit_break; i++)
                {
                    var AwakeM = Instantiate(awakeMark, awakeMark.transform.parent);
                    AwakeM.SetActive(true);
                }

                awakeMark.transform.parent.gameObject.SetActive(true);
            }
            else if (awakeMark != null)
            {
                awakeMark.transform.parent.gameObject.SetActive(false);
            }

            if (data.is_selectable != null)
            {
                // RGB is halved and alpha forced to 1 only on the change into gray-out. Restoring
                // doubles it back, so 0.8 becomes 0.4 and then 0.8 again.
                if (!IsGrayOut && (data.is_empty || !data.is_selectable.Value))
                {
                    foreach (var graphic in gameObject.GetComponentsInChildren<Graphic>(true))
                    {
                        graphic.color = new Color(graphic.color.r/2, graphic.color.g/2, graphic.color.b/2, 1f);
                    }
                    longTapButton.interactable = false;
                    IsGrayOut = true;
                }
                else if (IsGrayOut && !data.is_empty && data.is_selectable.Value)
                {
                    foreach (var graphic in gameObject.GetComponentsInChildren<Graphic>(true))
                    {
                        graphic.color = new Color(graphic.color.r*2, graphic.color.g*2, graphic.color.b*2, 1f);
                    }
                    longTapButton.interactable = true;
                    IsGrayOut = false;
                }
            }
            if (!isInteractable)
            {
                // This disables the button; otherwise the button is enabled again unless the item
                // is grayed out.
                longTapButton.interactable = false;
            }
            else
            {
                // This overrides the button state set in the gray-out block above, according to
                // isInteractable.
                longTapButton.interactable = !IsGrayOut;
            }
            // Empty cells show the default image, and evolved cards also show the frame.
            cardImage.gameObject.SetActive(!data.is_empty);
            defaultImage.gameObject.SetActive(data.is_empty);
            frameImage.gameObject.SetActive(!data.is_empty && data.is_evolve);

            if (data.is_empty)
            {
                // A positive fixed_chara_id shows that character's inactive face. Otherwise
                // default_image_type indexes defaultImages.
                if (data.fixed_chara_id > 0)
                {
                    TextureLoader.CharaFaceThumbInactive.Load(data.fixed_chara_id, defaultImage);
                }
                else
                {
                    defaultImage.texture = defaultImages[(int)data.default_image_type];
                }
            }
            else
            {
                if (data.is_evolve)
                {
                    TextureLoader.CardParts.LoadOrDownload(new CardPartsLoadInfo(
                        data.rarity.ToString(), CardPartsImageType.frame_thumb_square)
                            , texture => {
                                // The texture can arrive after the cell is destroyed, so the
                                // callback checks the image first.
                                if (frameImage == null) return;
                                frameImage.texture = texture;
                            });

                }
                // For non-empty data, display_limit_break_flag must be set, because the cast from
                // a nullable throws when it is null.
                TextureLoader.CardThumb.LoadOrDownload(new CardLoadInfo(data.m_card_id, (bool)data.display_limit_break_flag, CardImageType.thumb_square),
                texture =>
                {
                    if (texture == null || cardImage == null) return;
                    cardImage.texture = texture;
                });

            }
        }

        /// <summary>
        /// ボタンコンポーネントのインタラクティブの切り替え
        /// </summary>
        /// <param name="enabled">切り替え値</param>
        public void SetInteractable(bool enabled)
        {
            // The images also stop taking raycasts. IsGrayOut is not changed, so the next DrawData
            // resets the button state.
            longTapButton.interactable = enabled;
            cardImage.raycastTarget = enabled;
            defaultImage.raycastTarget = enabled;
        }
        #endregion
    }
}
