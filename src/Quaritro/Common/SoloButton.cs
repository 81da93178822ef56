/*
 * A button that raises its click only when exactly one pointer-up has happened since the last
 * pointer-down.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Quaritro.Common
{
    public class SoloButton : Button
    {
        /// <summary>
        /// Static, so the count is shared by every SoloButton: a down on any of them resets it and
        /// each up adds one. A click after two ups is dropped.
        /// </summary>
        private static int s_pointerUpCount = 0;

        //OnPointerUpが呼ばれるまで（指を離してから）OnPointerClickが呼ばれない
        public override void OnPointerDown(PointerEventData eventData)
        {
            s_pointerUpCount = 0;

            base.OnPointerDown(eventData);
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            ++s_pointerUpCount;

            base.OnPointerUp(eventData);
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            //PointerUpが複数呼ばれた場合は、他のボタンがクリックされたと判断しOnPointerClickを呼ばないようにする
            if (s_pointerUpCount != 1)
            {
                return;
            }

            base.OnPointerClick(eventData);
        }
    }
}
