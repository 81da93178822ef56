/*
 * Shows one card's stats, skill, limit-break icons and action buttons in a popup. It also lets the
 * user enlarge the card image, switch its art, toggle its protect lock, and open the level-up
 * popup or the tree, awake and evolve scenes. Initialize stores the card and options and then
 * calls Refresh, which rebuilds every label and rewires most button listeners. PlayShowAnimation
 * waits until cardDetail is set, so Initialize must be called before the popup can finish showing.
 * Lock toggling and level-up come back through Refresh and then onChanged, and image switching
 * also ends in onChanged. In maxAttributes mode the card DTO itself is overwritten with maximum
 * values before anything is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Coffee.UIExtensions;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.Card
{
    /// <summary>
    /// Overrides PopupBase's show, hide and back-key handling to add image loading, cache clearing
    /// and collapsing of the enlarged image.
    /// </summary>
    public class CardDetailController : PopupBase
    {

        [Header("Prefab"), SerializeField]
        private CardDetailLevelUpPopup pfLevelUpPopup;
        [SerializeField]
        private CardImageController cardImage;

        [Header("Texts"), SerializeField]
        private Text CharaNameLabel;
        [SerializeField]
        private Text LevelLabel;
        [SerializeField]
        private Text ExpLabel;
        [SerializeField]
        private Text PowerLabel;
        [SerializeField]
        private Text TechniqueLabel;
        [SerializeField]
        private Text SpeedLabel;
        [SerializeField]
        private Text SpecifyPowerLabel;
        [SerializeField]
        private Text SpecifyTechniqueLabel;
        [SerializeField]
        private Text SpecifySpeedLabel;
        [SerializeField]
        private Text TrainingTreeReleaseRate;
        [SerializeField]
        private Text SkillName;
        [SerializeField]
        private Text SkillEffect;
        [SerializeField]
        private Text lbDescMaxParams;
        
        [Header("Buttons"), SerializeField]
        private Button CloseButton;
        [SerializeField]
        private Button CardTreeButton;
        [SerializeField]
        private Button pbLevelUp;
        [SerializeField]
        private Button AwakeButton;
        [SerializeField]
        private Button EvolveButton;
        [SerializeField]
        private Button ImageSwitchButton;
        [SerializeField]
        private Button pbLock;

        [Header("Objects"), SerializeField]
        private GameObject LimitBreakIcon;
        [SerializeField]
        private GameObject UnreleaseIcon;
        [SerializeField]
        private RectTransform rtRoad;
        [SerializeField]
        private RectTransform rtSkill;
        /// <summary>
        /// Objects hidden when the card is shown with maximum attributes.
        /// </summary>
        [SerializeField]
        private List<GameObject> goChainsToHide;
        [SerializeField]
        private GameObject badgeLock;
        /// <summary>
        /// Fades in when the card image is enlarged and plays backwards when it collapses. Its
        /// Image only blocks raycasts between the end of the enlarge tween and the end of the
        /// collapse tween.
        /// </summary>
        [SerializeField]
        private DOTweenAnimation maskFade;
        [SerializeField]
        private GameObject pbLockButtonImage;
        [SerializeField]
        private GameObject pbUnlockButtonIcon;

        [Header("Slider"), SerializeField]
        private Slider ExpGauge;

        /// <summary>
        /// Working copy of the card's display_limit_break_flag, which CoSwitchImage flips.
        /// </summary>
        private bool DisplayLimitBreakFlag;
        private Action onChanged;
        private CardSummaryDto cardDetail;
        /// <summary>
        /// Collects every limit-break icon clone that Refresh instantiates.
        /// </summary>
        private IList<GameObject> LimitBreakIconList = new List<GameObject>();
        private bool maxAttributes;
        private bool hideEditButtons;
        private List<CardSummaryDto> allCards;
        /// <summary>
        /// True while the card image is enlarged, which changes how image clicks and the back key
        /// behave.
        /// </summary>
        private bool isCardImageExpanded;
        private bool isEnableEvolve;

        /// <summary>
        /// Starts fully transparent and polls every frame until Initialize supplies cardDetail. It
        /// then downloads all images for that card and shows the full image before the base fade-in
        /// runs.
        /// </summary>
        public override IEnumerator PlayShowAnimation()
        {
            canvasGroup.alpha = 0;
            
            while (cardDetail == null) yield return null;
            yield return cardImage.DownloadAllImage(cardDetail);
            cardImage.ShowFullImage();
            
            yield return base.PlayShowAnimation();
        }

        public override IEnumerator PlayHideAnimation()
        {
            yield return base.PlayHideAnimation();

            // The image cache is kept when the current scene is AwakeDetail or EvolveCardList and
            // is cleared in every other scene.
            if (SceneTransitionManager.currentScene != SceneType.AwakeDetail &&
                SceneTransitionManager.currentScene != SceneType.EvolveCardList)
            {
                cardImage.ClearCache();
            }
        }

        /// <summary>
        /// Every option is stored before Refresh runs, because Refresh reads all of them.
        /// </summary>
        public void Initialize(CardSummaryDto cardDetail, bool maxAttributes = false, Action onChanged = null, bool hideEditButtons = false,
            List<CardSummaryDto> allCards = null, bool isEnableEvolve = false)
        {
            this.onChanged = onChanged;
            this.cardDetail = cardDetail;
            this.maxAttributes = maxAttributes;
            this.hideEditButtons = hideEditButtons;
            this.allCards = allCards;
            this.isEnableEvolve = isEnableEvolve;
            
            Refresh();
        }
        
        private void Refresh()
        {
            // Starts from the card's own level cap; maxAttributes replaces it with the rarity's
            // cap.
            var max_level = cardDetail.max_level;

            if (maxAttributes)
            {
                // Outside the AlbumCard scene, the card is also forced to full limit break with
                // the awakened art displayed. The caption text differs between the two cases.
                if (SceneTransitionManager.currentScene != SceneType.AlbumCard)
                {
                    cardDetail.display_limit_break_flag = true;
                    cardDetail.limit_break = cardDetail.max_limit_break_count;
                    lbDescMaxParams.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("card_detail_max_attribute_caption_shop");
                }
                else
                {
                    lbDescMaxParams.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("card_detail_max_attribute_caption");
                }
                
                // These writes go straight into the cardDetail object, so the caller's DTO is
                // changed as well.
                max_level = cardDetail.MCardRare.max_level;
                cardDetail.card_level = max_level;
                cardDetail.card_exp = cardDetail.max_exp;
                cardDetail.add_params = cardDetail.MCardTree.total_give_params;

                pbLevelUp.gameObject.SetActive(false);
                AwakeButton.gameObject.SetActive(false);
                rtRoad.gameObject.SetActive(false);
                // Shifts the skill panel up 87 units to fill the space left by the hidden road
                // panel.
                rtSkill.anchoredPosition += new Vector2(0, 87);
                goChainsToHide.ForEach(c => c.SetActive(false));
                lbDescMaxParams.gameObject.SetActive(true);
                
                // The maximum skill level is one plus the number of tree bonus rows for this card
                // whose give_type is "skill". For example, two such rows give level 3.
                var skill_level = Model.MasterDataRepository.cardTreeBonusEachCard.FindAll()
                    .Where(d => d.m_card_id == cardDetail.MCard.m_card_id && d.give_type == "skill").Count() + 1;
                var cardSkillLevels = Model.MasterDataRepository.cardSkillLevel.FindAll();
                var description = "";
                // Linear scan for the matching skill level row; if none matches, the description
                // stays empty.
                foreach (var skillLevel in cardSkillLevels)
                {
                    if(skillLevel.m_card_skill_id == cardDetail.MCard.m_card_skill_id && 
                       skillLevel.skill_level == skill_level)
                    {
                        description = skillLevel.description;
                        break;
                    }
                }
                SkillName.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("card_detail_level_text"), skill_level, cardDetail.MCard.MCardSkill.name);
                SkillEffect.text = description;
            }
            else
            {
                SkillName.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("card_detail_level_text"), cardDetail.skill_level, cardDetail.MCard.MCardSkill.name);
                SkillEffect.text = cardDetail.MCardSkillLevel.description;
            }
            
            
            CharaNameLabel.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("card_detail_chara_name_text"), cardDetail.card_name, cardDetail.MCard.MCharaDetail.FullName);
            LevelLabel.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("card_detail_level"), cardDetail.card_level, max_level);
            // Shows the max-level text when the level equals max_level, which in maxAttributes
            // mode is the rarity cap set above.
            ExpLabel.text = cardDetail.card_level == max_level ? SingletonBehaviour<ExternalTextController>.Instance.GetText("card_detail_level_max") : string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("card_detail_exp"), cardDetail.GetCurrentExp(), cardDetail.max_exp);
            // For example, 30 of 120 exp gives a gauge value of 0.25. maxAttributes always fills
            // the gauge.
            ExpGauge.value = maxAttributes ? 1f : (float)cardDetail.GetCurrentExp() / cardDetail.max_exp;
            PowerLabel.text = StringUtil.CreateCommaSeparatedNumber(cardDetail.power) ;
            TechniqueLabel.text = StringUtil.CreateCommaSeparatedNumber(cardDetail.technique) ;
            SpeedLabel.text = StringUtil.CreateCommaSeparatedNumber(cardDetail.speed) ;

            SetSpecifyParamText(SpecifyPowerLabel, cardDetail.power_specify);
            SetSpecifyParamText(SpecifyTechniqueLabel, cardDetail.technique_specify);
            SetSpecifyParamText(SpecifySpeedLabel, cardDetail.speed_specify);
            var total_node_count = cardDetail.MCard.MCardTree.MCardTreePatternNodes.Count;
            // The release rate is truncated to a whole percent and clamped at 0. For example, 7 of
            // 20 nodes gives 0.35 * 100, shown as 35.
            TrainingTreeReleaseRate.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("card_detail_release_rate"), Math.Max((int)((float)cardDetail.node_release_count / total_node_count * 100), 0));

            DisplayLimitBreakFlag = cardDetail.display_limit_break_flag;

            // Each of the max_limit_break_count slots gets an unreleased-icon clone, offset 60
            // units per index. The first limit_break slots (all slots in maxAttributes) also get a
            // filled icon on top. For example, a max of 4 and a limit_break of 2 gives four empty
            // icons and filled icons at 0 and 60.
            for(var i = 0; i < cardDetail.max_limit_break_count; i++)
            {
                var unrelease = Instantiate(UnreleaseIcon, UnreleaseIcon.transform.parent);
                unrelease.transform.localPosition += new Vector3(60 * i, 0);
                LimitBreakIconList.Add(unrelease);

                if (i < (maxAttributes? cardDetail.max_limit_break_count : cardDetail.limit_break))
                {
                    var icon = Instantiate(LimitBreakIcon, LimitBreakIcon.transform.parent);
                    icon.transform.localPosition += new Vector3(60 * i, 0);
                    LimitBreakIconList.Add(icon);
                }
            }

            // Templates are hidden after cloning, so only the positioned clones remain visible.
            UnreleaseIcon.SetActive(false);
            LimitBreakIcon.SetActive(false);

            CloseButton.onClick.RemoveAllListeners();
            CloseButton.onClick.AddListener(() => HideAndDestroySelf(null));

            // Captured by the click handler and reset on each Refresh. Successive image clicks
            // cycle three states: enlarge, hide the frame, then collapse.
            bool isHidingFrame = false;
            cardImage.onClick.RemoveAllListeners();
            cardImage.onClick.AddListener(() =>
            {
                if (!isCardImageExpanded)
                {
                    badgeLock.SetActive(false);
                    
                    // Enlarges to scale 1, moves to the world origin and turns 90 degrees over 0.2
                    // seconds. The mask starts catching raycasts only once the tween completes.
                    DOTween.Sequence()
                        .Append(cardImage.transform.DOScale(Vector3.one, 0.2f))
                        .Join(cardImage.transform.DOMove(Vector3.zero, 0.2f))
                        .Join(cardImage.transform.DORotate(new Vector3(0, 0, 90), 0.2f, RotateMode.Fast))
                        .OnComplete(() => { maskFade.GetComponent<Image>().raycastTarget = true; })
                        .Play();
                    maskFade.DORestart();
                    isCardImageExpanded = true;
                }
                else if (!isHidingFrame)
                {
                    cardImage.HideFrame();
                    isHidingFrame = true;
                }
                else
                {
                    HideExpandedCardImage();
                    isHidingFrame = false;
                }
            });

            CardTreeButton.onClick.RemoveAllListeners();
            CardTreeButton.onClick.AddListener(() =>
                SceneTransitionManager.GotoScene(SceneType.CardTree, cardDetail, TransitionType.FadeBlack));

            AwakeButton.onClick.RemoveAllListeners();
            AwakeButton.onClick.AddListener(() =>
                SceneTransitionManager.GotoScene(SceneType.AwakeDetail, cardDetail, TransitionType.FadeBlack));

            // Awaking needs another card in allCards with the same m_card_id and rarity, a
            // different card_number, no deck membership and a limit break below the cap. The shown
            // card must also be below the cap and not in maxAttributes mode. When allCards is
            // null, interactable keeps its current value.
            if (allCards != null)
            {
                var awakeButtonEnable = false;
                if (!maxAttributes)
                {
                    awakeButtonEnable =
                        allCards.Count(c => c.m_card_id == cardDetail.m_card_id &&
                                            (c.deck_list == null || c.deck_list.Count == 0) &&
                                            c.rarity == cardDetail.rarity &&
                                            c.card_number != cardDetail.card_number &&
                                            c.limit_break < cardDetail.max_limit_break_count) >
                        0;
                }
                
                var awakeButtonDisabled = maxAttributes || cardDetail.limit_break >= cardDetail.max_limit_break_count;

                AwakeButton.interactable = awakeButtonEnable && !awakeButtonDisabled;
            }

            // Evolve replaces Awake once the card is fully limit-broken, is below max rarity, the
            // user's is_display_evolve setting is on, and the card is not shown with maximum
            // attributes.
            var showEvolveButton = cardDetail.limit_break >= cardDetail.max_limit_break_count &&
                                   cardDetail.rarity != cardDetail.max_rarity &&
                                   SingletonBehaviour<ContentsDataManager>.Instance.UserData.is_display_evolve &&
                                   !maxAttributes;
            EvolveButton.gameObject.SetActive(showEvolveButton);
            AwakeButton.gameObject.SetActive(!showEvolveButton && !maxAttributes);
            
            if (showEvolveButton)
            {
                EvolveButton.interactable = isEnableEvolve;
                // The evolve listener is only re-registered when the button is enabled.
                if (EvolveButton.interactable)
                {
                    EvolveButton.onClick.RemoveAllListeners();
                    EvolveButton.onClick.AddListener(() =>
                        SceneTransitionManager.GotoScene(SceneType.EvolveDetail, cardDetail.card_number,
                            TransitionType.FadeBlack));
                }
            }

            ImageSwitchButton.onClick.RemoveAllListeners();

            // Switching art requires the card's awoken_change_flag and visible edit buttons. It
            // also needs either the ShopList scene or a card that is limit-broken or evolved.
            ImageSwitchButton.interactable = (SceneTransitionManager.currentScene == SceneType.ShopList ||
                                              cardDetail.limit_break > 0 || cardDetail.evolve_count > 0) && !hideEditButtons &&
                                             cardDetail.MCard.awoken_change_flag;
            // A tone level of 1 dims the button when it is disabled; 0 leaves it normal.
            ImageSwitchButton.GetComponentInChildren<UIEffect>().toneLevel = ImageSwitchButton.interactable ? 0 : 1;
            ImageSwitchButton.onClick.AddListener(() => StartCoroutine(CoSwitchImage()));

            // Uses the card's own max_level rather than the local max_level, which may hold the
            // rarity cap.
            pbLevelUp.interactable = cardDetail.card_level < cardDetail.max_level;
            pbLevelUp.GetComponentInChildren<Text>().color =
                pbLevelUp.interactable ? SiteConfig.TextMainColor : Color.white;

            pbLevelUp.onClick.RemoveAllListeners();
            // The level-up popup reports the updated card through OnCardDetailChanged.
            pbLevelUp.onClick.AddListener(() =>
                UpperViewManager.CreateAndShow(pfLevelUpPopup, UpperViewMode.Popup, UpperViewLayer.Popup, null, true).Init(cardDetail,
                    OnCardDetailChanged));

            // Runs after the earlier SetActive calls, so hidden edit buttons stay hidden even when
            // Awake was just activated.
            if (hideEditButtons)
            {
                CardTreeButton.gameObject.SetActive(false);
                pbLevelUp.gameObject.SetActive(false);
                AwakeButton.gameObject.SetActive(false);
            }

            badgeLock.SetActive(cardDetail.protect_flag);
            // Locking is only possible for a real, editable card.
            pbLock.interactable = !maxAttributes && !hideEditButtons;

            pbLockButtonImage.GetComponent<UIEffect>().toneLevel = pbLock.interactable ? 0 : 1;
            pbUnlockButtonIcon.GetComponent<UIEffect>().toneLevel = pbLock.interactable ? 0 : 1;
            
            
            pbLock.onClick.RemoveAllListeners();
            pbLock.onClick.AddListener(() => StartCoroutine(CoSwapLock()));

            // The lock and unlock images mirror protect_flag, with only one of them active at a
            // time.
            pbLockButtonImage.SetActive(cardDetail.protect_flag);
            pbUnlockButtonIcon.SetActive(!cardDetail.protect_flag);
        }

        /// <summary>
        /// Flips the flag on the image and the DTO at once. For a real card, it then sends display
        /// type 1 (awakened) or 0. If the request fails, it stops without raising the list-changed
        /// event or onChanged, and the local flip stays. In maxAttributes mode no request is made
        /// and only onChanged fires.
        /// </summary>
        private IEnumerator CoSwitchImage()
        {
            DisplayLimitBreakFlag = !DisplayLimitBreakFlag;
            cardImage.ChangeDisplayLimitBreakFlag(DisplayLimitBreakFlag, null);

            cardDetail.display_limit_break_flag = DisplayLimitBreakFlag;

            if (!maxAttributes)
            {
                var displayType = DisplayLimitBreakFlag ? 1 : 0;
                var succeeded = false;

                yield return new CardChangeDressApi(cardDetail.card_number, displayType)
                    .ConnectAndWait<CardChangeDressDto>((suc, dto) => succeeded = suc);
                if (!succeeded) yield break;
                SingletonBehaviour<ContentsDataManager>.Instance.InvokeCardListChangedEvent();
            }

            onChanged?.Invoke();
        }

        private IEnumerator CoSwapLock()
        {
            // Requests the opposite of the current flag: 1 to protect, 0 to unprotect.
            var api = new CardProtectApi(cardDetail.card_number, cardDetail.protect_flag ? 0 : 1);

            yield return api.ConnectAndWait<CardProtectDto>(null);

            // With no result callback, the local flag is flipped and the popup refreshed whatever
            // the request returned.
            cardDetail.protect_flag = !cardDetail.protect_flag;
            Refresh();
            
            SingletonBehaviour<ContentsDataManager>.Instance.InvokeCardListChangedEvent();
            onChanged?.Invoke();
        }

        /// <summary>
        /// Receives the level-up popup's updated card, redraws with it and notifies the owner.
        /// </summary>
        private void OnCardDetailChanged(CardSummaryDto newCardDetail)
        {
            cardDetail = newCardDetail;
            Refresh();
            onChanged?.Invoke();
        }

        /// <summary>
        /// Reverses the enlarge tween: frame shown, scale 0.47, local position (-256, 19) and no
        /// rotation. The mask stops catching raycasts when the tween completes. The lock badge,
        /// hidden while enlarged, is restored from protect_flag.
        /// </summary>
        private void HideExpandedCardImage()
        {
            cardImage.ShowFrame();
            
            DOTween.Sequence()
                .Append(cardImage.transform.DOScale(new Vector3(0.47f, 0.47f), 0.2f))
                .Join(cardImage.transform.DOLocalMove(new Vector3(-256, 19), 0.2f))
                .Join(cardImage.transform.DORotate(Vector3.zero, 0.2f, RotateMode.Fast))
                .OnComplete(() => { maskFade.GetComponent<Image>().raycastTarget = false; })
                .Play();

            maskFade.DOPlayBackwards();
            isCardImageExpanded = false;
            badgeLock.SetActive(cardDetail.protect_flag);
        }

        /// <summary>
        /// Hides the label for zero or negative values and formats positive ones with comma
        /// separators.
        /// </summary>
        public void SetSpecifyParamText(Text specifyLabel, int param)
        {
            specifyLabel.gameObject.SetActive(param > 0);
            if (param > 0)
            {
                specifyLabel.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_deck_specify_param_single"), StringUtil.CreateCommaSeparatedNumber(param));
            }
        }

        /// <summary>
        /// Bails out when CloseButton is null. Otherwise, an enlarged image is collapsed instead of
        /// closing the popup, and a second back press closes it through the close button's
        /// listener.
        /// </summary>
        public override void OnClickBackKey()
        {
            base.OnClickBackKey();

            if (CloseButton == null)
            {
                return;
            }

            if (isCardImageExpanded)
            {
                HideExpandedCardImage();
            }
            else
            {
                CloseButton.onClick.Invoke();
            }
        }
    }
}
