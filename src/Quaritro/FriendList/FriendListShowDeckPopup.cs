/*
 * Shows another user's decks in a popup by creating one cell per card from the user's data. Init
 * is an iterator, so none of its body runs until the caller iterates or starts it. The close
 * button and the back key both destroy the popup.
 */
using System.Collections;
using Quaritro.Card;
using Quaritro.Model;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.FriendList
{
    /// <summary>
    /// フレンドデッキ表示ポップアップ
    /// </summary>
    public class FriendListShowDeckPopup : PopupBase
    {
        /// <summary>
        /// プレハブ：セル
        /// </summary>
        [SerializeField] private FriendListShowDeckPopupCell ptCell;

        /// <summary>
        /// レイアウトグループ：合体カード
        /// </summary>
        [SerializeField] private LayoutGroup lgCooperators;
        
        /// <summary>
        /// レイアウトグループ：お気に入りデッキ
        /// </summary>
        [SerializeField] private LayoutGroup lgFavoriteDeck;

        /// <summary>
        /// ボタン：閉じる
        /// </summary>
        [SerializeField] private Button pbClose;

        /// <summary>
        /// ユーザ
        /// </summary>
        private ListUserData _user;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="user">対象ユーザ</param>
        /// <returns>コルーチン</returns>
        public IEnumerator Init(ListUserData user)
        {
            // データ保持
            _user = user;
            
            // 合体カード
            foreach (var cooperator in _user.other_decks.cooperator_list)
            {
                // Each cooperator card gets its own cell in the cooperator group, in list order.
                Instantiate(ptCell, lgCooperators.transform).Init(cooperator);
            }
            
            // リーダー枠
            Instantiate(ptCell, lgFavoriteDeck.transform).Init(_user.leader_card);
            
            // お気に入り
            foreach (var favorite in _user.other_decks.favorite_list)
            {
                // Favorites follow the leader cell in the same group, so the leader always shows
                // first.
                Instantiate(ptCell, lgFavoriteDeck.transform).Init(favorite);
            }
            
            // ボタン操作設定：閉じる
            pbClose.onClick.AddListener(() =>
            {
                // Closing destroys the popup along with all the cells created under it.
                HideAndDestroySelf();
            });
            
            // All work finishes in the first step, so the coroutine completes as soon as it is
            // started.
            yield break;
        }
        
        /// <summary>
        /// 戻るキー押下
        /// </summary>
        public override void OnClickBackKey()
        {
            // Invokes the close button's listeners, so the back key closes the popup just as the
            // close button does.
            base.OnClickBackKey();

            // 閉じるを実行
            if (pbClose != null)
                pbClose.onClick.Invoke();
        }
    }
}
