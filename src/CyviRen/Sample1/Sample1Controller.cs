/*
 * Slides a left and a right UI group in and out horizontally around the scene's transition steps.
 * OnEnterScene wires the back button and parks the groups off to each side at x = -960 and 960.
 * OnAppearScene tweens each one 320 units inward, to -640 and 640, and OnDisappearScene tweens
 * them back to their parked positions.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using CyviRen;
using RALDATOR.UpperView;
using DG.Tweening;

namespace CyviRen.Sample1 {
  /// <summary>
  /// サンプル1
  /// </summary>
  public class Sample1Controller : SceneControllerBase {
    [Header("Button")]
    [SerializeField] private Button _backButton;

    [Header("UI Group")]
    [SerializeField] private CanvasGroup _leftUIGroup;
    [SerializeField] private CanvasGroup _rightUIGroup;

    /// <summary>
    /// シーンに入った際に一度だけ呼び出される処理
    /// </summary>
    public override IEnumerator OnEnterScene() {
      _backButton.onClick.AddListener(() => {
        SceneTransitionManager.GotoScene(SceneType.SampleTop);
      });
      _leftUIGroup.transform.localPosition = new Vector3(-960, 0, 0);
      _rightUIGroup.transform.localPosition = new Vector3(960, 0, 0);
      yield return new WaitForSeconds(0.5f);
    }

    public override IEnumerator OnAppearScene() {
      // yield break returns at once, so these 0.5 s tweens are still running after the appear step
      // has ended.
      _leftUIGroup.transform.DOLocalMoveX(-960 + 320, 0.5f).SetEase(Ease.OutCubic);
      _rightUIGroup.transform.DOLocalMoveX(960 - 320, 0.5f).SetEase(Ease.OutCubic);
      yield break;
    }
    
    public override IEnumerator OnDisappearScene() {
      _leftUIGroup.transform.DOLocalMoveX(-960, 0.3f).SetEase(Ease.OutCubic);
      _rightUIGroup.transform.DOLocalMoveX(960, 0.3f).SetEase(Ease.OutCubic);
      // The wait of 0.25 s is shorter than the 0.3 s tween, so the next step starts while the
      // groups are still moving out.
      yield return new WaitForSeconds(0.25f);
    }
    
    public override IEnumerator OnExitScene() {
      yield return new WaitForSeconds(0.5f);
    }
  }
}
