/*
 * Shows a popup for one card tree node. Initialize fills the labels, the icon layout and the stone
 * counts from the node and the card, and SetStoneData works out whether the owned stones cover the
 * item cost. SetButtonAction then wires the buttons from that result. IsStoneEnough is shared
 * state, so SetStoneData must run before the button wiring and before ReleaseNode reads it. A
 * release calls the open API, then fetches the card detail again and passes the updated card to
 * the open callback. Every close path here goes through the back button, which plays the appear
 * tween backwards and destroys the view when it has rewound.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;
using RALDATOR.Sound;
using RALDATOR.UpperView;
using Quaritro.Shop;

namespace Quaritro.Card.Tree
{
    /// <summary>
    /// ノード詳細コントローラ
    /// </summary>
    public class NodeDetailController : PopupBase
    {
        [SerializeField, Header("Objects")]
        private GameObject ParamUpContainer;
        [SerializeField]
        private GameObject GemCountObject;
        [SerializeField]
        private CardDetailLevelUpPopup _levelUpPopup;

        [SerializeField, Header("Tweens")]
        private DOTweenAnimation AppearTween;

        [SerializeField, Header("Buttons")]
        private Button BackButton;
        [SerializeField]
        private Button ReleaseByGem;
        [SerializeField]
        private Button ReleaseByStone;
        [SerializeField]
        private Button PlusButton;
        [SerializeField]
        private Button _levelUpButton;

        [SerializeField, Header("Labels")]
        private Text GemLabel;
        [SerializeField]
        private Text UpParamLabel;
        [SerializeField]
        private Text CurrentLabel;
        [SerializeField]
        private Text ProspectLabel;
        [SerializeField]
        private Text CaptionLabel;
        [SerializeField]
        private Text LargeStoneNeedLabel;
        [SerializeField]
        private Text MiddleStoneNeedLabel;
        [SerializeField]
        private Text SmallStoneNeedLabel;
        [SerializeField]
        private Text OwnLargeStoneLabel;
        [SerializeField]
        private Text OwnMiddleStoneLabel;
        [SerializeField]
        private Text OwnSmallStoneLabel;
        [SerializeField]
        private Text GemReleaseButtonLabel;
        [SerializeField]
        private Text StoneReleaseButtonLabel;
        [SerializeField]
        private Text AttentionLabel;
        [SerializeField]
        private Text _levelShortageText;

        [SerializeField, Header("Images")]
        private RawImage NodeIcon;
        [SerializeField]
        private List<Image> LargeStoneIconList;
        [SerializeField]
        private List<Image> MiddleStoneIconList;
        [SerializeField]
        private List<Image> SmallStoneIconList;
        [SerializeField]
        private Material GrayScale;

        /// <summary>
        /// Kept from Initialize so that ReleaseNode and the level-up button can use the node and
        /// the card after setup.
        /// </summary>
        private NodeDto NodeData;
        private CardSummaryDto CardDetail;
        /// <summary>
        /// ReleaseNode calls this with the node, now marked opened, and the freshly fetched card
        /// detail. When it is null, a release succeeds but the popup stays open.
        /// </summary>
        private System.Action<NodeDto, CardSummaryDto> OpenCallback;
        /// <summary>
        /// Recomputed by each SetStoneData call and true until some item cost exceeds the matching
        /// owned stone count. It decides the button layout, which release button appears and the
        /// last flag sent with the open request.
        /// </summary>
        private bool IsStoneEnough = true;

        /// <summary>
        /// The nodeLevel check here matches the one passed to SetButtonAction, so a node above the
        /// card's level shows the level-up button instead of a release button.
        /// </summary>
        public void Initialize(NodeDto nodeData, CardSummaryDto cardDetail, System.Action<NodeDto, CardSummaryDto> openCallback, System.Action<CardSummaryDto> onLevelUp)
        {
            // Gem cost for release by gems. It stays 0 for skill override nodes, whose gem button
            // is hidden.
            int index = 0;

            NodeData = nodeData;
            CardDetail = cardDetail;
            OpenCallback = openCallback;

            NodeIcon.texture = nodeData.Icon.mainTexture;
            GemLabel.text = StringUtil.CreateCommaSeparatedNumber(ItemManager.gem_count);

            // A node with a pattern takes its level requirement from the pattern, and otherwise
            // from the node itself.
            int nodeLevel = nodeData.pattern != null ? nodeData.pattern.card_level : nodeData.card_level;
            AttentionLabel.gameObject.SetActive(true);
            _levelUpButton.gameObject.SetActive(false);
            _levelShortageText.gameObject.SetActive(false);

            // The three branches are exclusive. An unselectable node gets the parent-first notice,
            // a node above the card level swaps the notice for the level-shortage text and the
            // level-up button, and every other node clears the notice.
            if (!nodeData.selectable_flag)
            {
                this.AttentionLabel.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("card_tree_attention_open_parent");
            }
            else if (nodeLevel > cardDetail.card_level)
            {
                AttentionLabel.gameObject.SetActive(false);
                _levelUpButton.gameObject.SetActive(true);
                _levelShortageText.gameObject.SetActive(true);

                _levelShortageText.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("card_tree_attention_level"), nodeLevel);
            }
            else
            {
                this.AttentionLabel.text = string.Empty;
            }

            // テキストの中から必要な枠を計算し表示
            int upParamNum = string.IsNullOrEmpty(nodeData.give_params) ? 0 : nodeData.give_params.Split(',').Max(int.Parse);
            if (nodeData.override_data == null)
            {
                this.UpParamLabel.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("card_tree_node_up_param"), upParamNum);

                // The position of the first entry whose text equals the maximum, plus one, becomes
                // the CardType value. For "0,5,0" the match is at position 1, giving value 2; with
                // a tie such as "3,3,0" the first position wins.
                CardType cardType = (CardType)(System.Array.IndexOf(nodeData.give_params.Split(','), upParamNum.ToString()) + 1);
                // The caption key ends with the enum name, so each CardType that reaches this line
                // needs its own text entry.
                this.CaptionLabel.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("card_tree_param_up_caption_" + cardType), upParamNum);
                // Only red, green and blue fill the current and prospect values; any other type
                // leaves those labels as they were.
                switch (cardType)
                {
                    case CardType.red:
                        CurrentLabel.text = cardDetail.power.ToString();
                        // Prospect is the current stat plus the bonus: power 120 with a bonus of 5
                        // shows 120 and 125.
                        ProspectLabel.text = (cardDetail.power + upParamNum).ToString();
                        break;
                    case CardType.green:
                        CurrentLabel.text = cardDetail.technique.ToString();
                        ProspectLabel.text = (cardDetail.technique + upParamNum).ToString();
                        break;
                    case CardType.blue:
                        CurrentLabel.text = cardDetail.speed.ToString();
                        ProspectLabel.text = (cardDetail.speed + upParamNum).ToString();
                        break;
                }

                ParamUpContainer.SetActive(true);
                // A parameter node keeps the 106 icon next to the parameter panel; the non-skill
                // override branch below uses 140 when that panel is hidden.
                NodeIcon.rectTransform.sizeDelta = new Vector2(106, 106);
                NodeIcon.rectTransform.localPosition = new Vector3(-1f, -1f);

                // The pattern is dereferenced here, so a node without override data needs a
                // pattern. Its cost list must hold at least one item cost for SetStoneData and one
                // gem cost for First, which throws when none matches.
                SetStoneData(nodeData.pattern.cost);
                index = nodeData.pattern.cost.First(cost => cost.cost_type == CostType.gem).cost_count;
            }
            else
            {
                SetStoneData(nodeData.override_data.cost);

                UpParamLabel.text = string.Empty;
                CaptionLabel.text = nodeData.override_data.Description;
                // A skill reward shows the skill level rising by one, for example 2 to 3. Other
                // rewards hide the parameter panel and show a larger icon.
                if (nodeData.override_data.give_type == BonusType.skill)
                {
                    ParamUpContainer.SetActive(true);

                    CurrentLabel.text = cardDetail.skill_level.ToString();
                    ProspectLabel.text = (cardDetail.skill_level + 1).ToString();

                    NodeIcon.rectTransform.sizeDelta = new Vector2(106, 106);
                    NodeIcon.rectTransform.localPosition = new Vector3(-1f, -1f);

                    Graphic[] greens = GemCountObject.GetComponentsInChildren<Graphic>();
                    for (int i = 0; i < greens.Length; i++)
                    {
                        // Dividing a Color halves all four channels, so white becomes 0.5 grey at
                        // half alpha. This dims the gem count for skill nodes, whose gem button is
                        // hidden and whose plus button is disabled.
                        greens[i].color = greens[i].color / 2;
                    }
                }
                else
                {
                    ParamUpContainer.SetActive(false);
                    NodeIcon.rectTransform.sizeDelta = new Vector2(140, 140);
                    NodeIcon.rectTransform.localPosition = new Vector3(-1f, -20f);

                    // The gem cost is read only for non-skill overrides; skill overrides keep 0.
                    index = nodeData.override_data.cost.First(cost => cost.cost_type == CostType.gem).cost_count;
                }

                // IsStoneEnough is current here because SetStoneData ran at the start of this
                // branch. The shift is relative and is added to wherever the label is now.
                if (!this.IsStoneEnough && NodeData.override_data != null && NodeData.override_data.give_type == BonusType.skill)
                {
                    // レイアウト位置調整
                    this.AttentionLabel.rectTransform.localPosition += new Vector3(0, 30);
                    this.AttentionLabel.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("card_tree_skill_release_item_shortage");
                }
            }
            // Shows the gem price, which is 0 for skill overrides.
            GemReleaseButtonLabel.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("card_tree_release_by_gem"), index);

            // Selectable means the node flag is set and the card level is at least the node level,
            // the same test used by the branches above.
            SetButtonAction(nodeData.selectable_flag && !(cardDetail.card_level < nodeLevel), index, onLevelUp);
            
            // The object is activated first. The tween restarted next is the same one the back
            // button plays backwards to close.
            base.gameObject.SetActive(true);

            // ポップアップ表示
            AppearTween.DORestart();
        }

        /// <summary>
        /// Exposes the stone release button. Each SetButtonAction call clears its listeners, so
        /// listeners added from outside are removed if Initialize runs again.
        /// </summary>
        public Button GetRelaseByStoneButton()
        {
            return this.ReleaseByStone;
        }

        /// <summary>
        /// ボタンアクションをセット
        /// </summary>
        private void SetButtonAction(bool isSelectable, int gemCost, System.Action<CardSummaryDto> onLevelUp)
        {
            // Every button clears its listeners before adding new ones, so a second Initialize
            // replaces the handlers instead of stacking them.
            BackButton.onClick.RemoveAllListeners();
            BackButton.onClick.AddListener(() =>
            {
                // ぽよーんって消えてね
                AppearTween.onRewind.RemoveAllListeners();
                // The rewind listener fires when the backwards play reaches the start, and only
                // then is the view hidden and destroyed.
                AppearTween.onRewind.AddListener(() =>
                {
                    UpperViewManager.HideAndDestroy(this.gameObject);
                });
                AppearTween.DOPlayBackwards();
            });

            // Skill override nodes cannot open the gem shop from this popup.
            PlusButton.interactable = !(NodeData.override_data != null && NodeData.override_data.give_type == BonusType.skill);
            PlusButton.onClick.RemoveAllListeners();
            PlusButton.onClick.AddListener(() =>
            {
                // ジェム購入シーン（ジェム課金）へ遷移
                SceneTransitionManager.GotoScene(SceneType.ShopList, new ShopListSceneParams(ShopDisplayType.charge_gem), TransitionType.BgChange);
            });

            // For non-skill nodes with too few stones, the stone button is disabled and moved up
            // to -194.3, and the gem button set up below becomes the way to release.
            if (NodeData.override_data == null || NodeData.override_data.give_type != BonusType.skill)
            {
                ReleaseByStone.gameObject.SetActive(isSelectable);
                ReleaseByStone.transform.localPosition = this.IsStoneEnough ? new Vector3(0.0f, -225.0f) : new Vector3(0.0f, -194.3f);
                ReleaseByStone.interactable = this.IsStoneEnough;
                ReleaseByStone.onClick.RemoveAllListeners();
                ReleaseByStone.onClick.AddListener(ReleaseNode);
            }
            else
            {
                // For skill nodes with too few stones, the label changes, the button moves down to
                // -250, and a click goes to the MilkHall scene instead of releasing.
                this.StoneReleaseButtonLabel.text = SingletonBehaviour<ExternalTextController>.Instance.GetText(this.IsStoneEnough ? "card_tree_skill_release_button" : "card_tree_skill_release_button_shortage");
                ReleaseByStone.gameObject.SetActive(isSelectable);
                ReleaseByStone.transform.localPosition = this.IsStoneEnough ? new Vector3(0.0f, -225.0f) : new Vector3(0.0f, -250.0f);
                ReleaseByStone.onClick.RemoveAllListeners();
                ReleaseByStone.onClick.AddListener(() =>
                    {
                        if (this.IsStoneEnough)
                        {
                            this.ReleaseNode();
                        }
                        else
                        {
                            // ミルクホールへ遷移
                            SceneTransitionManager.GotoScene(SceneType.MilkHall, null, TransitionType.BgChange);
                        }
                    }
                );
            }

            // The gem button appears only for a selectable non-skill node whose stones fall short.
            // That makes it the only path on which ReleaseNode runs with IsStoneEnough false.
            ReleaseByGem.gameObject.SetActive(!(NodeData.override_data != null && NodeData.override_data.give_type == BonusType.skill) && !IsStoneEnough && isSelectable);
            ReleaseByGem.onClick.RemoveAllListeners();
            ReleaseByGem.onClick.AddListener(() =>
            {
                // お持ちのジェムの比較
                if (ItemManager.gem_count >= gemCost)
                {
                    var alert = AlertManager.ShowYesNoAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                        string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("card_tree_release_popup"), gemCost),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_yes"),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_no"),
                        isOk =>
                        {
                            if (!isOk)
                                return;

                            ReleaseNode();
                        }, sizeType: AlertManager.SizeType.Small);

                    // NOボタンの効果音を変更
                    Button noBtn = alert.GetButtonByIndex(1);
                    CommonButtonAction NoBtnSE = noBtn.GetComponent<CommonButtonAction>();
                    if (NoBtnSE != null)
                    {
                        NoBtnSE.soundType = CommonButtonAction.SoundType.Decide;
                    }
                }
                else
                {
                    AlertManager.ShowYesNoAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("card_tree_shortage_popup"),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_shop"),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_close"),
                        isOk =>
                        {
                            if (!isOk)
                                return;

                            // ジェム購入シーン（ジェム課金）へ遷移
                            SceneTransitionManager.GotoScene(SceneType.ShopList, new ShopListSceneParams(ShopDisplayType.charge_gem), TransitionType.BgChange);
                        }, sizeType: AlertManager.SizeType.Small);
                }
            });

            _levelUpButton.onClick.RemoveAllListeners();
            _levelUpButton.onClick.AddListener(() =>
            {
                // 閉じる
                BackButton.onClick.Invoke();
                // The back button first starts the closing tween; then the level-up popup opens
                // with the stored card and the caller's level-up callback.
                UpperViewManager.CreateAndShow(_levelUpPopup).Init(CardDetail, onLevelUp);
            });
        }

        /// <summary>
        /// ノード開放
        /// </summary>
        private void ReleaseNode()
        {
            // Two requests run in order: the open request, then a fresh card detail fetch. Only
            // when both succeed is the node marked opened, the callback run and the popup closed;
            // a failure leaves the popup open and unchanged.
            IApi openApi = new CardTreeOpenApi();
            // The last argument is true exactly when stones are short, which happens only on the
            // gem button path.
            openApi.AddPostParameter(new CardTreeOpenPostParameter(
                this.CardDetail.card_number,
                this.NodeData.node_id,
                !IsStoneEnough));
            openApi.Connect<CardDetailDto>((suc, openResult) => {
                if (!suc)
                {
                    return;
                }

                // 再検索
                new CardDetailApi(CardDetail.card_number).Connect<CardDetailDto>((suc2, dto) =>
                {
                    if (!suc2)
                    {
                        return;
                    }
                    // 解放のコールバック
                    if (this.OpenCallback != null)
                    {
                        // The flag is set on the shared node object before the callback runs, so
                        // the receiver already sees the node as opened.
                        this.NodeData.opened_flag = true;
                        OpenCallback(NodeData, dto.card_detail);

                        // 閉じる
                        BackButton.onClick.Invoke();
                    }
                });
            });
        }

        /// <summary>
        /// 必要石とお持ちの石のデータをセット
        /// </summary>
        /// <param name="costList"></param>
        private void SetStoneData(IList<NodeBonusCostDto> costList)
        {
            // Selects which of the four stone icon slots to show: 1 to 4 for red, green, blue and
            // rainbow. Any other type leaves 0, which shows no slot.
            int index = 0;
            // Reset here so that an earlier call cannot leave it false.
            this.IsStoneEnough = true;

            // Only item costs are stones; Initialize reads the gem cost separately.
            List<NodeBonusCostDto> costs = costList.Where(cost =>  cost.cost_type == CostType.item).ToList();

            int largeStone = 0;
            int middleStone = 0;
            int smallStone = 0;

            // The first item cost sets the stone colour for all three sizes, so costs[0] needs at
            // least one item cost. Owned counts use effect values 3, 2 and 1 for large, middle and
            // small.
            switch (costs[0].item.item_type)
            {
                case ItemType.stone_red:
                    largeStone = ItemManager.CountOwnItemsByItemTypeAndEffectValue(ItemType.stone_red, 3);
                    middleStone = ItemManager.CountOwnItemsByItemTypeAndEffectValue(ItemType.stone_red, 2);
                    smallStone = ItemManager.CountOwnItemsByItemTypeAndEffectValue(ItemType.stone_red, 1);

                    this.OwnLargeStoneLabel.text = StringUtil.CreateCommaSeparatedNumber(largeStone);
                    this.OwnMiddleStoneLabel.text = StringUtil.CreateCommaSeparatedNumber(middleStone);
                    this.OwnSmallStoneLabel.text = StringUtil.CreateCommaSeparatedNumber(smallStone);
                    index = 1;
                    break;
                case ItemType.stone_green:
                    largeStone = ItemManager.CountOwnItemsByItemTypeAndEffectValue(ItemType.stone_green, 3);
                    middleStone = ItemManager.CountOwnItemsByItemTypeAndEffectValue(ItemType.stone_green, 2);
                    smallStone = ItemManager.CountOwnItemsByItemTypeAndEffectValue(ItemType.stone_green, 1);

                    this.OwnLargeStoneLabel.text = StringUtil.CreateCommaSeparatedNumber(largeStone);
                    this.OwnMiddleStoneLabel.text = StringUtil.CreateCommaSeparatedNumber(middleStone);
                    this.OwnSmallStoneLabel.text = StringUtil.CreateCommaSeparatedNumber(smallStone);
                    index = 2;
                    break;
                case ItemType.stone_blue:
                    largeStone = ItemManager.CountOwnItemsByItemTypeAndEffectValue(ItemType.stone_blue, 3);
                    middleStone = ItemManager.CountOwnItemsByItemTypeAndEffectValue(ItemType.stone_blue, 2);
                    smallStone = ItemManager.CountOwnItemsByItemTypeAndEffectValue(ItemType.stone_blue, 1);

                    this.OwnLargeStoneLabel.text = StringUtil.CreateCommaSeparatedNumber(largeStone);
                    this.OwnMiddleStoneLabel.text = StringUtil.CreateCommaSeparatedNumber(middleStone);
                    this.OwnSmallStoneLabel.text = StringUtil.CreateCommaSeparatedNumber(smallStone);
                    index = 3;
                    break;
                case ItemType.stone_rainbow:
                    largeStone = ItemManager.CountOwnItemsByItemTypeAndEffectValue(ItemType.stone_rainbow, 3);
                    middleStone = ItemManager.CountOwnItemsByItemTypeAndEffectValue(ItemType.stone_rainbow, 2);
                    smallStone = ItemManager.CountOwnItemsByItemTypeAndEffectValue(ItemType.stone_rainbow, 1);

                    this.OwnLargeStoneLabel.text = StringUtil.CreateCommaSeparatedNumber(largeStone);
                    this.OwnMiddleStoneLabel.text = StringUtil.CreateCommaSeparatedNumber(middleStone);
                    this.OwnSmallStoneLabel.text = StringUtil.CreateCommaSeparatedNumber(smallStone);
                    index = 4;
                    break;
                default: break;
            }

            // Shows only the slot at index - 1 in each size list. The loop runs over the large
            // list's count and indexes the other two, so the middle and small lists need at least
            // as many entries.
            for (int i = 0; i < this.LargeStoneIconList.Count; i++)
            {
                this.LargeStoneIconList[i].gameObject.SetActive(i == index - 1);
                this.MiddleStoneIconList[i].gameObject.SetActive(i == index - 1);
                this.SmallStoneIconList[i].gameObject.SetActive(i == index - 1);
            }

            int costLargeStone = 0;
            int costMiddleStone = 0;
            int costSmallStone = 0;

            // Needs start at 0, so a size with no cost entry shows 0 and never counts as short.
            this.LargeStoneNeedLabel.text = costLargeStone.ToString();
            this.MiddleStoneNeedLabel.text = costMiddleStone.ToString();
            this.SmallStoneNeedLabel.text = costSmallStone.ToString();
            // Each size is ANDed into IsStoneEnough. Owning 2 large stones against a need of 3
            // makes it false, and later sizes cannot set it back to true. A repeated size
            // overwrites its label, but both entries still count.
            foreach (NodeBonusCostDto cost in costs)
            {
                switch (cost.item.effect)
                {
                    case 3:
                        costLargeStone = cost.cost_count;
                        this.LargeStoneNeedLabel.text = costLargeStone.ToString();
                        this.IsStoneEnough = this.IsStoneEnough && !(largeStone < costLargeStone);
                        break;
                    case 2:
                        costMiddleStone = cost.cost_count;
                        this.MiddleStoneNeedLabel.text = costMiddleStone.ToString();
                        this.IsStoneEnough = this.IsStoneEnough && !(middleStone < costMiddleStone);
                        break;
                    case 1:
                        costSmallStone = cost.cost_count;
                        this.SmallStoneNeedLabel.text = costSmallStone.ToString();
                        this.IsStoneEnough = this.IsStoneEnough && !(smallStone < costSmallStone);
                        break;
                    default: break;
                }
            }

            // 個数が足りない色はグレー化
            if (largeStone < costLargeStone)
            {
                // When a size is short, every Image under the parent of its visible icon gets the
                // GrayScale material.
                Image[] greens = (this.LargeStoneIconList.Find(image => image.gameObject.activeSelf)).transform.parent.GetComponentsInChildren<Image>();
                foreach (Image g in greens)
                {
                    g.material = this.GrayScale;
                }
            }

            if (middleStone < costMiddleStone)
            {
                Image[] greens = (this.MiddleStoneIconList.Find(image => image.gameObject.activeSelf)).transform.parent.GetComponentsInChildren<Image>();
                foreach (Image g in greens)
                {
                    g.material = this.GrayScale;
                }
            }

            if (smallStone < costSmallStone)
            {
                Image[] greens = (this.SmallStoneIconList.Find(image => image.gameObject.activeSelf)).transform.parent.GetComponentsInChildren<Image>();
                foreach (Image g in greens)
                {
                    g.material = this.GrayScale;
                }
            }
        }

        /// <summary>
        /// 戻るキーが押されたとき
        /// </summary>
        public override void OnClickBackKey()
        {
            // After the base handling, the back key follows the back button's path, so it closes
            // with the rewind animation.
            base.OnClickBackKey();
            if (this.BackButton != null)
            {
                this.BackButton.onClick.Invoke();
            }
        }
    }
}
