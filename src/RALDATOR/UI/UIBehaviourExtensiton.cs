/*
 * Extension helpers for UI components. They register and remove EventTrigger callbacks by event
 * type, and set a Graphic's alpha while keeping its RGB.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RALDATOR.UI
{
    /// <summary>
    /// UI系の拡張メソッド集
    /// </summary>
    public static class UIBehaviourExtensiton
    {
        /// <summary>
        /// UIBehaviourにEventTriggerを追加してイベントを登録する
        /// </summary>
        public static void AddEventListener(this UIBehaviour uiBehaviour, EventTriggerType eventID,
            UnityAction<BaseEventData> callback)
        {
            var entry = new EventTrigger.Entry();
            entry.eventID = eventID;
            entry.callback.AddListener(callback);
            // Unity's overloaded null is checked with ==, so a missing or destroyed EventTrigger
            // leads to a new one being added.
            var eventTrigger = uiBehaviour.GetComponent<EventTrigger>();
            if (eventTrigger == null) eventTrigger = uiBehaviour.gameObject.AddComponent<EventTrigger>();
            var triggers = eventTrigger.triggers;
            // Each call appends a new entry, so registering the same event type twice invokes both
            // callbacks.
            triggers.Add(entry);
        }

        /// <summary>
        /// UIBehaviourからEventIDを元にリスナーを削除する
        /// </summary>
        public static void RemoveEventListeners(this UIBehaviour uiBehaviour, EventTriggerType eventID)
        {
            var trigger = uiBehaviour.GetComponent<EventTrigger>();

            // EventTriggerがついてない時は削除する必要もない
            if (trigger == null)
            {
                return;
            }

            // Removes every entry of that type, including all callbacks added by repeated
            // AddEventListener calls.
            trigger.triggers.RemoveAll(listener => listener.eventID == eventID);
        }

        /// <summary>
        /// Graphicのアルファ値を設定する
        /// </summary>
        public static void SetAlpha(this Graphic graphic, float alpha)
        {
            var color = graphic.color;
            // Alpha is clamped, so 1.5 becomes 1 and -0.2 becomes 0.
            graphic.color = new Color(color.r, color.g, color.b, Mathf.Clamp(alpha, 0f, 1f));
        }
    }
}
