/*
 * Sets up one season button in the season list, for either a main story series or an event series.
 * On the main tab it chooses between the prologue view and the other-chapter view by series id 1,
 * and loads a title image for any series other than the prologue. It then loads the button image
 * and shows the badge. It also wires the click to pass the series back, and on the main tab it
 * disables and grays the button of an unreleased series. The image paths depend on the current tab
 * of StorySelectSceneController.Instance.
 */
using System;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 章選択 ボタン表示
/// </summary>
namespace Quaritro.Story
{
    public class StorySeasonController : MonoBehaviour
    {
        [SerializeField]
        private Button SeasonButton;

        [SerializeField]
        private RawImage ButtonImage;

        [SerializeField]
        private RawImage ChapterNameImage;

        [SerializeField]
        private GameObject PrologueChapter;

        [SerializeField]
        private GameObject OtherChapter;

        [SerializeField]
        private GameObject BadgeGroupObject;

        [SerializeField]
        private Text BadgeText;

        [SerializeField]
        private Text ComingSoonLabel;

        public void Initialize(IStorySeries storySeriesDto, Action<IStorySeries> onClickSeasonBtn)
        {
            // Both views start hidden, so event series, and main series of any other DTO type,
            // show neither.
            PrologueChapter.SetActive(false);
            OtherChapter.SetActive(false);

            if (StorySelectSceneController.Instance.IsCurrentTab(StoryPartCategory.main) &&
                storySeriesDto is StorySeriesDto)
            {
                var story = (StorySeriesDto)storySeriesDto;
                PrologueChapter.SetActive(story.m_story_series_id == 1);
                OtherChapter.SetActive(story.m_story_series_id != 1);

                if (story.m_story_series_id != 1)
                {
                    // Series 7 loads /story_select/Img_StoryTitle_07.png; a null texture leaves
                    // the old image.
                    TextureLoader.Default.LoadOrDownload(
                        string.Format("/story_select/Img_StoryTitle_{0:D2}.png", story.m_story_series_id),
                        (texture) =>
                        {
                            if (texture != null)
                            {
                                ChapterNameImage.texture = texture;
                            }
                        }
                    );
                }
            }

            var btnImgParent = ButtonImage.transform.parent.GetComponent<Graphic>();
            // The parent stays fully transparent until the button image arrives, so a failed load
            // keeps it invisible.
            btnImgParent.color = new Color(1, 1, 1, 0);
            // ロード終わるまで待つ
            TextureLoader.Default.LoadOrDownload(GetButtonImageFileName(storySeriesDto.SeriesId),
                (texture) =>
                {
                    if (texture != null)
                    {
                        ButtonImage.texture = texture;
                        btnImgParent.color = new Color(1, 1, 1, 1);
                    }
                }
            );

            if (storySeriesDto.badge_count > 0)
            {
                BadgeGroupObject.SetActive(true);
                BadgeText.text = storySeriesDto.badge_count.ToString();
            }
            else
            {
                BadgeGroupObject.SetActive(false);
            }

            SeasonButton.onClick.RemoveAllListeners();
            SeasonButton.onClick.AddListener(() => onClickSeasonBtn.Invoke(storySeriesDto));

            // メインストーリーの場合は前半を解放してない場合、ボタンを非表示にする
            // （この画面がメインストーリーだけであることが前提）
            SeasonButton.interactable = !StorySelectSceneController.Instance.IsCurrentTab(StoryPartCategory.main) || storySeriesDto.release_flag;

            ComingSoonLabel.gameObject.SetActive(!SeasonButton.interactable);

            // Only StorySeriesDto carries a message, so other series types keep the label's
            // previous text.
            if (storySeriesDto is StorySeriesDto)
            {
                var story = (StorySeriesDto)storySeriesDto;
                ComingSoonLabel.text = story.unrelease_message;
            }

            if (!SeasonButton.interactable)
            {
                // Only active graphics are found here; of the badge group, only a graphic on the
                // badge group object itself is skipped, not the graphics under it.
                var graphics = this.GetComponentsInChildren<Graphic>();
                foreach(var g in graphics)
                {
                    if (g.gameObject == BadgeGroupObject || g == ComingSoonLabel) continue;
                    g.color = Color.gray;
                }
            }
        }

        /// <summary>
        /// 画像ファイル名取得
        /// </summary>
        /// <param name="seriesId"></param>
        /// <returns></returns>
        private string GetButtonImageFileName(int seriesId)
        {
            // Main uses /story_select and events use /fes, both with the id padded to two digits;
            // any other tab throws.
            if (StorySelectSceneController.Instance.IsCurrentTab(StoryPartCategory.main))
            {
                return string.Format("/story_select/Img_Story_{0:D2}.png", seriesId);
            }
            else if (StorySelectSceneController.Instance.IsCurrentTab(StoryPartCategory.events))
            {
                return string.Format("/fes/Img_Story_{0:D2}.png", seriesId);
            }
            throw new SystemException("Unexpected StoryPartCategory. part: " + StorySelectSceneController.Instance.CurrentTab);
        }
    }
}
