/*
 * Prepares and starts a story. OnEnterScene takes the StoryPrepareData passed by
 * SceneTransitionManager, or builds a sample one, and fills the title card. It then builds a new
 * engine Config whose local folders sit under the save directory, and runs Download to fetch the
 * scenario XML and the assets the scenario loader lists. OnAppearScene shows the effect and the
 * tap mask. A tap fires the animator's FinishTrigger, and the effect's end callback runs
 * StartStory, which loads StoryPlay additively and hands the engine a JSON of the scenario id,
 * user names and folders. The static _sceneParam is also read by the static FinishStory,
 * BreakStory and SkipStory, which report the end and return to the scene named in it.
 */
using Quaritro.Model;
using Quaritro.Story;
using ScriptEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SolteDor;
using RALDATOR.ResourceLoader;
using RALDATOR.Sound;
using RALDATOR.UI;
using RALDATOR.UpperView;
using Quaritro.StoryPlay;

namespace Quaritro.ScriptEngine
{
    public class StoryPrepareSceneController : SceneControllerBase, IBackKeyHandler
    {
        /// <summary>
        /// Turned off at the end of StartStory, after the start callback has run.
        /// </summary>
        [SerializeField]
        private Camera _uiCamera;

        /// <summary>
        /// Disabled 0.2 seconds after StoryPlay has finished loading additively.
        /// </summary>
        [SerializeField]
        private Camera _2dCamera;

        /// <summary>
        /// Faded to zero alpha with a zero duration, so at once, in the callback StartStory runs
        /// after the engine load.
        /// </summary>
        [SerializeField]
        private RawImage _mainBuffer;

        [SerializeField]
        private TextMesh _titleText;

        [SerializeField]
        private TextMesh _chapterText;

        [SerializeField]
        private TextMesh _storyNameText;

        /// <summary>
        /// Shown by OnAppearScene. A tap hides it and fires FinishTrigger, and the end of that
        /// animation starts the story.
        /// </summary>
        [SerializeField]
        private Button _mask;

        [SerializeField]
        private SpriteRenderer _background;

        /// <summary>
        /// Carries the AnimationEventCommon whose endCallback starts the story. It is disabled
        /// again once the story is running.
        /// </summary>
        [SerializeField]
        private GameObject _effectRoot;

        [SerializeField]
        private Animator _animator;

        /// <summary>
        /// First background name in the scenario. Download sets it, and OnEnterScene uses it to
        /// load the backdrop after the download finishes.
        /// </summary>
        private string _bgName = string.Empty;
        /// <summary>
        /// Guards StartStory so that a second end callback cannot load StoryPlay twice. This class
        /// never resets it.
        /// </summary>
        private bool _isStoryStart = false;
        private GameObject transitionObject;

        /// <summary>
        /// Server folders. Each is prefixed to a file name before ResourcePathResolver turns it
        /// into a URL, and each pairs with a local folder set in CreateEngineConfig.
        /// </summary>
        const string SRV_IMAGE = "appli/story/img/";
        const string SRV_BG = "appli/img/bg/body/";
        const string SRV_AUDIO = "appli/audio/";
        const string SRV_BGM = "appli/audio/bgm/";
        const string SRV_SE = "appli/audio/se/";
        const string SRV_VOICE = "appli/audio/voice/";
        const string SRV_LIVE2D = "appli/img/live2d/";
		const string SRV_MOVIE = "appli/movie/";
		/// <summary>
		/// Characters allowed in one title line before SetInitData shrinks the font.
		/// </summary>
		const int MAX_TITLE_LENGTH = 12;
		/// <summary>
		/// Holds the most recent popup created by ShowStoryFinishBonusPopup.
		/// </summary>
		private static StoryFinishBonusPopup _bonusPopup = null;

		private void Awake()
		{
            base.Awake();
			// Clears anything left on the background queue, which Download also uses to prefetch
			// the next story.
			ResourceDownloader.ClearDonwloadInfo(ResourceDownloader.QueueType.Background);
			// Hiding the mask first keeps a second tap from firing the trigger again.
			this._mask.onClick.AddListener(delegate ()
			{
				this._mask.gameObject.SetActive(false);
				this._animator.SetTrigger("FinishTrigger");
			});
			// The callback passed to StartStory hides the effect and clears the main buffer only
			// after the engine has its JSON and one more second has passed.
			this._effectRoot.GetComponent<AnimationEventCommon>().endCallback = delegate ()
			{
				base.StartCoroutine(this.StartStory(delegate ()
				{
					this._effectRoot.SetActive(false);
					this._mainBuffer.DOFade(0f, 0f);
				}));
			};
			// Installs the game's system config into the script engine before any story is loaded.
			global::ScriptEngine.Site.SystemConfig.Instance = StoryController.GetQuaritroSystemConfig();
			// Stays hidden until OnAppearScene shows it.
			this._mask.gameObject.SetActive(false);
		}

        /// <summary>
        /// Static so the static end methods can still read the return scene and story id. It is
        /// replaced on every OnEnterScene.
        /// </summary>
        private static StoryPrepareData _sceneParam = null;

        public override IEnumerator OnEnterScene()
        {
			SoundManager.BGM.Stop(0.2f);

			_sceneParam = SceneTransitionManager.currentSceneParam as StoryPrepareData;
            // With no parameter passed, a built-in sample story with a fixed title and names is
            // used, saved under the persistent data path.
            if (_sceneParam == null)
			{
				_sceneParam = new StoryPrepareData ();
				_sceneParam.scriptFileName = "10000000_0100";
				_sceneParam.storyName = "第1話";
				_sceneParam.storyTitle = "暁";
				_sceneParam.userFirstName = "名前";
				_sceneParam.userLastName = "名字";
				_sceneParam.saveDir = VCPlugin.GetPersistentDataPath ();
			}
            // SetInitData runs first because it fills an empty saveDir and serverDir.
            // CreateEngineConfig and Download both read those values.
            SetInitData();
            CreateEngineConfig();
            // Pre-load mode stays on while assets are listed and fetched. StartStory sets it back
            // to 0.
            Config.Instance.PreLoadFlag = 1;

            // The background is loaded only after the download, because _bgName is known only once
            // the scenario has been parsed.
            yield return Download(_sceneParam.scriptFileName, false);

            TextureLoader.Default.Load(string.Format("bg/body/{0}", _bgName), _background);
        }

        public override IEnumerator OnAppearScene()
        {
            yield return base.OnAppearScene();

            yield return new WaitForSeconds(0.5f);
			
			this._effectRoot.SetActive(true);
			this._mask.gameObject.SetActive(true);
        }

		private IEnumerator StartStory(Action onSceneloaded)
        {
            if (_isStoryStart)
            {
                yield break;
            }

            _isStoryStart = true;
			this._mask.gameObject.SetActive(false);

			// The audio listener is switched off here, and UnloadStory switches it back on for
			// every end status.
			RALDATOR.Sound.SoundManager.SetAudioListenerEnabled(false);

            Config.Instance.PreLoadFlag = 0;
			yield return StartCoroutine(SceneTransitionManager.LoadAdditiveScene(AdditiveSceneType.StoryPlay));

			yield return new WaitForSeconds(0.2f);

			this._2dCamera.gameObject.SetActive (false);

			// The folders come from the Config built in CreateEngineConfig, so the engine looks
			// where Download saved the files.
			var config = Config.Instance;
            var dict = new Dictionary<string, object>
            {
                { "scenario_id", _sceneParam.scriptFileName },
                { "first_name", _sceneParam.userFirstName },
                { "last_name", _sceneParam.userLastName },

                { "temp_dir", config.TempDir },
                { "temp_audio_dir", config.TempAudioDir },

                { "local_dir_root", config.LocalDirRoot },
                { "local_dir_script", config.LocalDirScript },
                { "local_dir_image", config.LocalDirImage },
                { "local_dir_audio", config.LocalDirAudio },
                { "local_dir_bgm", config.LocalDirBgm },
                { "local_dir_se", config.LocalDirSe },
                { "local_dir_voice", config.LocalDirVoice },
                { "local_dir_live2d_root", config.LocalDirLive2DRoot },
                { "local_dir_movie", config.LocalDirMovie },
                { "pre_load_flag", 0 }
            };
            Config.Instance.PreLoadFlag = 0;

            var json = SolteDor.MiniJson.Serialize(dict);

			StoryHandler.Singleton().Load(json);

			// The engine gets one second before the callback hides the effect and the UI camera
			// goes off.
			yield return new WaitForSeconds(1);

			if (onSceneloaded != null)
			{
				onSceneloaded();
			}
			this._uiCamera.gameObject.SetActive(false);

			Debug.LogError("NEXT STORY ID:" + _sceneParam.nextStoryId);
            // The next story is fetched on the background queue, with no loading view, while this
            // one plays.
            if (!string.IsNullOrEmpty(_sceneParam.nextStoryId))
            {
                StartCoroutine(Download(_sceneParam.nextStoryId, true));
            }
		}

        void SetInitData()
        {
            if (!string.IsNullOrEmpty(_sceneParam.storyTitle))
            {
                _titleText.text = _sceneParam.storyTitle;

                // 改行で分割
                var titles = new List<string>();
                // A title with a line break starts at font size 56, and a single-line title at 63.
                if (_titleText.text.Contains("\r") || _titleText.text.Contains("\n"))
                {
                    _titleText.fontSize = 56;
                    // The text is split on '\r' and '\n' separately, so a "\r\n" break leaves an
                    // empty entry, which never exceeds the limit.
                    titles = _titleText.text.Split(new[] { '\r', '\n' }).ToList();
                }
                else
                {
                    _titleText.fontSize = 63;
                    titles.Add(_titleText.text);
                }
                // タグが無く、文字数オーバーしていたら小さくする
                if (_titleText.text.Contains("</") == false && titles.Any(d => d.Length > MAX_TITLE_LENGTH))
                {
					var ratio = MAX_TITLE_LENGTH / ((float)_sceneParam.storyTitle.Length);
                    var fontSize = _titleText.fontSize * ratio;
					_titleText.fontSize = (int)fontSize;
                }
            }

            // A missing chapter or story name hides its text object instead of showing it empty.
            SetTextObject(_sceneParam.chapterName, _chapterText);
            SetTextObject(_sceneParam.storyName, _storyNameText);

            // saveDir can arrive empty. It then falls back to the persistent data path, the same
            // as in the sample parameter.
            if (string.IsNullOrEmpty(_sceneParam.saveDir))
            {
				_sceneParam.saveDir = VCPlugin.GetPersistentDataPath();
            }

            if (string.IsNullOrEmpty(_sceneParam.serverDir))
            {
                // serverDir names the folder under appli/ from which Download fetches the scenario
                // XML.
                _sceneParam.serverDir = "story";
            }

			PlayerPrefs.SetFloat("back_board_color", 1);
		}

        void SetTextObject(string param, TextMesh textObject)
        {
            if (textObject == null) return;

            if (string.IsNullOrEmpty(param))
            {
                textObject.gameObject.SetActive(false);
            }
            else
            {
                textObject.text = param;
            }
        }

        /// <summary>
        /// Builds a new engine Config with ForceNewInstance and roots every local folder at
        /// saveDir, adding a slash if it is missing. For example, "/data" gives "/data/story/" for
        /// scripts and "/data/img/live2d/" for Live2D.
        /// </summary>
        Config CreateEngineConfig()
        {
            var engineConfig = Config.ForceNewInstance();

            var saveDir = _sceneParam.saveDir;
            if (!_sceneParam.saveDir.EndsWith("/"))
            {
                saveDir = _sceneParam.saveDir + "/";
            }

			engineConfig.TempDir = saveDir;
			engineConfig.TempAudioDir = saveDir;

			engineConfig.LocalDirRoot = saveDir;
			engineConfig.LocalDirScript = saveDir + "story/";
			engineConfig.LocalDirAudio = saveDir + "audio/";
			engineConfig.LocalDirBgm = saveDir + "audio/bgm/";
			engineConfig.LocalDirSe = saveDir + "audio/se/";
			engineConfig.LocalDirVoice = saveDir + "audio/voice/";
			// Backgrounds and story images share this one local folder, though they come from
			// different server folders.
			engineConfig.LocalDirImage = saveDir + "img/bg/body/";
			engineConfig.LocalDirLive2DRoot = saveDir + "img/live2d/";
			engineConfig.LocalDirMovie = saveDir + "movie/";

            // Lipsync sizes start out empty.
            var live2DLipsyncSizes = new Dictionary<string, float>();
			engineConfig.Live2DLipsyncSizes = live2DLipsyncSizes;

            return engineConfig;
        }

        /// <summary>
        /// Static entry points that end a story; each passes its own status to UnloadStory.
        /// </summary>
        public static void FinishStory()
        {
            UnloadStory(StoryEndStatus.FINISH);
        }

        public static void BreakStory()
        {
            UnloadStory(StoryEndStatus.BREAK);
        }

        public static void SkipStory()
        {
            UnloadStory(StoryEndStatus.SKIP);
        }

        static void UnloadStory(StoryEndStatus status)
        {
			SoundManager.SetAudioListenerEnabled(true);
            // Only FINISH and SKIP leave the story here. BREAK only re-enables the listener.
            if (StoryEndStatus.FINISH == status || status == StoryEndStatus.SKIP)
            {
                // Unloads StoryPlay and goes to the return scene with a black fade.
                Action finishStory = () =>
                {
                    SceneTransitionManager.UnloadAdditiveScene(AdditiveSceneType.StoryPlay);
                    SceneTransitionManager.GotoScene(_sceneParam.returnSceneType, _sceneParam.returnSceneParam, TransitionType.FadeBlack);
				};
                // A story id above zero is first reported to the server. If the call does not
                // succeed, finishStory never runs and the scene stays as it is.
                if (_sceneParam.storyId > 0)
                {
                    IApi api = StoryFinishApiFactory.Create(_sceneParam.returnSceneParam, _sceneParam.storyId);
                    api.Connect<StoryFinishDto>((suc, _result) =>
                    {
                        if (!suc) return;

                        // ボーナスがあれば、ダウンロードを行う
                        if (_result.bonus_list != null && _result.bonus_list.Count > 0)
                        {
                            // The method is static and has no scene instance, so its coroutines
                            // run on the ContentsDataManager singleton.
                            SingletonBehaviour<ContentsDataManager>.Instance.StartCoroutine(ShowStoryFinishBonusPopup(_result, finishStory));
                        }
                        else
                        {
                            finishStory();
                        }
                    });
                }
                else
                {
                    finishStory();
                }
            }
        }

        /// <summary>
        /// Queues icons for item bonuses, plus one shared icon if there is any illust or movie
        /// bonus, and waits for the default queue. It then shows the bonus popup, whose SetData
        /// callback leaves the story.
        /// </summary>
        static IEnumerator ShowStoryFinishBonusPopup(Quaritro.Story.StoryFinishDto result, Action finishStory)
        {
            var target = result.bonus_list.Where(bonus => bonus.give_type == GiveType.item);
            foreach (var item in target)
            {
                TextureLoader.Item.RegisterDownloadInfo(item.give_id, ResourceDownloader.QueueType.Default);
            }

            if (result.bonus_list.Exists(b => b.give_type == GiveType.illust))
            {
				TextureLoader.Default.RegisterDownloadInfo("common/Icon_Square_Illust.png", ResourceDownloader.QueueType.Default);
            }
            
			if (result.bonus_list.Exists(b => b.give_type == GiveType.movie))
			{
				TextureLoader.Default.RegisterDownloadInfo("common/Icon_Square_Movie.png", ResourceDownloader.QueueType.Default);
			}
            yield return ResourceDownloader.StartDownloadAndWait(false, ResourceDownloader.LoadingResourceViewType.Default, null, ResourceDownloader.QueueType.Default);

            _bonusPopup = UpperViewManager.CreateAndShow<StoryFinishBonusPopup> ("Prefabs/Story/Story_FinishBonus", UpperViewMode.Popup, UpperViewLayer.Alert, null, true);
            _bonusPopup.SetData(result.bonus_list, null, () =>
            {
                // finishStory runs one frame later, through StorySceneFinish.
                SingletonBehaviour<ContentsDataManager>.Instance.StartCoroutine(StorySceneFinish(finishStory));
            }, false);
        }

        private static IEnumerator StorySceneFinish (Action finishStory)
        {
            yield return null;
            
            if (finishStory != null)
            {
                finishStory();
            }
        }

        /// <summary>
        /// Each press closes the first open dialog, checked in the order option, history, jump,
        /// menu. If one of these singletons is null, the check stops there. With none open, the key
        /// does nothing.
        /// </summary>
        public void OnClickBackKey()
        {
            var optionDialog = NOptionDialog.Singleton();
            if (optionDialog == null)
            {
                return;
            }
            if (optionDialog.IsShown())
            {
                optionDialog.Hide();
                return;
            }

            var historyDialog = NHistoryDialog.Singleton();
            if (historyDialog == null)
            {
                return;
            }
            if (historyDialog.IsShown())
            {
                historyDialog.Hide();
                return;
            }

            var jumpDialog = NJumpDialog.Singleton();
            if (jumpDialog == null)
            {
                return;
            }
            if (jumpDialog.IsShown())
            {
                jumpDialog.Hide();
                return;
            }

            var menuDialog = NMenuDialog.Singleton();
            if (menuDialog == null)
            {
                return;
            }
            if (menuDialog.IsShown())
            {
                menuDialog.Hide();
                return;
            }
        }

		/// <summary>
		/// Fetches the scenario XML for storyId and parses it for the files it uses, then registers
		/// every missing file. Live2D models take two rounds: first their JSON files, then the
		/// model, textures, physics and idle motion those files name. isBackground selects the
		/// background queue, turns off every loading view, and skips the return to the previous
		/// scene when the scenario cannot be read.
		/// </summary>
		private IEnumerator Download(string storyId, bool isBackground)
        {
			var queueType = isBackground ? ResourceDownloader.QueueType.Background : ResourceDownloader.QueueType.Default;
			var config = Config.Instance;
            var scenarioFile = storyId + ".xml";
            var scenarioPath = config.LocalDirScript + scenarioFile;
            var localPath = config.LocalDirRoot;

            // ディレクトリが無ければ作る
            if (!Directory.Exists(config.LocalDirRoot))
            {
                Directory.CreateDirectory(config.LocalDirRoot);
            }
			if (!Directory.Exists(config.LocalDirScript))
			{
                Directory.CreateDirectory(config.LocalDirScript);
			}
			if (!Directory.Exists(config.LocalDirAudio))
			{
                Directory.CreateDirectory(config.LocalDirAudio);
			}
			if (!Directory.Exists(config.LocalDirBgm))
			{
                Directory.CreateDirectory(config.LocalDirBgm);
			}
			if (!Directory.Exists(config.LocalDirSe))
			{
                Directory.CreateDirectory(config.LocalDirSe);
			}
			if (!Directory.Exists(config.LocalDirVoice))
			{
                Directory.CreateDirectory(config.LocalDirVoice);
			}
			if (!Directory.Exists(config.LocalDirImage))
			{
                Directory.CreateDirectory(config.LocalDirImage);
			}
			if (!Directory.Exists(config.LocalDirLive2DRoot))
			{
                Directory.CreateDirectory(config.LocalDirLive2DRoot);
			}
			if (!Directory.Exists(config.LocalDirMovie))
			{
                Directory.CreateDirectory(config.LocalDirMovie);
			}

            var url = ResourcePathResolver.GetDownloadURL("appli/" + _sceneParam.serverDir + "/" + scenarioFile, null);
			// Unlike the assets, the scenario is registered without a File.Exists check, and with
			// true as the third argument.
			ResourceDownloader.RegisterDownloadInfo(
                url,
				scenarioPath,
				true,
				queueType,
				false
			);

			if (!isBackground)
			{
				LoadingViewManager.Show(LoadingType.Default);
			}
            yield return ResourceDownloader.StartDownloadAndWait(false, ResourceDownloader.LoadingResourceViewType.None, null, queueType);
			if (!isBackground)
			{
				LoadingViewManager.Hide(LoadingType.Default);
			}

            // If the read fails, the error is logged and the rest of the download is skipped; a story
            // being opened goes back to the scene it was opened from, as there is nothing to play.
            byte[] scenarioBytes = null;
            try
            {
                scenarioBytes = File.ReadAllBytes(scenarioPath);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
            if (scenarioBytes == null)
            {
                if (!isBackground)
                {
                    SceneTransitionManager.GotoScene(_sceneParam.returnSceneType, _sceneParam.returnSceneParam, TransitionType.FadeBlack);
                }
                yield break;
            }

            var loader = new global::ScriptEngine.Loader(null, config);
            var dict = loader.GetUseImageList(scenarioBytes);

            // The first background entry becomes this scene's backdrop.
            _bgName = dict["background"][0];

            List<string> imageList = null;
            // In src, names containing .mp3 go to the audio folders and names with .png or .jpg
            // are kept as they are. Any other name gets .png added, so "face01" is fetched as
            // appli/story/img/face01.png. Files already on disk are skipped.
            if (dict.TryGetValue("src", out imageList))
            {
                foreach (var item in imageList)
                {
                    var file = item;
                    var serverPath = SRV_IMAGE;
                    localPath = config.LocalDirImage;
                    if (item.Contains(".mp3"))
                    {
                        serverPath = SRV_AUDIO;
                        localPath = config.LocalDirAudio;
                    }
                    else if (item.Contains(".png") || item.Contains(".jpg"))
                    {
                        // 拡張子付きのimgは何もしない
                    }
                    else
                    {
                        file = item + ".png";  // 拡張子省略の場合は".png"
                    }

					if (File.Exists (localPath + file))
					{
						continue;
					}

					var url2 = ResourcePathResolver.GetDownloadURL(serverPath + file, null);
					ResourceDownloader.RegisterDownloadInfo(
						url2,
						localPath + file,
						false,
						queueType,
						false
					);
				}
            }

            // Each list is fetched from its server folder into the matching local folder, skipping
            // files that already exist.
            SetDownloadList(dict, "background", SRV_BG, config.LocalDirImage, queueType);
            SetDownloadList(dict, "character", SRV_IMAGE, config.LocalDirImage, queueType);
            SetDownloadList(dict, "bgm", SRV_BGM, config.LocalDirBgm, queueType);
            SetDownloadList(dict, "se", SRV_SE, config.LocalDirSe, queueType);
            SetDownloadList(dict, "voice", SRV_VOICE, config.LocalDirVoice, queueType);
			SetDownloadList(dict, "movie", SRV_MOVIE, config.LocalDirMovie, queueType);
			SetDownloadList(dict, "other_image", SRV_IMAGE, config.LocalDirImage, queueType);
            SetDownloadList(dict, "other_sound", SRV_AUDIO, config.LocalDirAudio, queueType);


            // live2d
            string charaId = string.Empty;
            string tmpLive2DServerPath = String.Empty;
            string tmpLive2DLocalPath = String.Empty;

            List<string> live2dList = null;
            localPath = config.LocalDirLive2DRoot;
            if (dict.TryGetValue("live2d", out live2dList))
            {
                foreach (var live2d in live2dList)
                {
                    if (string.IsNullOrEmpty(live2d)) continue;

                    // The first two characters of a name pick the character folder, so
                    // "ab_walk.mtn" goes to live2d/ab/mtn/.
                    charaId = live2d.Substring(0, 2);

					tmpLive2DLocalPath = localPath + charaId + "/mtn/";


					// mtn
					if (File.Exists (tmpLive2DLocalPath + live2d))
					{
						continue;
					}

					if (!Directory.Exists(tmpLive2DLocalPath))
					{
                    	Directory.CreateDirectory(tmpLive2DLocalPath);
					}

                    tmpLive2DServerPath = SRV_LIVE2D + charaId + "/mtn/";

					var url3 = ResourcePathResolver.GetDownloadURL(tmpLive2DServerPath + live2d, null);
					ResourceDownloader.RegisterDownloadInfo(
						url3,
						tmpLive2DLocalPath + live2d,
						false,
						queueType,
						false
					);
                }
            }

            // Each model JSON is added to jsonList even when it is already on disk, because its
            // contents name the further files to fetch.
            List<string> live2duri = null;
            var jsonList = new List<string>();
            if (dict.TryGetValue("live2duri", out live2duri))
            {
                foreach (var live2d in live2duri)
                {
                    if (string.IsNullOrEmpty(live2d)) continue;

                    charaId = live2d.Substring(0, 2);

					tmpLive2DLocalPath = localPath + charaId + "/moc/";
					tmpLive2DServerPath = SRV_LIVE2D + charaId + "/moc/";

					if (!File.Exists(tmpLive2DLocalPath + live2d))
					{
						var url3 = ResourcePathResolver.GetDownloadURL(tmpLive2DServerPath + live2d, null);
						ResourceDownloader.RegisterDownloadInfo(
							url3,
							tmpLive2DLocalPath + live2d,
							false,
							queueType,
							false
						);
					}

					jsonList.Add(live2d);
                }
            }

			ILoadingResourceView loadingView = null;
			// A loading view appears only for a foreground download with something queued. The
			// second round reuses it.
			if (!isBackground && ResourceDownloader.GetRegisteredCount(queueType) > 0)
			{
				loadingView = ResourceDownloader.CreateAndShowLoadingView(ResourceDownloader.LoadingResourceViewType.Default);
			}
			// This first round must finish so the model JSON files can be read below.
			yield return ResourceDownloader.StartDownloadAndWait(false, loadingView, null, queueType);

			List<string> l2dFiles = null;
            foreach (var jsonPath in jsonList)
            {
                l2dFiles = new List<string>();

                charaId = jsonPath.Substring(0, 2);
				tmpLive2DLocalPath = localPath + charaId + "/moc/";
                tmpLive2DServerPath = SRV_LIVE2D + charaId + "/moc/";

                if (!File.Exists(tmpLive2DLocalPath + jsonPath))
                {
                    Debug.LogError("Live2D file not found: " + tmpLive2DLocalPath + jsonPath);
                    continue;
                }
				// The model, texture and physics names come from the model JSON and are fetched
				// into the same moc/ folder.
				var availablePortrait = CharacterConfigData.Load(File.ReadAllText(tmpLive2DLocalPath + jsonPath));
				var modelName = availablePortrait.GetModelName();
				l2dFiles.Add(modelName);

                var textureNum = availablePortrait.GetTextureNum();
				for (int i = 0; i < textureNum; i++)
				{
                    l2dFiles.Add(availablePortrait.GetTextureName(i));
				}

				for (int i = 0; i < textureNum; i++)
				{
					var texturePath = availablePortrait.GetTextureName(i);
                    int index = texturePath.LastIndexOf("/"); //avatar_0001_04/texture_00.png
					
                    l2dFiles.Add(texturePath);

					// A texture name's part before the last slash is a subfolder, created before
					// the file is downloaded into it.
					var path = tmpLive2DLocalPath + texturePath.Substring(0, index);
					if (!Directory.Exists(path))
					{
						Directory.CreateDirectory(path);
					}
				}
				l2dFiles.Add(availablePortrait.GetPhysicsName());

                // Unlike the lists above, these files are registered without checking whether they
                // are already on disk. Empty names, such as a missing physics file, are skipped.
                foreach (var l2dFile in l2dFiles)
                {
                    if (string.IsNullOrEmpty(l2dFile)) continue;
                    var url7 = ResourcePathResolver.GetDownloadURL(tmpLive2DServerPath + l2dFile, null);
                    ResourceDownloader.RegisterDownloadInfo(
                        url7,
                        tmpLive2DLocalPath + l2dFile,
                        false,
                        queueType,
                        false
                    );
                }

                var idolMotion = availablePortrait.GetIdolMotion();
                // With no idle motion set, the model's name plus "_idle.mtn" is used. That file is
                // fetched from the mtn/ folder.
                if (string.IsNullOrEmpty(idolMotion))
                {
                    idolMotion = availablePortrait.GetName() + "_idle.mtn";
                }

				tmpLive2DServerPath = SRV_LIVE2D + charaId + "/mtn/";
				tmpLive2DLocalPath = localPath + charaId + "/mtn/";

				var url8 = ResourcePathResolver.GetDownloadURL(tmpLive2DServerPath + idolMotion, null);
				ResourceDownloader.RegisterDownloadInfo(
					url8,
					tmpLive2DLocalPath + idolMotion,
					false,
					queueType,
					false
				);
			}

			// The view is hidden, and its removal awaited, before Download returns.
			yield return ResourceDownloader.StartDownloadAndWait(false, loadingView, null, queueType);
			if (loadingView != null)
			{
				var hideComplete = false;
				UpperViewManager.HideAndDestroy(loadingView.gameObject, () =>
				{
					hideComplete = true;
				}, true);
				yield return new WaitUntil(() => hideComplete);
			}
		}

		/// <summary>
		/// Registers every name in dict[type] that is missing from localDir, to be downloaded from
		/// serverPath. A missing key does nothing.
		/// </summary>
		private void SetDownloadList (Dictionary<string, List<string>> dict, string type, string serverPath, string localDir, ResourceDownloader.QueueType queueType)
        {
            List<string> list = null;
            if (dict.TryGetValue(type, out list))
            {
                foreach (var item in list)
                {
                    if (File.Exists(localDir + item))
                    {
                        continue;
                    }

					var url = ResourcePathResolver.GetDownloadURL(serverPath + item, null);
					ResourceDownloader.RegisterDownloadInfo(
						url,
						localDir + item,
						false,
						queueType,
						false
					);
				}
            }
		}
	}
}
