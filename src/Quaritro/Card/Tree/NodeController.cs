/*
 * Sets up one node button in a card's tree from a node record and the card's current state.
 * Initialize works out whether the node is reachable from its release condition and level
 * requirement, then sets icon, parameter text, colours, scale, a pulsing tween and the click
 * handler. Clicking opens a modal detail view. When that view reports the node opened, the open
 * effect plays, the caller's callback runs, and Initialize reruns with the returned node and card.
 */
using System;
using System.Linq;
using DG.Tweening;
using Quaritro.Card.Tree;
using Quaritro.Model;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;

namespace Quaritro.Card.Tree {
    public class NodeController : MonoBehaviour
    {
    	#region インスペクタで設定するコンポーネント

    	/// <summary>
    	/// ボタン群
    	/// </summary>
    	[Header("Buttons")]
    	[SerializeField]
    	Button SelectButton;

    	/// <summary>
    	/// label
    	/// </summary>
    	[Header("Texts")]
    	[SerializeField]
    	Text ParameterLabel;

    	[SerializeField]
    	Text ConditionLabel;

    	/// <summary>
    	/// オブジェクト
    	/// </summary>
    	[Header("GameObjects")]
    	[SerializeField]
    	GameObject OpenedIcon;

    	/// <summary>
    	/// 画像
    	/// </summary>
    	[Header("Images")]
    	[SerializeField]
    	RawImage ParamNodeIcon;

    	/// <summary>
    	/// 子コントローラ
    	/// </summary>
    	[Header("子コントローラ")]
    	[SerializeField]
    	GameObject _nodeDetailPrefab;
    	[SerializeField]
    	NodeOpenEffectController _effectController;

    	#endregion

    	NodeDetailController _nodeDetailCtrl;

    	public void Initialize(NodeDto nodeData, CardSummaryDto cardDetail, Action<NodeDto, CardSummaryDto> openCallback, Action<CardSummaryDto> onLevelUp)
        {
            OpenedIcon.SetActive(nodeData.opened_flag);

            // ピースの開放条件を満たしているかどうか
            var unlocked = true;

            // 開放条件の表示
            var condition = nodeData.release_condition;
            // A node with no release condition, or with a type the switch does not handle, keeps
            // unlocked as true.
            if (condition != null)
            {
                switch (condition.release_condition_type)
                {
                    case ReleaseConditionType.card_level:
                        unlocked = (cardDetail.card_level >= condition.release_condition_value);
                        break;
                    case ReleaseConditionType.limit_break:
                        unlocked = (cardDetail.limit_break >= condition.release_condition_value);
                        // Any card evolved at least once passes the limit-break condition whatever
                        // its limit_break; e.g. value 3, limit_break 1, evolve_count 1 is
                        // unlocked.
                        unlocked = (cardDetail.evolve_count >= 1) ? true : unlocked;
                        break;
                    case ReleaseConditionType.player_rank:
                        unlocked = (ContentsDataManager.Instance.playerData.rank >= condition.release_condition_value);
                        break;
                    default:
                        break;
                }
                gameObject.SetActive(unlocked);
            }

            // データが存在しない場合は警告を垂れ流して終了する
            if ((nodeData.pattern == null) && (nodeData.override_data == null))
            {
                Debug.LogError("Error : Not found recode [ m_card_tree_bonus or m_card_tree_bonus_each_card ].");
                Debug.LogError("Error : m_card_tree_pattern_id = " + nodeData.m_card_tree_pattern_id + ", node_id = " + nodeData.node_id);
                // Returning here skips the icon, colour, tween and click handler setup, so the
                // node keeps whatever state those had before.
                return;
            }

            // Icon の設定
            TextureLoader.Default.Load(nodeData.icon_file_name, ParamNodeIcon);

            // 加算するパラメータ値の設定
            var giveParams = string.IsNullOrEmpty(nodeData.give_params) ?
                0 :
                nodeData.give_params.Split(',').Max<string>(int.Parse);

            // give_params is a comma-separated list, and only its largest value is shown; e.g.
            // "3,10,5" gives 10. A null or empty list, as on a node without a pattern, gives 0 and
            // leaves the label text unset. A non-numeric entry makes int.Parse throw.
            if (giveParams > 0)
            {
                ParameterLabel.text = string.Format(
                    ExternalTextController.Instance.GetText("card_tree_node_up_param"),
                    giveParams
                );
            }

            // 総合力条件 によって、遮断どうか
            int unlockLevel = (nodeData.pattern != null) ?
                nodeData.pattern.card_level :
                nodeData.card_level;

            // The requirement comes from the pattern when there is one, otherwise from the node
            // itself. A requirement of 1 or less is never shown; e.g. a requirement of 20 with
            // card level 15 shows the label.
            var showUnlockLevel = (unlockLevel > 1) && (cardDetail.card_level < unlockLevel);
            ConditionLabel.gameObject.SetActive(showUnlockLevel);
            if (showUnlockLevel)
            {
                ConditionLabel.text = string.Format(
                    ExternalTextController.Instance.GetText("card_tree_need_level"),
                    unlockLevel
                );
                // Reaching this line means the card is below the requirement, so unlocked always
                // ends up false here.
                unlocked = cardDetail.card_level >= unlockLevel;
            }



            // 未解放のノードの色を変える
            if (!unlocked || !nodeData.selectable_flag)
            {
                // ボタンの色
                var cb = ColorBlock.defaultColorBlock;
                // Locked or unselectable nodes get a grey button, but their parameter text turns
                // grey only while the node is unopened.
                cb.pressedColor = new Color( 0.4f, 0.4f, 0.4f );
                cb.highlightedColor = Color.gray;
                cb.normalColor = Color.gray;
                cb.disabledColor = Color.white;
                SelectButton.colors = cb;

                // 開放済みノードでない場合はパラメータ値テキストも暗くする
                if (!nodeData.opened_flag)
                {
                    ParameterLabel.color = Color.gray;
                }
            }
            else
            {
                // 文字だけ白くする？
                ParameterLabel.color = Color.white;

                // 開封
                var cb = ColorBlock.defaultColorBlock;
                cb.normalColor = Color.white;
                cb.pressedColor = Color.white;
                cb.highlightedColor = Color.white;
                cb.disabledColor = Color.white;
                SelectButton.colors = cb;
            }

            // サイズを小さくするべきノードか
            if ((nodeData.override_data == null) && (nodeData.y != 0))
            {
                // Base nodes off the y = 0 row are drawn smaller; override nodes keep full scale.
                transform.localScale = new Vector3(0.84f, 0.84f);
            }

            // 追加ノードの場合
            if (nodeData.override_data != null)
            {
                // Override nodes show no parameter value and get a fixed 150 by 150 icon, which
                // GetIconSize then reports.
                ParameterLabel.gameObject.SetActive(false);
                ParamNodeIcon.rectTransform.sizeDelta = new Vector2(150, 150);
            }

            // 未解放かつ選択可のピースを点滅させる
            if (nodeData.selectable_flag && !nodeData.opened_flag && (cardDetail.card_level >= unlockLevel))
            {
                // The pulse loops until killed and is tagged with node_id, so the Kill below stops
                // it once a rerun of Initialize finds the node opened.
                transform.DOScale(new Vector3(0.87f, 0.87f), 0.3f).SetLoops(-1, LoopType.Yoyo).SetId(nodeData.node_id).SetEase(Ease.InCubic).Play();
            }
            else
            {
                DOTween.Kill(nodeData.node_id);
            }

            // Opened nodes cannot be clicked again, while locked but unopened nodes stay clickable
            // and only look grey.
            SelectButton.interactable = !(nodeData.opened_flag);

            _effectController.Initialize(nodeData);

            // Initialize reruns after every open, so the old listeners are cleared to keep one
            // handler per click.
            SelectButton.onClick.RemoveAllListeners();
            SelectButton.onClick.AddListener(() => {
                nodeData.Icon = ParamNodeIcon;
                GameObject nodeDetail = UpperViewManager.CreateAndShow(_nodeDetailPrefab, UpperViewMode.Modal, UpperViewLayer.Popup);
                _nodeDetailCtrl = nodeDetail.GetComponent<NodeDetailController>();
                _nodeDetailCtrl.Initialize(nodeData, cardDetail, (node, card) =>
                                           {
                    _effectController.Play(() => {
                        openCallback(node, card);
                        // Rerunning with the node and card returned by the detail view refreshes
                        // the flags, colours and tween, and registers this same handler chain
                        // again.
                        Initialize(node, card, openCallback, onLevelUp);
                    });
                }, onLevelUp);
            });
        }

        public NodeDetailController GetNodeDetailController()
        {
            // Null until the node button has been clicked; after that it holds the latest detail
            // view.
            return _nodeDetailCtrl;
        }

        public Vector2 GetIconSize()
        {
            return ParamNodeIcon.GetComponent<RectTransform>().sizeDelta;
        }
    }
}
