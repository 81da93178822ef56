namespace Quaritro.Model
{
    /// <summary>
    /// モバゲ分析用のカテゴリ区分
    /// </summary>
    public enum CategoryType
    {

        // ローディング画面
        loading = 0,

        // シナリオ再生画面
        hakoniwa = 1,

        // 限界突破ポップアップ
        limit_break = 2,

        // ガチャ再生画面
        gacha = 3,

        // トーク表示
        set_home = 4,

        // タイトルコールシーケンス
        title_call = 5,

        // 記者会見シーケンス開始
        fes_battle_start = 6,

        // 記者会見勝利後
        fes_battle_win = 7,

        // 記者会見敗北後
        fes_battle_lose = 8,

        // バトル開始
        battle_start = 9,

        // スキル表示
        battle_skill = 10,

        // バトル結果
        battle_result = 11,

        // クエストデッキ選択画面表示・ツリーエリア選択時
        quest_play = 12,

        // クエストクリア
        quest_finish = 13,

        // クエストウェーブ終了
        quest_wave = 14,
    }
}
