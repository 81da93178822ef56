using System.Collections;
using System.Collections.Generic;
using Quaritro.Tutorial;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.Story.Main.StorySelect
{
    /// <summary>
    /// The story list panel: one carousel page per route, each listing that route's episodes,
    /// opened on the selected route.
    /// </summary>
    public class StoryRouteController : MonoBehaviour
    {
        [SerializeField]
        private RouteListerView _routeListerView;

        /// <summary>
        /// Shows the routes and centres the selected one. A null selection is reported as an error
        /// and nothing is shown.
        /// </summary>
        public void Initialize(List<StoryRouteDtoBase> routeList, StoryRouteDtoBase selected)
        {
            if (selected == null)
            {
                ErrorReportApi.SendClientErrorReport("selected route is empty, could not display story list.");
                return;
            }
            _routeListerView.SetItemList(routeList);
            _routeListerView.ScrollToData(selected, true);
        }

        /// <summary>
        /// Prologue step: the player is guided to tap the first episode of the centred route.
        /// </summary>
        public IEnumerator PlayPrologueTutorial()
        {
            TutorialManager.StartTutorial();
            TutorialManager.ShowOverlay();
            yield return new WaitForSeconds(0.5f);

            var firstStoryCell = _routeListerView.GetCenteredCell().GetFirstStoryCell();
            yield return TutorialUtility.WaitForButtonClick(firstStoryCell.GetComponent<Button>(),
                TutorialFocusShape.Rectangle, TutorialArrowDirection.Right);

            TutorialManager.HideOverlay();
            yield return TutorialManager.EndTutorialAndWait();
            TutorialManager.DestroyAll();
        }
    }
}
