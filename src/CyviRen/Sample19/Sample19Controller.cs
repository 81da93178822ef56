/*
 * Scene controller whose only work on entry is to wire the back button so it returns to the sample
 * top scene. It then finishes without waiting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CyviRen;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace CyviRen.Sample19 {
  /// <summary>
  /// サンプル19
  /// </summary>
  public class Sample19Controller : SceneControllerBase {
    [SerializeField] private Button _backButton;

    public override IEnumerator OnEnterScene() {
      _backButton.onClick.AddListener(() => {
        SceneTransitionManager.GotoScene(SceneType.SampleTop);
      });
      yield break;
    }
  }
}
