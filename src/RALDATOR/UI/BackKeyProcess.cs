/*
 * Installs a global Escape-key listener before the first scene loads, and passes each press on to
 * back-key handlers. UniRx polls for key releases every frame and throttles them, so at most one
 * press gets through every half second. While a modal is open, handlers are collected only from
 * the interactable objects and their children. With no modal, every loaded Component that
 * implements IBackKeyHandler receives the call. Presses are ignored while the tutorial is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace RALDATOR.UI
{
    public static class BackKeyProcess
    {
        [RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void OnBeforeSceneLoad()
        {
            // The setting is read once at startup, so when it is off no subscription is ever
            // created and Escape does nothing for the rest of the session.
            if (!BackKeySettings.EnableBackKey)
                return;

            // ThrottleFirst passes the first release and drops any others within the next 0.5
            // seconds, so a quick double press reaches the handlers once.
            var feed = Observable.EveryUpdate().Where(_ => Input.GetKeyUp(KeyCode.Escape)).ThrottleFirst(TimeSpan.FromSeconds(0.5));

            feed.Subscribe(_ => {
                if(RALDATOR.UpperView.TutorialManager.isRunning){
                    Debug.LogWarning("Skip backbutton action because tutorial is running.");
                    return;
                }
                IEnumerable<IBackKeyHandler> handlers = null;
                // 一番奥にあるModalがあったときはModalコンポーネントを探す

                if (UpperView.UpperViewManager.GetCurrentModalObject() != null)
                {
                    var interactableObjects = UpperView.UpperViewManager.GetAllInteractableObjects(false);
                    if (interactableObjects.Any())
                    {
                        // hierarchyをたどれるように直下のオブジェクトを指定
                        handlers = interactableObjects.SelectMany(obj => obj.GetComponentsInChildren<IBackKeyHandler>());
                    }
                }
                // モーダルが無い場合はFindObjectsしたものの中から取る
                else
                {
                    var components = UnityEngine.Object.FindObjectsOfType<Component>();

                    if (components != null && components.Length > 0)
                    {
                        // The query is lazy, so the filtering only runs when the loop below
                        // enumerates it.
                        handlers = components.Where(comp => comp is IBackKeyHandler)
                        .Select(comp => (IBackKeyHandler)comp);
                    }
                }
                if (handlers != null)
                {
                    // Nothing picks a single handler: every non-null handler found receives the
                    // press, in enumeration order.
                    foreach (var handler in handlers.Where(handler => handler != null))
                    {
                        handler.OnClickBackKey();
                    }
                }                
            });
        }
    }
}
