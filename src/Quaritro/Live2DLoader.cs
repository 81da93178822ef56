/*
 * Downloads Live2D character files into persistent storage and builds the local paths a player
 * needs to show them. Every path and URL is keyed by a chara id, the part of a file name before
 * its first digit. Download works in two phases. The first phase queues motions, voices and the
 * model json, then waits for them. The second phase reads the json to learn the model, texture,
 * physics and idle motion files, queues those, and waits again. GetParam only computes paths from
 * the same rules and does not check that the files exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Home;
using ScriptEngine;
using UnityEngine;
using SolteDor;
using RALDATOR.ResourceLoader;

namespace Quaritro
{
    /// <summary>
    /// Live2Dのダウンロード、パラメータ取得補助
    /// </summary>
    public static class Live2DLoader
    {
        /// <summary>
        /// Live2Dのロード、再生初期化
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static HomeLive2DPlayer Load(Transform parent)
        {
            // Creates an empty child under parent with unit scale and zero local position, then
            // adds the player component and returns it.
            GameObject gameObject = new GameObject();
            gameObject.name = "Live2DChara";
            gameObject.transform.SetParent(parent);
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localPosition = Vector3.zero;
            // Layer設定。DownScaleCameraの中にCharactorLayer以外を映しているので、
            // このレイヤーとしています
            gameObject.layer = LayerMask.NameToLayer("Default");
            return gameObject.AddComponent<HomeLive2DPlayer>();
        }

        /// <summary>
        /// Live2Dのモデル、モーション、ボイスのダウンロード
        /// </summary>
        /// <param name="modelJsonFileName"></param>
        /// <param name="motionFileList"></param>
        /// <param name="voiceFileList"></param>
        /// <returns></returns>
        public static IEnumerator Download(string modelJsonFileName, List<string> motionFileList, List<string> voiceFileList)
        {
            // Both download waits use the same loading view type.
            var loadingType = global::RALDATOR.ResourceLoader.ResourceDownloader.LoadingResourceViewType.Default;
            string charaId = ToCharaId(modelJsonFileName);
            // A null list is skipped, and empty names inside a list are ignored.
            if (motionFileList != null)
            {
                foreach (var motionFileName in motionFileList)
                {
                    if(string.IsNullOrEmpty(motionFileName))
                    {
                        continue;
                    }
                    // Motions already on disk are not queued again.
                    RegistMotionDownloader(motionFileName);
                }
            }

            if (voiceFileList != null)
            {
                foreach (var voiceFileName in voiceFileList)
                {
                    if (string.IsNullOrEmpty(voiceFileName))
                    {
                        continue;
                    }
                    // Voice files go through the audio loader's own registration, not the generic
                    // downloader.
                    global::RALDATOR.ResourceLoader.AudioClipLoader.Voice.RegisterDownloadInfo(voiceFileName);
                }
            }
            // The model json is only queued when it is missing locally, so a cached json is
            // reused.
            string modelPath = GetModelLocalPath(modelJsonFileName);
            if (!System.IO.File.Exists(modelPath))
            {
                global::RALDATOR.ResourceLoader.ResourceDownloader.RegisterDownloadInfo(GetLive2DModelUrl(modelJsonFileName), modelPath);
            }

            // The json has to be on disk before this point, because the second phase reads it to
            // find the remaining files.
            yield return global::RALDATOR.ResourceLoader.ResourceDownloader.StartDownloadAndWait(false, loadingType);
            
            List<string> l2dFiles = null;
            {
                l2dFiles = new List<string>();
                string modelDirectory = GetModelLocalDirectory(modelJsonFileName);
                // If the json is still missing, nothing more is queued, but the second wait below
                // still runs.
                if (!System.IO.File.Exists(modelDirectory + modelJsonFileName))
                {
                    Debug.LogError("Live2D file not found: " + modelDirectory + modelJsonFileName);
                }
                else
                {
                    global::ScriptEngine.CharacterConfigData model;
                    // Every file name listed below comes from this json.
                    model = CharacterConfigData.Load(System.IO.File.ReadAllText(modelDirectory + modelJsonFileName));
                    string modelName = model.GetModelName();
                    l2dFiles.Add(modelName);
                    int textureNum = model.GetTextureNum();
                    for (int i = 0; i < textureNum; i++)
                    {
                        l2dFiles.Add(model.GetTextureName(i));
                    }
                    // Texture names carry a subfolder. That folder is created under the model
                    // directory before download; for example, "tex/a.png" creates modelDirectory +
                    // "tex". Each name needs a '/', since Substring(0, -1) would throw.
                    for (int i = 0; i < textureNum; i++)
                    {
                        string textureFileName = model.GetTextureName(i);
                        int lastIndex = textureFileName.LastIndexOf("/");
                        l2dFiles.Add(textureFileName);
                        string dirPath = modelDirectory + textureFileName.Substring(0, lastIndex);
                        if (!System.IO.Directory.Exists(dirPath))
                        {
                            System.IO.Directory.CreateDirectory(dirPath);
                        }
                    }
                    l2dFiles.Add(model.GetPhysicsName());
                    foreach (string fileName in l2dFiles)
                    {
                        // Names that come back empty, such as a missing physics entry, are not
                        // queued.
                        if (string.IsNullOrEmpty(fileName)) continue;
                        // Unlike motions and the json, these files are queued whether or not they
                        // already exist locally.
                        global::RALDATOR.ResourceLoader.ResourceDownloader.RegisterDownloadInfo(GetLive2DModelUrl(fileName), modelDirectory + fileName);
                    }
                    string motion = model.GetIdolMotion();
                    // With no idle motion in the json, the name is built from the chara id, as in
                    // GetParam. For example, "abc01.json" gives "abc00_idle.mtn".
                    if(string.IsNullOrEmpty(motion))
                    {
                        motion = charaId + "00_" + "idle" + ".mtn";
                    }
                    // The idle motion is saved under its own chara id's mtn folder.
                    global::RALDATOR.ResourceLoader.ResourceDownloader.RegisterDownloadInfo(GetLive2DMotionUrl(motion), GetMotionLocalPath(motion));
                }
            }

            // This second wait fetches everything queued after reading the json.
            yield return global::RALDATOR.ResourceLoader.ResourceDownloader.StartDownloadAndWait(false, loadingType);
        }

        /// <summary>
        /// Live2Dのモーション設定
        /// </summary>
        /// <param name="costume">衣装情報</param>
        /// <param name="motionFileName">モーションファイル名</param>
        /// <returns></returns>
        public static HomeLive2DPlayer.Param GetParam(Quaritro.Model.MCostume costume, string motionFileName)
        {
            // The idle motion is always the chara id's "00_idle.mtn", whatever the json names. For
            // "abc01.json" that is "abc00_idle.mtn".
            var modelPath = GetModelLocalPath(costume.model_file_name);
            var charaId = ToCharaId(costume.model_file_name);
            var param = new HomeLive2DPlayer.Param
            {
                BodyMotion = GetMotionLocalPath(motionFileName),
                Uri = modelPath,
                IdleMotion = GetMotionLocalPath(charaId + "00_" + "idle" + ".mtn"),
                PartsBodyMode = costume.body_mode_id.ToString(),
                PartsStateMode = costume.state_mode_id.ToString()
            };
            return param;
        }

        /// <summary>
        /// Live2Dのモーション設定
        /// </summary>
        /// <param name="modelFileName">モデルファイル名</param>
        /// <param name="motionFileName">モーションファイル名</param>
        /// <returns></returns>
        public static HomeLive2DPlayer.Param GetParam(string modelFileName, string motionFileName)
        {
            // Same paths as the costume overload, but the parts modes are not set here.
            var modelPath = GetModelLocalPath(modelFileName);
            var charaId = ToCharaId(modelFileName);
            var param = new HomeLive2DPlayer.Param
            {
                BodyMotion = GetMotionLocalPath(motionFileName),
                Uri = modelPath,
                IdleMotion = GetMotionLocalPath(charaId + "00_" + "idle" + ".mtn")
            };
            return param;
        }

        #region Private Methods

        /// <summary>
        /// Live2Dのモーションのローカルパス取得
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private static string GetMotionLocalPath(string filename)
        {
            // For "abc01_x.mtn", ToCharaId gives "abc", so the path is persistent data +
            // "/img/live2d/abc/mtn/abc01_x.mtn".
            return GetMotionLocalDirectory(filename) + filename;
        }

        /// <summary>
        /// Live2Dのモデルのローカルパス取得
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private static string GetModelLocalPath(string filename)
        {
            return GetModelLocalDirectory(filename) + filename;
        }

        /// <summary>
        /// Live2Dのモーションのローカルディレクトリ取得
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private static string GetMotionLocalDirectory(string filename)
        {
            string charaId = ToCharaId(filename);
            return GetLive2DDirectory() + charaId + "/mtn/";
        }

        /// <summary>
        /// Live2Dのモデルのローカルディレクトリ取得
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private static string GetModelLocalDirectory(string filename)
        {
            string charaId = ToCharaId(filename);
            // Models and textures share the moc folder; motions use the sibling mtn folder.
            return GetLive2DDirectory() + charaId + "/moc/";
        }

        /// <summary>
        /// Live2Dのダウンロードディレクトリ取得
        /// </summary>
        /// <returns></returns>
        private static string GetLive2DDirectory()
        {
            return VCPlugin.GetPersistentDataPath() + "/img/live2d/";
        }

        /// <summary>
        /// Live2DのURL取得
        /// </summary>
        /// <param name="charaId"></param>
        /// <returns></returns>
        private static string GetLive2DUrl(string charaId)
        {
            // A relative path that GetDownloadURL turns into a full URL.
            return "/appli/img/live2d/" + charaId + "/";
        }

        /// <summary>
        /// Live2Dのモーションダウンロード用URL取得
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private static string GetLive2DMotionUrl(string filename)
        {
            string charaId = ToCharaId(filename);
            // The chara id comes from the motion file's own name, matching
            // GetMotionLocalDirectory.
            return global::RALDATOR.ResourceLoader.ResourcePathResolver.GetDownloadURL(GetLive2DUrl(charaId) + "mtn/" + filename);
        }

        /// <summary>
        /// Live2Dのモデルダウンロード用URL取得
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private static string GetLive2DModelUrl(string filename)
        {
            string charaId = ToCharaId(filename);
            return global::RALDATOR.ResourceLoader.ResourcePathResolver.GetDownloadURL(GetLive2DUrl(charaId) + "moc/" + filename);
        }

        /// <summary>
        /// Live2Dのダウンロード実施登録
        /// </summary>
        /// <param name="filename"></param>
        private static void RegistMotionDownloader(string filename)
        {
            // An existing file is skipped. Otherwise the folder is created so the download
            // destination exists.
            string dirPath = GetMotionLocalDirectory(filename);
            if (System.IO.File.Exists(dirPath + filename))
            {
                return;
            }

            if (!System.IO.Directory.Exists(dirPath))
            {
                System.IO.Directory.CreateDirectory(dirPath);
            }
            global::RALDATOR.ResourceLoader.ResourceDownloader.RegisterDownloadInfo(GetLive2DMotionUrl(filename), dirPath + filename);
        }

        /// <summary>
        /// Returns the text before the first character that parses as a digit, for example
        /// "abc01.json" → "abc". Names with no digit, or starting with one, give an empty id. This
        /// extension method is public despite the region it sits in.
        /// </summary>
        public static string ToCharaId(this string name)
        {
            int num = 0;
            var firstDigit = name
                .Select((d, index) => new { Index = index, Value = d })
                .FirstOrDefault(d => int.TryParse(d.Value.ToString(), out num));
            string charaId = string.Empty;
            if (firstDigit != null)
            {
                charaId = name.Substring(0, firstDigit.Index);
            }
            return charaId;
        }
        #endregion // Private Methods
    }
}
