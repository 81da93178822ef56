using System.Collections.Generic;
using Quaritro.Card;
using Quaritro.Card.DeckEdit;
using Quaritro.Model;

namespace Quaritro.Battle.Play
{

    /// <summary>
    /// バトル初期化演出用パラメータ
    /// </summary>

    public class BattlePlayEffectData
    {
        /// <summary>
        /// 敵キャラ情報取得
        /// </summary>
        public EnemyInfo enemyInfo { get; set; }
        /// <summary>
        /// デッキ情報
        /// </summary>
        public List<BattleDeckEdit.BattleDeckDto> deck_list { get; set; }
        /// <summary>
        /// リーダーカード情報
        /// </summary>
        public CardSummaryDto leaderCard { get; set; }
        /// <summary>
        /// フレンドカード情報
        /// </summary>
        public CardSummaryDto friendCard { get; set; }
        /// <summary>
        /// リンクスキル
        /// </summary>
        public List<MCardLinkSkill> linkSkill { get; set; }
    }
}
