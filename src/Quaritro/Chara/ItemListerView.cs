/*
 * Draws one row per intimacy bonus reward: the required rank, an icon or a card thumbnail chosen
 * by the reward type, and an owned or locked state. A row counts as owned once the character's
 * current rank reaches the bonus's condition. Owned story-route and voice rows get a click handler
 * that changes scene, and locked rows have their button disabled. ItemListerView hands a list of
 * ItemData to its base lister and shows an empty-list panel when the list has no items.
 */
namespace Quaritro.Chara
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using RALDATOR.ResourceLoader;
    using RALDATOR.UI;

    public class ItemCell : ItemListerCell<ItemCell.ItemData>
    {
        [SerializeField]
        private Button pbThis;

        [SerializeField]
        private Text lbKizunaRank;

        [SerializeField]
        private Text lbName;

        [SerializeField]
        private GameObject goNewBadge;

        [SerializeField]
        private GameObject goLockBadge;

        [SerializeField]
        private GameObject goOwnBadge;

        [SerializeField]
        private Image imgBase;

        [SerializeField]
        private RawImage icon;

        [SerializeField]
        private GameObject cardThumbnail;

        [SerializeField] private GameObject goFor;

        public class ItemData
        {
            public Quaritro.Model.MCharaIntimacyBonus MCharaIntimacyBonus { get; set; }

            public int CurrentKizunaRank { get; set; }

            /// <summary>
            /// Owned once the current rank reaches the threshold: with condition_intimacy 5, rank 5
            /// or 6 is owned and rank 4 is not.
            /// </summary>
            public bool IsOwn { get { return CurrentKizunaRank >= this.MCharaIntimacyBonus.condition_intimacy; } }
        }

        protected override IEnumerator DrawData(ItemData data)
        {
            lbKizunaRank.text = data.MCharaIntimacyBonus.condition_intimacy.ToString();

            // Null until a thumbnail exists under this cell. The card branch creates one, and
            // every other branch hides it if present, so a reused cell never shows a stale card
            // beside a new icon.
            Card.SmallThumbnailItemController thumbnail = this.GetComponentInChildren<Card.SmallThumbnailItemController>();
            switch (data.MCharaIntimacyBonus.give_type)
            {
                case Quaritro.Model.MCharaIntimacyBonus.GiveType.item:
                    this.icon.gameObject.SetActive(true);
                    if (thumbnail != null)
                    {
                        thumbnail.gameObject.SetActive(false);
                    }

                    TextureLoader.Item.LoadOrDownload(data.MCharaIntimacyBonus.give_id, this.icon);
                    break;

                case Quaritro.Model.MCharaIntimacyBonus.GiveType.release_route:
                    this.icon.gameObject.SetActive(true);
                    if (thumbnail != null)
                    {
                        thumbnail.gameObject.SetActive(false);
                    }

                    TextureLoader.Default.LoadOrDownload("common/Icon_Square_Story.png", this.icon);
                    break;

                case Quaritro.Model.MCharaIntimacyBonus.GiveType.voice:
                    this.icon.gameObject.SetActive(true);
                    if (thumbnail != null)
                    {
                        thumbnail.gameObject.SetActive(false);
                    }

                    // Upper-cases the first letter of the enum name, so voice becomes "Voice" and
                    // the path is common/Icon_Square_Voice.png.
                    var strVoice = char.ToUpper(data.MCharaIntimacyBonus.give_type.ToString()[0]) +
                                   data.MCharaIntimacyBonus.give_type.ToString().Substring(1);
                    TextureLoader.Default.LoadOrDownload("common/Icon_Square_" + strVoice + ".png", this.icon);
                    break;

                case Quaritro.Model.MCharaIntimacyBonus.GiveType.card:
                    this.icon.gameObject.SetActive(false);
                    if (thumbnail == null)
                    {
                        // The clone is parented to this cell, so the GetComponentInChildren call
                        // on the next draw finds and reuses it instead of creating another.
                        var clonedThumbnail = Instantiate(this.cardThumbnail, this.transform);
                        clonedThumbnail.transform.localPosition += new Vector3(-309f, -9f); // to draw card in the middle
                        thumbnail = clonedThumbnail.GetComponent<Card.SmallThumbnailItemController>();
                    }

                    // The thumbnail is selectable only when the row is owned, which matches the
                    // lock badge set below.
                    thumbnail.DrawData(new Card.ThumbnailDrawData
                    {
                        m_card_id = data.MCharaIntimacyBonus.give_id,
                        scale = 0.7f,
                        display_limit_break_flag = false,
                        default_image_type = Card.DefaultThumbnailType.NoImage,
                        is_selectable = data.IsOwn
                    }, Card.CardStatusType.none);
                    thumbnail.gameObject.SetActive(true);
                    break;
            }

            this.lbName.text = data.MCharaIntimacyBonus.description;

            this.goNewBadge.SetActive(false);
            // The lock and own badges are always opposite, and the new badge is always hidden in
            // this cell.
            this.goLockBadge.SetActive(!data.IsOwn);
            this.goOwnBadge.SetActive(data.IsOwn);

            // Locked rows get a base tinted to half grey and show goFor, and their icon is tinted
            // grey below. Owned rows keep white.
            this.imgBase.color = data.IsOwn ? Color.white : new Color(0.5f, 0.5f, 0.5f);
            this.goFor.SetActive(!data.IsOwn);

            this.icon.color = data.IsOwn ? Color.white : Color.gray;

            // Earlier listeners are removed first, so each draw of the same cell keeps only its own
            // handler.
            pbThis.onClick.RemoveAllListeners();
            pbThis.interactable = true;
            pbThis.GetComponent<CommonButtonAction>().enabled = true;
            // Only owned story-route and voice rows get a listener. Owned item and card rows stay
            // interactable but do nothing when clicked.
            if (data.IsOwn)
            {
                switch (data.MCharaIntimacyBonus.give_type)
                {
                    case Quaritro.Model.MCharaIntimacyBonus.GiveType.release_route:
                        // Opens story select with a fade to black and passes the bonus's give_id
                        // after two fixed arguments. The lambda captures this draw's data, so it
                        // targets the row as last drawn.
                        pbThis.onClick.AddListener(() =>
                        {
                            RALDATOR.UpperView.SceneTransitionManager.GotoScene(RALDATOR.UpperView.SceneType.StorySelect,
                                new Quaritro.Story.Main.StorySelectParam(2, 3, data.MCharaIntimacyBonus.give_id), RALDATOR.UpperView.TransitionType.FadeBlack);
                        });
                        break;
                    case Quaritro.Model.MCharaIntimacyBonus.GiveType.voice:
                        // Opens the voice album for the bonus's own character, using m_chara_id
                        // rather than give_id.
                        pbThis.onClick.AddListener(() => { RALDATOR.UpperView.SceneTransitionManager.GotoScene(RALDATOR.UpperView.SceneType.AlbumVoice, new Quaritro.Album.Voice.AlbumVoiceSceneParams(data.MCharaIntimacyBonus.m_chara_id, false), RALDATOR.UpperView.TransitionType.FadeBlack); });
                        break;
                    case Quaritro.Model.MCharaIntimacyBonus.GiveType.item:
                    case Quaritro.Model.MCharaIntimacyBonus.GiveType.card:
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Locked cells turn off both the button and its click feedback; each draw turns
                // them back on before this point.
                pbThis.interactable = false;
                pbThis.GetComponent<CommonButtonAction>().enabled = false;
            }

            // All work above runs synchronously, so the coroutine ends on its first step. Texture
            // loads finish through the loader later.
            yield break;
        }
    }

    /// <summary>
    /// Lists ItemCell rows. Creating a cell needs no extra setup.
    /// </summary>
    public class ItemListerView : LayoutGroupItemLister<ItemCell, ItemCell.ItemData>
    {
        [SerializeField]
        private GameObject pnListIsEmpty;

        protected override void OnCreateCell(ItemCell cell)
        {
        }

        public override void SetItemList(List<ItemCell.ItemData> dataList)
        {
            base.SetItemList(dataList);
            // Runs after the base call. The empty panel is shown only when the list has zero
            // items.
            this.pnListIsEmpty.SetActive(dataList.Count == 0);
        }
    }
}
