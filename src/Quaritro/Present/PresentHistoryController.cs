/*
 * Runs when the present-history scene is entered. It waits for the "stock/history" request, then
 * shows either an empty-history message or the list of rows. After that it wires the button that
 * goes to the pending-present list and a back action that returns to Home.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RALDATOR.UpperView;
using Quaritro.Common;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Quaritro.Present
{
    public class PresentHistoryController : SceneControllerBase
    {
        [Header("Buttons")]
        [SerializeField]
        private Button YetButton;

        [Header("Objects")]
        [SerializeField]
        private PresentHistoryListerView ItemListView;

        [SerializeField]
        private GameObject _historyEmptyMessage;
        
        private PresentListHistoryApiDto ListDto;

        public override IEnumerator OnEnterScene()
        {

            yield return base.OnEnterScene();
            bool succeeded = false;
            // The callback only stores the outcome; the code below runs after ConnectAndWait
            // finishes.
            yield return new PresentListHistoryApi().ConnectAndWait<PresentListHistoryApiDto>(delegate (bool suc, PresentListHistoryApiDto dto)
            {
                succeeded = suc;
                ListDto = dto;
            });
            if (!succeeded)
            {
                // On failure the coroutine ends here, so neither the button listener nor the back
                // callback gets registered.
                yield break;
            }

            // A null list counts as empty, and SetItemList is then skipped.
            var isHistoryEmpty = ListDto.history_list == null || ListDto.history_list.Count == 0;
            _historyEmptyMessage.SetActive(isHistoryEmpty);
            if (!isHistoryEmpty)
            {
                ItemListView.SetItemList(ListDto.history_list);
            }

            YetButton.onClick.AddListener(() => { SceneTransitionManager.GotoScene(SceneType.PresentList); });
            NavigationController.Instance.SetBackButtonCallback(delegate
            {
                SceneTransitionManager.GotoScene(SceneType.Home, null, TransitionType.BgChange);
            });
        }
    }
}
