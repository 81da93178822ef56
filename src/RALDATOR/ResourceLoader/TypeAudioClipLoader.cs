using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using SolteDor;

namespace RALDATOR.ResourceLoader
{
    public class TypeAudioClipLoader<ID> : TypeResourceLoaderBase<ID, AudioClip>
    {
        // Constant

        private const string PROTOCOL_FILE = "file://";


        // Private Members

        private AudioType _audioType;


        // Constructor (Public)

        /// <summary>
        /// リソースロードを行うオブジェクトを生成する。
        /// </summary>
        /// <param name="getDownloadURLFunc">ダウンロードURLを取得するメソッド</param>
        /// <param name="getSavePathFunc">ダウンロード保存パスを取得するメソッド</param>
        /// <param name="getResourcesPathFunc">リソースパスを取得するメソッド(Resourcesフォルダ直下からのパスで返す)</param>
        /// <param name="validateIdFunc">指定したIDで有効なリソースが存在するか確認するメソッド</param>
        /// <param name="maxCacheCount">キャッシュ数</param>
        public TypeAudioClipLoader(Func<ID, string> getDownloadURLFunc, Func<ID, string> getSavePathFunc, Func<ID, string> getResourcesPathFunc, Func<ID, bool> validateIdFunc, int maxCacheCount, AudioType audioType)
            : base(getDownloadURLFunc, getSavePathFunc, getResourcesPathFunc, validateIdFunc, maxCacheCount, null)
        {
            // Audio format passed to UnityWebRequest when decoding a local file in
            // ReadFromLocalFileAsync.
            _audioType = audioType;
        }


        // Protected Methods

        protected override bool ReadFromLocalFileSupported ()
        {
            // Marks synchronous reading as unavailable, matching ReadFromLocalFile, which only
            // logs an error.
            return false;
        }

        protected override AudioClip ReadFromLocalFile (string path)
        {
            Debug.LogError ("Load audio from local sync is not supported.");

            return null;
        }

        protected override bool ReadFromLocalFileAsyncSupported ()
        {
            return true;
        }

        protected override IEnumerator ReadFromLocalFileAsync (string path, Action<AudioClip> callback)
        {
            using (var www = UnityWebRequest.GetAudioClip (PROTOCOL_FILE + path, _audioType)) {
                yield return www.Send ();

                AudioClip clip = DownloadHandlerAudioClip.GetContent (www);
                
                if (callback != null) {
                    callback (clip);
                }
            }
        }

        protected override IEnumerator DownloadAndGetResource (string url, string savePath, Action<AudioClip> callback)
        {
            // The callback receives the clip on Success and null on any other final result; None
            // means the download is still in progress and is ignored.
            var process = VCDownloadUtility.StartDownloadAudioClip(url, savePath, (progressInfo, audioClip) =>
            {
                var result = progressInfo.GetResult();
                if (result == VCDownloadResult.Success)
                {
                    if (callback != null) {
                        callback (audioClip);
                    }
                }
                else if (result != VCDownloadResult.None)
                {
                    if (callback != null) {
                        callback (null);
                    }
                }
            });

            // Steps the download enumerator by hand, one frame per step; values it yields are
            // discarded rather than waited on.
            while (process.MoveNext()) {
                yield return null;
            }
        }

        protected override void InitializeResource (AudioClip resource)
        {
        }
    }
}
