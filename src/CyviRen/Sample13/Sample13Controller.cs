/*
 * Plays level-up animations on a set of character views, using data parsed from the JSON text held
 * in _charaDataJson. OnEnterScene parses that text with LitJson into _charaDataArray and draws it
 * on the views. The play button restarts LevelUpAnimationCoroutine, and the skip button stops it
 * and makes each view show its result. The two buttons swap interactable states, so only one of
 * them can be used at a time. The coroutine and SetCharaData both read _charaDataArray, so
 * OnEnterScene has to have run before play is pressed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using CyviRen;
using RALDATOR.UpperView;

namespace CyviRen.Sample13 {
  /// <summary>
  /// サンプル13
  /// </summary>
  public class Sample13Controller : SceneControllerBase {
    [SerializeField] private Button _backButton;
    [SerializeField] private Button _playLevelUpButton;
    [SerializeField] private Button _skipLevelUpButton;
    
    [SerializeField] private CharaLevelUpView[] _levelUpViews;
    [SerializeField, TextArea(3, 50)] private string _charaDataJson;

    private CharaData[] _charaDataArray;
    private Coroutine _levelUpCoroutine;

    private void Awake() {
      _backButton.onClick.AddListener(() => {
        SceneTransitionManager.GotoScene(SceneType.SampleTop);
      });
      _playLevelUpButton.onClick.AddListener(() => {
        // Stops any earlier run first, so that two coroutines never drive the views at the same
        // time.
        if (_levelUpCoroutine != null) {
          StopCoroutine(_levelUpCoroutine);
        }
        _levelUpCoroutine = StartCoroutine(LevelUpAnimationCoroutine());
        _playLevelUpButton.interactable = false;
        _skipLevelUpButton.interactable = true;
      });
      _skipLevelUpButton.onClick.AddListener(() => {
        if (_levelUpCoroutine != null) {
          StopCoroutine(_levelUpCoroutine);
        }
        foreach (var view in _levelUpViews) {
          view.ShowResult();
        }
        _playLevelUpButton.interactable = true;
        _skipLevelUpButton.interactable = false;
      });
    }

    /// <summary>
    /// シーンに入った際に一度だけ呼び出される処理
    /// </summary>
    public override IEnumerator OnEnterScene() {
      _playLevelUpButton.interactable = true;
      _skipLevelUpButton.interactable = false;
      _charaDataArray = LitJson.JsonMapper.ToObject<CharaData[]>(_charaDataJson);
      SetCharaData(_charaDataArray);
      yield break;
    }

    /// <summary>
    /// レベルアップアニメーション処理
    /// </summary>
    IEnumerator LevelUpAnimationCoroutine() {
      // Redraws the data before animating, so each run starts from the parsed values rather than
      // from what a previous run or skip left on the views.
      SetCharaData(_charaDataArray);
      foreach (var view in _levelUpViews) {
        // The views animate in order: each view's StartAnimation result is yielded, then there is
        // a 0.3 s pause before the next view.
        yield return view.StartAnimation();
        yield return new WaitForSeconds(0.3f);
      }
      _playLevelUpButton.interactable = true;
      _skipLevelUpButton.interactable = false;
    }

    private void SetCharaData(CharaData[] data) {
      // Only pairs up to the shorter length are set. For example, with 4 views and 3 entries,
      // views 0 to 2 get data and view 3 is left as it was.
      int count = Mathf.Min(_levelUpViews.Length, _charaDataArray.Length);
      for (int i = 0; i < count; i++) {
        _levelUpViews[i].SetData(_charaDataArray[i]);
      }
    }
  }
}
