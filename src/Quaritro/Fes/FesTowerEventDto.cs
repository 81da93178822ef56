using System;
using System.Collections.Generic;
using Quaritro.Common;
using Quaritro.Model;
using RALDATOR;
using RALDATOR.UpperView;

namespace Quaritro.Fes
{
    #region 子要素

    /// <summary>
    /// フェスタワー用 アイテム 情報
    /// </summary>
    public class TowerEventItemData
    {
        /// <summary>
        /// 所持数
        /// </summary>
        public int count { get; set; }
        /// <summary>
        /// アイテムファイル名
        /// </summary>
        public String icon_file_name { get; set; }
    }

    /// <summary>
    /// フェスタワー用 塔 情報
    /// </summary>
    public class TowerEventTowerData
    {
        /// <summary>
        /// フェスタワー用 各階層 情報リスト
        /// </summary>
        public List<TowerEventLevelData> level_list { get; set; }
    }

    /// <summary>
    /// フェスタワー用 各階層 情報
    /// </summary>
    public class TowerEventLevelData
    {
        /// <summary>
        /// Starts false so the clear effect is only shown when it is set explicitly.
        /// </summary>
        public TowerEventLevelData()
        {
            _is_display_clear_effect = false;
        }

        /// <summary>
        /// フェスタワーの階層ID
        /// </summary>
        public int m_fes_tower_level_id { get; set; }
        /// <summary>
        /// クリアflag
        /// </summary>
        public bool is_clear { set; get; }
        /// <summary>
        /// 挑戦できるかどうかflag
        /// </summary>
        public bool is_release { set; get; }
        /// <summary>
        /// 名前
        /// </summary>
        public String name { set; get; }
        /// <summary>
        /// ステージえんしゅつの種類
        /// </summary>
        public String stage_type { get; set; }

        /// <summary>
        /// ステージえんしゅつの種類
        /// </summary>
        public TowerEventStageType stageType
        {
            // Parsed again on every read from the stage_type string.
            get { return EnumUtil.Parse<TowerEventStageType>(stage_type); }
        }

        /// <summary>
        /// URLスキーム
        /// </summary>
        public String url_scheme { set; get; }
        /// <summary>
        /// アンロック条件 手前ボタン押下時に表示
        /// </summary>
        public String unrelease_message { set; get; }
        /// <summary>
        /// クリアボーナスリスト
        /// </summary>
        public List<GiveBonus> clear_bonus_list { set; get; }
        /// <summary>
        /// ドロップアイテムリスト
        /// </summary>
        public List<GiveBonus> drop_bonus_list { set; get; }

        /// <summary>
        /// Backing field. Only the level cleared in this play should be set, so the effect is not
        /// replayed for older levels.
        /// </summary>
        bool _is_display_clear_effect;

        // クリア演出表示フラグ
        // 今回クリアしたレベルを調べ出す処理が、ドロップアイテム獲得の処理の後にて実施しているため、
        // 今回クリアしたレベルのみ先にクリア演出を表示する処理を実行するためのフラグ。
        // 他のレベルは事前にクリア演出を表示する処理を実行しているため、これは表示したくないのでフラグで制御する。
        public bool is_display_clear_effect
        {
            get { return _is_display_clear_effect; }
            set { _is_display_clear_effect = value; }
        }
    }

    /// <summary>
    /// フェス概要 塔 情報
    /// </summary>
    public class TowerEventStatusData
    {
        /// <summary>
        /// 現在挑戦中の階層
        /// </summary>
        public int tower_level { get; set; }
        public int level_rank { get; set; }
        public int clear_level { get; set; }
        public bool is_display_clear_effect { get; set; }
    }

    /// <summary>
    /// フェス概要 プレイヤー情報
    /// </summary>
    public class TowerEventPlayerData: ListUserData
    {
        //プレイヤー情報表示種別
        //王冠：ランキング1人目
        //付きおき：自分、上位プレイヤー（フレンド）、自分以下プレイヤー（フレンド）
        //風船：上位プレイヤー（フレンド）、自分以下プレイヤー（フレンド）
        public enum DisplayType
        {
            /// <summary>
            /// The names must match the display_type strings from the server, because they are
            /// compared through ToString.
            /// </summary>
            top,  // 王冠表示、風船：ランキング内フレンド上位者用コメント、風船付き表示
            friend_top, // 風船表示：ランキング内フレンド上位者用コメント
            friend_over, // 風船表示：ランキング内フレンド上位者用コメント
            friend_under, // 風船表示：ランキング内フレンドさん下位者コメント
            self // 風船付き表示：自分、全体表示外ユーザ（自分より下位のプレイヤー（フレンド上短））用

        };
        //栄冠（王冠）表示種別
        //top:風船（吹きだし）に栄光用の画像が表示される
        //normal：風船（吹きだし）に通常用の画像が表示される
        //none：風船（吹きだし）が表示されない
        public enum CrownType
        {
            /// <summary>
            /// The names must match the crown_type strings, because they are compared through
            /// ToString.
            /// </summary>
            top,　// ランキング１位用
            normal,// ランキング２、３位用
            none // ランキング４位以下用
        };

        /// <summary>
        /// 進行度
        /// </summary>
        public int progress { get; set; }
        /// <summary>
        /// 塔のレベル
        /// </summary>
        public int tower_level { get; set; }
        /// <summary>
        /// クリアレベル
        /// </summary>
        public int clear_level { get; set; }
        /// <summary>
        /// 一覧のコメント
        /// </summary>
        public string list_comment { get; set; }
        /// <summary>
        /// 一番下のコメント
        /// </summary>
        public string bottom_comment { get; set; }
        /// <summary>
        /// プレイヤー情報表示種別（top/self/friend_top/friend_over/friend_under）
        /// 頭上に「王冠」「風船付き」「なし」を表示し、その横に風船（吹きだし）を表示（王冠、風船付き、なしを収録する場所）
        /// </summary>
        public string display_type { get; set; }
        /// <summary>
        /// 栄冠（王冠）表示種別（top/normal/none）
        /// 風船（吹きだし）に適切な画像を表示する（画像を収録する場所）
        /// </summary>
        public string crown_type { get; set; }

        //プレイヤー情報表示種別 true: 表示
        /*******************************************************/
        /// <summary>
        /// ランキング1位
        /// isTop
        /// </summary>

        public bool isDisplayTypeTop
        {
            get
            {
                // Exact, case-sensitive match against the enum name.
                return display_type.Equals(DisplayType.top.ToString());
            }
        }

        /// <summary>
        /// 自分自身
        /// isSelf
        /// </summary>

        public bool isDisplayTypeSelf
        {
            get
            {
                return display_type.Equals(DisplayType.self.ToString());
            }
        }

        /// <summary>
        /// フレンド用ランキング1位
        /// isFriendTop
        /// </summary>

        public bool isDisplayTypeFriendTop
        {
            get
            {
                return display_type.Equals(DisplayType.friend_top.ToString());
            }
        }

        //栄冠（王冠）表示種別 true: 表示
        /*******************************************************/

        //栄光表示
        public bool isCrownTypeTop
        {
            get
            {
                return crown_type.Equals(CrownType.top.ToString());
            }
        }

        //送りの言葉（栄冠、なし）表示
        public bool isCrownTypeNormal
        {
            get
            {
                return crown_type.Equals(CrownType.normal.ToString());
            }
        }


        /**
         * 風船（吹きだし）画像表示種別
         */
        //1）栄光の言葉表示用の画像を表示
        public bool isBalloonImageTop
        {
            get
            {
                // The glory balloon depends only on crown type, whatever the display type.
                return isCrownTypeTop;
            }
        }
        //2）自分用（栄光の言葉以外＋自分）の画像を表示
        public bool isBalloonImageSelf
        {
            get
            {
                // isBalloonImageTop, Self and Normal are mutually exclusive, so exactly one of
                // them is true.
                return (isCrownTypeTop == false && this.isDisplayTypeSelf);
            }
        }
        //3）送りの言葉（ネガポジ）用の画像を表示
        public bool isBalloonImageNormal
        {
            get
            {
                // This covers every non-top, non-self player, friend entries included.
                return (isCrownTypeTop == false && this.isDisplayTypeSelf == false);
            }
        }

        /**************
         * 自分だけ風船表示 右寄せ表示
         */
        public bool isBalloonPositionRight
        {
            get
            {
                // Self and friend_top balloons are placed on the right. All others go to the left.
                return isDisplayTypeSelf||isDisplayTypeFriendTop;
            }
        }
    }

    /// <summary>
    /// フェス概要 プレイヤー詳細 情報
    /// </summary>
    public class TowerEventTopCommentData
    {
        /// <summary>
        /// フェスタワー用 コメントID
        /// </summary>
        public int m_fes_tower_comment_id { get; set; }
        /// <summary>
        /// 報酬のタイプ enum引用
        /// </summary>
        public GiveType give_type { get; set; }
        /// <summary>
        /// 報酬のタイプのIDにあたる部分（カードならm_card_id）
        /// </summary>
        public int give_id { get; set; }
        /// <summary>
        /// コメント
        /// </summary>
        public string comment { get; set; }
        /// <summary>
        /// コメントの表示確率
        /// </summary>
        public int odds { get; set; }
        /// <summary>
        /// アイキャッチ表示用 Live2dモデル
        /// </summary>
        public string model_file_name { get; set; }
        /// <summary>
        /// アイキャッチ表示用 Live2dモーション
        /// </summary>
        public string motion_file_name { get; set; }
        /// <summary>
        /// アイキャッチ表示用 コメント終了時に再生するボイス
        /// </summary>
        public string voice_file_name { get; set; }
    }

    #endregion
}
