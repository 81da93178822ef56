/*
 * Describes a placement spot: fixed display data (background file, stage name and id, character
 * name and line, and item local IDs held as one string) and settable state (selection flag, owning
 * area, active item info, displayed item list). Partner card id and limit-break flag are nullable,
 * so either may be absent.
 */
using System.Collections.Generic;
using Quaritro.Model;

namespace Quaritro.Quest
{
    public interface IPlace
    {
        #region Constants

        // 背景ファイル名
        string bg_file_name { get; }

        // ステージ名
        string stage_name { get; }

        // ステージID
        int stage_id { get; }

        // 相棒のカードID
        int? partner_card_id { get; }

        // 限界突破解放フラグ
        bool? display_limit_break_flag { get; }

        // キャラ名
        string chara_name { get; }

        /// <summary>キャラセリフ</summary>
        string chara_comment { get; }

        // 表示アイテムのローカルIDリスト（アイテムマスタ上のlocal_id）
        string appeal_m_item_id_list { get; }

        #endregion Constants

        #region Fields

        // 配置場所アリアリストの選択状態
        bool select_flag { get; set; }

        // 配置されているエリア
        UAreaStage area { get; set; }

        // 付与中アイテム情報
        ActivateItemInfo activate_item_info { get; set; }

        // 付与アイテム一覧
        List<DisplayItemInfo> display_item_list { get; set; }

        #endregion Fields
    }
}
