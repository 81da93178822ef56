/*
 * Draws one chapter button from a main story route DTO. It tints the button's graphics white or
 * gray by release_flag, loads the character, chapter and amulet images asynchronously, and fills
 * in the name and badge. It then wires the click: a released chapter hands the whole route list
 * and itself to the callback, while an unreleased one opens the release condition popup instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.Story.Main.ChapterSelect
{
	public class ChapterController : MonoBehaviour
	{
        [SerializeField]
        private PopupUtil pfPopupUtil;
        [SerializeField]
        private GameObject ChapterItemGroup;
		[SerializeField]
		private RawImage CharacterImage;

		[SerializeField]
		private RawImage ChapterImage;
        [SerializeField]
        private RawImage imgChapterAmulet;
		[SerializeField]
		private Text NameText;

		[SerializeField]
		private GameObject BadgeGroup;
        [SerializeField]
        private Image LockIcon;
        [SerializeField]
        private StorySecondReleaseConditonPopup _secondHalfConditionPopup;
        [SerializeField]
        private Text _lbComingSoon;

        private StoryRouteMainDto _chapterData;
        /// <summary>
        /// Kept as a field so that repeated Initialize calls tint from the base color, not from an
        /// already grayed one.
        /// </summary>
        private readonly Color _defaultTextColor = SiteConfig.TextMainColor;
        
        public void Initialize(StoryRouteMainDto chapterData, List<StoryRouteMainDto> routeList, Action<List<StoryRouteMainDto>, StoryRouteMainDto> callback)
		{
            _chapterData = chapterData;

            // Inactive children are included, so hidden parts are tinted too. When the chapter is
            // unreleased, every graphic except the lock icon and the coming soon label turns gray,
            // and the name text gets its base color times gray, halving each of r, g and b.
            var graphics = gameObject.GetComponentsInChildren<Graphic>(true);
            foreach (var g in graphics)
            {
                if (g == _lbComingSoon)
                {
                    // The label shows only for unreleased chapters; a null message becomes empty
                    // text.
                    _lbComingSoon.gameObject.SetActive(!chapterData.release_flag);
                    _lbComingSoon.text = chapterData.unrelease_message ?? string.Empty;
                }
                else if (g == NameText)
                {
                    g.color = _defaultTextColor * (chapterData.release_flag ? Color.white : Color.gray);
                }
                else if (g != LockIcon)
                {
                    g.color = chapterData.release_flag ? Color.white : Color.gray;
                }
            }


            if (CharacterImage != null)
			{
				// The load completes later through the callback; a null texture leaves the
				// previous image in place.
				RALDATOR.ResourceLoader.TextureLoader.CharaThumb.LoadOrDownload(new RALDATOR.ResourceLoader.CharaLoadInfo(chapterData.m_chara_id, RALDATOR.ResourceLoader.CharaImageType.thumb_rectangle),
					(texture) =>
					{
						if (texture != null)
						{
							CharacterImage.texture = texture;
						}
					}
				);
			}

			if (ChapterImage != null)
			{
				// D2 pads the series id to two digits, so series 3 loads
				// /story_select/Img_Story_03.png.
				RALDATOR.ResourceLoader.TextureLoader.Default.LoadOrDownload(string.Format("/story_select/Img_Story_{0:D2}.png", chapterData.m_story_series_id),
					(texture) =>
					{
						if (texture != null)
						{
							ChapterImage.texture = texture;
						}
					}
				);
			}

            if (imgChapterAmulet != null)
            {
                RALDATOR.ResourceLoader.TextureLoader.ChapterAmulet.LoadOrDownload(chapterData.m_story_series_id, imgChapterAmulet, null);
            }

            if (NameText != null)
            {
                // ~章
                if (chapterData.StageType == 1)
                {
                    NameText.text = chapterData.SeriesName;
                }

                // キャラ名
                if (chapterData.StageType == 2)
                {
                    NameText.text = chapterData.chara_name;
                }
            }

            if (LockIcon != null)
            {
                LockIcon.gameObject.SetActive(!chapterData.release_flag);
            }

            if (BadgeGroup == null) return;

            // The badge shows only for a released chapter with a count above zero.
            BadgeGroup.SetActive(chapterData.release_flag && chapterData.badge_count > 0);
			if (chapterData.release_flag && chapterData.badge_count > 0)
			{
				// A second half's copy is set up before ChapterSetCell activates it: inactive children count.
				var text = BadgeGroup.GetComponentInChildren<Text>(true);
				text.text = chapterData.badge_count.ToString();
			}

			var button = gameObject.GetComponent<Button>();
            // Only IsComingSoon disables the button; a chapter that is merely unreleased stays
            // clickable so the popup can explain its condition.
            button.interactable = !chapterData.IsComingSoon;
            // Clearing the listeners first keeps a reinitialized button from stacking several
            // handlers on one click.
            button.onClick.RemoveAllListeners();
			button.onClick.AddListener(
                () =>
                {
                    if (!chapterData.release_flag)
                    {
                        pfPopupUtil.ShowReleaseConditionPopup(_chapterData);
                        return;
                    }

                    if (callback != null)
                    {
                        callback(routeList, chapterData);
                    }
                }
            );
		}
	}
}
