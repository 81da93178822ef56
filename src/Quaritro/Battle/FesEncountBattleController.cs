/*
 * Drives an encounter-battle panel. Awake maps the serialized icon and strength-part arrays to
 * enum keys and wires the timeout and late-entry handlers. Each Init call then fills the panel
 * from a FesEncountBattleInfo, downloads the enemy images and shows the panel. Init must follow
 * Awake because it reads the dictionaries and the cached character position that Awake sets. Hide
 * fades the canvas group out and then runs the callback from the latest Init, while Show undoes
 * the fade. The retire button asks for confirmation except at enemy level 1 or below with no item
 * in use, and it hides the panel only after the retire API succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Quaritro.Card;
using Quaritro.Model;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.Battle
{
    public class FesEncountBattleController : MonoBehaviour
    {
        [SerializeField] private GameObject _root;
        [SerializeField] private RawImage _chara;
        [SerializeField] private GameObject _thumb;
        [SerializeField] private Transform _thumbRoot;
        [SerializeField] private RawImage _attributeIcon;
        [SerializeField] private Button _immediateEntryButton;
        [SerializeField] private Button _lateEntryButton;
        [SerializeField] private Button _retireButton;
        [SerializeField] private GameObject _charaCommentRoot;
        [SerializeField] private Text _charaComment;
        [SerializeField] private Text _level;
        [SerializeField] private Text _name;
        [SerializeField] private Text _timeLimit;
        [SerializeField] private GameObject[] _strengthParts;
        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private Texture[] _attributeIcons;
        [SerializeField] private FesBattleButtonController _battleButtonController;
        [SerializeField] private CountdownTimerText _restTimeText;
        [SerializeField]
        private Transform _messageAmuletsGrid;

        /// <summary>
        /// Keyed lookups built in Awake. A key missing from the map, such as a color other than
        /// red, blue or green or an unmapped battle type, throws KeyNotFoundException at lookup.
        /// </summary>
        private Dictionary<CardType, Texture> _dicAttributeIcon;
        private Dictionary<BattleType, GameObject> _dicStrengthParts;
        /// <summary>
        /// Battle id from the latest Init. The entry and retire handlers read this field when
        /// clicked, so they always act on the latest Init's battle.
        /// </summary>
        private int _mBattleId;
        /// <summary>
        /// Callback from the latest Init, run by Hide after the fade. It may be null, in which case
        /// nothing extra runs.
        /// </summary>
        private Action _onHide;
        /// <summary>
        /// Character position as laid out in the scene, captured once so each Init can reset the
        /// image before applying the card layout.
        /// </summary>
        private Vector3 _tmpCharaPosition;
        private SmallThumbnailItemController _smallThumbnailController;

        private void Awake()
        {
            // Index order matters. _attributeIcons must hold red, blue and green at 0 to 2, and
            // _strengthParts must hold light to strongest at 0 to 3, or Awake throws
            // IndexOutOfRangeException.
            _dicAttributeIcon = new Dictionary<CardType, Texture>
            {
                { CardType.red, _attributeIcons[0] },
                { CardType.blue, _attributeIcons[1] },
                { CardType.green, _attributeIcons[2] }
            };

            _dicStrengthParts = new Dictionary<BattleType, GameObject>
            {
                { BattleType.light, _strengthParts[0] },
                { BattleType.middle, _strengthParts[1]},
                { BattleType.strong, _strengthParts[2]},
                { BattleType.strongest, _strengthParts[3]}
            };

            // When the countdown reaches zero, the panel fades out the same way as any other Hide.
            _restTimeText.onTimeOut.AddListener(() => 
            {
                this.Hide();
            });

            // Late entry swaps this panel for the battle button. The panel starts its fade while
            // the button controller is shown at once.
            _lateEntryButton.onClick.AddListener(() =>
            {
                Hide();
                _battleButtonController.Show();
            });

            _tmpCharaPosition = _chara.transform.localPosition;
        }

        public IEnumerator Init(FesEncountBattleInfo info, Boolean isShowBattleButton, Action onHide = null)
        {
            if (info.MBattleEnemy == null)
            {
                throw new SystemException("MBattleEnemy data is empty");
            }
            MBattleEnemy enemyInfo = info.MBattleEnemy;
            // Rest time is limit_end_date minus commonData.now_date in seconds, so a limit 600
            // seconds after now_date gives 600. limit_end_date.Value throws
            // InvalidOperationException when the limit is null.
            _restTimeText.SetRestSecond((float)(info.limit_end_date.Value - SingletonBehaviour<ContentsDataManager>.Instance.commonData.now_date).TotalSeconds, true);
            _onHide = onHide;
            //クエストの情報書き換え
            this._mBattleId = info.MBattle.m_battle_id;
            _charaComment.text = info.MBattle.comment;
            SetStrengthParts(info.MBattle.battle_type);
            _battleButtonController.SetBattleButton(this._mBattleId, info.limit_end_date, new ActiveEffectInfo { is_active_effect = info.is_active_effect, label_text = info.label_text });
            // Listeners are cleared before adding, so repeated Init calls leave exactly one
            // handler on the button.
            _immediateEntryButton.onClick.RemoveAllListeners();
            _immediateEntryButton.onClick.AddListener(() => 
            {
                RALDATOR.UpperView.SceneTransitionManager.GotoScene(RALDATOR.UpperView.SceneType.BattleFriendSelect, new BattleDeckSelectSceneParam
                {
                    selectStage = new Quaritro.Quest.BattlePlace { m_battle_id = this._mBattleId },
                    postParam = new BattleInfoPostParameter { m_battle_id = this._mBattleId }
                },
                    RALDATOR.UpperView.TransitionType.FadeBlack);
            });

            _battleButtonController.gameObject.SetActive(isShowBattleButton);

            _retireButton.onClick.RemoveAllListeners();
            // The retire handler captures this call's effect flag and enemy level.
            _retireButton.onClick.AddListener(() => OnRetireButtonClick(info.is_active_effect, enemyInfo.enemy_level));

            // With no positive card id, the level, name, icon, images and thumbnail keep whatever
            // an earlier Init set.
            if (enemyInfo.m_card_id > 0)
            {
                _level.text = enemyInfo.enemy_level.ToString();
                _name.text = enemyInfo.enemy_name;
                this._attributeIcon.texture = _dicAttributeIcon[enemyInfo.color];
                var _cardFullInfo = new CardFullLoadInfo(enemyInfo.m_card_id, enemyInfo.display_limit_break_flag, CardFullImageType.full_length);
                var _cardThumbInfo = new CardLoadInfo(enemyInfo.m_card_id, enemyInfo.display_limit_break_flag, CardImageType.thumb_square);
                // Both images are registered before the single wait below, so one wait covers
                // both. The full image is loaded only after the wait completes.
                TextureLoader.CardFull.RegisterDownloadInfo(_cardFullInfo);
                TextureLoader.CardThumb.RegisterDownloadInfo(_cardThumbInfo);
                yield return ResourceDownloader.StartDownloadAndWait(true, ResourceDownloader.LoadingResourceViewType.Default);
                TextureLoader.CardFull.Load(_cardFullInfo, _chara);
                // Position and scale are reset before SetLayoutUIRoot, so each Init applies the
                // layout from the same starting transform.
                _chara.transform.localPosition = _tmpCharaPosition;
                _chara.transform.localScale = Vector3.one;
                CardFullLayoutUtil.SetLayoutUIRoot(_cardFullInfo.id, _cardFullInfo.limitBreakFlag, _chara.transform, CardFullLayoutUtil.LayoutType.Face);

                // An existing thumbnail under _thumbRoot is reused, and one is instantiated only
                // when none exists, so repeated Init calls don't add copies.
                _smallThumbnailController = _thumbRoot.GetComponentInChildren<SmallThumbnailItemController>();
                if (_smallThumbnailController == null)
                {
                    var newThumbnailObject = Instantiate(_thumb, _thumbRoot);
                    _smallThumbnailController = newThumbnailObject.GetComponent<SmallThumbnailItemController>();
                }
                // サムネイルの表示
                _smallThumbnailController.DrawData(new ThumbnailDrawData
                {
                    m_card_id = enemyInfo.m_card_id,
                    scale = 1f,
                    display_limit_break_flag = enemyInfo.display_limit_break_flag,
                    default_image_type = DefaultThumbnailType.NoImage
                }, CardStatusType.none);
            }


            // The panel becomes visible only after the downloads above have finished.
            Show();

            // The amulet message grid is shown only while the info flags an active effect.
            if (info.is_active_effect)
            {
                var messageAmuletsObjectManager = new Quaritro.Common.MessageAmuletsObjectManager();
                messageAmuletsObjectManager.ShowAmuletsMessageObject(_messageAmuletsGrid, info.label_text, false);
                _messageAmuletsGrid.gameObject.SetActive(true);
            }
            else
            {
                _messageAmuletsGrid.gameObject.SetActive(false);
            }
        }

        public void Show()
        {
            // Alpha is restored because Hide leaves the canvas group faded to zero.
            this._canvasGroup.alpha = 1f;
            this._root.SetActive(true);
        }

        /// <summary>
        /// Fades the canvas group and only then runs the callback and deactivates the root. Show
        /// restores the alpha.
        /// </summary>
        public void Hide() 
        {
                this._canvasGroup.DOFade(0f, 0.5f).SetEase(Ease.InCubic).OnComplete(() =>
                {
                    _onHide?.Invoke();
                    this._root.SetActive(false);
                });
        }

        /// <summary>
        /// Turns every strength part off and then the mapped one on, so exactly one shows. For
        /// BattleType.middle, only _strengthParts[1] stays active.
        /// </summary>
        private void SetStrengthParts(BattleType battleType)
        {
            Array.ForEach(_strengthParts, x => x.SetActive(false));
            _dicStrengthParts[battleType].SetActive(true);
        }
        /// <summary>
        /// Configures and shows the battle button directly, without going through Init.
        /// </summary>
        public void ShowBattleButton(int m_battle_id, DateTime? limit_end_date, ActiveEffectInfo effect)
        {
            _battleButtonController.SetBattleButton(m_battle_id, limit_end_date, effect);
            _battleButtonController.Show();
        }

        private void OnRetireButtonClick(bool isItemUsed, int enemyLevel)
        {
            // Retire request shared by both branches below. The panel hides only on success; on
            // failure it stays as it was.
            UnityAction CallRetireApi = () =>
            {
                var api = new BattleRetireApi(_mBattleId);
                api.Connect<BattleRetireDto>((success, dto) =>
                {
                    if (!success) return;
                    Hide();
                });
            };

            // Confirmation is skipped only at enemy level 1 or below with no item in use. Level 1
            // without an item retires at once, level 1 with an item asks in a medium alert with
            // the item caption, and level 3 without an item asks in a small alert with the default
            // caption.
            if (enemyLevel <= 1 && !isItemUsed)
            {
                CallRetireApi();
                return;
            }
            else
            {
                AlertManager.SizeType sizeType = AlertManager.SizeType.Small;
                string caption = SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_retire_popup_caption");

                if (isItemUsed)
                {
                    sizeType = AlertManager.SizeType.Medium;
                    caption = SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_retire_popup_item_message_label");
                }

                // Only a yes answer sends the retire request. No closes the alert and changes
                // nothing else.
                AlertManager.ShowYesNoAlert(
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_retire_popup_title"), caption,
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_yes"),
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_no"),
                    isPositive =>
                    {
                        if (isPositive)
                        {
                            CallRetireApi();
                        }
                    }, UpperViewLayer.Alert, sizeType);
            }
        }
    }
}
