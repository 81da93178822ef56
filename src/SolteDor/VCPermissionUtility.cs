/*
 * Asks for an Android permission by waiting in a coroutine. It creates once a persistent object
 * named RequestPermissionResultReceiver whose component forwards OnRequestPermissionResult calls
 * to VCPlugin, raises the denied event when the permission isn't granted, and then waits until the
 * stored checked flag for that permission becomes true. The flag lives in PlayerPrefs as 0 or 1
 * under PERMISSION_CHECKED_ plus the permission name and is written through SetPermissionChecked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SolteDor
{
    public class VCPermissionUtility
    {
        public class RequestPermissionResultReceiver : MonoBehaviour
        {
            public void OnRequestPermissionResult(string permissionStr)
            {
                VCPlugin.OnRequestPermissionResult(permissionStr);
            }
        }

        private const string REQUEST_PERMISSION_RECEIVER_OBJECT_NAME = "RequestPermissionResultReceiver";

        /// <summary>
        /// Backing delegate for onPermissionDenyed; being static, handlers stay attached until
        /// removed.
        /// </summary>
        private static Action<string> _onPermissionDenyed;

        public static event Action<string> onPermissionDenyed
        {
            add { _onPermissionDenyed += value; }
            remove { _onPermissionDenyed -= value; }
        }

        private static GameObject _requestPermissionReceiver;

        public static IEnumerator RequestPermission(VCPlugin.AndroidPermission permission)
        {
            // Created once and kept across scene loads, so later requests reuse the same receiver.
            if (_requestPermissionReceiver == null)
            {
                _requestPermissionReceiver = new GameObject();
                _requestPermissionReceiver.name = REQUEST_PERMISSION_RECEIVER_OBJECT_NAME;
                _requestPermissionReceiver.AddComponent<RequestPermissionResultReceiver>();
                GameObject.DontDestroyOnLoad(_requestPermissionReceiver);
            }

            bool isLoopCheck = false;
            string permissionStr = permission.ToString();

            // Denied handlers are raised before waiting when the permission is not granted, and the
            // wait ends only once the flag for this permission is set to true.
            if (_onPermissionDenyed != null && !VCPlugin.IsPermissionGranted(permission))
            {
                _onPermissionDenyed(permissionStr);
            }

            if (isLoopCheck)
            {
                yield return new WaitUntil(() => {
                    return VCPlugin.IsPermissionGranted(permission);
                });
            }
            else
            {
                // Polls each frame; if the flag is never set to true, the coroutine never
                // finishes.
                yield return new WaitUntil(() => {
                    return GetPermissionChecked(permissionStr);
                });
            }
        }

        public static bool IsPermissionGranted(VCPlugin.AndroidPermission permission)
        {
            return VCPlugin.IsPermissionGranted(permission);
        }

        public static bool IsPermissionDisplayed(VCPlugin.AndroidPermission permission)
        {
            return VCPlugin.IsPermissionDisplayed(permission);
        }

        /// <summary>
        /// A missing key reads as false, and so does any stored value other than 1; a permission
        /// named X uses key PERMISSION_CHECKED_X.
        /// </summary>
        public static bool GetPermissionChecked(string permissionStr)
        {
            string key = "PERMISSION_CHECKED_" + permissionStr;
            if (PlayerPrefs.HasKey(key))
            {
                return GetBool(key, false);
            }
            else
            {
                return false;
            }
        }

        public static void SetPermissionChecked(string permissionStr, bool isChecked)
        {
            // A null or empty name is ignored instead of writing the bare prefix key.
            if (string.IsNullOrEmpty(permissionStr))
            {
                return;
            }

            string key = "PERMISSION_CHECKED_" + permissionStr; 
            SetBool(key, isChecked);
        }

        /// <summary>
        /// Stores booleans as 1 or 0 since PlayerPrefs has no bool type.
        /// </summary>
        private static bool GetBool(string key, bool defalutValue)
        {
            int intFlag = PlayerPrefs.GetInt(key, (defalutValue) ? 1 : 0);
            return intFlag == 1;
        }

        private static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, (value) ? 1 : 0);
        }
    }
}
