using UnityEngine;

namespace Quaritro.Tutorial
{
    /// <summary>
    /// チュートリアルの進捗管理
    /// </summary>
    public enum TutorialStep
    {
        /// <summary>ニックネーム登録の開始直後</summary>
        RegistName = 1,

        /// <summary>ゲストガチャ</summary>
        FirstGacha = 10,

        /// <summary>ユーザーガチャとプロローグ</summary>
        PrologueStart_1_2_3 = 20,

        /// <summary>フレンドガチャ</summary>
        FriendGacha = 25,

        /// <summary>フレンドガチャに設定させるキャラとプロローグ</summary>
        PrologueStart_4_5 = 30,

        /// <summary>会話相手の設定</summary>
        RoutineSetting = 40,

        /// <summary>会話相手の設定後の日常回想再生途中</summary>
        RoutinePlay = 50,


        /// <summary>カードツリーの詳細画面</summary>
        CardTree1 = 51,

        /// <summary>カードツリーの詳細画面(CP獲得で終了)</summary>
        CardTree2 = 60,

        /// <summary>キャラストーリー再生の準備(シリーズ選択)</summary>
        CharaStorySelect = 61,

        /// <summary>キャラストーリー再生中</summary>
        CharaStoryPlay = 70,

        /// <summary>ビギナーミッション</summary>
        BeginnerMission = 71,

        /// <summary>最後のストーリー終了後でチュートリアル完了</summary>
        Finished = 0,
    }
}
