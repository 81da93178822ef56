/*
 * Customizes the story engine for this game. OnAwake installs the nested config subclasses as the
 * engine's configuration instances. CustomStart wires the engine's events to handlers here: end,
 * skip, scene change, the post-load hook that pushes the current progress to the forward dialog,
 * and the tap handler. These handlers drive a VCPlugin lighting flag, which is set on only when
 * forward progress exists and off on taps, scene changes, null progress and app pause.
 * AudioResources registers the local root directory once on each resource manager it is given.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ScriptEngine;
using ScriptEngine.Site;
using Site = ScriptEngine.Site;
using Quaritro.ScriptEngine;
using SolteDor;

namespace Quaritro.StoryPlay
{
    /*
     * ストーリー制御全般担当クラス
     **/
    public class StoryController : StoryPlayController
    {
        private static ResourceManagerHandler onSceneLoad;

        /**
         * Constructor
         **/
        public StoryController()
        {
        }

        /**
         * Init process
         * 使用しているSDK向け各種コンフィグ設定をするコールバック
         **/
        public override void OnAwake()
        {
            // Each static Instance is replaced with the matching nested subclass, so code that
            // reads these config instances gets the constant overrides defined below.
            Site.SystemConfig.Instance = new QuaritroSystemConfig();
            Site.DisplayConfig.Instance = new QuaritroDisplayConfig();
            Site.TextBoxConfig.Instance = new QuaritroTextBoxConfig();
            Site.EffectConfig.Instance = new QuaritroEffectConfig();
            Site.SoundConfig.Instance = new QuaritroSoundConfig();
        }

        /**
         * Start process
         * カスタマイズコールバック
         **/
        protected override void CustomStart(Config c)
        {
            // Every hook is assigned onto the one Engine2Site object held by the StoryHandler
            // singleton, and each assignment replaces any handler that was stored there before
            // rather than adding to it.
            DelegateEngine2Site engine2Site = StoryHandler.Singleton().Engine2Site;

            // 読み込みが終了したタイミング(← 最後に読み込んだステップで全部読み終わった状態になっている)
            engine2Site.OnEndScript = new ConfigHandler(ReadFinished);
            // スキップ終了したタイミング(← 最後に読み込んだステップで全部読み終わった状態になっている)
            engine2Site.OnSkipScript = new ConfigHandler(ReadSkip);
            // シーン終了の準備(シーン終了時に解放するリソース定義)
            engine2Site.OnPrepareAudioResources = AudioResources;
            // ストーリーデータロード完了のタイミング
            engine2Site.OnAfterLoadScript = new ConfigHandler(AfterScriptLoad);
            // NGボタン押下時のコール
            engine2Site.OnShowForward = new TextProgressHandler(OnShowForward);
            // The backward dialog is bound straight to NBackwardDialog's Show with no wrapper, so
            // showing it backward never touches the lighting flag that the forward path sets.
            engine2Site.OnShowBackward = new ShowDialogHandler(NBackwardDialog.Singleton().Show);
            // どこでもタップ時のコールバック
            engine2Site.OnPressAnywhere = new Func<bool>(OnCustomPressAnywhere);
            // Leaving for another scene only clears the lighting flag; finishing and skipping go
            // through the separate end and skip hooks above.
            engine2Site.OnGotoAnotherScene = new ConfigHandler(OnGotoAnotherScene);
        }

        // アプリケーションバックグラウンド遷移のハンドラ (スキップ・オート)
        void OnApplicationPause(bool pauseStatus)
        {
            // Only the pause transition changes state. Going to the background drops skip and
            // automatic forward or backward playback to manual and clears the lighting flag.
            // Resuming only logs and does not restore the earlier mode.
            if (pauseStatus)
            {
                StoryHandler handler = StoryHandler.Singleton();
                // If Config.Instance or the handler is missing, or there is no progress, the mode
                // change is skipped but the lighting flag is still cleared.
                if (Config.Instance != null && handler != null)
                {
                    TextProgress progress = handler.Progress;
                    if (progress != null)
                    {
                        if (progress.IsSkip() || progress.IsAutoForward() || progress.IsAutoBackward())
                        {
                            // This runs only for the three non-manual modes; a story already in
                            // manual mode is left as it is.
                            StoryHandler.Singleton().ChangeAuto2Manual();
                        }
                    }
                }
                VCPlugin.SetLightingUp(false);
                Debug.Log("applicationWillResignActive or onPause");
            }
            else
            {
                Debug.Log("applicationDidBecomeActive or onResume");
            }
        }

        /*
         * システム構成設定値取得
         * @return システム構成設定
         **/
        public static Site.SystemConfig GetQuaritroSystemConfig()
        {
            // Builds a new instance on every call rather than returning the one installed in
            // OnAwake; the values match because every property returns a constant.
            return new QuaritroSystemConfig();
        }

        /*
         * 効果音準備
         * @param list リソースマネージャー一覧
         **/
        public static void AudioResources(List<ResourceManager> list)
        {
            // A null or empty list returns without touching any resource manager.
            if (list == null || list.Count == 0)
            {
                return;
            }

            foreach (ResourceManager rm in list)
            {
                // An empty suffix is passed and AddAudioPath prefixes LocalDirRoot, so the
                // registered directory is the local root itself.
                AddAudioPath(rm, string.Empty);
            }
        }

        /**
         * 効果音のパス確定
         **/
        private static void AddAudioPath(ResourceManager rm, string fileTypePath)
        {
            // The directory is a plain string concatenation with no separator inserted. For
            // example, a LocalDirRoot of "root/" plus a suffix of "se/" gives "root/se/".
            string dir = Config.Instance.LocalDirRoot + fileTypePath;
            bool exist = false;
            // Duplicates are found by exact string equality against every StandardDirectory
            // already on the manager, so "root/" and "root" count as different. The loop keeps
            // scanning after a match.
            foreach (ResourceManager.StandardDirectory par in rm.FindResource<ResourceManager.StandardDirectory>())
            {
                if (par.Dir == dir)
                {
                    exist = true;
                }
            }
            if (exist)
            {
                return;
            }
            // This is reached only when no matching directory was found, so calling it again with
            // the same manager and path adds nothing.
            rm.AddResource(new ResourceManager.StandardDirectory(dir));
        }

        /**
         * ストーリー読み込み完了コールバック
         **/
        private void ReadFinished(Config c)
        {
            // The handler is finished before the prepare-scene controller is told the story
            // completed. The break and skip handlers below keep the same order and differ only in
            // which controller method they call.
            StoryHandler.Singleton().Finish();
            StoryPrepareSceneController.FinishStory();
        }

        /**
         * ストーリー読み込み中断コールバック
         **/
        private void ReadBreak(Config c)
        {
            StoryHandler.Singleton().Finish();
            StoryPrepareSceneController.BreakStory();
        }

        /**
         * ストーリースキップコールバック
         **/
        private void ReadSkip(Config c)
        {
            StoryHandler.Singleton().Finish();
            StoryPrepareSceneController.SkipStory();
        }

        /**
         * ストーリーデータ(ダイアログ、シナリオ構成値)を読み込んだ後に発火イベント
         * @param c コールバックを実施するために利用したストーリーコンフィグパラメタの実インスタンス
         **/
        private void AfterScriptLoad(Config c)
        {
            // Runs once the script data is loaded. The current progress goes to the handler, then
            // to the forward hook that CustomStart pointed at OnShowForward, so the auto-play
            // dialog and the lighting state are set right after loading.
            StoryHandler handler = StoryHandler.Singleton();
            TextProgress progress = handler.Progress;
            handler.OnReceiveTextProgress(progress);
            handler.Engine2Site.OnShowForward(progress);
        }

        /**
         * テキストが最後まで表示し、NGボタン表示時
         **/
        private void OnShowForward(TextProgress progress)
        {
            // The auto-play dialog is shown even when progress is null; only the lighting flag
            // depends on it, set on for a real progress and off for null.
            NAutoPlayDialog.Singleton().Show(progress);
            if (progress == null)
            {
                VCPlugin.SetLightingUp(false);
            }
            else
            {
                VCPlugin.SetLightingUp(true); // 明日以降illegalから復帰させるために実施：通常想定の活性化させたい状態はtrue
            }
        }

        /**
         * どこでもタップ検知
         **/
        private bool OnCustomPressAnywhere()
        {
            // The base tap handling decides the return value, and the lighting flag is cleared on
            // every tap whether or not the tap was used.
            bool used = OnPressAnywhere();
            VCPlugin.SetLightingUp(false);
            return used;
        }

        /**
         * 飛ぶ
         **/
        private void OnGotoAnotherScene(Config c)
        {
            // The Config argument is not read.
            VCPlugin.SetLightingUp(false);
        }

        /**
         * システム構成設定
         **/
        public class QuaritroSystemConfig : Site.SystemConfig
        {
            /*
             * Constructor
             **/
            public QuaritroSystemConfig() : base()
            {
            }

            /**
             * 言語(予約値)
             **/
            public override Language Language
            {
                get
                {
                    // Every property in this class returns a fixed constant and ignores any
                    // instance state.
                    return Language.JAPANESE;
                }
            }

            /**
             * シナリオファイルフォーマット
             **/
            public override ScriptFileFormat ScriptFileFormat
            {
                get
                {
                    // Scripts are parsed as XML.
                    return ScriptFileFormat.XML;
                }
            }

            /**
             * Live2Dシナリオフォーマット
             **/
            public override Live2DScriptFormat Live2DScriptFormat
            {
                get
                {
                    return Live2DScriptFormat.THREE_CHARAS;
                }
            }

            /**
             * メニューパターン(デフォルトはSLIDE)
             **/
            public override MenuPattern MenuPattern
            {
                get
                {
                    return MenuPattern.SLIDE;
                }
            }

            /**
             * メニューボタン表示・非表示状態(trueで常時表示)
             **/
            public override bool IsMenuButtonAlwaysShown
            {
                get
                {
                    return true;
                }
            }

            /**
             * スクリプトによるリソース管理タグ利用の有無(予約値)
             **/
            public override bool IsUseResourceTag
            {
                get
                {
                    return false;
                }
            }
        }

        /**
         * 表示設定
         **/
        public class QuaritroDisplayConfig : Site.DisplayConfig
        {
            /**
             * Constructor
             **/
            public QuaritroDisplayConfig() : base()
            {
            }

            /**
             * 表示配置レンダリング方向(デフォルトはHORIZONTAL)
             **/
            public override OrientationType Orientation
            {
                get
                {
                    // As in the system config, all display values are constants.
                    return OrientationType.HORIZONTAL;
                }
            }

            /**
             * 表示サイズフィットの設定(デフォルトはWIDTH)
             **/
            public override Config.DisplayFitCode DisplayFit
            {
                get
                {
                    return Config.DisplayFitCode.WIDTH;
                }
            }

            /**
             * 表示サイズ定義(ゲーム製作時の設計デザイン解像度)
             **/
            public override Rect BasicSize
            {
                get
                {
                    // The design resolution is a 1280 by 720 rectangle anchored at the origin,
                    // which is a 16:9 aspect ratio.
                    return new Rect(0, 0, 1280, 720);
                }
            }
        }

        /**
         * テキストボックスの設定
         **/
        public class QuaritroTextBoxConfig : Site.TextBoxConfig
        {
            /**
             * Constructor
             **/
            public QuaritroTextBoxConfig() : base()
            {
            }

            /**
             * テキストの色
             * @inheritDoc
             **/
            public override Color TextColor
            {
                get
                {
                    // All three channels at 1.0, with Unity's default alpha of 1, give opaque
                    // white text.
                    return new Color(1.0f, 1.0f, 1.0f);
                }
            }

            /**
             * テキストの色
             * @inheritDoc
             **/
            public override Color NameColor
            {
                get
                {
                    // Channel values are written on a 0 to 255 scale and divided by 255 to fit
                    // Unity's 0 to 1 range; for example, 61/255 is about 0.239. Alpha defaults to
                    // 1.
                    return new Color(61f / 255.0f, 18f / 255.0f, 0f / 255.0f);
                }
            }

            /**
             * テキストボックス付き 文字サイズ
             * @inheritDoc
             **/
            public override int FontSize
            {
                get
                {
                    return 27;
                }
            }

            /**
             * テキストボックス付き 文字サイズ：大
             * @inheritDoc
             **/
            public override int FontBigSize
            {
                get
                {
                    // This large size pairs with the BigSize line count, width and height below,
                    // as the normal size pairs with the non-BigSize ones.
                    return 45;
                }
            }

            /**
             * テキストボックス付き 名前文字サイズ
             **/
            public override int NameFontSize
            {
                get
                {
                    return 30;
                }
            }

            /**
             * デフォルトアルファ
             **/
            public override float DefaultTextboxAlpha
            {
                get
                {
                    // An alpha of 1.0 makes the text box fully opaque by default.
                    return 1.0f;
                }
            }

            /**
             * AUTO標準速度
             **/
            public override float WaitAutoNormal
            {
                get
                {
                    return 15;
                }
            }

            /**
             * 行戻り速度
             **/
            public override float WaitBack
            {
                get
                {
                    return 10;
                }
            }

            /**
             * 改行までのテキスト数
             **/
            public override int LineTextCount
            {
                get
                {
                    // The normal and big layouts trade characters per line against character
                    // width: 25 characters at width 30, against 17 at width 45.
                    return 25;
                }
            }

            /**
             * テキストの幅(フォントサイズ + 行間)
             **/
            public override int TextWidth
            {
                get
                {
                    return 30;
                }
            }

            /**
             * テキストの高さ(フォントサイズ + 行間)
             **/
            public override int TextHeight
            {
                get
                {
                    return 39;
                }
            }

            /**
             * FONT DOWN時改行までのテキスト数
             **/
            public override int LineTextCountBigSize
            {
                get
                {
                    return 17;
                }
            }

            /**
             * FONT DOWN時テキストの幅(フォントサイズ + 行間)
             **/
            public override int TextWidthBigSize
            {
                get
                {
                    return 45;
                }
            }

            /**
             * FONT DOWN時テキストの高さ(フォントサイズ + 行間)
             **/
            public override int TextHeightBigSize
            {
                get
                {
                    return 50;
                }
            }
        }

        /**
         * エフェクト設定
         **/
        public class QuaritroEffectConfig : Site.EffectConfig
        {
            /**
             * Constructor
             **/
            public QuaritroEffectConfig() : base()
            {
            }

            /**
             * Live2Dの倍率
             **/
            public override float Live2DScale
            {
                get
                {
                    // Both effect values are constants: a scale factor of 0.75 here and a vertical
                    // bias of -200 below.
                    return 0.75f;
                }
            }

            /**
             * Live2Dの縦位置調整
             **/
            public override float Live2DVerticalBias
            {
                get
                {
                    return (-200f);
                }
            }
        }

        /**
         * 音設定
         **/
        public class QuaritroSoundConfig : Site.SoundConfig
        {
            /**
             * Constructor
             **/
            public QuaritroSoundConfig() : base()
            {
            }

            public override float DefaultBgmVolume
            {
                get
                {
                    // 70f / 100f evaluates to 0.7. The SE and voice defaults below use the same
                    // expression, so all three volumes start at 0.7.
                    return (70f / 100f);
                }
            }

            public override float DefaultSeVolume
            {
                get
                {
                    return (70f / 100f);
                }
            }

            public override float DefaultVoiceVolume
            {
                get
                {
                    return (70f / 100f);
                }
            }
        }
    }
}
