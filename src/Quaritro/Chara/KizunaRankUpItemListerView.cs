/*
 * Draws the rows of intimacy rewards in a rank-up listing: a "絆RANK" label, the character's short
 * name with the bonus description, and an icon or card thumbnail by reward type. Owned story-route
 * and voice rows open a scene on click, and locked rows are disabled. There are no own or lock
 * badges here. The IsLast flag hides an optional separator line. The list view also forces every
 * cell's root Button to a caller-given interactable state after handing over the data.
 */
namespace Quaritro.Chara
{
    using System.Collections;
    using System.Collections.Generic;
    using Quaritro.Model;
    using UnityEngine;
    using UnityEngine.UI;
    using RALDATOR.ResourceLoader;
    using RALDATOR.UI;

    public class KizunaRankUpItemCell : ItemListerCell<KizunaRankUpItemCell.ItemData>
    {
        [SerializeField]
        private Button pbThis;

        [SerializeField]
        private Text lbKizunaRank;

        [SerializeField]
        private RawImage goIcon;

        [SerializeField]
        private GameObject cardThumb;

        [SerializeField]
        private Text lbName;

        [SerializeField]
        private GameObject goLine;

        public class ItemData
        {
            public Quaritro.Model.MCharaIntimacyBonus MCharaIntimacyBonus { get; set; }

            public int CurrentKizunaRank { get; set; }

            public bool IsOwn { get { return CurrentKizunaRank >= this.MCharaIntimacyBonus.condition_intimacy; } }

            /// <summary>
            /// Set by the caller. DrawData reads it only to hide the separator on the final row.
            /// </summary>
            public bool IsLast { get; set; }
        }

        protected override IEnumerator DrawData(ItemData data)
        {
            // With condition_intimacy 10 the label reads 絆RANK10.
            lbKizunaRank.text = $"絆RANK{data.MCharaIntimacyBonus.condition_intimacy}";
            // Joins the character's short name and the description in 「」 brackets, for example a
            // short name followed by 「description」.
            lbName.text = $"{data.MCharaIntimacyBonus.MChara.short_name} 「{data.MCharaIntimacyBonus.description}」";

            // As in ItemCell, this is null until a card row creates a thumbnail clone. Non-card
            // branches hide it so a reused cell shows only the icon.
            var tCardThumb = GetComponentInChildren<Card.SmallThumbnailItemController>();
            switch (data.MCharaIntimacyBonus.give_type)
            {
                case MCharaIntimacyBonus.GiveType.card:

                    goIcon.gameObject.SetActive(false);
                    if (tCardThumb == null)
                    {
                        var thumb = Instantiate(cardThumb, transform);
                        // The clone is parented to this cell and shifted by (-257, 3) from the
                        // prefab's local position, so later draws find and reuse it.
                        thumb.transform.localPosition += new Vector3(-257, 3f);
                        tCardThumb =  thumb.GetComponent<Card.SmallThumbnailItemController>();
                    }

                    // Unlike ItemCell, no is_selectable value is passed, so owned and locked card
                    // rows draw the same thumbnail.
                    tCardThumb.DrawData(new Card.ThumbnailDrawData
                        {
                            m_card_id = data.MCharaIntimacyBonus.give_id,
                            scale = 0.7f,
                            default_image_type = Card.DefaultThumbnailType.NoImage,
                            display_limit_break_flag = false
                        }, Card.CardStatusType.none);
                    tCardThumb.gameObject.SetActive(true);
                    break;
                case MCharaIntimacyBonus.GiveType.item:
                    if (tCardThumb != null)
                    {
                        tCardThumb.gameObject.SetActive(false);
                    }

                    this.goIcon.gameObject.SetActive(true);

                    TextureLoader.Item.LoadOrDownload(data.MCharaIntimacyBonus.give_id, this.goIcon);
                    break;

                case MCharaIntimacyBonus.GiveType.release_route:
                    if (tCardThumb != null)
                    {
                        tCardThumb.gameObject.SetActive(false);
                    }

                    this.goIcon.gameObject.SetActive(true);

                    TextureLoader.Default.LoadOrDownload("common/Icon_Square_Story.png", this.goIcon);
                    break;
                case MCharaIntimacyBonus.GiveType.voice:
                    if (tCardThumb != null)
                    {
                        tCardThumb.gameObject.SetActive(false);
                    }

                    this.goIcon.gameObject.SetActive(true);

                    // Uses a fixed voice icon path rather than deriving it from the enum name.
                    TextureLoader.Default.LoadOrDownload("common/Icon_Square_Voice.png", this.goIcon);
                    break;
            }

            // Earlier listeners are removed first, so each draw of the same cell keeps only its own
            // handler.
            pbThis.onClick.RemoveAllListeners();
            pbThis.interactable = true;
            pbThis.GetComponent<CommonButtonAction>().enabled = true;
            // Every draw first re-enables the button and its CommonButtonAction. Only owned
            // story-route and voice rows then get a listener, and locked rows have both turned off
            // below.
            if (data.IsOwn)
            {
                switch (data.MCharaIntimacyBonus.give_type)
                {
                    case Quaritro.Model.MCharaIntimacyBonus.GiveType.release_route:
                        // Story select is opened with seriesId 2 and stageId 3 set as properties
                        // and no transition type argument. The bonus's give_id is not passed here.
                        pbThis.onClick.AddListener(() =>
                        {
                            RALDATOR.UpperView.SceneTransitionManager.GotoScene(RALDATOR.UpperView.SceneType.StorySelect,
                                new Quaritro.Story.Main.StorySelectParam(){seriesId = 2, stageId = 3});
                        });
                        break;
                    case Quaritro.Model.MCharaIntimacyBonus.GiveType.voice:
                        pbThis.onClick.AddListener(() => { RALDATOR.UpperView.SceneTransitionManager.GotoScene(RALDATOR.UpperView.SceneType.AlbumVoice, new Quaritro.Album.Voice.AlbumVoiceSceneParams(data.MCharaIntimacyBonus.m_chara_id, false)); });
                        break;
                    case MCharaIntimacyBonus.GiveType.item:
                    case Quaritro.Model.MCharaIntimacyBonus.GiveType.card:
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Locked rows turn off both the button and its click feedback.
                pbThis.interactable = false;
                pbThis.GetComponent<CommonButtonAction>().enabled = false;
            }

            // goLine may be unassigned. It is only ever turned off in this method, for the row
            // flagged IsLast.
            if (goLine != null)
            {
                if (data.IsLast)
                {
                    goLine.SetActive(false);
                }
            }

            yield break;
        }
    }

    public class KizunaRankUpItemListerView : LayoutGroupItemLister<KizunaRankUpItemCell, KizunaRankUpItemCell.ItemData>
    {
        [SerializeField]
        private GameObject pnListIsEmpty;

        protected override void OnCreateCell(KizunaRankUpItemCell cell)
        {
        }

        /// <summary>
        /// Takes canPressBtn on top of the data list and applies it to every cell after the base
        /// lister has received the list.
        /// </summary>
        public void SetItemList(List<KizunaRankUpItemCell.ItemData> dataList, bool canPressBtn)
        {
            base.SetItemList(dataList);
            this.pnListIsEmpty.SetActive(dataList.Count == 0);
            // Sets interactable on each cell's root Button. DrawData also writes interactable on
            // pbThis, depending on ownership.
            _cells.ForEach((cell) =>
            {
                cell.GetComponent<Button>().interactable = canPressBtn;
            });
        }
    }
}
