/*
 * Instantiates character prefabs from Resources at CharaSD/CharaSD_ plus the id, activates them
 * and returns their CharaSDController, or null when the asset is missing. The placement overloads
 * parent the result at the local origin with a given scale and copy the parent's layer onto every
 * descendant. The async versions wrap Resources.LoadAsync in a UniRx observable and report through
 * a callback, which also receives null on failure.
 */
using System;
using UniRx;
using UnityEngine;

namespace Quaritro
{
    /// <summary>
    /// キャラSDオブジェクトの生成
    /// </summary>
    public static class CharaSDLoader
    {
        public static CharaSDController Load(int charaId)
        {
            var loadedCharaObj = Resources.Load<GameObject>("CharaSD/CharaSD_" + charaId);
            if (loadedCharaObj == null)
            {
                //NGキャラクターは別対応
                Debug.LogError("Character object not found : " + charaId);
                return null;
            }

            var charaObj = UnityEngine.Object.Instantiate(loadedCharaObj);
            // Forces the instance active even if the prefab asset was saved inactive.
            charaObj.SetActive(true);
            return charaObj.GetComponent<CharaSDController>();
        }

        public static CharaSDController Load(int charaId, Transform parent, Vector3 localScale)
        {
            var charaObj = Load(charaId);
            if (charaObj != null)
            {
                // Passing false keeps the prefab's local values, which are then overwritten:
                // position goes to zero and scale to the argument, while rotation stays as in the
                // prefab.
                charaObj.transform.SetParent(parent, false);
                charaObj.transform.localPosition = Vector3.zero;
                charaObj.transform.localScale = localScale;

                //レイヤー付け替え
                var transformArray = charaObj.GetComponentsInChildren<Transform>(true); //非アクティブ含めて取得
                // The array includes the root itself and inactive descendants, so no part keeps
                // the prefab's layer.
                foreach (var childTransform in transformArray)
                {
                    childTransform.gameObject.layer = parent.gameObject.layer;
                }
            }
            return charaObj;
        }

        /// <summary>
        /// キャラSDの非同期生成
        /// </summary>
        public static void LoadAsync(int charaId, Action<CharaSDController> loadCompleteCallback)
        {
            // Here the path is "CharaSD/CharaSD_" + id, e.g. id 12 gives "CharaSD/CharaSD_12".
            var path = "CharaSD/CharaSD_" + charaId;

            //直接生成だと全員ロードされてメモリ食うからリソース生成
            var request = Resources.LoadAsync(path);
            // The callback runs once the request completes; request.asset is null when nothing
            // exists at the path or the asset is not a GameObject.
            request.AsObservable().Subscribe(_ =>
            {
                var loadedCharaObj = request.asset as GameObject;
                if (loadedCharaObj == null)
                {
                    //NGキャラクターは別対応
                    Debug.LogError("Character object not found : " + charaId);
                    // The callback is still invoked with null, so the caller is not left waiting.
                    loadCompleteCallback(null);
                    return;
                }

                var charaObj = UnityEngine.Object.Instantiate(loadedCharaObj);
                charaObj.SetActive(true);

                var charaController = charaObj.GetComponent<CharaSDController>();
                loadCompleteCallback(charaController);
            });
        }

        /// <summary>
        /// キャラSDの非同期生成＋位置調整
        /// </summary>
        public static void LoadAsyncLoad(int charaId, Transform parent, Vector3 localScale, Action<CharaSDController> loadCompleteCallback)
        {
            LoadAsync(charaId, charaObj =>
            {
                if (charaObj != null)
                {
                    charaObj.transform.SetParent(parent, false);
                    charaObj.transform.localPosition = Vector3.zero;
                    charaObj.transform.localScale = localScale;

                    //レイヤー付け替え
                    var transformArray = charaObj.GetComponentsInChildren<Transform>(true); //非アクティブ含めて取得
                    foreach (var childTransform in transformArray)
                    {
                        childTransform.gameObject.layer = parent.gameObject.layer;
                    }
                }

                // Runs even when loading failed, passing null on.
                loadCompleteCallback(charaObj);
            });
        }
    }
}
