/*
 * Runs the evolve animation scene. It posts evolve/play for the card passed by the detail screen
 * and then plays the effect. A later tap returns to the list with the same reply so the list can
 * show the result.
 */
using Quaritro.Card;
using Quaritro.Card.CardList;
using System.Collections;
using UnityEngine;
using RALDATOR;
using RALDATOR.Sound;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.Evolve
{
    /// <summary>
    /// カード進化演出のコントローラー.
    /// </summary>
    public class EvolvePlayController : SceneControllerBase
    {
        [SerializeField]
        private EvolveEffectController _effectController;
        [SerializeField]
        private GraphicCollider _tapCollider;

        public override IEnumerator OnEnterScene()
        {
            // Music fades out on entry and fades back in on the tap that leaves.
            SoundManager.BGM.Fade(0, 0.5f);

            // ローカル側で使用よていの遷移パラメータを取得する
            EvolveDetailDto detail = (EvolveDetailDto)SceneTransitionManager.currentSceneParam;

            _tapCollider.AddEventListener(UnityEngine.EventSystems.EventTriggerType.PointerClick, _ =>
            {
                SceneTransitionManager.GotoScene(SceneType.EvolveCardList, detail, TransitionType.FadeBlack);
                SoundManager.BGM.Fade(1, 0.5f);
            });


            var api = new EvolvePlayApi();
            api.PostParameter.Add("card_number", detail.card_info.card_number);
            api.PostParameter.Add("evolve_count", detail.card_info.evolve_count);
            bool succeeded = false;
            yield return api.ConnectAndWait<BaseDto>((suc, dto) =>
            {
                succeeded = suc;
            });

            // On failure the effect never plays and the tap area is never turned on.
            if (!succeeded)
                yield break;

            yield return _effectController.Init(detail);
            _effectController.StartAnimation();

            // The tap area turns on one second after the animation starts.
            yield return new WaitForSeconds(1);

            _tapCollider.gameObject.SetActive(true);
        }
    }
}
