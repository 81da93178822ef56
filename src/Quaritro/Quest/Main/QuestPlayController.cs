/*
 * Runs the quest play scene from the start request to the hand-off to the result scene.
 * OnEnterScene posts the start request and queues the scene's images and sounds into one download
 * batch. Init then rebuilds gauges, drop labels and the current wave from the server status, and
 * WaveProgress runs the remaining waves one by one. In each wave the player chooses a side by
 * button, flick or auto play, and the choice goes to QuestWavePlayApi. The background controller's
 * callbacks then spawn the jewel drops and end the turn, and ProcessWaveEnd applies fever and talk
 * changes, may leave for a story or a battle, and loads the next characters. Flags such as
 * _selectStatus, _isFever, _isTurnEnd and _isEncountBatlle carry state between these coroutines
 * and callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Battle;
using Quaritro.Card;
using Quaritro.Common;
using Quaritro.Model;
using Quaritro.Quest.Result;
using Quaritro.ScriptEngine;
using Quaritro.Tutorial;
using DG.Tweening;
using UiEffect;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SolteDor;
using RALDATOR.ResourceLoader;
using RALDATOR.Sound;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.Quest.Main
{

    /// <summary>
    /// クエスト詳細メインシーン(ルーティン)
    /// </summary>
    public class QuestPlayController : SceneControllerBase, IBackKeyHandler
    {
        #region フィールド

        #region セットアップUI

        /// <summary>
        /// アイテム取得時のドロップアイテム生成場所TOP
        /// </summary>
        [SerializeField]
        private GameObject UiTop;

        /// <summary>
        /// ドロップ宝石の情報パネルPrototype
        /// </summary>
        [Header("ドロップ")]
        [SerializeField]
        private QuestPlayDropInfoLabel _dropInfoLabelPrototype;

        /// <summary>
        /// ドロップ宝石の情報パネルPrototypeの親要素
        /// </summary>
        [SerializeField]
        private Transform _dropInfoLabelRoot;

        /// <summary>
        /// ジュエルの詳細をだすObject
        /// </summary>
        [SerializeField]
        private GameObject JewelDetailRoot;

        /// <summary>
        /// ドロップアイテム数からサイズ調整出来るオブジェクト
        /// </summary>
        [SerializeField]
        private QuestPlayDropDetailLayoutAdjuster _dropDetailLayout;

        /// <summary>
        /// パネルごとのGameObjectを持つリスト
        /// </summary>
        private List<QuestPlayDropLabelGroup> _dropLabelGroupList;

        /// <summary>
        /// ターン数カウント
        /// </summary>
        [Header("ターン")]
        [SerializeField]
        private CountAnimationText _turnTextAnimation;

        /// <summary>
        /// ターンの親
        /// </summary>
        [SerializeField]
        private GameObject _turnRoot;

        /// <summary>
        /// トーク進化度ゲージ
        /// </summary>
        [Header("見回り会話")]
        [SerializeField]
        private QuestPlayTalkGaugeController _talkGaugeController;

        /// <summary>
        /// 見回り会話npcイメージ
        /// </summary>
        [SerializeField]
        private RawImage _talkCardThumb;

        /// <summary>
        /// 見回り会話カットインエフェクト
        /// </summary>
        [SerializeField]
        private GameObject _questPlayTalkStartEffect;

        /// <summary>
        /// オートボタン
        /// </summary>
        [SerializeField]
        private Button _autoButton;

        /// <summary>
        /// オートボタンのアクティブマーク
        /// </summary>
        [SerializeField]
        private GameObject _autoMarkActive;

        /// <summary>
        /// オートプレイ時の文字のグラデーションエフェクト
        /// </summary>
        [SerializeField]
        private GradientColor _gradientActive;

        /// <summary>
        /// オートプレイ時に操作をロックするCollider
        /// </summary>
        [SerializeField]
        private GraphicCollider _blockCollider;

        /// <summary>
        /// オプションボタン
        /// </summary>
        [SerializeField]
        private Button _optionButton;

        /// <summary>
        /// オプションポップアップメニュー
        /// </summary>
        [SerializeField]
        private QuestPlayOptionMenuPopup _optionMenuPopup;

        /// <summary>
        /// ジュエルドロップを選択盤外でスワイプされた時のための大きいCollider
        /// </summary>
        [SerializeField]
        private GraphicCollider _flickCollider;

        /// <summary>
        /// 右側に向かって出すドロップアイテムの出現位置
        /// </summary>
        [SerializeField]
        private RectTransform _dropItemRootRight;

        /// <summary>
        /// 左側に向かって出すドロップアイテムの出現位置
        /// </summary>
        [SerializeField]
        private RectTransform _dropItemRootLeft;

        /// <summary>
        /// 選択要素の非表示用
        /// </summary>
        [SerializeField]
        private CanvasGroup _buttonCanvasGroup;

        /// <summary>
        /// 選択ボタン
        /// </summary>
        [SerializeField]
        private QuestPlaySelectButtonGroupController _buttonGroupController;

        /// <summary>
        /// ジュエルのドロップPrototype
        /// </summary>
        [SerializeField]
        protected RectTransform[] _itemPrototype;

        #endregion セットアップUI

        #region サポートアイテム情報

        /// <summary>
        /// サポートアイテム枠
        /// </summary>
        [Header("サポートアイテム")]
        [SerializeField]
        SupportItemSlotGroupController _supportItemSlotGroup;

        #endregion サポートアイテム情報

        #region クエストプレイデータ

        /// <summary>
        /// シーンパラメータ
        /// </summary>
        private QuestPlaySceneParam _sceneParam = new QuestPlaySceneParam();

        /// <summary>
        /// クエストプレイ情報
        /// </summary>
        private QuestPlayDto _dto;

        /// <summary>
        /// クエスト結果情報
        /// </summary>
        private QuestApiResultDto _resultDto;

        /// <summary>
        /// 見回り会話のNPCカード
        /// </summary>
        private MCard _npcCard;

        /// <summary>
        /// BOX毎の取得済みドロップ数
        /// </summary>
        private Dictionary<int, int> _dicGetDrop;

        /// <summary>
        /// トーク閾値毎の既読フラグ
        /// </summary>
        private Dictionary<int, bool> _dicTalkReadFlag = new Dictionary<int, bool>();

        /// <summary>
        /// キャラタイプ毎のウェーブ加算スコア
        /// </summary>
        private Dictionary<CharaType, AddScoreInfo> _dicWaveAddscore = new Dictionary<CharaType, AddScoreInfo>();

        /// <summary>
        /// 現在のウェーブのインデックス(サーバのwaveとは0-1分のズレがある)
        /// </summary>
        private int _currentWaveIndex;

        /// <summary>
        /// 現在のウェーブ進行情報
        /// </summary>
        private WaveInfo _waveInfo;

        /// <summary>
        /// 次のウェーブ進行情報
        /// </summary>
        private WaveInfo _nextWaveInfo;

        /// <summary>
        /// ターンの長さ
        /// </summary>
        private int _turnLength;

        /// <summary>
        /// フィーバー開始
        /// </summary>
        private bool _isFeverStart;

        /// <summary>
        /// フィーバー中かどうか
        /// </summary>
        private bool _isFever;

        /// <summary>
        /// フィーバー最終ターンフラグ
        /// </summary>
        private bool _isFeverLastWave;

        /// <summary>
        /// フィーバーターン
        /// </summary>
        protected int _feverWave;

        /// <summary>
        /// フィーバー回数
        /// </summary>
        private int _feverWaveCount;

        /// <summary>
        /// フィーバーゲージ回数
        /// </summary>
        private int _feverValue;

        /// <summary>
        /// ストーリーの発動レート
        /// </summary>
        private float _npcFeverRate;

        /// <summary>
        /// トークゲージ
        /// </summary>
        private int _talkExp;

        /// <summary>
        /// ターン終了判定
        /// </summary>
        private bool _isTurnEnd;

        /// <summary>
        /// 見回り終了演出数を超えたとき
        /// </summary>
        private bool _isLastTurnEnd;

        /// <summary>
        /// 自動進行フラグ
        /// </summary>
        private bool _isAutoPlay;

        /// <summary>
        /// メニューポップアップ表示中
        /// </summary>
        private bool _isMenuPopupOpen;

        /// <summary>
        /// 宝石詳細表示
        /// </summary>
        private bool _isJewelDetailOpen;

        /// <summary>
        /// サポートアイテム効果発動しているか
        /// </summary>
        private bool _isActiveEffect;

        #endregion クエストプレイデータ

        #region 選択オブジェクト・拡大表示オブジェクト

        /// <summary>
        /// Ayakoiオブジェクト
        /// </summary>
        [Header("選択オブジェクト")]
        [SerializeField]
        private DragAndPinchContent _dragContent;

        /// <summary>
        /// 左右のキャラクター画像や吹き出し等、移動対象
        /// </summary>
        [SerializeField]
        private RectTransform _dragTarget;

        /// <summary>
        /// _dragTargetに入る情報
        /// </summary>
        [SerializeField]
        private List<CharaGroup> _charaGroupList;

        /// <summary>
        /// 選択されたキャラクター
        /// </summary>
        private CharaGroup selectChara = new CharaGroup();

        /// <summary>
        /// 現在のステータス(左右真ん中で振り分け)
        /// </summary>
        private SelectStatus _selectStatus = SelectStatus.Neutral;

        /// <summary>
        /// 選択された時の情報
        /// </summary>
        private SelectInfo _selectInfo;

        /// <summary>
        /// フリック方向
        /// </summary>
        private FlickInput.Direction _flickDirection;

        /// <summary>
        /// フォワードアイコン(仮)
        /// </summary>
        [SerializeField]
        private GameObject _forwardIcon;

        /// <summary>
        /// チュートリアル帯
        /// </summary>
        [SerializeField]
        private GameObject _tutorialPrefab;

        #endregion 選択オブジェクト・拡大表示オブジェクト

        #region パス操作

        /// <summary>
        /// パスの原点や移動オブジェクト等の情報を持つ
        /// </summary>
        [SerializeField]
        private QuestPlayBackGroundController _backGroundController;

        #endregion パス操作

        /// <summary>
        /// チュートリアル中かどうか
        /// </summary>
        private QuestPlayTutorialController _tutorialController;

        /// <summary>
        /// Set once in OnEnterScene from TutorialUtility for the RoutinePlay step; when true,
        /// WaveProgress plays the tutorial for each wave and OnClickBackKey does nothing.
        /// </summary>
        private bool _isTutorial;

        /// <summary>
        /// スタートエフェクト
        /// </summary>
        private bool _isStartEffectEnd;

        /// <summary>
        /// スタート演出
        /// </summary>
        [SerializeField]
        private GameObject _startEffect;

        #region 最終ターンごほうび情報

        /// <summary>
        /// 最終ターンごほうび獲得モジュール
        /// </summary>
        [SerializeField]
        private QuestPlayLastTurnController _lastTurnController;

        #endregion 最終ターンごほうび情報

        #region フィーバー情報

        /// <summary>
        /// フィーバーゲージ
        /// </summary>
        [SerializeField]
        QuestFeverController _feverController;

        #endregion フィーバー情報

        /// <summary>
        /// Built in SetCallback and invoked by WaveProgress once a side is chosen; it plays the
        /// select sound and copies the chosen entry of the current wave's select_list into
        /// _selectInfo, which the gauge updates after the server call then read.
        /// </summary>
        private UnityAction _onSelect;

        /// <summary>
        /// カード画像の元値Position;
        /// </summary>
        private Vector3 _tmpCharaPosition;

        /// <summary>
        /// カード画像の元値Position;
        /// </summary>
        private Vector3 _tmpCharaScale;

        #region フェス見回りバトルに関するフィールド

        /// <summary>
        /// フェス見回りバトル
        /// </summary>
        [Header("イベント")]
        [SerializeField]
        FesEncountBattleController _fesEncountController;

        /// <summary>
        /// フェス見回りバトルがあるかどうか
        /// </summary>
        private bool _isEncountBatlle;

        /// <summary>
        /// フェス見回りバトル獲得情報
        /// </summary>
        private FesEncountBattleInfo _batlleInfo;

        #endregion フェス見回りバトルに関するフィールド

        #endregion フィールド

        #region 定数

        /// <summary>
        /// SEファイル名
        /// </summary>
        private readonly string[] _seFileList = { "se_303", "se_304", "se_305", "se_317", "se_802", "se_809" };

        /// <summary>
        /// オートプレイフラグを保存するキー
        /// </summary>
        private const string PREFS_KEY_QUEST_IS_AUTO = "quest_is_auto";

        /// <summary>
        /// POST用のサポートアイテムキー
        /// </summary>
        private const string POST_KEY_SUPPORT_ITEM = "support_item_list";

        #endregion 定数

        #region メソッド

        #region シーンの遷移

        /// <summary>
        /// シーン開始時処理
        /// </summary>
        public override IEnumerator OnEnterScene()
        {
            // The base class's entry work finishes before the quest request is built.
            yield return base.OnEnterScene();

            #region 初期化

            // The scene parameter is cast straight to QuestPlaySceneParam, so this scene must be
            // entered with that type; it replaces the default instance created with the field.
            _sceneParam = (QuestPlaySceneParam)SceneTransitionManager.currentSceneParam;

            var api = new QuestPlayApi();
            api.AddPostParameter(_sceneParam.postParam);

            // Support items are posted only when the list exists and has at least one entry; a
            // null or empty list sends nothing under that key.
            if (_sceneParam.supportItemList != null)
            {
                var supportItems = _sceneParam.supportItemList;
                if (supportItems.Count > 0)
                {
                    api.AddPostKeyValue(POST_KEY_SUPPORT_ITEM, supportItems);
                }
            }

            var suceeded = false;
            yield return api.ConnectAndWait<QuestPlayDto>((suc, dto) =>
            {
                suceeded = suc;
                _dto = dto;
            });

            // A failed start request ends OnEnterScene here, so no downloads, button handlers,
            // Init or waves follow.
            if (!suceeded)
            {
                yield break;
            }

            // Full card images for every deck card are queued into the shared batch; null slots in
            // card_list are skipped.
            foreach (var deckInfo in _dto.status_info.card_list)
            {
                if (deckInfo == null)
                {
                    continue;
                }
                TextureLoader.CardFull.RegisterDownloadInfo(new CardFullLoadInfo(deckInfo.m_card_id, deckInfo.display_limit_break_flag), ResourceDownloader.QueueType.Default);
            }

            var mQuestBuilding = MasterDataRepository.questBuilding.FindOne(_dto.quest_info.m_quest_building_id);

            // マスタから取得してくる仕様であり、マスタの作りに問題がありそうなら、このあたりはサーバに持たせる事を考える。
            if (mQuestBuilding == null)
            {
                // A missing building master row is replaced by a fixed fallback description so the
                // background controller still gets names and flags to register images from.
                mQuestBuilding = new MQuestBuilding()
                {
                    main_type_name = "ueno",
                    sub_type_name = "day",
                    stand_object_flag = false,
                    sidewalk_flag = false,
                    common_ground_flag = true,
                    common_sky_flag = true,
                };
            }

            // Background images are only registered here; they arrive with the single batch
            // download further down.
            _backGroundController.RegisterDownloadImages(mQuestBuilding);

            _isTutorial = TutorialUtility.IsTutorial(TutorialStep.RoutinePlay);

            // TutorialPrepare has to run before the batch download, since it registers the
            // tutorial's images and creates the tutorial controller that WaveProgress calls later.
            if (_isTutorial)
            {
                TutorialPrepare();
            }

            // Item and box images for every drop box join the same batch.
            RegisterDownloadDropItemInfo();

            // 取得へ待ちが必要なのでオンエンターシーンで取得
            var mQuest = MasterDataRepository.quest.FindOne(_sceneParam.postParam.m_quest_id);
            // _npcCard is also passed to the last-turn controller in LastWavePrepare, and it stays
            // null when the quest master row is missing.
            if (mQuest != null)
            {
                _npcCard = mQuest.MCard;
            }

            TextureLoader.Bg.RegisterDownloadInfo(_dto.quest_info.background_file_name, ResourceDownloader.QueueType.Default);
            _lastTurnController.RegisterInfo(_dto.last_bonus_info.last_bonus_info);

            // Without the quest master row there is no NPC card, so no thumbnail is fetched for it.
            if (_npcCard != null)
            {
                TextureLoader.CardThumb.RegisterDownloadInfo(new CardLoadInfo(_npcCard.m_card_id, false, CardImageType.thumb_square), ResourceDownloader.QueueType.Default);
            }

            // All six sound effects in _seFileList are queued; the select handlers and CreateDrop
            // later play some of them by name.
            foreach (var fileName in _seFileList)
            {
                AudioClipLoader.SE.RegisterDownloadInfo(fileName, ResourceDownloader.QueueType.Default);
            }

            #endregion 初期化
            // One blocking download with the default loading view covers everything registered
            // above before any UI is prepared.
            yield return ResourceDownloader.StartDownloadAndWait(true, ResourceDownloader.LoadingResourceViewType.Default);

            #region Prepare

            // ローディング後にロードのみのものはこっちへ記載
            if (_npcCard != null)
            {
                // The thumbnail can be loaded straight away because its download was part of the
                // batch above.
                TextureLoader.CardThumb.Load(new CardLoadInfo(_npcCard.m_card_id, false, CardImageType.thumb_square), _talkCardThumb);
            }

            #endregion Prepare

            #region ボタンにイベント登録

            _autoButton.onClick.AddListener(OnAutoButtonClick);

            _optionButton.onClick.AddListener(OnMenuButtonClick);

            // The start effect's animation end sets _isStartEffectEnd, which WaveProgress polls
            // before it accepts a choice.
            _startEffect.GetComponent<AnimationEventCommon>().endCallback = () =>
            {
                _isStartEffectEnd = true;
            };
            #endregion ボタンにイベント登録

            // Selection, flick and background callbacks are wired before Init and WaveProgress, so
            // they exist before the first wave can start.
            SetCallback();

            // Init is awaited, including the last-turn preparation it yields on, before the wave
            // loop starts.
            yield return Init();

            // WaveProgress is started rather than awaited, so OnEnterScene completes while the
            // waves run on their own coroutine.
            StartCoroutine(WaveProgress(_dto.wave_list));
        }

        /// <summary>
        /// シーン表示時処理
        /// </summary>
        public override IEnumerator OnAppearScene()
        {
            yield return base.OnAppearScene();

            _turnRoot.SetActive(true); // 文字ランダム再生の為いったん無効にして読み込み完了後に画面表示させる
        }

        /// <summary>
        /// シーン終了時処理(閉じた時)
        /// </summary>
        public override IEnumerator OnExitScene()
        {
            // The auto play choice is stored whenever the scene closes, in addition to the saves
            // made after each wave response.
            SaveIsAutoPlay();
            SoundManager.SE.StopAll();

            // Sounds still playing are stopped and the lighting turned on by SetIsAuto is turned
            // back off.
            VCPlugin.SetLightingUp(false);
            yield break;
        }

        #endregion シーンの遷移

        /// <summary>
        /// チュートリアルパートの読み込み
        /// </summary>
        void TutorialPrepare()
        {
            // The tutorial prefab is placed under UiTop; its onStart and onPlay callbacks lock and
            // unlock player input through SetIntaractable.
            GameObject tutorialController = Instantiate(_tutorialPrefab, UiTop.transform);

            _tutorialController = tutorialController.GetComponent<QuestPlayTutorialController>();

            _tutorialController.onStart = () =>
            {
                SetIntaractable(false);
            };
            _tutorialController.onPlay = () =>
            {
                SetIntaractable(true);
            };

            // Tutorial images are registered here so they join OnEnterScene's batch download.
            _tutorialController.RegisterDownloadImages();
            _tutorialController.realForwardIcon = _forwardIcon;

            // The auto and option buttons are disabled for the tutorial; no code in this class
            // sets their interactable flag back.
            _autoButton.interactable = false;
            _optionButton.interactable = false;
        }

        private IEnumerator Init()
        {
            // PlayerPrefs.GetInt returns 0 for a missing key, so auto play is on only when
            // SaveIsAutoPlay stored 1 earlier; SetIsAuto is called only in that case.
            _isAutoPlay = PlayerPrefs.GetInt(PREFS_KEY_QUEST_IS_AUTO) == 1f;
            if (_isAutoPlay)
            {
                SetIsAuto(_isAutoPlay);
            }
            // Per character type score increments; GetFeverValue and GetTalkExprValue index this
            // by the chosen type, so every type that can appear in a wave needs an entry or the
            // lookup throws.
            _dicWaveAddscore = _dto.quest_info.wave_add_score.dicWaveAddscore;
            // fever_rate comes as a string, read with the invariant culture. Single.Parse throws on
            // a malformed value, which would stop initialisation.
            _npcFeverRate = Single.Parse(_dto.quest_info.fever_rate, System.Globalization.CultureInfo.InvariantCulture);
            // _feverWave is the number of selections a fever lasts; SetFeverValue ends the fever
            // when _feverWaveCount reaches it.
            _feverWave = _dto.quest_info.fever_wave;
            _feverValue = _dto.status_info.fever_value;
            _talkExp = _dto.status_info.talk_exp;

            // The server's wave counter is used as the index of the next wave to play; a value
            // equal to wave_list.Count means every wave has already been chosen.
            _currentWaveIndex = _dto.status_info.wave;

            // The first group's image position and scale become the reset values that SetCharaInfo
            // applies to every group before loading a new card.
            _tmpCharaPosition = _charaGroupList.First().CharaImage.transform.localPosition;
            _tmpCharaScale = _charaGroupList.First().CharaImage.transform.localScale;

            _turnLength = _dto.wave_list.Count;

            // The turn counter shows waves remaining, e.g. 10 waves with status wave 3 shows 7.
            _turnTextAnimation.SetValueImmediate(_turnLength - _dto.status_info.wave);

            if (_dto.status_info.battle_list != null)
            {
                _batlleInfo = _dto.status_info.battle_list.FirstOrDefault(); // 配列になっているが多分1つ

                // When the scene is re-entered from a story with a battle still pending, input is
                // locked and _isEncountBatlle set so WaveProgress plays the battle right after the
                // start effect; otherwise the battle is offered through its button.
                if (_sceneParam.isUndisplayEncountBattle)
                {
                    // 演出前だったら
                    SetIntaractable(false);
                    _isEncountBatlle = true;
                }
                else
                {
                    _fesEncountController.ShowBattleButton(_batlleInfo.MBattle.m_battle_id, _batlleInfo.limit_end_date, new ActiveEffectInfo()
                    {
                        is_active_effect = _batlleInfo.is_active_effect,
                        label_text = _batlleInfo.label_text
                    });
                }
            }


            // 最終ターンだったら最終ターンの処理
            if (_currentWaveIndex == _dto.wave_list.Count)
            {
                // When every wave is already chosen, the select buttons are hidden and a pending
                // battle is handed to the last-turn controller as a function that creates its
                // coroutine.
                _buttonGroupController.gameObject.SetActive(false);

                System.Func<IEnumerator> fesEncount = null;
                if (_isEncountBatlle)
                {
                    fesEncount = () => StartFesEncountBattle(_batlleInfo);
                }

                // LastWavePrepare is started, not awaited, and Init returns here, so the
                // character, gauge, label and support item setup below is skipped in this case.
                StartCoroutine(LastWavePrepare(true, fesEncount));

                yield break;
            }

            // Characters for the wave about to be played are shown before the gauges are rebuilt.
            SetCharaInfo(_charaGroupList, _dto.wave_list[_currentWaveIndex].select_list);

            // A positive fever_wave_rest means a fever was in progress; the selections already
            // used in it are derived from it, e.g. _feverWave 3 with 1 rest gives _feverWaveCount
            // 2.
            if (_dto.status_info.fever_wave_rest > 0)
            {
                _feverWaveCount = _feverWave - _dto.status_info.fever_wave_rest;
                _isFever = true;
            }

            var bonusList = new List<BonusInfoDto>();

            // On a resume after at least one choice, each earlier choice's bonuses are collected
            // for the drop labels and the gauge logic is replayed choice by choice.
            if (_currentWaveIndex > 0)
            {
                var prevWaveInfoSelects = _dto.wave_list.Select((d) => d.select_list).ToList();

                var prevWaveInfoSelectsNext = prevWaveInfoSelects.Take(_currentWaveIndex).ToList();

                // Stored selections are 1-based branch numbers, the same form WaveProgress posts
                // as select_branch, hence status - 1 when indexing: status 2 picks select_list[1].
                var prevWaveStatusSelects = _dto.status_info.select_list.Take(_currentWaveIndex).ToList();

                for (var i = 0; i < prevWaveStatusSelects.Count; i++)
                {
                    var status = prevWaveStatusSelects[i];
                    var selectInfo = prevWaveInfoSelectsNext[i][status - 1];
                    var charaType = selectInfo.character_info.type;
                    var srcBonusList = selectInfo.bonus_list;
                    // While _isFever is set each bonus is counted twice, the same doubling
                    // CreateDropBonusAll applies to live drops.
                    var itemBonusList = _isFever ? srcBonusList.Concat(srcBonusList).ToList() : srcBonusList;

                    foreach (var bonus in itemBonusList)
                    {
                        bonusList.Add(bonus);
                    }

                    // Each replayed choice runs SetFeverValue and SetTalkExpValue from the loaded
                    // values, and the fever start and end flags they raise are applied at once
                    // here instead of through ProcessWaveEnd's effects.
                    SetFeverValue(charaType);
                    SetTalkExpValue(charaType);

                    if (_isFeverStart)
                    {
                        _isFeverStart = false;
                        _isFever = true;
                    }

                    if (_isFeverLastWave)
                    {
                        _isFeverLastWave = false;
                        _isFever = false;
                    }
                }
            }

            // The labels start from the counts collected on earlier waves.
            InitDropInfoLabel(bonusList);

            if (_isFever)
            {
                _feverController.PlayGaugeEffect();
            }

            _feverController.SetValueGaugeImmediate(_feverValue);

            // ProcessWaveEnd waits while _isFeverStart is true after calling FeverStart; this
            // callback clears the flag so the wave end can go on, and turns back on the fog that
            // ProcessWaveEnd turned off.
            _feverController.onEffectComplete = () =>
            {
                _isFeverStart = false;
                RenderSettings.fog = true;
            };

            // Thresholds already reached are marked read so CheckTalkExp does not start their
            // talks again after a resume.
            _talkGaugeController.Init(_talkExp, _dto.quest_info.talk_exp_list);
            SetReadFlag(_talkExp, _dto.quest_info.talk_exp_list);

            // A null active_effect hides the support item slots; a non-null but empty list shows
            // the group without creating slots. _isActiveEffect also picks the retire caption.
            _isActiveEffect = _dto.status_info.active_effect != null;
            _supportItemSlotGroup.gameObject.SetActive(_isActiveEffect);

            if (_isActiveEffect)
            {
                var effectList = _dto.status_info.active_effect;
                if (effectList.Count > 0)
                {
                    var effectIdList = effectList.Select((d) => d.m_item_id).ToList();
                    _supportItemSlotGroup.CreateSelectedSlot(effectIdList, true);
                }
            }

            // The background controller receives the stored selections and wave number before
            // input opens.
            _backGroundController.Init(_dto.status_info.select_list, _dto.status_info.wave);

            SetIntaractable(true);

            // The last-turn controller is prepared with isLastTurnStart false, and Init, and so
            // OnEnterScene, waits for it.
            yield return LastWavePrepare();
        }

        /// <summary>
        /// ウェーブ進行
        /// </summary>
        /// <param name="waveList"></param>
        /// <returns></returns>
        private IEnumerator WaveProgress(List<WaveInfo> waveList)
        {
            // 現在のウェーブから最後まで
            for (var i = _currentWaveIndex; i < waveList.Count; i++)
            {
                // OK押した直後からの処理
                yield return ProcessWaveStart();

                // Each wave begins undecided; the select loop below waits until a button, flick or
                // auto play changes this.
                _selectStatus = SelectStatus.Neutral;

                // The loop variable drives _currentWaveIndex, which _onSelect reads to find the
                // chosen entry.
                _currentWaveIndex = i;
                _waveInfo = waveList[_currentWaveIndex];

                // In the tutorial, this wave's tutorial step finishes before the start effect and
                // the choice.
                if (_isTutorial)
                {
                    yield return _tutorialController.PlayTutorial(_currentWaveIndex);
                }

                // 次のウェーブの情報見る
                var nextIndex = _currentWaveIndex + 1;
                // A null _nextWaveInfo marks the last wave; ProcessWaveEnd and the battle finish
                // callback both use it to set _isLastTurnEnd.
                if (nextIndex < waveList.Count)
                {
                    _nextWaveInfo = waveList[nextIndex];
                }
                else
                {
                    //最後だったら次の情報は空にする
                    _nextWaveInfo = null;
                }

                #region ① ステータス選択

                // _isStartEffectEnd is only ever set to true, by the start effect's end callback,
                // so only the first pass of this loop waits on the animation.
                _startEffect.gameObject.SetActive(true);

                while (!_isStartEffectEnd)
                {
                    yield return null;
                }

                // A battle that was pending when a story scene was entered is played here once,
                // and the flag is cleared so later waves do not repeat it.
                if (_sceneParam.isUndisplayEncountBattle)
                {
                    // 押してステージを変更してきたので表示する
                    yield return StartFesEncountBattle(_batlleInfo);

                    _sceneParam.isUndisplayEncountBattle = false; // もどんない
                }

                // 左右のボタンどちらか押すまで待つ
                while (_selectStatus == SelectStatus.Neutral)
                {
                    // Auto play waits 0.1 seconds and then always takes the right-hand choice.
                    if (_isAutoPlay)
                    {
                        yield return new WaitForSeconds(0.1f);
                        _selectStatus = SelectStatus.Right;
                    }
                    yield return null;
                }

                // _onSelect fills _selectInfo before anything below reads it.
                _onSelect?.Invoke();

                #endregion ① ステータス選択

                #region ② サーバ送信/レスポンス取得

                var succeeded = false;

                // _batlleInfo is cleared before the request so only a battle from this response
                // can be played at the wave end; the callback sets it and _isEncountBatlle from
                // encount_battle_info.
                _batlleInfo = null;

                // select_branch is the status's int value plus one, the 1-based form Init reads
                // back from status_info.select_list.
                yield return new QuestWavePlayApi(new QuestWavePlayPostParameter
                {
                    m_quest_id = _sceneParam.postParam.m_quest_id,
                    wave = _waveInfo.wave,
                    select_branch = (int)_selectStatus + 1
                })
                .ConnectAndWait<QuestWavePlayDto>((suc, result) =>
                {
                    succeeded = suc;

                    _batlleInfo = result.encount_battle_info;
                    _isEncountBatlle = _batlleInfo != null;

                    // The auto play choice is saved after every wave response.
                    SaveIsAutoPlay();
                });

                // If the wave request fails the loop stops here without ending the turn or the
                // quest.
                if (!succeeded)
                {
                    yield break;
                }

                #endregion ② サーバ送信/レスポンス取得

                #region ③ キャラクター選択後の反映・ジュエル出現

                //　その時の自分の性能で反映必要、キャラ依存（効果お知らせだけは効果別でいるけど）
                PlayProgressEffect(_selectStatus);

                // The gauges advance from the chosen character's type; any fever start or end
                // raised here is played out in ProcessWaveEnd.
                SetFeverValue(_selectInfo.character_info.type);

                SetTalkExpValue(_selectInfo.character_info.type);

                #endregion ③ キャラクター選択後の反映・ジュエル出現

                // _isTurnEnd becomes true when the background controller raises _onFinished;
                // ProcessWaveStart clears it at the start of the next wave.
                while (!_isTurnEnd)
                {
                    yield return null;
                }

                // ④ ターン終了
                yield return ProcessWaveEnd();
            }

            // If Init took the last-turn path the loop body never runs, and this wait ends only
            // when another path sets _isLastTurnEnd, such as the battle finish callback.
            while (!_isLastTurnEnd)
            {
                yield return null;
            }

            // ⑤ ターン終了
            LastWavePlay();
        }

        #region ターンの移り変わり

        /// <summary>
        /// ターン開始時の処理
        /// </summary>
        public IEnumerator ProcessWaveStart()
        {
            // フィーバーゲージ再生(トークゲージ再生)
            if (_isFever)
            {
                // During a fever the active gauge shows the share of fever selections left:
                // _feverWave 4 with _feverWaveCount 1 gives 0.25 × 3 = 0.75.
                var gaugeValue = 1 / (float)_feverWave;
                _feverController.SetValueActiveGauge(gaugeValue * (_feverWave - _feverWaveCount));
            }

            // Cleared here so the wait in WaveProgress holds until this wave's background sequence
            // finishes.
            _isTurnEnd = false;

            // キャラクターの選択要素に出すボタンのフェードイン
            _buttonCanvasGroup.DOFade(1f, 0.3f).SetEase(Ease.InQuint);
            // The button fade is not waited for; one frame passes and the wave goes on.
            yield return null;
        }

        /// <summary>
        /// ターン終了時の処理
        /// </summary>
        public IEnumerator ProcessWaveEnd()
        {
            // A fever flagged by SetFeverValue starts now, with the fog turned off and the fever
            // effect played.
            if (_isFeverStart)
            {
                _isFever = true;
                RenderSettings.fog = false;
                _feverController.FeverStart();
            }

            // After the last fever selection the gauge is emptied and the fever ended.
            if (_isFeverLastWave)
            {
                _feverController.SetValueGaugeImmediate(0);
                _feverController.FeverEnd();
                _isFeverLastWave = false;
                _isFever = false;
            }

            // Waits for the fever start effect; _feverController.onEffectComplete, set in Init,
            // clears _isFeverStart.
            yield return new WaitWhile(() => _isFeverStart);

            // CheckTalkExp returns true when an unread threshold was reached and its cut-in
            // started; the local is never reset, so the coroutine stays here and the scene is left
            // by QuestStoryStart's transition once the cut-in ends.
            bool _isTalkExpAchieve = false;
            _isTalkExpAchieve = CheckTalkExp(_dto.quest_info.talk_exp_list);

            yield return new WaitWhile(() => _isTalkExpAchieve);

            // A battle from this wave's response is played before the turn counter moves.
            if (_isEncountBatlle)
            {
                // フェスバトルへ
                yield return StartFesEncountBattle(_batlleInfo);
            }

            // The counter animates to the waves remaining, e.g. wave 4 of 10 leaves 6.
            _turnTextAnimation.SetValue(_turnLength - _waveInfo.wave);

            // After the last wave nothing more is loaded; _isLastTurnEnd lets WaveProgress go on
            // to LastWavePlay.
            if (_nextWaveInfo == null)
            {
                if (!_isEncountBatlle)
                {
                    _isLastTurnEnd = true;
                }
                yield break;
            }

            // The next wave's characters are loaded, then the background advances along the chosen
            // side.
            SetCharaInfo(_charaGroupList, _nextWaveInfo.select_list);

            _backGroundController.TurnProgress(_waveInfo.wave, _selectStatus);

            // Positions moved by PlayProgressEffect are reset and the comment balloon scaled to
            // zero before the buttons return.
            _dragTarget.transform.localPosition = Vector3.zero;
            _buttonCanvasGroup.transform.localPosition = Vector3.zero;
            selectChara.CharaCommentRoot.transform.localScale = Vector3.zero;

            // Input reopens only in the button reset callback, and not during auto play or while
            // the menu popup is open.
            _buttonGroupController.Reset(() =>
            {
                //アップが終わってからでないとupする前にこれ走るので、その間にオートボタンが押せてしまう。。
                if (!_isAutoPlay && !_isMenuPopupOpen)
                {
                    SetIntaractable(true);
                }
            });
        }

        /// <summary>
        /// フィーバー/トークゲージの進行
        /// </summary>
        /// <param name="type"></param>
        private void SetFeverValue(CharaType type)
        {
            // The old value is kept so the text shows the change after clamping: 95 plus 10 clamps
            // to 100 and shows 5.
            var prevFeverValue = _feverValue;
            _feverValue = GetFeverValue(_feverValue, _feverWaveCount, type);

            // フィーバーは1回性のものなのでゲージとカウントを分ける
            if (_isFever)
            {
                // During a fever each selection counts once; after _feverWave selections the gauge
                // and count reset and _isFeverLastWave tells ProcessWaveEnd to end the fever.
                _feverWaveCount++;
                if (_feverWaveCount == _feverWave)
                {
                    _feverValue = 0;
                    _feverWaveCount = 0;
                    _isFeverLastWave = true;
                }
            }
            else
            {
                // Outside a fever, reaching 100 flags the fever start for ProcessWaveEnd.
                _isFeverStart = _feverValue >= 100;
            }

            _feverController.SetValueAddText(_feverValue - prevFeverValue);
            _feverController.SetValueGauge(_feverValue);
        }

        private void SetTalkExpValue(CharaType type)
        {
            // Talk exp grows from the chosen type, scaled for NPC choices during a fever, see
            // GetTalkExprValue.
            var prevTalkExpValue = _talkExp;
            _talkExp = GetTalkExprValue(prevTalkExpValue, type, _isFever);

            _talkGaugeController.SetValue(_talkExp);
        }
        #endregion ターンの移り変わり

        #region ジュエルの取得関連

        /// <summary>
        /// ステータス選択後は選択したキャラのジュエルを取得
        /// </summary>
        /// <returns></returns>
        private IEnumerator CreateDropBonusAll()
        {
            //選択式な要素画面外へスライドさせる
            _buttonGroupController.selectButton.PlayCharaAppear();

            // フィーバー中だったら2倍にして出す(iPhoneの場合は端末の宝石取得エフェクト描画の問題で同時出現させるほうが重くなるのでやめ)
            var bonusList = _isFever ? _selectInfo.bonus_list.Concat(_selectInfo.bonus_list).ToList() : _selectInfo.bonus_list;

            // Bonuses are split by powerup_effect; the group with effect 3 is spawned after the
            // other group finishes and a 0.15 second pause.
            var bonusList_S_M = bonusList.Where(d => d.powerup_effect != 3).ToList();
            var bonusList_L = bonusList.Where(d => d.powerup_effect == 3).ToList();

            // Each group gets its own per-box totals so CreateDrop can tell which jewel is the
            // last of its box within that group.
            var dicCount = GetDicDropCount(bonusList_S_M);
            yield return CreateDropBonus(bonusList_S_M, dicCount);
            yield return new WaitForSeconds(0.15f);

            if (bonusList_L.Count > 0)
            {
                var dicCount_L = GetDicDropCount(bonusList_L);
                // The second group is started rather than awaited, so CreateDropBonusAll may end
                // while it is still spawning.
                StartCoroutine(CreateDropBonus(bonusList_L, dicCount_L));
            }
        }

        /// <summary>
        /// 権撮った時のジュエル演出を出す(キャラクターに対する宝石が落ちてくる)
        /// </summary>
        /// <param name="bonusList"></param>
        /// <param name="dicCount"></param>
        /// <returns></returns>
        private IEnumerator CreateDropBonus(List<BonusInfoDto> bonusList, Dictionary<int, int> dicCount)
        {
            // Each pass counts its drops a box from zero.
            _dicGetDrop = dicCount.Keys.ToDictionary(boxId => boxId, boxId => 0);
            // One bonus entry is spawned every 0.2 seconds, in list order.
            foreach (var bonusInfo in bonusList)
            {
                // dicCount has a total for each box, keyed by its 1-based box id.
                var addCount = dicCount[bonusInfo.box_id];
                CreateDrop(bonusInfo, addCount);
                yield return new WaitForSeconds(0.2f);
            }
        }

        /// <summary>
        /// ジュエルを払い出しして行く
        /// </summary>
        /// <param name="bonusInfo"></param>
        /// <param name="addCount">加算個数・個数表示に使用</param>
        private void CreateDrop(BonusInfoDto bonusInfo, int addCount)
        {
            // Only bonuses of give type item spawn jewels.
            if (bonusInfo.give_type != GiveType.item)
            {
                return;
            }

            // The first jewel takes a random side and the rest alternate, so a give_count of 3
            // starting left goes left, right, left.
            var isLeft = Convert.ToBoolean(UnityEngine.Random.Range(0, 2));
            for (var i = 0; i < bonusInfo.give_count; i++)
            {
                // powerup_effect is used as an index into _itemPrototype, so each value sent needs
                // a matching prefab entry.
                var dropItem = Instantiate(_itemPrototype[bonusInfo.powerup_effect]);
                dropItem.SetParent(UiTop.transform, false);
                dropItem.localPosition = Vector3.zero;
                var controller = dropItem.GetComponent<QuestJewelDropController>();

                // The label for the bonus's box_id is looked up among those built in
                // InitDropInfoLabel, whose ids are 1-based like GetDicDropCount's keys.
                var group = _dropLabelGroupList.FirstOrDefault(d => d.boxId == bonusInfo.box_id);
                var label = group.infoLabel;
                _dicGetDrop[bonusInfo.box_id]++;

                // isLast is worked out per jewel at spawn time and captured by the closure: with a
                // box total of 3, only the third jewel spawned in this pass plays the label effect
                // and pops 3.
                var isLast = _dicGetDrop[bonusInfo.box_id] == addCount;

                var rootTransform = isLeft ? _dropItemRootLeft : _dropItemRootRight;
                isLeft = !isLeft;

                controller.Init(rootTransform, bonusInfo.item_id, () =>
                {
                    SoundManager.SE.Play("se_304");
                }, () =>
                {
                    SoundManager.SE.Play("se_305");
                });

                // Each jewel that finishes its flight adds one to its label.
                controller.onGetFinish.AddListener(() =>
                {
                    label.GetDropItem(bonusInfo.item_id, 1);

                    if (isLast)
                    {
                        label.PlayGetEffect();
                        label.PopAddText(addCount);
                    }
                });

                // The event is built and invoked at once, so the jewel starts toward the label's
                // posText during this call.
                var itemObjectEvent = new ItemObjectEvent();
                itemObjectEvent.AddListener(gameObject =>
                {
                    controller.GetJewel(group.infoLabel.posText);
                });
                itemObjectEvent.Invoke(dropItem.gameObject);
            }
        }

        /// <summary>
        ///  宝石獲得エフェクトのイベント
        /// </summary>
        [Serializable]
        public class ItemObjectEvent : UnityEvent<GameObject>
        {
        }

        #endregion ジュエルの取得関連

        #region フェス見回りバトル関連

        /// <summary>
        /// フェス見回りバトル開始
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private IEnumerator StartFesEncountBattle(FesEncountBattleInfo info)
        {
            // Input stays locked for the battle; the finish callback unlocks it, clears
            // _isEncountBatlle to end the wait below, and sets _isLastTurnEnd when there is no
            // next wave.
            SetIntaractable(false);
            StartCoroutine(_fesEncountController.Init(info, true, () =>
             {
                 SetIntaractable(true);
                 _isEncountBatlle = false;

                 if (_nextWaveInfo == null)
                 {
                     _isLastTurnEnd = true;
                 }
             }));

            yield return new WaitWhile(() => _isEncountBatlle);
        }

        #region 最終処理

        /// <summary>
        /// ラストターンの準備
        /// </summary>
        /// <returns></returns>
        private IEnumerator LastWavePrepare(bool isLastTurnStart = false, Func<IEnumerator> fesEncount = null)
        {
            // The finish callback stops sounds and goes to the result scene with the start post
            // parameters, place and background; fesEncount, when given, is a pending battle handed
            // on to the controller.
            yield return _lastTurnController.Init(_npcCard, _dto.quest_info.background_file_name, isLastTurnStart, () =>
            {
                SoundManager.SE.StopAll();
                SceneTransitionManager.GotoScene(SceneType.QuestResultExp, new QuestFinishPostParameter
                {
                    param = _sceneParam.postParam,
                    questPlace = _sceneParam.questPlace,
                    background_file_name = _dto.quest_info.background_file_name
                }, TransitionType.FadeBlack);
            }, fesEncount);
        }

        /// <summary>
        /// ラストターン演出
        /// </summary>
        private void LastWavePlay()
        {
            // An ongoing fever gets its last-turn call; then fog, the battle button and the
            // support slots are turned off and the last-turn sequence is played.
            if (_isFever)
            {
                _feverController.OnFeverLastTurn();
            }

            RenderSettings.fog = false;
            _fesEncountController.gameObject.SetActive(false);
            _supportItemSlotGroup.gameObject.SetActive(false);
            _lastTurnController.Play();
        }

        #endregion 最終処理

        #endregion フェスバトル関連

        #region 見回り会話進行

        /// <summary>
        /// トーク完了フラグのセッティング
        /// </summary>
        /// <param name="currentTalkExp"></param>
        /// <param name="talkExpList"></param>
        private void SetReadFlag(int currentTalkExp, List<int> talkExpList)
        {
            // Each threshold becomes a key, so talk_exp_list must not repeat a value, since
            // Dictionary.Add throws on a duplicate; talk exp 40 with thresholds 30 and 60 marks 30
            // read and 60 unread.
            foreach (var talkExpHardle in talkExpList)
            {
                var readStatus = currentTalkExp >= talkExpHardle;
                _dicTalkReadFlag.Add(talkExpHardle, readStatus);
            }
        }

        /// <summary>
        /// 見回り会話を進めるかどうかのチェック
        /// </summary>
        /// <param name="talkExpList"></param>
        private bool CheckTalkExp(List<int> talkExpList)
        {
            // Thresholds are checked in list order; each reached one up to the first unread gets
            // its icon updated, and that unread one starts the cut-in and returns true, leaving
            // later ones for the next wave end.
            foreach (var talkExpHardle in talkExpList)
            {
                if (_talkExp >= talkExpHardle)
                {
                    _talkGaugeController.ActiveTalkIcon(talkExpHardle, false);

                    if (!_dicTalkReadFlag[talkExpHardle])
                    {
                        _questPlayTalkStartEffect.SetActive(true);
                        // The story starts, and the threshold is marked read, only when the cut-in
                        // animation ends.
                        _questPlayTalkStartEffect.GetComponent<AnimationEventCommon>().endCallback = () =>
                        {
                            QuestStoryStart(talkExpHardle);
                            _dicTalkReadFlag[talkExpHardle] = true;
                        };
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 見回り会話の開始
        /// </summary>
        /// <param name="talkExp"></param>
        private void QuestStoryStart(int talkExp)
        {
            // The pending battle is recorded in _sceneParam, which is also the return parameter
            // below, so the re-entered scene locks input and plays the battle after the start
            // effect.
            if (_isEncountBatlle)
            {
                // 挨拶中にシーン遷移するため再ロード後の挙動を制御して準備してから行く
                _sceneParam.isUndisplayEncountBattle = true;
            }

            // A failed story request leaves the scene as it is.
            new QuestStoryStartApi(_sceneParam.postParam.m_quest_id, talkExp, 1).Connect<QuestStoryDto>(
                (suc, story) =>
                {
                    if (!suc)
                    {
                        return;
                    }

                    // storyName is the story number over the number of thresholds, e.g. 2/5.
                    SceneTransitionManager.GotoScene(SceneType.StoryPrepare, new StoryPrepareData
                    {
                        scriptFileName = story.story_info.script_file_name,
                        userFirstName = SingletonBehaviour<ContentsDataManager>.Instance.playerData.first_name, // USERの名前表示するシーンがある場合はこれないと出力できない
                        userLastName = SingletonBehaviour<ContentsDataManager>.Instance.playerData.last_name, // USERの名前表示するシーンがある場合はこれないと出力できない
                        storyName = $"{story.story_info.story_number}/{_dto.quest_info.talk_exp_list.Count}",
                        storyTitle = story.story_info.title,
                        saveDir = VCPlugin.GetPersistentDataPath(),
                        returnSceneType = SceneType.QuestMain,
                        returnSceneParam = _sceneParam
                    }, TransitionType.FadeBlack);
                });
        }

        #endregion 見回り会話進行

        #region オート/キャラクターの選択・拡大・フリックイベント

        /// <summary>
        /// オートボタンクリック
        /// </summary>
        private void OnAutoButtonClick()
        {
            _isAutoPlay = !_isAutoPlay;
            SetIsAuto(_isAutoPlay);
        }

        // 左右を自動でフリックさせオートで遊べる仕様にしている
        private void SetIsAuto(bool isAutoPlay)
        {
            // Auto play covers input with _blockCollider and locks the controls; turning it off
            // unlocks them at once.
            _blockCollider.gameObject.SetActive(isAutoPlay);

            SetIntaractable(!isAutoPlay);

            _autoMarkActive.SetActive(isAutoPlay);

            VCPlugin.SetLightingUp(isAutoPlay);

            // The auto mark scales to one or zero over 0.2 seconds while the gradient offset
            // tweens to 0.06 or 1.0 over 0.8 seconds.
            var endValue = isAutoPlay ? 0.06f : 1.0f;
            var scaleVal = isAutoPlay ? Vector3.one : Vector3.zero;

            var seq = DOTween.Sequence();
            seq.Append(_autoMarkActive.transform.DOScale(scaleVal, 0.2f).SetEase(Ease.OutBack)) // 表示
            .Join(DOTween.To(() => _gradientActive.gradientOffsetHorizontal, value => _gradientActive.gradientOffsetHorizontal = value, endValue, 0.8f).SetEase(Ease.OutCubic))
                .Play();
        }

        private void SaveIsAutoPlay()
        {
            // Stored as 1 or 0, the form Init compares against.
            PlayerPrefs.SetInt(PREFS_KEY_QUEST_IS_AUTO, _isAutoPlay ? 1 : 0);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// フリックイベントのセット
        /// </summary>
        /// <param name="target"></param>
        public void SetFlickEvent(RectTransform target)
        {
            // Without a FlickInput the target gets no flick handling and an error is logged.
            var flick = target.GetComponent<FlickInput>();
            if (flick == null)
            {
                Debug.LogError("FlickInput not found in item! Please add FlickInput component.");
                return;
            }

            // Existing listeners are removed first so calling this again does not stack handlers.
            flick.onFlick.RemoveAllListeners();
            flick.onFlick.AddListener((FlickInput.Direction flickDirection) =>
            {
                // Vertical flicks are ignored and leave input unlocked; a left or right flick
                // locks input and sets the choice WaveProgress is waiting for.
                if (flickDirection == FlickInput.Direction.Down || flickDirection == FlickInput.Direction.Up)
                {
                    return;
                }

                SetIntaractable(false);
                _flickDirection = flickDirection;
                switch (_flickDirection)
                {
                    case FlickInput.Direction.Left:
                        _selectStatus = SelectStatus.Left;
                        break;

                    case FlickInput.Direction.Right:
                        _selectStatus = SelectStatus.Right;
                        break;

                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// コールバックの指定
        /// </summary>
        private void SetCallback()
        {
            _onSelect = () =>
            {
                SoundManager.SE.Play("se_303");
                _selectInfo = _dto.wave_list[_currentWaveIndex].select_list[(int)_selectStatus];
            };

            // Ending a drag on the target plays a sound whether or not a flick follows.
            _dragTarget.GetComponent<GraphicCollider>().AddEventListener(EventTriggerType.EndDrag, _ =>
            {
                SoundManager.SE.Play("se_809");
            });

            SetFlickEvent(_dragTarget);

            #region 選択ボタンのタップイベント

            // Taps are ignored once a side is chosen, so a second tap in the same wave changes
            // nothing.
            _buttonGroupController.onClickLeft = () =>
             {
                 if (_selectStatus != SelectStatus.Neutral)
                 {
                     return;
                 }

                 SetIntaractable(false);
                 _selectStatus = SelectStatus.Left;
             };

            _buttonGroupController.onClickRight = () =>
            {
                if (_selectStatus != SelectStatus.Neutral)
                {
                    return;
                }

                SetIntaractable(false);
                _selectStatus = SelectStatus.Right;
            };

            #endregion 選択ボタンのタップイベント

            #region BackGroundControllerのイベント登録

            // The background controller drives the rest of a wave: it starts the smoke effect,
            // spawns the drops when the character appears, fades the buttons out, and its
            // _onFinished ends the turn for WaveProgress.
            _backGroundController._onStartProgress = () =>
            {
                _buttonGroupController.selectButton.PlaySmokeEffect();
            };

            _backGroundController._onCharaAppear = () =>
            {
                StartCoroutine(CreateDropBonusAll());
            };

            _backGroundController._onCharaFade = () =>
            {
                _buttonCanvasGroup.DOFade(0f, 0.4f).SetEase(Ease.InQuint);
            };

            _backGroundController._onFinished = () =>
            {
                _isTurnEnd = true;
            };

            #endregion BackGroundControllerのイベント登録
        }

        private void SelectReset()
        {
            // Returns the drag target and buttons to their rest positions and fades the buttons
            // back in over 0.3 seconds.
            _dragTarget.transform.localPosition = Vector3.zero;
            _buttonCanvasGroup.transform.localPosition = Vector3.zero;
            _buttonCanvasGroup.DOFade(1f, 0.3f).SetEase(Ease.InQuint);
        }

        /// <summary>
        /// 演出の再生(カード切り替え演出/ボタンシェイプ切り替え/カードのランダムボイス等
        /// </summary>
        /// <param name="selectStatus"></param>
        private void PlayProgressEffect(SelectStatus selectStatus)
        {
            // Left moves the background left and slides the buttons to x = 300; Right moves it
            // right and uses -300; any other status moves no background and keeps 300.
            float directionMultiplier = 1f; // 移動方向
            switch (selectStatus)
            {
                case SelectStatus.Left:
                    _backGroundController.PlayGoLeft();
                    break;

                case SelectStatus.Right:
                    _backGroundController.PlayGoRight();
                    directionMultiplier = -1f; // 右移動時は方向を逆転
                    break;

                default:
                    break;
            }

            var beginPositionX = 300f * directionMultiplier;

            _buttonGroupController.SelectButton(selectStatus);

            // The status's int value also indexes _charaGroupList, the same index _onSelect uses
            // for select_list.
            selectChara = _charaGroupList[(int)selectStatus];

            // キャラクター画像の更新等
            DOTween.Sequence()
            .Append(_buttonCanvasGroup.transform.DOLocalMoveX(beginPositionX, 1.2f).SetEase(Ease.OutExpo)) // ボタン自体を消すため左に移動
            .Insert(0.3f, selectChara.CharaCommentRoot.transform.DOScale(1, 0.3f).SetEase(Ease.OutExpo))//左に動いてるときに、キャラ選択時発動コメント表示
            .InsertCallback(0.8f, () => //ストーリー選択時の声も合わせる
            {
                // The voice plays 0.8 seconds into the sequence, after the comment balloon began
                // scaling in at 0.3 seconds while the buttons slide for 1.2 seconds.
                selectChara.PlayVoice();
            })
            .Play();
        }

        #endregion オート/キャラクターの選択・拡大・フリックイベント

        #region キャラ情報格納に関する処理

        /// <summary>
        /// 現状出す必要のあるキャラクター情報格納
        /// </summary>
        /// <param name="charaGroupList"></param>
        /// <param name="infoList"></param>
        private void SetCharaInfo(List<CharaGroup> charaGroupList, List<SelectInfo> infoList)
        {
            // infoList is indexed in step with charaGroupList, so it needs at least as many
            // entries as there are groups, and at least two for the button parts below.
            for (var i = 0; i < charaGroupList.Count; i++)
            {
                WaveCharaInfo characterInfo = infoList[i].character_info;
                var bonusList = infoList[i].bonus_list;

                charaGroupList[i].CharaComment.text = characterInfo.comment;
                charaGroupList[i].VoiceFileName = characterInfo.voice_file_name;

                // Each image is reset to the first group's saved position and scale before the new
                // card layout is applied.
                charaGroupList[i].CharaImage.transform.localPosition = _tmpCharaPosition;
                charaGroupList[i].CharaImage.transform.localScale = _tmpCharaScale;
                charaGroupList[i].NpcLabelRoot.SetActive(characterInfo.type == CharaType.npc);

                // A medal notice shows when any bonus is an event medal; its icon is the event
                // medal bonus with the highest powerup_effect.
                var requireFindMedal = bonusList.Any(d => d.item_type == ItemType.event_medal);
                charaGroupList[i].BalloonMedalNoticeRoot.SetActive(requireFindMedal);

                if (requireFindMedal)
                {
                    TextureLoader.Item.LoadOrDownload(bonusList.OrderByDescending(d => d.powerup_effect).FirstOrDefault(d=>d.item_type == ItemType.event_medal).item_id , charaGroupList[i].MedalImage);
                }

                TextureLoader.CardFull.LoadOrDownload(new CardFullLoadInfo(characterInfo.m_card_id, characterInfo.display_limit_break_flag), charaGroupList[i].CharaImage);

                CardFullLayoutUtil.SetLayoutUIRoot(infoList[i].character_info.m_card_id, infoList[i].character_info.display_limit_break_flag, charaGroupList[i].CharaImage.transform, CardFullLayoutUtil.LayoutType.Face, CardFullLayoutUtil.FaceScaleType.Adjust);
            }

            // Entry 0 gives the left type and entry 1 the right; SetButtonParts takes the right
            // one first.
            var leftType = GetDropTypeCountMax(infoList[0].bonus_list);
            var rightType = GetDropTypeCountMax(infoList[1].bonus_list);

            _buttonGroupController.SetButtonParts(rightType, leftType);
        }

        /// <summary>
        /// フェスエポアイテムを除いたアイテム個数が多い方のアイテム紹介説明に使用する為
        /// </summary>
        /// <param name="bonusList"></param>
        /// <returns></returns>
        private DropType GetDropTypeCountMax(List<BonusInfoDto> bonusList)
        {
            // Boxes of type events are left out; if none remain the result is DropType.none.
            var dropListExcept = _dto.quest_info.drop_list.Where(d => d.type != DropType.events).ToList();

            var dropType = DropType.none;
            if (dropListExcept.Count > 0)
            {
                // Each remaining box sums give_count over bonuses whose item it lists; OrderBy is
                // stable, so Last picks the highest and, on a tie, the later box: counts 2, 5, 5
                // give the third box's type.
                dropType = dropListExcept.Select(d => new { type = d.type, count = bonusList.Where(bonus => d.item_id_list.Any(id => id == bonus.item_id)).Sum(bonus => bonus.give_count) }).OrderBy(d => d.count).Last().type;
            }

            return dropType;
        }

        /// <summary>
        /// Box毎合計してボーナスと同じBOX毎に情報を格納
        /// </summary>
        /// <param name="bonusList"></param>
        /// <returns></returns>
        private Dictionary<int, int> GetDicDropCount(List<BonusInfoDto> bonusList)
        {
            // Every box in drop_list gets a key, index + 1, even with a count of 0: two boxes and
            // a bonus of 2 items from box 1 give {1: 2, 2: 0}. An item listed in several boxes
            // counts toward each.
            var dicGetInfoList = _dto.quest_info.drop_list.Select((d, index) => new { boxId = index + 1, count = bonusList.Where(bonus => d.item_id_list.Any(id => id == bonus.item_id)).Sum(bonus => bonus.give_count) }).ToDictionary(d => d.boxId, d => d.count);
            return dicGetInfoList;
        }

        #endregion キャラ情報格納に関する処理

        #region 入力のみの操作

        /// <summary>
        /// 操作許可フラグの切り替えを一括で行う
        /// </summary>
        /// <param name="enabled"></param>
        private void SetIntaractable(bool enabled)
        {
            // Drag, the large flick collider and both select buttons switch together; the auto and
            // option buttons are not touched.
            _dragContent.interactable = enabled;
            _flickCollider.raycastTarget = enabled;
            _buttonGroupController.SetInteractable(enabled);
        }

        #endregion 入力のみの操作
        /// <summary>
        /// フィーバーゲージの計算
        /// </summary>
        /// <param name="value"></param>
        /// <param name="feverWaveCount"></param>
        /// <param name="charatype"></param>
        /// <returns></returns>
        private int GetFeverValue(int value, int feverWaveCount, CharaType charatype)
        {
            //フィーバー中はゲージが増えない仕様
            int scoreValue = feverWaveCount > 0 ? 0 : _dicWaveAddscore[charatype].fever_value;
            // A count above zero adds nothing; otherwise the type's fever_value is added and the
            // result clamped to 0–100, so 90 plus 15 gives 100.
            value += scoreValue;

            value = Mathf.Clamp(value, 0, 100);
            return value;
        }

        /// <summary>
        /// トークゲージの計算
        /// </summary>
        /// <param name="value"></param>
        /// <param name="charatype"></param>
        /// <param name="isFever"></param>
        /// <returns></returns>
        private int GetTalkExprValue(int value, CharaType charatype, bool isFever)
        {
            // Only an NPC choice during a fever is scaled, by _npcFeverRate; the product is
            // truncated before adding, so 7 × 1.5 = 10.5 adds 10, and the total is clamped to
            // 0–100.
            float feverMulti = 1f;
            if (isFever)
            {
                feverMulti = charatype == CharaType.npc ? _npcFeverRate : 1f;
            }
            float addValueF = _dicWaveAddscore[charatype].talk_exp * feverMulti;
            value += (int)addValueF;

            value = Mathf.Clamp(value, 0, 100);
            return value;
        }

        #endregion メソッド

        #region ジュエルドロップ情報に関するメソッド

        /// <summary>
        /// ジュエルドロップに必要な画像をロード
        /// </summary>
        private void RegisterDownloadDropItemInfo()
        {
            // A null drop_list registers nothing; InitDropInfoLabel uses the same guard.
            if (_dto.quest_info.drop_list == null)
            {
                return;
            }

            var dropList = _dto.quest_info.drop_list;
            foreach (var dropInfo in dropList)
            {
                // A box with no item ids is skipped entirely, including its image_file_name.
                if (dropInfo.item_id_list.Length == 0)
                {
                    continue;
                }
                foreach (var itemId in dropInfo.item_id_list)
                {
                    TextureLoader.Item.RegisterDownloadInfo(itemId, ResourceDownloader.QueueType.Default);
                }
                TextureLoader.Default.RegisterDownloadInfo(dropInfo.image_file_name, ResourceDownloader.QueueType.Default);
            }
        }

        /// <summary>
        /// ジュエルの獲得枚数セッター
        /// </summary>
        /// <param name="bonusList"></param>
        private void InitDropInfoLabel(List<BonusInfoDto> bonusList)
        {
            if (_dto.quest_info.drop_list == null)
            {
                return;
            }

            // A new list is built here; CreateDrop finds labels in it by box id.
            _dropLabelGroupList = new List<QuestPlayDropLabelGroup>();

            var dropInfoList = _dto.quest_info.drop_list;

            // The final box is compared by reference so the label built for it is told it is the
            // last one.
            var lastDrop = dropInfoList.LastOrDefault();

            for (var i = 0; i < dropInfoList.Count; i++)
            {
                var dropInfo = dropInfoList[i];

                var dicGetInfo = new Dictionary<int, int>();
                // With no earlier bonuses each label starts from an empty count map; otherwise
                // counts are summed per item id within this box.
                if (bonusList.Count > 0)
                {
                    dicGetInfo = bonusList.Where(d => dropInfo.item_id_list.Any(id => id == d.item_id)).GroupBy(d => d.item_id).ToDictionary(d => d.Key, d => d.Sum(e => e.give_count)); // BOX内で複数の宝石を取得する可能性を含んでいる為
                }

                var infoLabel = Instantiate(_dropInfoLabelPrototype, _dropInfoLabelRoot);
                infoLabel.gameObject.SetActive(true);
                infoLabel.Init(dropInfo, dicGetInfo, lastDrop == dropInfo ,() => OnJewelButtonClick());

                // boxId is i + 1, the same numbering GetDicDropCount uses.
                var group = new QuestPlayDropLabelGroup() { boxId = i + 1, infoLabel = infoLabel };
                _dropLabelGroupList.Add(group);
            }

            // The detail layout is resized for the number of boxes.
            _dropDetailLayout.Adjust(dropInfoList.Count);
        }

        #endregion ジュエルドロップ情報に関するメソッド

        #region メニューポップアップに関するメソッド

        /// <summary>
        /// メニューポップアップ表示
        /// </summary>
        private void OnMenuButtonClick()
        {
            // This flag keeps ProcessWaveEnd's button reset from unlocking input while the popup
            // is open.
            _isMenuPopupOpen = true;

            // Opening the menu turns auto play off through the normal toggle, which also unlocks
            // input and hides the auto mark before the lock below.
            if (_isAutoPlay)
            {
                OnAutoButtonClick();
            }
            SetIntaractable(false);

            var popup = UpperViewManager.CreateAndShow(_optionMenuPopup, UpperViewMode.Popup, UpperViewLayer.Popup, null, true);

            popup.Init(new QuestPlayOptionPopupData()
            {
                m_quest_id = _sceneParam.postParam.m_quest_id,
                cleared_mission = _dto.cleared_mission,
                onRetire = () =>
                {
                    OnRetireButtonClick();
                },
                onInterrupt = () =>
                {
                    OnInterruptButtonClick();
                },
                onClose = () =>
                {
                    // Closing the popup clears the flag and reopens input.
                    _isMenuPopupOpen = false;
                    SetIntaractable(true);
                }
            });
        }

        /// <summary>
        /// 見回りを辞める
        /// </summary>
        private void OnRetireButtonClick()
        {
            var text = string.Empty;
            var externalTextController = SingletonBehaviour<ExternalTextController>.Instance;
            // The caption warns about an active support item first, then about a stamina_m_item_id
            // above 0, and otherwise uses the plain text.
            if (_isActiveEffect)
            {
                text = externalTextController.GetText("routine_retire_popup_caption_support_item_attention");
            }
            else if (_sceneParam.postParam.stamina_m_item_id > 0)
            {
                text = externalTextController.GetText("routine_retire_popup_caption_stamina_item");
            }
            else
            {
                text = externalTextController.GetText("routine_retire_popup_caption");
            }

            AlertManager.ShowYesNoAlert(
                externalTextController.GetText("routine_retire_popup_title"),
                text,
                externalTextController.GetText("common_button_yes"),
                externalTextController.GetText("common_button_no"),
                isPositive =>
                {
                    if (!isPositive)
                    {
                        return;
                    }

                    // The scene is left only after the player confirms and the retire request
                    // succeeds.
                    var api = new QuestRetireApi();
                    api.AddPostParameter(new { m_quest_id = _sceneParam.postParam.m_quest_id });
                    api.Connect<BaseDto>((suc, result) =>
                    {
                        if (!suc)
                        {
                            return;
                        }
                        GoHomeOrEventTop();
                    });
                }, UpperViewLayer.Alert, AlertManager.SizeType.Small);
        }

        /// <summary>
        /// 中断するを選択
        /// </summary>
        private void OnInterruptButtonClick()
        {
            // Interrupting sends no request; confirming just leaves the scene.
            AlertManager.ShowYesNoAlert(
                SingletonBehaviour<ExternalTextController>.Instance.GetText("routine_interrupt_popup_title"),
                SingletonBehaviour<ExternalTextController>.Instance.GetText("routine_interrupt_popup_caption"),
                SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_yes"),
                SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_no"),
                isPositive => { if (isPositive) { GoHomeOrEventTop(); } }, UpperViewLayer.Alert, AlertManager.SizeType.Small);
        }

        private void GoHomeOrEventTop()
        {
            // Event-category quests go to the current fes's event top when one is set; everything
            // else goes home.
            if (_sceneParam.postParam.area_category == AreaCategory.events.ToString() && SingletonBehaviour<ContentsDataManager>.Instance.CurrentMFes != null)
            {
                new SceneTransitionService().GoToEventTop(SingletonBehaviour<ContentsDataManager>.Instance.CurrentMFes.m_fes_id, SingletonBehaviour<ContentsDataManager>.Instance.CurrentMFes.isRevival, TransitionType.BgChange);
            }
            else
            {
                SceneTransitionManager.GotoScene(SceneType.Home, null, TransitionType.BgChange);
            }
        }

        #endregion メニューポップアップに関するメソッド

        #region 宝石の説明ポップアップに関する処理

        private void OnJewelButtonClick()
        {
            // Toggles the detail panel: opening scales to 1 over 0.4 seconds, closing to 0 over
            // 0.3; the flag flips after the tween starts.
            var endScale = _isJewelDetailOpen ? 0f : 1f;

            var duration = _isJewelDetailOpen ? 0.3f : 0.4f;

            JewelDetailRoot.transform.DOScale(endScale, duration).SetEase(Ease.OutCubic);

            _isJewelDetailOpen = !_isJewelDetailOpen;
        }

        #endregion 宝石の説明ポップアップに関する処理

        #region バックキーメソッド

        public void OnClickBackKey()
        {
            // The back key is ignored during the tutorial or while a battle is pending; otherwise
            // it opens the menu like the option button.
            if (_isTutorial || _isEncountBatlle)
            {
                return;
            }

            OnMenuButtonClick();
        }

        #endregion バックキーメソッド

        #region キャラクター表示情報

        /// <summary>
        /// 選択キャラクターの表示要素
        /// </summary>
        [Serializable]
        private class CharaGroup
        {
            /// <summary>
            /// One entry per choice in _charaGroupList; SetCharaInfo fills these each wave and
            /// PlayProgressEffect picks one by the chosen status.
            /// </summary>
            public RawImage CharaImage;
            public CanvasGroup CanvasGroup;
            public GameObject CharaCommentRoot;
            public GameObject NpcLabelRoot;
            public GameObject BalloonMedalNoticeRoot;
            public RawImage MedalImage;
            public Text CharaComment;
            /// <summary>
            /// Set from the wave's character info in SetCharaInfo and played by PlayVoice.
            /// </summary>
            public string VoiceFileName;

            /// <summary>
            /// キャラクターボイスの再生
            /// </summary>
            public void PlayVoice()
            {
                SoundManager.Voice.Play(VoiceFileName);
            }
        }

        #endregion キャラクター表示情報
    }
}
