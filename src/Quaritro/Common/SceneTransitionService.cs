/*
 * Routes entry into an event by its master fes record. An unknown id is reported as a client error
 * and sends the player Home. A tower event opens the tower top with only the id, and any other
 * event opens the standard event top with the id and revival flag.
 */
using UnityEngine;
using RALDATOR.UpperView;
using Quaritro.Model;

namespace Quaritro.Common
{
    public class SceneTransitionService : MonoBehaviour
    {

        public void GoToEventTop(int eventId, bool isRevival, TransitionType? transitionType)
        {
            MFes data = MasterDataRepository.fes.FindOne(eventId);
            if (data == null)
            {
                ErrorReportApi.SendClientErrorReport("event data is null, so could not enter event top.");
                SceneTransitionManager.GotoScene(SceneType.Home);
                return;
            }

            if (data.isFesTypeTower)
            { // 塔イベントの場合はタワー専用TOPに遷移する
                SceneTransitionManager.GotoScene(SceneType.TowerEventTop, new TowerEvent.TowerEventTopSceneParameter(eventId), transitionType);
                return;
            }

            EventTop.EventTopSceneController.SceneParam sceneParam = new EventTop.EventTopSceneController.SceneParam();
            sceneParam.MFesId = eventId;
            sceneParam.isRevival = isRevival;
            SceneTransitionManager.GotoScene(SceneType.EventTop, sceneParam, transitionType);
        }
    }
}
