/*
 * Runs the scene that shows one card's node tree, the card's art and its stats. OnEnterScene takes
 * the card from the scene parameter, reads the tree's nodes, bonus patterns and per-card override
 * patterns through the database helpers, and builds the set of opened nodes by walking parent
 * links. It then places a bobbing cursor on the last opened node, waits for downloads, fills the
 * labels and calls DrawTree. DrawTree clones node icons and branch pieces from templates on its
 * first call; later calls only re-initialize the existing NodeControllers, chosen by whether the
 * templates are still active. Node controllers report back through NodeOpenCallback and
 * OnCardParamChanged, which update the shared card data and redraw. When the tutorial flag is set,
 * PlayCardTreeTutorial walks the player through opening the first two nodes.
 */
using UnityEngine;
#pragma warning disable 0414
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Quaritro.Common;
using Quaritro.Tutorial;
using RALDATOR;
using RALDATOR.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;
using UniRx;

namespace Quaritro.Card.Tree
{
    public class CardTreeController : SceneControllerBase
    {
        [Header("Buttons")]

        [Header("Images")]
        [SerializeField]
        private CardImageController CardImage;

        [Header("GameObjects")]
        [SerializeField]
        private GameObject NodeIcon;
        [SerializeField]
        private GameObject Trunk;
        [SerializeField]
        private GameObject Branch;

        [Header("Transform")]
        [SerializeField]
        private Image Cursor;

        [Header("Labels")]
        [SerializeField]
        private Text CardNameLabel;
        [SerializeField]
        private Text CharaNameLabel;
        [SerializeField]
        private Text LevelLabel;
        [SerializeField]
        private Text PowerLabel;
        [SerializeField]
        private Text TechniqueLabel;
        [SerializeField]
        private Text SpeedLabel;
        [SerializeField]
        private ScrollRect Scroll;

        [Header("子コントローラ")]
        [SerializeField]
        private TreeContentsSizeFitter TreeContent;

        //--------------------
        private CardSummaryDto CardData;
        /// <summary>
        /// Nodes of this card's tree; NodeControllerList is filled in the same order, so an index
        /// here is also an index into the controller list and into the closures built in DrawTree.
        /// </summary>
        private List<NodeDto> NodeList;
        private IList<TreePatternDto> BonusList;
        private IList<NodePatternOverrideDto> OverrideNodeList;
        /// <summary>
        /// Leaf nodes, those whose id no node uses as parent_node_id; DrawBranch starts at each one
        /// and climbs to the root.
        /// </summary>
        private IList<NodeDto> EndNodeList;
        /// <summary>
        /// Ids of opened nodes together with all their ancestors, as built by AddOpenNodeList;
        /// NodeOpenCallback appends to it later without a duplicate check.
        /// </summary>
        private IList<int> OpenNodeIdList = new List<int>();
        /// <summary>
        /// Controllers cloned from NodeIcon on the first DrawTree pass, reused on every later pass.
        /// </summary>
        private IList<NodeController> NodeControllerList = new List<NodeController>();

        //--------------------
        // ここから、カードツリーへのUI等を表示する際に必要なパラメタ．
        //--------------------

        //--------------------
        // 1マスに該当するサイズ．
        // 引数で与えられるNodeのx.yはこれで決められており，この数値を変更すると他の所もいじる必要がある．
        //--------------------
        const float GridWidth = 75f;
        /// <summary>
        /// Node icons are placed at (GridWidth * x, GridHeight * y), while the cursor uses x + 2
        /// columns from its own start position.
        /// </summary>
        const float GridHeight = 83f;

        //--------------------
        // カーソルをくねくねさせるTweenのId．
        //--------------------
        private const int BaseCursorTweenerNumber = 100;

        //--------------------
        // 現在のノードのID(カーソルの位置に使う)
        //--------------------
        private int CurrentNodeId = 0;

        //--------------------
        // ノードが開け終わったか
        //--------------------
        private bool isCompletedOpenNode = false;

        /// <summary>
        /// Filled with 1 to 4 to give the four tutorial image paths, both when registering them in
        /// Awake and when loading them in PlayCardTreeTutorial.
        /// </summary>
        private string _tutorialImagePathFormat = "/tutorial/body/Img_Tutorial_CharaBoard{0}.png";

        /// <summary>
        /// Read once in Awake; NeedsCardTreeTutorial returns this cached value for the rest of the
        /// scene.
        /// </summary>
        private bool _isTutorial = false;

        private void Awake()
        {
            _isTutorial = TutorialUtility.IsTutorialCardTree();
            base.Awake();
            if (this.NeedsCardTreeTutorial())
            {
                // Queues the four tutorial images so they are fetched by the download that
                // OnEnterScene waits on.
                for (var i = 0; i < 4; ++i)
                {
                    TextureLoader.Default.RegisterDownloadInfo(string.Format(_tutorialImagePathFormat, i + 1), ResourceDownloader.QueueType.Default);
                }
            }
        }


        //--------------------
        // カーソルが現在どのノードにいるかを描く位置を記録.
        //--------------------
        private Vector3 _cursorStartPos = Vector3.zero;

        /// <summary>
        /// Started by OnAppearScene when the tutorial is needed; the other four fields hold the
        /// sub-steps it runs one after another.
        /// </summary>
        private IEnumerator _cardTutorial = null;
        private IEnumerator _firstNodeTutorial = null;
        private IEnumerator _firstDetailTutorial = null;
        private IEnumerator _secondNodeTutorial = null;
        private IEnumerator _secondDetailTutorial = null;

        //--------------------
        // 初期化処理．	
        //	データを取得し、画像を取得し、・・・といった事は、I/F実装メソッド内で行われる.
        //--------------------
        public override IEnumerator OnEnterScene()
        {
            yield return base.OnEnterScene();

            // SceneParameter取得
            this.CardData = (CardSummaryDto)SceneTransitionManager.currentSceneParam;
            // ツリー情報を取得
            GetTreeData();

            // 開いたノードのリストを開く
            CreateOpenNodeList();

            // 開く用ノードの画像をダウンロード
            foreach (var node in BonusList)
            {
                TextureLoader.Default.RegisterDownloadInfo(node.icon_file_name, ResourceDownloader.QueueType.Default);
                // Attaches each bonus pattern to its node by id, so every bonus entry must name a
                // node present in NodeList.
                NodeList.Find(n => n.node_id == node.node_id).pattern = node;
            }

            // Example: with nodes 1 (parent 0), 2 (parent 1) and 3 (parent 1), no node names 2 or
            // 3 as a parent, so the leaves are 2 and 3.
            EndNodeList = NodeList.Where(node => !NodeList.Any(n => node.node_id == n.parent_node_id)).ToList();

            // このカードに専用のイメージを配っていれば、ここで置き換える
            // 上書き用パターンの画像をダウンロード
            foreach (var overrideNode in OverrideNodeList)
            {
                TextureLoader.Default.RegisterDownloadInfo(overrideNode.icon_file_name, ResourceDownloader.QueueType.Default);
                // Override entries for node ids not in this tree are skipped, while their icons
                // are still queued for download.
                if (NodeList.Exists(n => n.node_id == overrideNode.node_id))
                {
                    NodeList.Find(n => n.node_id == overrideNode.node_id).override_data = overrideNode;
                }
            }

            // 開いたノードのうち，末端のノードを現在利用しているノードとしてもらってくる.
            CurrentNodeId = string.IsNullOrEmpty(CardData.opened_node_id_list) ? 0 : int.Parse(CardData.opened_node_id_list.Split(',').Last());
            // カーソルの初期位置を記録しておく.
            _cursorStartPos = Cursor.rectTransform.localPosition;

            // カーソルの位置を開いているノードの位置にずらす.
            NodeDto currentNode = NodeList.FirstOrDefault(n => n.node_id == CurrentNodeId);
            // With no opened nodes CurrentNodeId is 0, no node matches, and the cursor stays at
            // its start position.
            if (currentNode != null)
            {
                RectTransform tmpRect = Cursor.rectTransform;
                // Same offset NodeOpenCallback adds to _cursorStartPos, which equals the current
                // position here because it was recorded just above; for x = 1, y = 2 the shift is
                // (225, 166).
                tmpRect.localPosition = tmpRect.localPosition + new Vector3(GridWidth * (currentNode.x + 2), GridHeight * currentNode.y);
            }

            // カーソルはずっとくねくね動かす.
            Tweener cursorTweener = Cursor.rectTransform.DOLocalMoveY(Cursor.rectTransform.localPosition.y - 4f, 0.3f)
                .SetId(BaseCursorTweenerNumber + CurrentNodeId).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear).Play();

            if (this.NeedsCardTreeTutorial())
            {
                TutorialUtility.RegisterDownloadTutorialChara(
                    TutorialChara.nn00aa,
                    TutorialChara.nn00ac,
                    TutorialChara.nn00af
                );
            }
            // Waits for every download queued so far: node icons, override icons, tutorial images
            // and tutorial characters.
            yield return ResourceDownloader.StartDownloadAndWait(false, ResourceDownloader.LoadingResourceViewType.Default);
            gameObject.SetActive(true);
            // The labels and tree are filled only after the card images have downloaded.
            yield return CardImage.DownloadAllImage(CardData);
            CardImage.ShowFullImage();
            CardNameLabel.text = CardData.card_name;
            CharaNameLabel.text = CardData.chara_name;
            DrawCardParam();

            // Coming from AwakeDetail, Back goes to AwakeCardList instead of returning to the
            // previous scene.
            SingletonMonoBehaviourWithCreator<NavigationController, NavigationController.Factory>.Instance.SetBackButtonCallback(() =>
            {
                if (SceneTransitionManager.prevScene == SceneType.AwakeDetail)
                {
                    SceneTransitionManager.GotoScene(SceneType.AwakeCardList);
                }
                else
                {
                    SceneTransitionManager.BackScene(TransitionType.BgChange);
                }
            });
            // Runs last, after CardData, the open-node set and the cursor position are all in
            // place, since DrawTree reads all of them.
            DrawTree();
        }

        public override IEnumerator OnAppearScene()
        {
            yield return base.OnAppearScene();

            if (this.NeedsCardTreeTutorial())
            {
                // Kept in a field and started as a separate coroutine, so OnAppearScene ends
                // without waiting for the tutorial.
                _cardTutorial = PlayCardTreeTutorial();
                StartCoroutine(_cardTutorial);
            }
        }

        public override IEnumerator OnDisappearScene()
        {
            // Clears the tutorial arrow, focus, overlay and lifted objects that
            // PlayCardTreeTutorial may have left on screen.
            if (this.NeedsCardTreeTutorial())
            {
                TutorialManager.HideArrow();
                TutorialManager.HideFocusAndOverlay(true);
                TutorialManager.LiftDownAllObject();
            }

            yield break;
        }

        public override IEnumerator OnExitScene()
        {
            if (this.NeedsCardTreeTutorial())
            {
                // The tutorial is ended and its objects destroyed only when the scene was in
                // tutorial mode.
                yield return TutorialManager.EndTutorialAndWait();
                TutorialManager.DestroyAll();
            }
        }

        //--------------------
        // カードツリーを引くよ.
        //--------------------
        private void DrawTree()
        {
            // 枝を書きまくる.
            foreach (NodeDto node in EndNodeList)
            {
                // DrawBranch returns at once while the Branch template is inactive, so branch
                // pieces are cloned only on the first DrawTree call.
                DrawBranch(node);
            }
            // Hiding the template here is what turns every later DrawBranch call into a no-op.
            Branch.SetActive(false);

            // ※初回以降は，このactiveinhierarchyはFalseで返ってくる
            if (!NodeIcon.activeInHierarchy)
            {
                // NodeControllerListのInitializeを呼ぶ.
                for (int i = 0; i < NodeList.Count; i++)
                {
                    // Runs after the first pass has hidden NodeIcon; a node is selectable when it
                    // is a root (parent 0) or its parent is opened.
                    NodeList[i].selectable_flag = NodeList[i].parent_node_id == 0 || OpenNodeIdList.Contains(NodeList[i].parent_node_id);
                    // A per-iteration copy; a lambda capturing i itself would see the loop's final
                    // value, NodeList.Count.
                    int tmpIndex = i;
                    // Reuses the controller at the same index that the first pass created for this
                    // node.
                    NodeControllerList[i].Initialize(NodeList[i], CardData, (node, card) => NodeOpenCallback(node, card, tmpIndex), card => this.OnCardParamChanged(card));
                }
            }
            // 初回
            else
            {
                // 1回ずつInitializeを呼び出す.
                for (int i = 0; i < NodeList.Count; i++)
                {
                    // opened_flag is set from OpenNodeIdList only on this first pass.
                    NodeList[i].opened_flag = OpenNodeIdList.Contains(NodeList[i].node_id);
                    NodeList[i].selectable_flag = NodeList[i].parent_node_id == 0 || OpenNodeIdList.Contains(NodeList[i].parent_node_id);

                    // 既存のノードを複製.
                    GameObject g = Instantiate(NodeIcon, NodeIcon.transform.parent);
                    // One clone of the NodeIcon template per node, named by node id.
                    g.name = "Node" + NodeList[i].node_id;
                    // 複製したノードのInitializeを呼び出す.
                    NodeController tmpNode = g.GetComponent<NodeController>();
                    // Added in NodeList order, which keeps the two lists' indices aligned.
                    NodeControllerList.Add(tmpNode);
                    int tmpIndex = i;
                    tmpNode.Initialize(NodeList[i], CardData, (node, card) => NodeOpenCallback(node, card, tmpIndex), card => this.OnCardParamChanged(card));

                    // 座標調整.
                    RectTransform tmpRect = g.GetComponent<RectTransform>();
                    // Offsets from the template's own position by x and y grid cells.
                    tmpRect.localPosition += new Vector3(GridWidth * NodeList[i].x, GridHeight * NodeList[i].y);
                }

                // テンプレートは非表示にしておく
                NodeIcon.SetActive(false);

                // ツリーサイズを決定
                TreeContent.FixSize();

                if (this.NeedsCardTreeTutorial())
                {
                    // In tutorial mode the scroll is left where it is, and PlayCardTreeTutorial
                    // turns off scrolling.
                    return;
                }
                else
                {
                    // 吹き出しのスクロールを、最後に解放したノードのある位置に移動させる．
                    if (CurrentNodeId != 0)
                    {
                        float allWidth = TreeContent.GetWidth();
                        float cursorPos = Cursor.rectTransform.localPosition.x;
                        // Cursor x over content width gives the normalized scroll; for example, a
                        // cursor at 300 in a 1500-wide tree gives 0.2.
                        float rate = cursorPos / allWidth;

                        Scroll.horizontalNormalizedPosition = rate;
                    }
                }
            }
        }
        //--------------------
        // ノードが開かれた時の処理.
        // カーソルを開いたノードへ移動させ、パラメータ表示とツリーを更新する.
        //--------------------
        private void NodeOpenCallback(NodeDto node, CardSummaryDto card, int index)
        {
            //--------------------
            // (現在のノードのid)+(カーソルのTweener用ベース値)で特定するので、
            // 現在のノードのidが変動してしまう事を避ける為、
            //--------------------
            DOTween.Kill(BaseCursorTweenerNumber + CurrentNodeId);

            // The old bob tween is killed with the id built from CurrentNodeId before that field
            // is overwritten below. Without this order the old tween could not be found. The
            // sequence then fades the cursor out over 0.4 s, jumps it to the opened node's cell
            // and fades it back in over 0.2 s.
            DOTween.Sequence().
                Append(Cursor
                    .DOFade(0, 0.4f)
                    .SetEase(Ease.OutQuad)
                )
                .AppendCallback(() => Cursor.rectTransform.localPosition = _cursorStartPos + new Vector3(GridWidth * (node.x + 2), GridHeight * node.y)
                )
                .Join(
                    Cursor
                    .DOFade(1, 0.2f)
                    .SetEase(Ease.OutQuad)
                )

                .OnComplete(() =>
                {
                    // Starts a new endless yoyo tween 5 units above the node's row, with an id
                    // built from the new node id, so the next open can kill it.
                    Cursor
                        .rectTransform
                        .DOLocalMoveY(_cursorStartPos.y + GridHeight * node.y + 5, 0.3f)
                        .SetId(BaseCursorTweenerNumber + node.node_id)
                        .SetLoops(-1, LoopType.Yoyo)
                        .SetEase(Ease.Linear)
                        .Play();
                }
                )
                .Play();
            // These fields change at once, while the fade animation is still running.
            this.CardData = card;
            this.CurrentNodeId = node.node_id;
            // Stores the node object the controller passed back in place of the entry at this
            // index.
            this.NodeList[index] = node;
            this.OpenNodeIdList.Add(node.node_id);

            // give_params is a comma list of integers; the largest is taken, so "0,30,0" gives 30,
            // and an empty string gives 0, which skips the stat update.
            int maxLevel = string.IsNullOrEmpty(node.give_params) ? 0 : node.give_params.Split(',').Max(int.Parse);

            if (maxLevel > 0)
            {
                // The position of the largest value plus one is cast to CardType; for "0,30,0",
                // IndexOf finds "30" at 1, giving (CardType)2. On a tie the first position wins.
                switch ((CardType)(Array.IndexOf(node.give_params.Split(','), maxLevel.ToString()) + 1))
                {
                    case CardType.red:
                        // Only the stat that matches the chosen CardType is refreshed here; all
                        // labels are redrawn in DrawCardParam.
                        PowerLabel.text = card.power.CreateCommaSeparatedNumber();
                        break;
                    case CardType.green:
                        TechniqueLabel.text = card.technique.CreateCommaSeparatedNumber();
                        break;
                    case CardType.blue:
                        SpeedLabel.text = card.speed.CreateCommaSeparatedNumber();
                        break;
                }
            }

            // Releases the WaitUntil in PlayCardTreeTutorial_NodeDetail.
            isCompletedOpenNode = true;
            // After the first pass this only re-initializes the existing controllers with the
            // updated open set.
            DrawTree();
        }

        //------------------
        // 幹と枝を引く.
        //------------------
        private void DrawBranch(NodeDto node)
        {
            // ※初回以降は，このactiveinhierarchyはFalseで返ってくる
            if (!Branch.activeInHierarchy)
            {
                // テンプレート非表示時は処理しない．
                return;
            }

            // 根っこだった場合は終了.
            if (node.parent_node_id == 0)
            {
                // Roots have no parent to connect to, so the upward walk ends here.
                return;
            }

            // 親ノードを抽出しておく.
            NodeDto parentNode = NodeList.First(n => n.node_id == node.parent_node_id);
            bool releaseflag = false;

            NodeReleaseConditionDto condition = node.release_condition;
            // A node with no release condition is treated as released and gets its branch piece.
            if (condition != null)
            {
                switch (condition.release_condition_type)
                {
                    case ReleaseConditionType.card_level:
                        releaseflag = CardData.card_level >= condition.release_condition_value;
                        break;
                    case ReleaseConditionType.limit_break:
                        releaseflag = CardData.limit_break >= condition.release_condition_value;
                        // Any evolve_count of 1 or more counts as released, whatever the
                        // limit_break value is.
                        releaseflag = CardData.evolve_count >= 1 ? true : releaseflag;
                        break;
                    case ReleaseConditionType.player_rank:
                        releaseflag = SingletonBehaviour<ContentsDataManager>.Instance.playerData.rank >= condition.release_condition_value;
                        break;
                }
                // このノードを解放できない場合、親へと遡りながら再帰処理を呼ぶ
                if (!releaseflag)
                {
                    // An unreleased node gets no piece, but its ancestors are still visited, so
                    // they can still be drawn.
                    DrawBranch(parentNode);
                    return;
                }
            }
            // 形成するGameObjectを変数へ保持.
            if (node.y == 0)
            {
                // Y座標が0 = 一列目 = 幹である
                GameObject g = Instantiate(Trunk, NodeIcon.transform.parent);
                RectTransform tmpRect = g.GetComponent<RectTransform>();
                // Row 0 uses the Trunk template, shifted only by column.
                tmpRect.localPosition += new Vector3(GridWidth * node.x, 0);
            }
            else if (node.y == parentNode.y)
            {
                // Y座標が親Nodeと同じ=並列ノード
                GameObject g = Instantiate(Branch, NodeIcon.transform.parent);
                RectTransform tmpRect = g.GetComponent<RectTransform>();
                // Same row as the parent: a Branch piece at the node's own cell.
                tmpRect.localPosition += new Vector3(GridWidth * node.x, GridHeight * node.y);
            }
            else
            {
                // それ以外. 横向きだったり
                GameObject g = Instantiate(Branch, NodeIcon.transform.parent);
                RectTransform tmpRect = g.GetComponent<RectTransform>();
                // Different rows: a Branch rotated 90 degrees, one column right of the node,
                // halfway between the two rows; for x = 3, y = 2 with parent y = 0 it sits at
                // (300, 83).
                tmpRect.localPosition += new Vector3(GridWidth * (node.x + 1), GridHeight * (node.y + parentNode.y) / 2);
                tmpRect.localEulerAngles = new Vector3(0, 0, 90);
            }

            // そのまま親ノードへと遡る.
            DrawBranch(parentNode);
        }

        //--------------------
        // カードのパラメータを反映したOpenNodeIdListを作る
        //--------------------
        private void CreateOpenNodeList()
        {
            // With no opened ids the set stays empty and only root nodes are selectable.
            if (string.IsNullOrEmpty(this.CardData.opened_node_id_list)) return;
            string[] openNodeList = this.CardData.opened_node_id_list.Split(',');
            foreach (string nodeIdString in openNodeList)
            {
                int nodeId = 0;
                // Entries that do not parse as integers are skipped.
                if (int.TryParse(nodeIdString, out nodeId))
                {
                    AddOpenNodeList(nodeId);
                }
            }
        }

        /// <summary>
        /// Adds a node and then, recursively, each ancestor until parent id 0. For example, opening
        /// 5 with the chain 5→3→1→0 adds 5, 3 and 1.
        /// </summary>
        private void AddOpenNodeList(int nodeId)
        {
            if (nodeId == 0) return;
            if (!this.OpenNodeIdList.Contains(nodeId)) this.OpenNodeIdList.Add(nodeId);
            // First requires every id in the chain to exist in NodeList.
            NodeDto tempNode = this.NodeList.First(node => node.node_id == nodeId);
            this.AddOpenNodeList(tempNode.parent_node_id);
        }

        /// <summary>
        /// Setting m_card_tree_id must come first, because that setter reads the tree row that
        /// node_list and bonus_list depend on.
        /// </summary>
        private void GetTreeData()
        {
            CardTreeDto cardTree = new CardTreeDto();
            cardTree.m_card_tree_id = CardData.tree_id;
            // Copied to a List so entries can be found and replaced by index later.
            NodeList = cardTree.node_list.ToList();
            BonusList = cardTree.bonus_list;
            AbstractSQLiteDao dao = new NodeOverrideDataGetDao();
            dao.AddParameter(CardData.m_card_id);
            // Override patterns are looked up by the card's own id, not by its tree id.
            this.OverrideNodeList = dao.Read<NodePatternOverrideDto>();
        }

        //初回エピソード解放時（初解放時を含む）のチュートリアルシナリオ
        public IEnumerator PlayCardTreeTutorial_NodeDetail(NodeDetailController nodeDetail)
        {
            // Reset before the wait, so an earlier node open cannot satisfy the WaitUntil below.
            this.isCompletedOpenNode = false;
            yield return new WaitForSeconds(0.25f);

            var nodeReleaseButton = nodeDetail.GetRelaseByStoneButton();
            var pos = nodeReleaseButton.transform.GetRelativePositionFromCanvas();
            var size = nodeReleaseButton.GetComponent<RectTransform>().sizeDelta;
            // The rect's x is the button's left edge and its y the top edge, taken from its center
            // position and size.
            Rect rect = new Rect(pos.x - size.x * 0.5f, pos.y + size.y * 0.5f, size.x, size.y);
            TutorialManager.SetTapEnabledRect(rect);
            // The arrow sits at the button's left side and points right.
            TutorialManager.ShowArrow(pos + new Vector2(-size.x * 0.5f, -16), TutorialArrowDirection.Right);
            TutorialManager.ShowFocus(pos, size + new Vector2(40, 20), TutorialFocusShape.Rectangle, false);

            this.IsReadyTest = true;
            // Continues only after the first click on the release button.
            yield return nodeReleaseButton.OnClickAsObservable().First().ToYieldInstruction();

            TutorialManager.HideFocus(false);
            TutorialManager.HideArrow();
            TutorialManager.HideOverlay();
            TutorialManager.ClearTapEnabledRect();

            // Waits for NodeOpenCallback to report the open.
            yield return new WaitUntil(() => this.isCompletedOpenNode); //ノードを開いたらTrue

            if (TutorialUtility.IsTutorial(TutorialStep.CharaStorySelect))
            {
                // An extra 3.5 s pause when the tutorial is at the CharaStorySelect step.
                yield return new WaitForSeconds(3.5f);
            }

            TutorialManager.ShowOverlay();

            yield break;
        }

        //nodeコントローラをselectする
        public IEnumerator PlayCardTreeTutorial_NodeSelect(NodeController node)
        {
            Button nodeButton = node.GetComponent<Button>();
            Vector2 pos = nodeButton.transform.GetRelativePositionFromCanvas();
            Vector2 size = node.GetIconSize();

            // Adds 40 units of padding around the icon for both the focus box and the tap area.
            size.x += 40;
            size.y += 40;

            Rect rect = new Rect(pos.x - size.x * 0.5f, pos.y + size.y * 0.5f, size.x, size.y);
            TutorialManager.ShowFocus(pos, size, TutorialFocusShape.Rectangle, false);
            TutorialManager.SetTapEnabledRect(rect);

            // Icons at or below y = -128 get an arrow above them pointing down; higher icons get
            // one below pointing up.
            if (pos.y <= -128)
                TutorialManager.ShowArrow(new Vector2(pos.x + 10, pos.y + 32), TutorialArrowDirection.Down);
            else
                TutorialManager.ShowArrow(new Vector2(pos.x + 10, pos.y - 32), TutorialArrowDirection.Up);

            this.IsReadyTest = true;
            yield return nodeButton.OnClickAsObservable().First().ToYieldInstruction();

            TutorialManager.HideFocus(false);
            TutorialManager.HideArrow();
            TutorialManager.ClearTapEnabledRect();
        }

        public IEnumerator PlayCardTreeTutorial()
        {
            // All four images are loaded up front; the messages use them in the order 0, 2, 3, 1.
            var tutorialTextures = new Texture[4];
            for (int i = 0; i < 4; ++i)
            {
                tutorialTextures[i] = TextureLoader.Default.Load(string.Format(_tutorialImagePathFormat, i + 1));
            }
            TutorialManager.StartTutorial();
            TutorialManager.ShowOverlay();
            // Scrolling is turned off so the focused nodes stay where the focus rects were
            // computed.
            GetComponentInChildren<ScrollRectEx>().enabled = false;

            yield return new WaitForSeconds(0.5f);

            // The first-node step runs only at the CardTree1 tutorial step; otherwise the tutorial
            // starts at the second node.
            if (TutorialUtility.IsTutorial(TutorialStep.CardTree1))
            {
                yield return TutorialUtility.ShowMessageAndWait(new TutorialMessageInfo(SingletonBehaviour<ExternalTextController>.Instance.GetText("tutorial_card_tree_before_release_node"), Vector2.zero, tutorialTextures[0], TutorialChara.nn00aa));

                // The controller for NodeList[0], since the controllers were created in NodeList
                // order.
                var firstNodeController = this.NodeControllerList.First();
                _firstNodeTutorial = PlayCardTreeTutorial_NodeSelect(firstNodeController);
                yield return _firstNodeTutorial;

                _firstDetailTutorial = PlayCardTreeTutorial_NodeDetail(firstNodeController.GetNodeDetailController());
                yield return _firstDetailTutorial;
            }

            yield return TutorialUtility.ShowMessageAndWait(new TutorialMessageInfo(SingletonBehaviour<ExternalTextController>.Instance.GetText("tutorial_card_tree_before_release_costume"), Vector2.zero, tutorialTextures[2], TutorialChara.nn00af));

            // Needs at least two node controllers.
            var secondNodeController = this.NodeControllerList[1];
            _secondNodeTutorial = PlayCardTreeTutorial_NodeSelect(secondNodeController);
            yield return _secondNodeTutorial;

            _secondDetailTutorial = PlayCardTreeTutorial_NodeDetail(secondNodeController.GetNodeDetailController());
            yield return _secondDetailTutorial;

            yield return TutorialUtility.ShowMessageAndWait(
                new TutorialMessageInfo(SingletonBehaviour<ExternalTextController>.Instance.GetText("tutorial_card_tree_after_release_costume1"), Vector2.zero, tutorialTextures[3], TutorialChara.nn00ac),
                new TutorialMessageInfo(SingletonBehaviour<ExternalTextController>.Instance.GetText("tutorial_card_tree_after_release_costume2"), Vector2.zero, tutorialTextures[1], TutorialChara.nn00aa),
                new TutorialMessageInfo(SingletonBehaviour<ExternalTextController>.Instance.GetText("tutorial_card_tree_after_release_node2"), Vector2.zero, null, TutorialChara.nn00ac)
            );

            //一旦ホームへ戻る
            SceneTransitionManager.GotoScene(SceneType.Home);
        }

        private bool NeedsCardTreeTutorial()
        {
            return _isTutorial;
        }

        //--------------------
        // カードのパラメータを引く．
        //--------------------
        private void DrawCardParam()
        {
            // The level text is built from an external format string with the card level as its
            // argument.
            LevelLabel.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("level"), CardData.card_level);
            PowerLabel.text = CardData.power.CreateCommaSeparatedNumber();
            TechniqueLabel.text = CardData.technique.CreateCommaSeparatedNumber();
            SpeedLabel.text = CardData.speed.CreateCommaSeparatedNumber();
        }

        private void OnCardParamChanged(CardSummaryDto card)
        {
            this.CardData = card;
            // Redraws the tree with the new card data before refreshing the stat labels.
            this.DrawTree();
            this.DrawCardParam();
        }
    }
}
