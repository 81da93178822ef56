/*
 * Runs the quest result scene. OnEnterScene reads the scene parameter and posts the quest id to
 * the finish API. On success it logs a battle event, queues tutorial assets in the tutorial, waits
 * for downloads, loads the background and then the card art, and plays the quest character's
 * finish voice. OnAppearScene waits for the response, runs the experience sub-controller and then
 * the reward sub-controller, which gets OnFinishResultReward as its finish callback. That callback
 * either plays the tutorial messages and goes home, or reloads the area list to navigate back
 * toward the played stage. Tutorial UI is torn down on disappear and exit.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;
using Quaritro.Card;
using Quaritro.Model;

using Quaritro.Tutorial;

namespace Quaritro.Quest.Result
{
    public class QuestResultController : SceneControllerBase
    {
        #region

        [Header("SubControllers")]
        [SerializeField] private QuestResultExpController ExpResultController;
        [SerializeField] private QuestResultRewardController ResultRewardController;
        [Header("Labels")]
        [SerializeField] private Text CharaComment;
        [Header("Images")]
        [SerializeField] private RawImage Background;
        [SerializeField] private RawImage CharaImage;

        #endregion



        #region

        /// <summary>
        /// Set by the finish API callback; OnAppearScene checks it once per frame until it is set.
        /// </summary>
        private QuestFinishDto Dto;
        private QuestFinishPostParameter _questData;
        private IEnumerator _messageTutorial;

        private bool _isTutorial;
        /// <summary>
        /// {0} takes 1 to 3, so index 0 becomes /tutorial/body/tutorial_quest_result_1.png;
        /// registration and ExecuteTutorial share this format.
        /// </summary>
        private string _tutorialImagePathFormat = ("/tutorial/body/tutorial_quest_result_{0}.png");

        #endregion

        #region



        /// <summary>
        /// シーン表示開始前
        /// </summary>
        /// <returns></returns>
        public override IEnumerator OnEnterScene()
        {
            yield return base.OnEnterScene();

			// The previous scene must pass a QuestFinishPostParameter, because any other type
			// throws InvalidCastException here.
			_questData = (QuestFinishPostParameter) SceneTransitionManager.currentSceneParam;
            var beforeRank = ContentsDataManager.Instance.playerData.rank;
			
			//API取得
			var api = new QuestFinishApi();
			api.AddPostParameter(new { m_quest_id = _questData.param.m_quest_id });
            var succeeded = false;
            yield return api.ConnectAndWait<QuestFinishDto>((bool suc, QuestFinishDto dto) =>
            {
				succeeded = suc;
				Dto = dto;
			});

			// A failed call ends the entry coroutine here, which skips the analytics, the
			// downloads and the image loads.
			if (!succeeded)
			{
				yield break;
			}
            #region Adjust event logging
            // Quests in the events category are logged with the Fes battle event, and all others
            // with the plain battle event.
            if (_questData.param.area_category == AreaCategory.events.ToString())
            {
                AdjustSettings.TrackEventBattleFes();
            }
            else
            {
                AdjustSettings.TrackEventBattle();
            }
            #endregion            
            // Cached so that the disappear, exit and reward steps use the same tutorial state.
            _isTutorial = ContentsDataManager.Instance.commonData.is_tutorial;
            if (_isTutorial) {
                for (int i = 0; i < 3; i++) {
                    TextureLoader.Default.RegisterDownloadInfo(string.Format(_tutorialImagePathFormat, i + 1),
                                                               ResourceDownloader.QueueType.Default);
                }
				
                TutorialUtility.RegisterDownloadTutorialChara(TutorialChara.nn00aa, TutorialChara.nn00ac, TutorialChara.nn00af);
            }
            
			// Waits on the Default queue, which holds the tutorial assets registered above.
			yield return ResourceDownloader.StartDownloadAndWait(false, ResourceDownloader.LoadingResourceViewType.Default, queueType: ResourceDownloader.QueueType.Default);
            CharaComment.text = Dto.character_info.comment;
            
			//キャラ表示
            bool backgroundLoaded = false;
            TextureLoader.Default.LoadOrDownload(
                $"bg/body/{_questData.background_file_name}",
                Background,
                () => backgroundLoaded = true);

            // The background and the card art load one after the other, and each wait ends when
            // its loader callback sets the flag.
            yield return new WaitUntil(() => backgroundLoaded);

            bool charaLoaded = false;
            TextureLoader.CardFull.LoadOrDownload(
                new CardFullLoadInfo(
                    Dto.character_info.m_card_id,
                    Dto.character_info.display_limit_break_flag,
                    CardFullImageType.full_length),
                CharaImage,
                () => charaLoaded = true);

            yield return new WaitUntil(() => charaLoaded);

            // Applies the card's face layout to the character image only after its texture has
            // loaded.
            CardFullLayoutUtil.SetLayoutUIRoot(
                Dto.character_info.m_card_id,
				Dto.character_info.display_limit_break_flag,
                CharaImage.transform,
				CardFullLayoutUtil.LayoutType.Face, CardFullLayoutUtil.FaceScaleType.Adjust);
            
            // The voice comes from the played quest's card character, found in master data, not
            // from the response's character info.
            StartCoroutine(_questData.GetMQuest().MCard.MChara.CoPlayVoice(CategoryType.quest_finish));
        }

        /// <summary>
        /// シーン隠蔽開始前
        /// </summary>
        /// <returns></returns>
        public override IEnumerator OnDisappearScene()
        {
            if (_isTutorial) {
                TutorialManager.HideArrow();
                TutorialManager.HideFocusAndOverlay(true);
                TutorialManager.LiftDownAllObject();
            }
            yield break;
        }

        /// <summary>
        /// シーン終了
        /// </summary>
        /// <returns></returns>
        public override IEnumerator OnExitScene()
        {
            if (_isTutorial) {
                // Tutorial objects are destroyed only after ending the tutorial has finished.
                yield return TutorialManager.EndTutorialAndWait();
                TutorialManager.DestroyAll();
            }
        }

        /// <summary>
        /// シーン出現後
        /// </summary>
        /// <returns></returns>
        public override IEnumerator OnAppearScene()
        {
            // Dto is set by OnEnterScene's API callback, so the loop below yields one frame at a
            // time until it is set.
            yield return base.OnAppearScene();
            while (Dto == null) yield return 0;

            // 経験値情報及びレベルアップ演出
            yield return ExpResultController.Initialize(Dto, () =>
            {
                // When the experience step finishes, it is hidden, and the reward step is shown
                // and started with OnFinishResultReward as its completion callback.
                ExpResultController.gameObject.SetActive(false);

                ResultRewardController.gameObject.SetActive(true);
                ResultRewardController.Initialize(Dto, _questData, OnFinishResultReward);
            });
        }

        #endregion

        #region



        /// <summary>
        /// 報酬リスト表示終了。暗転して戻る
        /// </summary>
        public void OnFinishResultReward()
        {
            if (_isTutorial) {
                _messageTutorial = ExecuteTutorial();
                StartCoroutine(_messageTutorial);
            } else {
                // Reloads the area list to find the stage the quest belongs to; a failed call
                // leaves the scene as it is.
                new AreaListApi().Connect<AreaListDto>((bool suc, AreaListDto dto) =>
                {
                    if (!suc)
                    {
                        return;
                    }

                    // The area category and stage type strings from the request are parsed back to
                    // enums to locate the stage.
                    UAreaStage data = dto.FindUAreaStage(EnumUtil.Parse<AreaCategory>(_questData.param.area_category),
                        EnumUtil.Parse<AreaDifficulty>(_questData.param.stage_type), _questData.param.m_area_id);

                    if (data == null)
                    {
                        // If no stage matches, the game returns to the top scene.
                        SceneTransitionManager.GotoScene(SceneType.Top, null, TransitionType.BgChange);
                        return;
                    }

                    // Carries the played deck number to the next scene along with the stage data.
                    data.LastUseDeckNumber = _questData.param.deck_number;
                    if (data.quest_list == null)
                    {
                        // Without a quest list, the area select scene opens instead of stage
                        // select.
                        SceneTransitionManager.GotoScene(SceneType.QuestAreaSelect, data,
                                                         TransitionType.FadeBlack);
                        return;
                    }
                    // Marks the played quest as selected in the stage list that is passed to stage
                    // select.
                    data.quest_list.Find(q => q.m_quest_id == _questData.param.m_quest_id).select_flag = true;
                    SceneTransitionManager.GotoScene(SceneType.QuestStageSelect, data, TransitionType.FadeBlack);
                });
            }
        }
        
        public IEnumerator ExecuteTutorial() {
            // These paths match the ones registered in OnEnterScene, so the textures were queued
            // for download before the results ran.
            var tutorialTextures = new Texture[3];
            for (int i = 0; i < 3; i++) {
                tutorialTextures[i] = TextureLoader.Default.Load(string.Format(_tutorialImagePathFormat, i+1));
            }

		    TutorialManager.StartTutorial();
		    
			TutorialManager.ShowOverlay();

			// Shows four messages in order; the last one has no image, and the scene then goes
			// home.
			yield return TutorialUtility.ShowMessageAndWait(
                new TutorialMessageInfo(
                    ExternalTextController.Instance.GetText("tutorial_quest_result_message1"),
                    Vector2.zero,
                    tutorialTextures[0],
                    TutorialChara.nn00af),
                new TutorialMessageInfo(
                    ExternalTextController.Instance.GetText("tutorial_quest_result_message2"),
                    Vector2.zero,
                    tutorialTextures[1],
                    TutorialChara.nn00ac),
                new TutorialMessageInfo(
                    ExternalTextController.Instance.GetText("tutorial_quest_result_message3"),
                    Vector2.zero,
                    tutorialTextures[2],
                    TutorialChara.nn00aa),
                new TutorialMessageInfo(
                    ExternalTextController.Instance.GetText("tutorial_quest_result_message4"),
                    Vector2.zero,
                    null,
                    TutorialChara.nn00ac)
            );

            SceneTransitionManager.GotoScene(SceneType.Home, null, TransitionType.BgChange);
        }

        #endregion
    }
}
