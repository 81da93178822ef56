/*
 * Drives the friend list screen, where one user list is split into four tabs by each user's
 * relation to the local player (friends, sent requests, received requests, and others to search).
 * OnEnterScene wires the tabs, buttons and back key, then fetches the full list through
 * CoGetAndRefresh. The refresh button fetches only the "others" list through
 * GetOtherListAndRefresh. Both paths fill the shared _users list and end in Refresh, which filters
 * by the current Relation, sorts by _orderBy and _desc, and updates labels and badges. Each tab
 * switch first calls SetInActiveOrderByType, which adjusts _dicOrderByType, the set of sort keys
 * the sort popup offers, and may move _orderBy to one still allowed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Common;
using Quaritro.Model;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.FriendList
{
    /// <summary>
    /// フレンド一覧画面
    /// </summary>
    public class FriendListController : SceneControllerBase
    {
        /// <summary>
        /// フレンドリストDto
        /// </summary>
        private FriendListsDto _friendListsDto;

        /// <summary>
        /// フレンドユーザデータリスト
        /// </summary>
        private List<ListUserData> _users = new List<ListUserData>();

        /// <summary>
        /// ソート条件
        /// </summary>
        private OrderByType _orderBy = OrderByType.LastLogin;

        /// <summary>
        /// 降順か
        /// </summary>
        private bool _desc = true;

        /// <summary>
        /// ソート条件種類・有効状態一覧
        /// </summary>
        private Dictionary<OrderByType, bool> _dicOrderByType = new Dictionary<OrderByType, bool>();

        /// <summary>
        /// ポップアップ：一覧条件
        /// </summary>
        [Header("Prefab")] 
        [SerializeField] private SortConditionsPopup pfSortConditionsPopup;
        
        /// <summary>
        /// ポップアップ：ID指定検索
        /// </summary>
        [SerializeField] private FriendListIdSearchPopup pfIdSearchPopup;
        
        /// <summary>
        /// Animator
        /// </summary>
        [Header("Animator")] 
        [SerializeField] private Animator anim;
        
        /// <summary>
        /// V-U4 : ユーザ一覧
        /// </summary>
        [Header("V-U4")] 
        [SerializeField] private UserLister vu4UserLister;
        
        /// <summary>
        /// ボタン：フレンドタブ
        /// </summary>
        [Header("TabButton")]
        [SerializeField] private Tab tabFriends;
        
        /// <summary>
        /// ボタン：申請中タブ
        /// </summary>
        [SerializeField] private Tab tabSent;
        
        /// <summary>
        /// ボタン：申請されたタブ
        /// </summary>
        [SerializeField] private Tab tabReceived;
        
        /// <summary>
        /// ボタン：探す
        /// </summary>
        [SerializeField] private Tab tabSearch;
        
        /// <summary>
        /// ボタン：抽出条件
        /// </summary>
        [Header("Button")]
        [SerializeField] private Button pbSort;
        
        /// <summary>
        /// ボタン：昇順
        /// </summary>
        [SerializeField] private Button pbAsc;
        
        /// <summary>
        /// ボタン：降順
        /// </summary>
        [SerializeField] private Button pbDesc;
        
        /// <summary>
        /// ボタン：ID指定検索
        /// </summary>
        [SerializeField] private Button pbIdSearch;
        
        /// <summary>
        /// ボタン：一覧更新
        /// </summary>
        [SerializeField] private Button pbRefreshList;
        
        /// <summary>
        /// ラベル：ソート条件
        /// </summary>
        [Header("Label")]
        [SerializeField] private Text lbSort;
        
        /// <summary>
        /// ラベル：一覧件数(ラベル)
        /// </summary>
        [SerializeField] private Text lbListCountLabel;
        
        /// <summary>
        /// ラベル：一覧件数
        /// </summary>
        [SerializeField] private Text lbListCount;
        
        /// <summary>
        /// バッジ：新規フレンド数
        /// </summary>
        [Header("Badge")]
        [SerializeField] private GameObject badgeNewFriendCount;
        
        /// <summary>
        /// テキスト：新規フレンド数
        /// </summary>
        [SerializeField] private Text lbNewFriendCount;
        
        /// <summary>
        /// バッジ：新規申請受けた数
        /// </summary>
        [SerializeField] private GameObject badgeNewReceivedCount;
        
        /// <summary>
        /// テキスト：新規申請受けた数
        /// </summary>
        [SerializeField] private Text lbNewReceivedCount;
        
        /// <summary>
        /// スクロールビュー
        /// </summary>
        [Header("Scroll")]
        [SerializeField] private ScrollRect scrollRect;
        
        /// <summary>
        /// Instance
        /// </summary>
        public static FriendListController Main { get; private set; }
        
        /// <summary>
        /// 表示する関係
        /// </summary>
        private ListUserData.Relation Relation
        {
            get { return _relation; } 
            // Every assignment also sets the Animator integer "Relation", so the animator follows
            // the shown tab without separate calls.
            set
            { 
                // The value is stored before the Animator is updated, so the stored relation and
                // the animator parameter match.
                _relation = value;
                anim.SetInteger("Relation", (int) _relation);
            }
        }

        /// <summary>
        /// フレンド数が上限に達しているか
        /// </summary>
        public bool IsFriendFull
        {
            get
            {
                // Before the first successful fetch of _friendListsDto the limit is unknown and this
                // gives false. Example: 30 friends with max_friend_count 30 gives true.
                return _friendListsDto != null && _users.Count(u => u.RelationWithLocalPlayer == ListUserData.Relation.Friend)
                       >= _friendListsDto.friend_status.max_friend_count;
            }
        }
        
        /// <summary>
        /// ナビゲータ
        /// </summary>
        private NavigationController _navigator;
        /// <summary>
        /// Backing store for Relation. It holds the enum default until OnEnterScene assigns Friend,
        /// and writes should go through Relation so the Animator stays in step.
        /// </summary>
        private ListUserData.Relation _relation;

        /// <summary>
        /// Awake
        /// </summary>
        private void Awake()
        {
            // Registers every OrderByType value once. Add would throw if Awake ran twice on the
            // same instance.
            foreach (OrderByType orderByType in Enum.GetValues(typeof(OrderByType)))
            {
                // Every key is enabled except RequestDate, which is the same state the friend tab
                // listener sets. The sort popup therefore matches the friend tab that OnEnterScene
                // shows first.
                _dicOrderByType.Add(orderByType, orderByType != OrderByType.RequestDate);
            }
        }

        /// <summary>
        /// シーン開始時
        /// </summary>
        /// <returns></returns>
        public override IEnumerator OnEnterScene()
        {
            // インスタンス設定
            Main = this;
            
            // スーパークラスの生成から
            yield return base.OnEnterScene();
            
            // ナビゲータ取得
            _navigator = NavigationController.Instance;
            
            // ナビゲータ操作．戻るボタンイベント設定
            NavigationController.Instance.SetBackButtonCallback(() =>
            {
                // The back button leaves this scene through the scene transition manager rather
                // than closing a tab.
                SceneTransitionManager.BackScene();
            });
            
            // タブ操作設定：フレンド
            tabFriends.AddListener(() =>
            {
                // ソート条件操作設定
                SetInActiveOrderByType(new List<OrderByType>{OrderByType.RequestDate});

                // 一覧更新：フレンド
                Refresh(ListUserData.Relation.Friend);
            });
            
            // タブ操作設定：申請中
            tabSent.AddListener(() =>
            {
                // ソート条件操作設定
                SetInActiveOrderByType(new List<OrderByType>{OrderByType.FriendTerm});

                // 一覧更新：申請中
                Refresh(ListUserData.Relation.Sent);
            });
            
            // タブ操作設定：申請された
            tabReceived.AddListener(() =>
            {
                // ソート条件操作設定
                SetInActiveOrderByType(new List<OrderByType>{OrderByType.FriendTerm});

                // 一覧更新：申請された
                Refresh(ListUserData.Relation.Received);
            });
            
            // タブ操作設定：探す
            tabSearch.AddListener(() =>
            {
                // ソート条件操作設定
                SetInActiveOrderByType(new List<OrderByType>{OrderByType.FriendTerm, OrderByType.RequestDate});

                // 一覧更新：探す
                Refresh(ListUserData.Relation.None);
            });
            
            // ボタン操作設定：検索条件
            pbSort.onClick.AddListener(() =>
            {
                // Opens the sort popup with the current key, the shared enable map and Sort as its
                // callback. The popup lists only enabled keys and reports the choice back through
                // Sort when it closes.
                UpperViewManager.CreateAndShow(pfSortConditionsPopup)
                    .Initialize(_orderBy, Sort, _dicOrderByType);
            });
            
            // ボタン操作設定：昇順
            pbAsc.onClick.AddListener(() =>
            {
                // Only one of the two order buttons is visible at a time, because Refresh shows
                // pbAsc when !_desc and pbDesc when _desc. Pressing the visible one flips the
                // direction, and the next Refresh swaps which button is shown.
                _desc = !_desc;
                // Calling Refresh with no argument keeps the current tab and only re-sorts and
                // redraws it.
                Refresh();
            });
            
            // ボタン操作設定：降順
            pbDesc.onClick.AddListener(() =>
            {
                // This does the same flip as the ascending button, so after Refresh the ascending
                // button is shown in place of this one.
                _desc = !_desc;
                Refresh();
            });
            
            // ボタン操作設定：ID指定検索
            pbIdSearch.onClick.AddListener(() =>
            {
                // The ID search popup wires its own buttons in Init, so Init must be called right
                // after it is created.
                UpperViewManager.CreateAndShow(pfIdSearchPopup).Init();
            });
            
            // ボタン操作設定：一覧更新
            pbRefreshList.onClick.AddListener(() =>
            {
                // Re-fetches only users with relation None. Friend, sent and received entries in
                // _users are kept as they are.
                StartCoroutine(GetOtherListAndRefresh());
            });
            
            // 表示する状態を設定
            Relation = ListUserData.Relation.Friend;
            
            // フレンド一覧取得し，一覧表示
            bool isConnectionSuccess = false;
            // The lambda copies the fetch result into a local flag. CoGetAndRefresh has already
            // run Refresh when the fetch succeeded.
            yield return CoGetAndRefresh((isSuccess_) => isConnectionSuccess = isSuccess_);
            
            // 正常に取得できなかった場合
            if (!isConnectionSuccess) yield break;
        }

        /// <summary>
        /// 取得 -> 一覧更新
        /// </summary>
        /// <param name="resultCallback_">結果コールバック</param>
        /// <returns></returns>
        public IEnumerator CoGetAndRefresh(Action<bool> resultCallback_)
        {
            // リスト初期化
            _friendListsDto = null;
            
            // 結果
            var succeeded = false;
            
            // フレンド一覧取得
            yield return new FriendListsApi().ConnectAndWait<FriendListsDto>
            (
                (suc, dto) =>
                {
                    // 結果
                    succeeded = suc;
                    
                    // フレンド一覧Dto
                    _friendListsDto = dto; 
                }
            );
            
            // 結果コールバック
            resultCallback_?.Invoke(succeeded);
            
            // 失敗した場合
            if (!succeeded) yield break;
            
            // Relation 設定
            _friendListsDto.SetRelations();
            
            // 参照前のユーザリスト //
            var usersBefore = _users;
            
            // 表示用リスト
            _users = _friendListsDto.Users;
            
            // 未読対応
            if (usersBefore != null)
            {
                // 一つずつ
                foreach (var user in _users)
                {
                    // 前のユーザー情報
                    var beforeUser = usersBefore.FirstOrDefault(u => u.dlap_uid == user.dlap_uid && u.RelationWithLocalPlayer == user.RelationWithLocalPlayer);
                    
                    // ちゃんと取得できて
                    if (beforeUser != null)
                    {
                        // 来てた場合は，消さない．最新に反映する
                        user.is_new |= beforeUser.is_new;
                    }
                }
            }
            
            // 一覧更新
            Refresh();
        }

        /// <summary>
        /// その他一覧取得 -> 一覧更新
        /// </summary>
        /// <returns></returns>
        private IEnumerator GetOtherListAndRefresh()
        {
            // その他一覧取得
            FriendOtherListDto friendOtherListDto = null;
            // This stays false unless the API callback reports success. On failure the method
            // exits before touching _users, so the current list stays on screen.
            var succeeded = false;
            // After a successful reply, every user with relation None is removed from _users and
            // the new other_list is appended. Other relations and their is_new flags are left as
            // they were, and Refresh then redraws the current tab.
            yield return new FriendOtherListApi().ConnectAndWait<FriendOtherListDto>
            (
                (suc, dto) =>
                {
                    // 結果
                    succeeded = suc;
                    
                    // その他一覧Dto
                    friendOtherListDto = dto;
                }
            );
            
            // 失敗した場合
            if (!succeeded)
                yield break;

            // Relation 設定
            friendOtherListDto.SetRelations();
            
            // 一旦その他のユーザを消す
            _users.RemoveAll(u => u.RelationWithLocalPlayer == ListUserData.Relation.None);
            
            // 代わりにその他一覧を反映する
            _users.AddRange(friendOtherListDto.other_list);
            
            // 一覧更新
            Refresh();
        }
        
        /// <summary>
        /// 一覧更新
        /// </summary>
        /// <param name="newRelation">更新後状態</param>
        private void Refresh(ListUserData.Relation? newRelation = null)
        {
            // 状態設定
            if (newRelation != null) Relation = (ListUserData.Relation) newRelation;
            
            // 表示する一覧 - なんやかんやで生成
            var listItems = _users.Where(u => u.RelationWithLocalPlayer == Relation).ToList();
                       
            // 現在の並べ方に合わせてソート
            switch (_orderBy)
            {
                // 最終ログイン順 //
                case OrderByType.LastLogin:
                    // Sorts ascending, and the later Reverse applies when _desc is true. Example:
                    // login dates D1<D2<D3 sort as [D1,D2,D3] and, with the default _desc of true,
                    // are shown as [D3,D2,D1], most recent first.
                    listItems = listItems.OrderBy(u => u.last_login_date).ToList();
                    break;
                
                // リーダーの実力順 //
                case OrderByType.Rank:
                    // Sorts by rank ascending, so with _desc true the reversal puts the largest
                    // rank value first.
                    listItems = listItems.OrderBy(u => u.rank).ToList();
                    break;
                
                // 申請してからの経過時間 //
                case OrderByType.FriendTerm:
                    // This key alone sorts descending before the shared reversal. With _desc true,
                    // apply dates A3>A2>A1 go [A3,A2,A1] and are reversed to [A1,A2,A3], which
                    // puts the oldest application, the longest term, first.
                    listItems = listItems.OrderByDescending(u => u.apply_date.Value).ToList();
                    break;
                
                // 申請日順 //
                case OrderByType.RequestDate:
                    // This works like FriendTerm. With _desc true the reversal leaves the oldest
                    // request date first.
                    listItems = listItems.OrderByDescending(u => u.request_date.Value).ToList();
                    break;
            }
            
            // 降順なら
            if (_desc)
            {
                // 反転
                listItems.Reverse();
            }

            // V-U4 セット
            vu4UserLister.SetItemList(listItems);
            
            // ソート条件
            lbSort.text = EnumUtil.GetDescription(_orderBy);
            
            // 降順か昇順かボタンの表示切り替え
            pbAsc.gameObject.SetActive(!_desc);
            // Exactly one of pbAsc and pbDesc is active, and it reflects the current direction.
            pbDesc.gameObject.SetActive(_desc);

            // 一覧件数表示
            switch (Relation)
            {
                // フレンド一覧 //
                case ListUserData.Relation.Friend:
                    // For friends the count is written as "count/limit" rather than through a
                    // localized format string.
                    lbListCountLabel.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("friend_list_friend_count");
                    // Example: 12 friends with a limit of 50 shows "12/50". Without a successful
                    // fetch of _friendListsDto, the limit is left blank.
                    lbListCount.text = string.Format(
                        "{0}/{1}",
                        _users.Count(u => u.RelationWithLocalPlayer == ListUserData.Relation.Friend),
                        _friendListsDto?.friend_status.max_friend_count);
                    break;
                
                // 申請中 //
                case ListUserData.Relation.Sent:
                    // The label text comes from the external text table under a fixed key.
                    lbListCountLabel.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("friend_list_sent_count");
                    // The count is inserted into a localized format string that is expected to
                    // contain a {0} placeholder.
                    lbListCount.text = string.Format(
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("friend_list_apply_count"), 
                        _users.Count(u => u.RelationWithLocalPlayer == ListUserData.Relation.Sent));
                    break;
                
                // 申請された //
                case ListUserData.Relation.Received:
                    // This mirrors the sent tab, using the received-specific text keys.
                    lbListCountLabel.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("friend_list_received_count");
                    // The count of received requests goes into the localized format string's {0}
                    // slot.
                    lbListCount.text = string.Format(
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("friend_list_approve_count"), 
                        _users.Count(u => u.RelationWithLocalPlayer == ListUserData.Relation.Received));
                    // No case handles Relation.None, so on the search tab both count labels keep
                    // the text written for the previous tab.
                    break;
            }
            
            // ナビゲータ
            _navigator.SetDescription(SingletonBehaviour<ExternalTextController>.Instance.GetText($"friend_list_scene_desc_{(int) Relation}"));
            
            // 新規フレンド表示
            var newFriendCount = _users.Count(u => u.RelationWithLocalPlayer == ListUserData.Relation.Friend && u.is_new);
            // The count covers every friend in _users, not just the shown tab, so the badge stays
            // correct from any tab. The badge is hidden when the count is 0.
            badgeNewFriendCount.SetActive(newFriendCount > 0);
            // The text is updated even while the badge is hidden, so it is already correct when
            // the badge next appears.
            lbNewFriendCount.text = newFriendCount.ToString();
            
            // 新規受けた数
            var newReceivedCount = _users.Count(u => u.RelationWithLocalPlayer == ListUserData.Relation.Received && u.is_new);
            // The same rule applies to received requests: the badge shows only when at least one
            // received entry is marked new.
            badgeNewReceivedCount.SetActive(newReceivedCount > 0);
            // As with the friend badge, the text is kept current even while the badge is hidden.
            lbNewReceivedCount.text = newReceivedCount.ToString();
        }
        
        /// <summary>
        /// 一覧条件をためる
        /// </summary>
        private void Sort(OrderByType orderBy)
        {
            // This is called by the sort popup when it closes. It replaces the sort key but leaves
            // the direction and the tab unchanged.
            _orderBy = orderBy;
            // Redraws the current tab with the new key and updates the sort label.
            Refresh();
        }
        
        /// <summary>
        /// ソート条件種類無効化
        /// </summary>
        /// <param name="inActiveTypes">非活性にする条件種類</param>
        private void SetInActiveOrderByType(List<OrderByType> inActiveTypes)
        {
            // 先に全部表示する
            var keys = new List<OrderByType>(_dicOrderByType.Keys);
            // The loop runs over a copy of the keys, so the dictionary can be written inside it
            // without changing the collection being looped over. Resetting every entry to true
            // first means each call disables only the types passed in, not ones left over from an
            // earlier tab.
            foreach (var key in keys)
                _dicOrderByType[key] = true;

            // 指定された部分を消す
            foreach (var inActiveType in inActiveTypes)
                _dicOrderByType[inActiveType] = false;

            // もしソートに使用していたら
            if (!_dicOrderByType[_orderBy])
            {
                // 表示される一番最初に持ってくる
                _orderBy = _dicOrderByType.FirstOrDefault(d => d.Value).Key;
            }
        }
    }
}
