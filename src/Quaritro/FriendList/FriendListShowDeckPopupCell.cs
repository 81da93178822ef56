/*
 * One card cell in the deck popup. Init draws a thumbnail, creating it from a prefab only when no
 * BigThumbnailItemController is already under this object, and then wires taps to open card
 * details. Null data still draws the thumbnail but adds no tap handling. A tap asks the server for
 * the card's details and opens the detail popup on success.
 */
using Quaritro.Card;
using Quaritro.Menu;
using Quaritro.Model;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.FriendList
{
    /// <summary>
    /// フレンドデッキ表示ポップアップセル
    /// </summary>
    public class FriendListShowDeckPopupCell : MonoBehaviour
    {
        /// <summary>
        /// プレハブ：カード詳細
        /// </summary>
        [SerializeField] private CardDetailController pfCardDetailPopup;

        /// <summary>
        /// サムネイルプレファブ
        /// </summary>
        [SerializeField] private GameObject thumbnail;

        /// <summary>
        /// カードデータ
        /// </summary>
        private ThumbCardData _data;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="data">カードデータ</param>
        /// <param name="isLeader">リーダーかどうか</param>
        public void Init(ThumbCardData data, bool isLeader = false)
        {
            // データ保持
            _data = data;

            // サムネイル
            var thumbnailItem = GetComponentInChildren<BigThumbnailItemController>();

            // サムネイルアイテムに割り当てられて居ない場合
            if (thumbnailItem == null)
            {
                // プレハブからサムネイルアイテムを生成
                var obj = Instantiate(thumbnail, this.transform);

                // サムネイルアイテム取得
                thumbnailItem = obj.GetComponent<BigThumbnailItemController>();
            }
            
            // サムネイル描画
            thumbnailItem.StartDrawData(new ThumbnailDrawData(data, 1f, DefaultThumbnailType.NotSet, new[] {true, true, true}));

            // nullならreturn
            if (data == null) return;
        
            // leader_flag
            data.leader_flag = isLeader;
                    
            // サムネイル長押し操作設定
            thumbnailItem.onLongTap.RemoveAllListeners();
            // Listeners are cleared before adding, so calling Init again on the same cell does not
            // stack handlers. A long tap and a click both open the same detail view.
            thumbnailItem.onLongTap.AddListener(ShowCardDetail);
                    
            // サムネイル押下操作設定
            thumbnailItem.onClick.RemoveAllListeners();
            // A plain click opens the same detail popup as a long tap.
            thumbnailItem.onClick.AddListener(ShowCardDetail);
        }
        
        /// <summary>
        /// カード詳細ポップアップ
        /// </summary>
        private void ShowCardDetail()
        {
            // フレンドカード詳細取得
            var api = new FriendCardDetailApi();
            // The request names the card's owner and the card number held from Init, so Init must
            // run with non-null data before a tap.
            api.AddPostParameter(new FriendCardDetailPostParameter(_data.DlapUidOwner, _data.card_number));
            // The connection is asynchronous. When it fails the callback returns at once and no
            // popup is shown.
            api.Connect<FriendCardDetailDto>((suc, dto) =>
            {
                // 失敗した場合
                if (!suc) return;
            
                // カード詳細ポップアップ生成
                UpperViewManager.CreateAndShow(pfCardDetailPopup).Initialize(dto.card_detail, false, null, true, null, false);                
            });
        }
    }
}
