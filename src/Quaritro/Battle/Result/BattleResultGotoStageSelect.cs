/*
 * Chooses where to go after the result screen once this object is enabled. Fes stages return to
 * the event top for the current fes. Other stages reload the area list and open stage select for
 * the matching area.
 */
using Quaritro.Quest;
using UnityEngine;
using RALDATOR.UpperView;

namespace Quaritro.Battle.Result
{
    public class BattleResultGotoStageSelect : MonoBehaviour
    {
        [Header("外部参照")]
        [SerializeField] private BattleResultController sceneController;

        public void OnEnable()
        {
            var _area = sceneController.SceneParam.selectStage.area;
            if (_area.IsFes)
            {
                // イベントの場合TOPに戻す
                new Common.SceneTransitionService().GoToEventTop(ContentsDataManager.Instance.CurrentMFes.m_fes_id, ContentsDataManager.Instance.CurrentMFes.isRevival, null);
                return;
            }

            // 遷移試行そのエリアが開いているか不明なので遷移してからエリア一覧取得.情報があれば遷移.情報がなければstage一覧に戻します.
            new AreaListApi().Connect<AreaListDto>((suc, dto) =>
            {
                // A failed request leaves the scene as it is.
                if (!suc)
                {
                    return;
                }
                // The difficulty is found by parsing the stage type's name as AreaDifficulty.
                var uArea = dto.FindUAreaStage(_area.MArea.area_category, EnumUtil.Parse<AreaDifficulty>(_area.MAreaStage.stage_type.ToString()), _area.m_area_id);
                
                if (uArea.BattlePlace != null)
                {
                    // Marks the stage as selected in the parameter passed to stage select.
                    uArea.BattlePlace.select_flag = true;
                }
                
                SceneTransitionManager.GotoScene(SceneType.QuestStageSelect, sceneParam: uArea);
            });
        }
    }
}
