/*
 * Runs one home-screen character. Initialize sets up the buttons, the name text and a voice list
 * filtered by the current costume. It then downloads the Live2D files in two rounds, builds a
 * HomeLive2DPlayer and plays a first voice. Each tap plays another voice and, while taps may still
 * earn intimacy, asks the server for intimacy and shows the gauge and rank-up popups. Two buttons
 * switch between normal and full screen mode, which changes which voices can play. Initialize must
 * finish before taps or PlayAction, because the costume, model path, player and voice tables are
 * all set there.
 */
using System;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using RALDATOR.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;
using RALDATOR.Sound;
using Quaritro.Model;
using UniRx;
using Quaritro.Chara;
using Quaritro.Album.Voice;
using Quaritro.Quest.Result;

namespace Quaritro.Home
{
    /// <summary>
    /// Scene component: Awake stores it as the static Instance and OnDestroy releases its model.
    /// Initialize has to be started as a coroutine before the character can be shown.
    /// </summary>
    public class HomeCharacter : MonoBehaviour
    {
        #region singleton
        /// <summary>
        /// Awake sets this to the newest awakened component. OnDestroy clears it only while it
        /// still points to this one, so destroying an older component leaves a newer instance in
        /// place.
        /// </summary>
        static HomeCharacter _instance = null;

        public static HomeCharacter Instance
        {
            get { return _instance; }
        }

        [SerializeField] private Text _charaName;
        [SerializeField] private Text _charaComment;
        [SerializeField] private Text _intimacyLevelText;

        /// <summary>
        /// Tapping it runs OnClick. Initialize replaces every listener on it.
        /// </summary>
        [SerializeField] private Button _touchObject;

        [SerializeField] private Button _serifSwitchButton;
        [SerializeField] private GameObject _serifGroup;
        [SerializeField] private Text _serifSwitchButtonLabel;

        [SerializeField] private Transform _live2DParent;

        [SerializeField] private KizunaRankUpPopup _kizunaRankUpPopup;
        /// <summary>
        /// Shown as a modal by OnClickImp when level or exp changed, and destroyed again after its
        /// gauge animation ends.
        /// </summary>
        [SerializeField] private GameObject _initimacyUpPopupPrefab;

        #endregion

        #region member

        /// <summary>
        /// Data given to Initialize; its chara id is sent with every intimacy request.
        /// </summary>
        private HomeCharaDto _dto;

        /// <summary>
        /// Taps left that can still earn intimacy. OnClickImp skips the request while this is zero
        /// or less, and overwrites it with the count the server returns.
        /// </summary>
        private int _restIntimacyGetCount;

        /// <summary>
        /// Local path of the model json, set in DownloadLive2DData and passed as Uri in every play
        /// parameter.
        /// </summary>
        private string _modelPath = string.Empty;
        private HomeLive2DPlayer _live2DCharacter;

        /// <summary>
        /// Home voices left after costume filtering. A once-by-day voice is taken out after its
        /// first play.
        /// </summary>
        private List<HomeCharaDto.HomeVoive> _mVoiceList;
        private MCostume _MCostume;

        /// <summary>
        /// The random pick in PlayAction excludes this id, so when it is the only candidate no
        /// random voice plays.
        /// </summary>
        private int beforeVoiceId;    //前に再生した音声ID

        /// <summary>
        /// Set from the serif group's state in Initialize. OnSerifSwitchClick toggles it, and
        /// returning to normal mode sets it to true.
        /// </summary>
        private bool _serifGroupActive;

        /// <summary>
        /// Maps voice id to priority. A positive value makes that voice a limited candidate. After
        /// it plays the value is set to 0, so it can then come back only through the random pick.
        /// </summary>
        private Dictionary<int, int> _dicVoicePriority;

        /// <summary>
        /// In Normal mode PlayAction leaves out fullscreen-only voices. The mode buttons switch
        /// this value.
        /// </summary>
        private DisplayMode _mode = DisplayMode.Normal;

        [SerializeField] private MoveAndFadeUIGroup _leftGroup;
        [SerializeField] private MoveAndFadeUIGroup _rightGroup;
        [SerializeField] private GameObject _charaGroup;
        [SerializeField] private Button _toFullScrenModeButton;
        [SerializeField] private Button _toNormalModeButton;

        public enum DisplayMode 
        {
            Normal,
            FullScreen,
        }

        /// <summary>
        /// Watcher on the player's idle state, created by SetDisableToNormalModeButton and disposed
        /// before each new voice choice.
        /// </summary>
        private IDisposable _currentIdolObserver = null;

        /// <summary>
        /// Called with the voice id whenever a limited voice (positive priority or once-by-day) is
        /// chosen. It can be set from outside but only read here.
        /// </summary>
        public UnityEngine.Events.UnityAction<int> OnPlayLimitedVoice { private get; set; }

        #endregion

        void Awake()
        {
            _instance = this;
        }
        /// <summary>
        /// Does nothing when there is no player, so Initialize and OnDestroy can both call it.
        /// </summary>
        void Terminate()
        {
            if (this._live2DCharacter != null)
            {
                this._live2DCharacter.DestroyResource();
                Destroy(this._live2DCharacter.gameObject);
                this._live2DCharacter = null;
            }
        }

        public void OnDestroy()
        {
            Terminate();
            if (_instance == this)
            {
                _instance = null;
            }        
        }

        //Awakeだと、EnableがFalseだと呼んでもらえない
        public IEnumerator Initialize(HomeCharaDto dto_, List<AlbumVoiceDto> albumVoices_ = null, int intimacyLevel_ = 0, int restIntimacyGetCount_ = 0)
        {
            // Removes the model from an earlier Initialize before a new one is built.
            Terminate();

            this._dto = dto_;
            this._restIntimacyGetCount = restIntimacyGetCount_;

            Debug.Log("this._restIntimacyGetCount = " + _restIntimacyGetCount);

            //セリフ表示切替ボタン初期化
            if (_serifSwitchButton != null)
            {
                // Earlier listeners are removed before adding, so each extra Initialize call
                // leaves exactly one handler on these buttons.
                _serifSwitchButton.onClick.RemoveListener(OnSerifSwitchClick);
                _serifSwitchButton.onClick.AddListener(OnSerifSwitchClick);
                _serifGroupActive = _serifGroup.activeSelf;
            }

            // キャラ表示モード切替ボタン初期化
            if (_toFullScrenModeButton != null && _toNormalModeButton != null)
            {
                _toFullScrenModeButton.onClick.RemoveListener(OnToFullScreenModeClick);
                _toFullScrenModeButton.onClick.AddListener(OnToFullScreenModeClick);
                _toNormalModeButton.onClick.RemoveListener(OnToNormalModeClick);
                _toNormalModeButton.onClick.AddListener(OnToNormalModeClick);
                // The full screen button is shown only when the data allows it.
                _toFullScrenModeButton.gameObject.SetActive(_dto.is_display_fullscreen_mode);
            }

            //オブジェクトタッチ初期化
            if (_touchObject != null)
            {
                // Every listener is removed here, not only OnClick, so a handler added elsewhere
                // is dropped too.
                _touchObject.onClick.RemoveAllListeners();
                _touchObject.onClick.AddListener(OnClick);
            }

            //名前テキスト初期化
            MChara mChara = GetMChara(_dto.m_chara_id);
            // GetMChara caches by id, so a repeated Initialize for the same chara reuses the
            // earlier lookup.
            if (_charaName != null)
                _charaName.text = mChara.short_name;

            //音声リスト初期化
            if (_dto.home_voice_list != null && _dto.home_voice_list.Count > 0)
            {
                // Priorities are copied into a table, so a played voice can be lowered without
                // touching the voice data.
                _mVoiceList = _dto.GetHomeVoice();
                _dicVoicePriority = new Dictionary<int, int>();
                foreach (var i in _mVoiceList)
                {
                    // Dictionary.Add throws if two entries share an m_voice_id.
                    _dicVoicePriority.Add(i.homeVoice.m_voice_id, i.homeVoice.priority);
                }
            }

            // 親密度の表示初期化
            if(_intimacyLevelText != null)
            {
                _intimacyLevelText.text = intimacyLevel_.ToString();
            }

            //m_voice.m_costume_idが0の場合は特定の条件などにかかわらず選択対象となる。
            _MCostume = _dto.MCostume;
            // Without a costume the coroutine ends here, so no model is downloaded or created.
            if (_MCostume == null) {
                Debug.LogError("Error : HomeCharacter is initialize failed. MCostume is null.");
                yield break;
            }

            if (this._mVoiceList != null)
            {
                // Keeps voices whose costume condition is 0 or less, or equals the current
                // costume. With costume 5, conditions 0 and 5 stay and 7 is dropped.
                this._mVoiceList.RemoveAll(d => d.homeVoice.condition_home_costume_id > 0 && d.homeVoice.condition_home_costume_id != this._MCostume.m_costume_id);
            }

            // Waits for the download and model creation. SetupLive2D ends by playing the first
            // voice.
            yield return StartCoroutine(SetupLive2D(this._MCostume.model_file_name, this._mVoiceList, albumVoices_));
        }

        public void OnClick()
        {
            Debug.Log("OnClick()");
            // The coroutine runs on this component, so Unity stops it if the object is disabled or
            // destroyed.
            StartCoroutine(this.OnClickImp());
        }

        public IEnumerator OnClickImp()
        {
            // A voice plays on every tap, before the intimacy request and whatever its result.
            this.PlayAction();

            if (this._restIntimacyGetCount <= 0)
                yield break;

            //親密度獲得の処理・UIの更新
            IntimacyHomeApi.Parameter postParam = new IntimacyHomeApi.Parameter();
            postParam.m_chara_id = this._dto.m_chara_id;

            IntimacyHomeDto Dto = null;
            var   succeeded = false;
            // Waits for the request. On failure the local count stays the same and no popup is
            // shown.
            yield return new IntimacyHomeApi(postParam).
                ConnectAndWait((bool suc, IntimacyHomeDto dto) => { succeeded = suc; Dto = dto; });
            if (!succeeded)
                yield break;

            // The server's count replaces the local one instead of being decremented here.
            this._restIntimacyGetCount = Dto.chara_intimacy.rest_intimacy_get_count;
            // Popups appear only if level or exp changed. Level 3 to 3 with exp 120 to 120 shows
            // nothing; exp 120 to 130 shows the gauge.
            if ((Dto.chara_intimacy.intimacy.after != Dto.chara_intimacy.intimacy.before) || (Dto.chara_intimacy.intimacy_exp.after != Dto.chara_intimacy.intimacy_exp.before))
            {
                SoundManager.SE.Play("se_203");
                GameObject intimacyUpPopup = UpperViewManager.CreateAndShow(this._initimacyUpPopupPrefab, UpperViewMode.Modal, UpperViewLayer.Popup);
                HomeIntimacyGaugeController controller = intimacyUpPopup.GetComponent<HomeIntimacyGaugeController>();
                controller.Initialize(Dto);
                // The gauge popup stays until its animation ends. It is then destroyed before the
                // level text and rank-up check run.
                yield return StartCoroutine(controller.AnimationStart());
                UpperViewManager.HideAndDestroy(intimacyUpPopup);

                if (this._intimacyLevelText != null)
                {
                    this._intimacyLevelText.text = Dto.chara_intimacy.intimacy.after.ToString();
                }

                // The rank-up check takes a list, so the single result is wrapped in one.
                List<ResultInfo.Intimacy> intimacies = new List<ResultInfo.Intimacy>();
                intimacies.Add(Dto.chara_intimacy);
                if (KizunaRankUpPopup.HasUnlockedBonuses(intimacies))
                {
                    var kizunaPopup = UpperViewManager.CreateAndShow(this._kizunaRankUpPopup, UpperViewMode.Popup, UpperViewLayer.Popup);
                    // This popup is not awaited, and the coroutine ends right after it appears.
                    kizunaPopup.Init(intimacies, true);
                }
            }
        }

        /// <summary>
        /// Live2D関する初期化を行うコルーチン
        /// ダウンロード、表示などを行う
        /// </summary>
        /// <param name="modelJsonFileName_"></param>
        /// <param name="voiceList_"></param>
        /// <param name="albumVoices_"></param>
        /// <returns></returns>
        public IEnumerator SetupLive2D(string modelJsonFileName_, List<HomeCharaDto.HomeVoive> voiceList_, List<AlbumVoiceDto> albumVoices_)
        {
            // Files must be on disk before the player is made, since the play parameters point at
            // local paths.
            yield return StartCoroutine(this.DownloadLive2DData(modelJsonFileName_, voiceList_, albumVoices_));

            GameObject live2DCharacterObj = new GameObject();
            live2DCharacterObj.name = "Live2DChara";
            // The new object sits under _live2DParent at local origin with unit scale, on layer 0.
            live2DCharacterObj.transform.SetParent(this._live2DParent);
            live2DCharacterObj.transform.localScale = Vector3.one;
            live2DCharacterObj.transform.localPosition = Vector3.zero;

            live2DCharacterObj.layer = 0;
            this._live2DCharacter = live2DCharacterObj.AddComponent<HomeLive2DPlayer>();

            // Plays the first voice as soon as the model exists.
            PlayAction();
        }

        /// <summary>
        /// m_voiceレコードの条件に合わせて声をかける
        /// </summary>
        private void PlayAction()
        {
            // With no voices, a blank body motion and an idle motion are built from the first two
            // characters of the model file name. For example, 'xy123.json' gives 'xy00aa.mtn' and
            // 'xy00_idle.mtn' in the folder xy/mtn.
            if (_mVoiceList == null || _mVoiceList.Count <= 0)
            {
                string fileName = Path.GetFileName(this._modelPath);
                var param = new HomeLive2DPlayer.Param
                {
                    BodyMotion = GetMotionLocalPath(fileName.Substring(0, 2) + "00aa.mtn"),//ブランクモーションでOK＼(＾ｏ＾)／
                    Uri = this._modelPath,
                    IdleMotion = GetMotionLocalPath(fileName.Substring(0, 2) + "00_idle.mtn"),
                    PartsBodyMode = this._MCostume.body_mode_id.ToString(),
                    PartsStateMode = this._MCostume.state_mode_id.ToString(),
                };
                this._live2DCharacter.Play(param, null);

                if (_mVoiceList == null || _mVoiceList.Count <= 0)
                {
                    Debug.LogError("Not found available m_voice record.");
                }
            }
            else
            {
                IEnumerable<HomeCharaDto.HomeVoive> voices = this._mVoiceList;

                // Only Normal mode filters out fullscreen-only voices; in full screen every voice
                // stays a candidate.
                if (this._mode == DisplayMode.Normal)
                {
                    voices = voices.Where(d => d.homeVoice.fullscreen_only_flag == false);
                }

                // Ends the idle watcher from the previous voice before a new voice may start
                // another.
                if (this._currentIdolObserver != null)
                {
                    this._currentIdolObserver.Dispose();
                }

                // Candidates have a positive stored priority or the once-by-day flag. The winner
                // is picked by the priority in the voice data, not the stored one. Ties keep list
                // order because OrderByDescending is stable.
                var limited = voices.Where(v => (this.GetVoicePriority(v.homeVoice.m_voice_id) > 0) || v.homeVoice.once_by_day_flag).OrderByDescending(v => v.homeVoice.priority).FirstOrDefault();
                if (limited != null)
                {
                    // A fullscreen-only voice disables the return-to-normal button until the
                    // player is idle again; any other voice re-enables it.
                    if (limited.homeVoice.fullscreen_only_flag == true)
                    {
                        this.SetDisableToNormalModeButton();
                    }
                    else if (this._toNormalModeButton != null)
                    {
                        this._toNormalModeButton.interactable = true;
                    }

                    this.PlayAction(limited.mVoice);
                    // A once-by-day voice reports its play to the server without waiting for a
                    // reply and leaves the list. Its flag would otherwise keep it a candidate even
                    // at priority 0.
                    if (limited.homeVoice.once_by_day_flag)
                    {
                        new PlayHomeVoiceApi().Connect<PlayHomeVoiceDto>(null);
                        this._mVoiceList.Remove(limited);
                    }
                    else { this.SetVoicePriority(limited.homeVoice.m_voice_id, 0); }

                    if (this.OnPlayLimitedVoice != null)
                    {
                        this.OnPlayLimitedVoice(limited.homeVoice.m_voice_id);
                    }

                    this.beforeVoiceId = limited.mVoice.m_voice_id;
                    return;
                }

                // Picks from the candidates other than the last voice played. With 10, 11 and 12
                // after 11, voices 10 and 12 each have an equal chance.
                var tmpList = voices.Where(d => d.mVoice.m_voice_id != this.beforeVoiceId);
                if (tmpList.Any())
                {
                    // Integer Random.Range excludes the upper bound, so the index runs from 0 to
                    // Count-1.
                    var index = UnityEngine.Random.Range(0, tmpList.Count());
                    var homeVoice = tmpList.ElementAt(index);
                    if (homeVoice.homeVoice.fullscreen_only_flag == true)
                    {
                        this.SetDisableToNormalModeButton();
                    }
                    else if (this._toNormalModeButton != null)
                    {
                        this._toNormalModeButton.interactable = true;
                    }

                    this.PlayAction(homeVoice.mVoice);
                    this.beforeVoiceId = homeVoice.mVoice.m_voice_id;
                    return;
                }
            }
        }

        /// <summary>
        /// Entry point for album voice data. The motion is chosen for the current costume, as with
        /// home voices.
        /// </summary>
        public void PlayAction(AlbumVoiceDto albumVoice_)
        {
            this.PlayAction(albumVoice_.GetMotionFileName(this._MCostume.m_costume_id), albumVoice_.voice_file_name, albumVoice_.comment);
        }

        private void PlayAction(MVoice mVoice_) {
            this.PlayAction(mVoice_.GetMotionFileName(this._MCostume.m_costume_id), mVoice_.voice_file_name, mVoice_.comment);
        }

        /// <summary>
        /// The idle motion name comes from the first two characters of the motion name, so
        /// motion_file_name needs at least two characters.
        /// </summary>
        private void PlayAction(string motion_file_name, string voice_file_name, string comment)
        {
            var param = new HomeLive2DPlayer.Param
            {
                BodyMotion = GetMotionLocalPath(motion_file_name),
                Uri = this._modelPath,
                IdleMotion = GetMotionLocalPath(motion_file_name.Substring(0, 2) + "00_idle.mtn"),
                PartsBodyMode = this._MCostume.body_mode_id.ToString(),
                PartsStateMode = this._MCostume.state_mode_id.ToString()
            };

            // Sets the comment text and, if a TypewriterText is on the same object, restarts its
            // reveal.
            if(this._charaComment != null)
            {
                this._charaComment.text = comment;
                var typewriter = this._charaComment.gameObject.GetComponent<TypewriterText>();
                if(typewriter != null)
                {
                    typewriter.Play();
                }
            }

            // In the tutorial no voice sound plays and the player gets no audio source, so only
            // the motion runs. Otherwise all voices are stopped first so only one plays.
            if (!SingletonBehaviour<ContentsDataManager>.Instance.commonData.is_tutorial)
            {
                SoundManager.Voice.StopAll();
                var audioSource = SoundManager.Voice.Play(voice_file_name);
                this._live2DCharacter.Play(param, audioSource);
            }
            else
            {
                this._live2DCharacter.Play(param, null);
            }
        }

        int _charaId;
        MChara _mChara;
        /// <summary>
        /// One-entry cache: a different id clears it, and a null lookup result is tried again on
        /// the next call.
        /// </summary>
        MChara GetMChara(int m_chara_id_)
        {
            if (this._charaId != m_chara_id_)
            {
                this._mChara = null;
            }
            this._charaId = m_chara_id_;

            if(this._mChara == null)
            {
                this._mChara = MasterDataRepository.chara.FindOne(m_chara_id_);
            }
            return this._mChara;
        }

        private static string GetMotionLocalPath(string filename)
        {
            return GetMotionLocalDirectory(filename) + filename;
        }

        private static string GetModelLocalPath(string filename)
        {
            return GetModelLocalDirectory(filename) + filename;
        }

        /// <summary>
        /// Local layout is &lt;persistent data&gt;/img/live2d/&lt;first two chars&gt;/mtn/ for
        /// motions and .../moc/ for models. For example, 'xy00_idle.mtn' is stored at
        /// .../img/live2d/xy/mtn/xy00_idle.mtn.
        /// </summary>
        private static string GetMotionLocalDirectory(string filename)
        {
            string charaId = filename.Substring(0, 2);
            string live2dDir = GetLive2DDirectory();
            string dir = live2dDir + charaId + "/mtn/";
            return dir;
        }

        private static string GetModelLocalDirectory(string filename)
        {
            string charaId = filename.Substring(0, 2);
            string live2dDir = GetLive2DDirectory();
            string dir = live2dDir + charaId + "/moc/";
            return dir;
        }

        private static string GetLive2DDirectory() {
            return SolteDor.VCPlugin.GetPersistentDataPath() + "/img/live2d/";
        }

        /// <summary>
        /// The server path has the same layout under /appli/img/live2d/&lt;two chars&gt;/, and
        /// ResourcePathResolver turns it into a full URL.
        /// </summary>
        private static string GetLive2DUrl(string charaCode_)
        {
            string charaId = charaCode_.Substring(0, 2);
            return "/appli/img/live2d/" + charaId + "/";
        }

        private static string GetLive2DMotionUrl(string filename_)
        {
            string charaId = filename_.Substring(0, 2);
            return ResourcePathResolver.GetDownloadURL(GetLive2DUrl(charaId) + "mtn/" + filename_);
        }

        private static string GetLive2DModelUrl(string filename_)
        {
            string charaId = filename_.Substring(0, 2);
            return ResourcePathResolver.GetDownloadURL(GetLive2DUrl(charaId) + "moc/" + filename_);
        }

        /// <summary>
        /// Registers a file only when it is not already on disk, and creates its folder first so it
        /// can be written. Nothing downloads until StartDownloadAndWait runs.
        /// </summary>
        private void registMotionDownloader(string filename)
        {
            string dir = GetMotionLocalDirectory(filename);
            if (File.Exists(dir + filename))
            {
                return;
            }
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            ResourceDownloader.RegisterDownloadInfo(GetLive2DMotionUrl(filename), dir + filename);
        }

        /// <summary>
        /// Downloads in two rounds. The first round fetches voice motions and the model json. The
        /// second fetches the moc, textures, physics and idle motion that the json names, so it can
        /// only start after the first one ends.
        /// </summary>
        private IEnumerator DownloadLive2DData(string modelJsonFileName_, List<HomeCharaDto.HomeVoive> voiceList_, List<AlbumVoiceDto> albumVoices_)
        {
            ResourceDownloader.LoadingResourceViewType loadingType = ResourceDownloader.LoadingResourceViewType.Default;

            // Folder key for a fallback idle motion name.
            string charaId = modelJsonFileName_.Substring(0, 2);

            if (voiceList_ != null)
            {
                foreach (HomeCharaDto.HomeVoive voice in voiceList_)
                {
                    // Voices with an empty motion name are skipped.
                    string motion_file_name = voice.mVoice.GetMotionFileName(_MCostume.m_costume_id);
                    if (string.IsNullOrEmpty(motion_file_name))
                    {
                        continue;
                    }
                    registMotionDownloader(motion_file_name);
                }
            }
            if (albumVoices_ != null && albumVoices_.Count > 0)
            {
                foreach (AlbumVoiceDto albumVoice in albumVoices_)
                {
                    string motion_file_name = albumVoice.GetMotionFileName(_MCostume.m_costume_id);
                    Debug.Log("albumVoice.m_voice_id = " + albumVoice.m_voice_id);
                    Debug.Log("albumVoice.motion_file_name = " + motion_file_name);

                    if (string.IsNullOrEmpty(motion_file_name))
                    {
                        continue;
                    }
                    // Only released album voices get their motions fetched.
                    if(!albumVoice.is_released)
                    {
                        continue;
                    }
                    registMotionDownloader(motion_file_name);
                }
            }

            //model
            this._modelPath = GetModelLocalPath(modelJsonFileName_);
            // The model json is registered only when it is not already on disk.
            if (!File.Exists(this._modelPath))
            {
                ResourceDownloader.RegisterDownloadInfo(GetLive2DModelUrl(modelJsonFileName_), this._modelPath);
            }

            // Waits for the first round so the model json can be read below.
            yield return ResourceDownloader.StartDownloadAndWait(false, loadingViewType: loadingType);

            //model3 json Download
            List<string> l2dFiles = null;
            {
                l2dFiles = new List<string>();

                string modelJsonDir = GetModelLocalDirectory(modelJsonFileName_);
                // If the json is still missing, an error is logged and this method queues nothing
                // more before the second wait.
                if (!File.Exists(modelJsonDir + modelJsonFileName_))
                {
                    Debug.LogError("Live2D file not found: " + modelJsonDir + modelJsonFileName_);
                }
                else
                {
                    global::ScriptEngine.CharacterConfigData modelConfig;
                    string fileContent = File.ReadAllText(modelJsonDir + modelJsonFileName_);

                    modelConfig = global::ScriptEngine.CharacterConfigData.Load(fileContent);

                    //MocDownload
                    string mocFile = modelConfig.GetModelName();

                    l2dFiles.Add(mocFile);

                    //TextureDownload
                    var numTex = modelConfig.GetTextureNum();

                    for (int i = 0; i < numTex; i++)
                    {
                        l2dFiles.Add(modelConfig.GetTextureName(i));
                    }

                    //tex file is inside directory, in which model3.json is. However every char has diff tex directory name. 
                    //So make needed directoy. ie) az001img/az001.2048
                    for (int i = 0; i < numTex; i++)
                    {
                        string texFilename = modelConfig.GetTextureName(i);
                        // The text before the last slash is the folder to create under the moc
                        // folder. A name without a slash gives -1, and Substring then throws.
                        int lastSlash = texFilename.LastIndexOf("/");

                        l2dFiles.Add(texFilename);

                        string texDir = modelJsonDir + texFilename.Substring(0, lastSlash);
                        if (!Directory.Exists(texDir))
                        {
                            Directory.CreateDirectory(texDir);
                        }
                    }

                    //Physic
                    string physicFilename = modelConfig.GetPhysicsName();
                    l2dFiles.Add(physicFilename);

                    //Download texture and json
                    foreach (string file in l2dFiles)
                    {
                        // Empty names are skipped. Every other file is fetched into the moc folder
                        // under the relative name the json gives it.
                        if (string.IsNullOrEmpty(file))
                            continue;
                        ResourceDownloader.RegisterDownloadInfo(GetLive2DModelUrl(file), modelJsonDir + file);

                    }

                    //idle_motion
                    string waitMTN = modelConfig.GetIdolMotion();
                    // Without an idle motion in the json, the name is built from the chara id, as
                    // the idle motion is read when the model plays.
                    if (string.IsNullOrEmpty(waitMTN)) {
                        waitMTN = charaId + "00_idle.mtn";
                    }
                    ResourceDownloader.RegisterDownloadInfo(GetLive2DMotionUrl(waitMTN), GetMotionLocalPath(waitMTN));
                }
                yield return ResourceDownloader.StartDownloadAndWait(false, loadingViewType: loadingType);
            }
        }

        /// <summary> 表示モードを切り替えます </summary>
        public void SwitchFullScreenMode()
        {
            // The mode is read before the click handlers change it, so each value fits the mode
            // being entered. Leaving full screen gives x -3.6 with overlay and effect on; entering
            // it gives x 0 with both off. Called alone, it does not change _mode.
            var isFullScreen = this._mode == DisplayMode.FullScreen;
            // 通常表示時はチャットを表示しているので、少しずらす
            var charaPosX = isFullScreen ? -3.6f : 0;
            // ブラーの設定
            var bgImgMgr = BackgroundImageManager.Instance;
            bgImgMgr.SetWhiteOverlayWithFade(isFullScreen);
            bgImgMgr.SetActiveBgEffect(isFullScreen);
            this._serifSwitchButton.gameObject.SetActive(!isFullScreen);
            // キャラの位置を補正
            this._live2DParent.DOLocalMove(new Vector3(charaPosX, -1.6f), 0.3f).SetEase(Ease.OutCubic);
        }

        /// <summary>
        /// The layout switches while _mode is still Normal, and the mode is set afterward.
        /// </summary>
        private void OnToFullScreenModeClick()
        {
            this.SwitchFullScreenMode();
            this._toNormalModeButton.gameObject.SetActive(true);
            this._toFullScrenModeButton.gameObject.SetActive(false);
            this._mode = DisplayMode.FullScreen;
            this._leftGroup.PlayHideAnimation();
            this._rightGroup.PlayHideAnimation();
            // The character group slides 360 units right over 0.3 s while the side groups hide.
            this._charaGroup.transform.DOLocalMove(new Vector3(360f, 0f), 0.3f).SetEase(Ease.OutCubic);
        }

        private void OnToNormalModeClick()
        {
            this.SwitchFullScreenMode();
            // チャットをONにする
            this._serifGroup.SetActive(true);
            this._serifGroupActive = true;
            var mgr = SingletonBehaviour<ExternalTextController>.Instance;
            this._serifSwitchButtonLabel.text = mgr.GetText("serif_hide_text");
            this._toNormalModeButton.gameObject.SetActive(false);
            this._toFullScrenModeButton.gameObject.SetActive(true);
            this._mode = DisplayMode.Normal;
            this._leftGroup.PlayShowAnimation();
            this._rightGroup.PlayShowAnimation();
            this._charaGroup.transform.DOLocalMove(Vector3.zero, 0.3f).SetEase(Ease.OutCubic);
        }

        //セリフの表示/非表示（ON/OFF）を切り替える
        private void OnSerifSwitchClick()
        {
            var mgr = SingletonBehaviour<ExternalTextController>.Instance;
            this._serifGroupActive = !this._serifGroupActive;
            // The label names what the next tap will do: a visible group shows the hide text.
            this._serifSwitchButtonLabel.text = this._serifGroupActive ? mgr.GetText("serif_hide_text") : mgr.GetText("serif_show_text");
            this._serifGroup.SetActive(this._serifGroupActive);
        }

        private int GetVoicePriority(int m_voice_id)
        {
            // Unknown ids count as priority 0, so priority alone never makes them limited.
            if (!this._dicVoicePriority.ContainsKey(m_voice_id))
            {
                return 0;
            }
            return this._dicVoicePriority[m_voice_id];
        }

        private void SetVoicePriority(int m_voice_id, int priority)
        {
            // The indexer adds a new id or overwrites an existing one.
            this._dicVoicePriority[m_voice_id] = priority;
        }

        /// <summary>
        /// 全画面表示時に非選択状態にする（クリックしたときにキャラを離さないようにする）
        /// </summary>
        private void SetDisableToNormalModeButton()
        {
            // The button stays off until the player reports idle. The watcher changes the button
            // only in full screen, and AddTo also ends it when this GameObject is destroyed.
            this._toNormalModeButton.interactable = false;
            this._currentIdolObserver = this._live2DCharacter.ObserveEveryValueChanged(x => x.isIdoling)
                .Subscribe(isIdoling => {
                    if (this._mode == DisplayMode.FullScreen)
                    {
                        this._toNormalModeButton.interactable = isIdoling;
                    }
                }).AddTo(this.gameObject);
        }

    }
}
