/*
 * Builds a sort popup with one toggle cell per enabled sort key, labeled from each key's
 * Description attribute. Choices update only a local _orderBy, and the Sort callback receives it
 * when the close button or back key is used. Cells are created in the order the enable dictionary
 * gives its entries, and disabled keys get no cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.FriendList
{
    /// <summary>
    /// 並び条件の指定を行うポップアップ
    /// </summary>
    public class SortConditionsPopup : PopupBase
    {
        /// <summary>
        /// プレハブ：ソート条件セル
        /// </summary>
        [SerializeField] private SortConditionCell sortConditionCellOrderBy;

        /// <summary>
        /// ほんとはプレハブだけど一つしかないので切り替えだけで切り替えられると思っている
        /// </summary>
        [SerializeField] private ToggleGroup tggOrderBy;
        
        /// <summary>
        /// ボタン：閉じる
        /// </summary>
        [SerializeField] private Button pbClose;
        
        /// <summary>
        /// ソート条件
        /// </summary>
        private OrderByType _orderBy = OrderByType.LastLogin;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="orderBy">ソート条件</param>
        /// <param name="sort">抽出</param>
        /// <param name="dicOrderByType">ソート条件種類・有効状態一覧</param>
        public void Initialize(OrderByType orderBy, Action<OrderByType> sort, Dictionary<OrderByType, bool> dicOrderByType)
        {
            // 順番保持
            _orderBy = orderBy;
            
            // セルは Enum 順で並ぶとは思ってみる
            foreach (var pair in dicOrderByType)
            {
                // 非活性にはしない
                if (!pair.Value) continue;
                
                // ソート条件ぶん生成やるぞ
                var orderByName = pair.Key.ToString();
                // The enum value's name is looked up as a field of OrderByType, so its attributes
                // can be read.
                System.Reflection.FieldInfo fi = typeof(OrderByType).GetField(orderByName);
                // The DescriptionAttribute on that field supplies the text shown on the cell.
                var da = (System.ComponentModel.DescriptionAttribute)Attribute.GetCustomAttribute(fi, typeof(System.ComponentModel.DescriptionAttribute));
                // The name of the current key is compared with each cell's name to decide which
                // cell starts on.
                var costName = Enum.GetName(typeof(OrderByType), _orderBy);
                // Each cell is created under the toggle group's transform.
                var cell = Instantiate(sortConditionCellOrderBy, tggOrderBy.transform);
                // Each loop pass has its own pair variable in current C#, so each lambda keeps its
                // own key. A change on a cell, on or off, writes that cell's key to _orderBy, and
                // nothing is applied until close.
                cell.Set(orderByName == costName, da.Description, isOn => { _orderBy = pair.Key; });
                // The new cell is activated explicitly after it is set up.
                cell.gameObject.SetActive(true);
            }

            // ボタン操作設定：閉じる
            pbClose.onClick.AddListener(() =>
            {
                // 選択したソート条件を反映
                sort.Invoke(_orderBy);
                
                // 自分も消えて
                HideAndDestroySelf();
            });
        }

        /// <summary>
        /// 戻るキー押下
        /// </summary>
        public override void OnClickBackKey()
        {
            // The back key runs the close button's listeners, which pass the current choice to
            // Sort and destroy the popup.
            base.OnClickBackKey();

            // 閉じるを実行
            if (pbClose != null)
                pbClose.onClick.Invoke();
        }
    }
}
