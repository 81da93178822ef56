/*
 * Reports the primary pointer's phase and position from either the first touch or the left mouse
 * button. Touch is used only on devices that support it and outside the Editor. Callers such as
 * the flick detector poll it once per frame.
 */
using UnityEngine;

namespace RALDATOR.UI
{
    public static class TouchOrMouseInput
    {
        /// <summary>
        /// タッチ もしくは マウスクリック の種類を取得します。
        /// 
        /// void Update()
        /// {
        ///     if(TouchOrMouseInput.GetPhase() == TouchOrMousePhase.Began)
        ///     {
        ///         Debug.LogError("タッチもしくはマウスクリックが始まった");
        ///     }
        /// }
        /// </summary>
        public static TouchOrMousePhase GetPhase()
        {
            if (IsTouchSupported)
            {
                if (UnityEngine.Input.touchCount > 0)
                {
                    // Only the first touch counts; the cast goes by underlying value, so
                    // TouchOrMousePhase must share TouchPhase's numbering.
                    return (TouchOrMousePhase)UnityEngine.Input.GetTouch(0).phase;
                }
            }
            else
            {
                // Down is tested first because GetMouseButton is also true on the press frame; a
                // held button is always reported as Moved, never Stationary.
                if (UnityEngine.Input.GetMouseButtonDown(0))
                {
                    return TouchOrMousePhase.Began;
                }
                else if (UnityEngine.Input.GetMouseButton(0))
                {
                    return TouchOrMousePhase.Moved;
                }
                else if (UnityEngine.Input.GetMouseButtonUp(0))
                {
                    return TouchOrMousePhase.Ended;
                }
            }
            // No touches, or no left-button activity, gives None.
            return TouchOrMousePhase.None;
        }

        /// <summary>
        /// タッチもしくはクリックの座標を取得します。
        /// タッチ・クリック情報が取れない場合はnullを返します。
        /// </summary>
        public static Vector3? GetTouchPosition()
        {
            if (IsTouchSupported)
            {
                if (UnityEngine.Input.touchCount > 0)
                {
                    return UnityEngine.Input.GetTouch(0).position;
                }
            }
            else
            {
                var phase = GetPhase();
                // The mouse position is reported only while the button is pressed or on its
                // release frame; otherwise the result is null.
                if (phase != TouchOrMousePhase.None)
                {
                    return UnityEngine.Input.mousePosition;
                }
            }
            return null;
        }

        /// <summary>
        /// Inputでタッチ関連のクラスを使用できるかどうか。Editorの場合はfalseを返します。
        /// </summary>
        public static bool IsTouchSupported
        {
            get
            {
                // In the Editor this is false even on touch hardware, so the mouse path is used
                // there.
                return UnityEngine.Input.touchSupported && !UnityEngine.Application.isEditor;
            }
        }
    }
}
