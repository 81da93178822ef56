/*
 * Character menu scene offering deck editing, training board, limit break, evolve, card list,
 * discard and level-up. On entry, is_display_evolve picks one of two button layouts: the newer one
 * with an Evolve button, or the older one without. Only the visible layout gets navigation
 * listeners, and back always goes Home. If the card-tree tutorial is pending, appearing starts a
 * coroutine that focuses the training board button of the active layout. Disappearing hides the
 * tutorial visuals, and exiting ends and destroys the tutorial. Each of these three steps
 * re-checks the tutorial condition on its own.
 */
using System.Collections;
using System.Linq;
using Quaritro.Model;
using Quaritro.Tutorial;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;
using RALDATOR.UI;
using RALDATOR;
using DG.Tweening;
using Quaritro.Chara;
using Quaritro.Card;
using Text = UnityEngine.UI.Text;
using System.Collections.Generic;
using Quaritro.Common;

namespace Quaritro.CharaMenu {
  public class CharaMenuController : SceneControllerBase {

    [Header("Buttons")]
    [SerializeField] GameObject _root;
    [SerializeField] Button DeckEditButton;
    [SerializeField] Button TrainingBoardButton;
    [SerializeField] Button LimitBreakButton;
    [SerializeField] Button EvolveButton;
    [SerializeField] Button CardListButton;
    [SerializeField] Button pbDiscard;
    [SerializeField] Button pbLevelUp;

    [Header("ButtonsOld")]
    [SerializeField] GameObject _rootOld;
    [SerializeField] Button _DeckEditButton;
    [SerializeField] Button _TrainingBoardButton;
    [SerializeField] Button _LimitBreakButton;
    [SerializeField] Button _CardListButton;
    [SerializeField] Button _pbDiscard;
    [SerializeField] Button _pbLevelUp;

    /// <summary>
    /// Reference to the running tutorial coroutine started in OnAppearScene.
    /// </summary>
    private IEnumerator _cardTutorial;
    /// <summary>
    /// Captured on entry and read again by the tutorial to pick which layout's button to highlight.
    /// </summary>
    bool _isEnableEvolve;

    public override IEnumerator OnEnterScene() {
      yield return base.OnEnterScene();
      
      _isEnableEvolve = ContentsDataManager.Instance.UserData.is_display_evolve;
      _root.SetActive(_isEnableEvolve);
      _rootOld.SetActive(!_isEnableEvolve);

      // 戻るタップ
      NavigationController.Instance.SetBackButtonCallback(() => {
        SceneTransitionManager.GotoScene(SceneType.Home, null, TransitionType.BgChange);
      });

      if (_isEnableEvolve) {
        // デッキ編成タップ
        DeckEditButton.onClick.AddListener(()=>{
          SceneTransitionManager.GotoScene(SceneType.DeckMenu);
        });
        
        // 予備知識盤面編集タップ
        TrainingBoardButton.onClick.AddListener(()=> {
          SceneTransitionManager.GotoScene(SceneType.TreeCardList);
        });
        
        // カード限界突破リストタップ
        LimitBreakButton.onClick.AddListener(()=> {
          SceneTransitionManager.GotoScene(SceneType.AwakeCardList);   
        });
        
        // カード進化リストタップ
        EvolveButton.onClick.AddListener(()=>{
          SceneTransitionManager.GotoScene(SceneType.EvolveCardList);
        });

        // カード一覧ボタン押下
        CardListButton.onClick.AddListener(()=>{
          SceneTransitionManager.GotoScene(SceneType.CardList);
        });

        //カード強化売却
        pbDiscard.onClick.AddListener(() => {
          SceneTransitionManager.GotoScene(SceneType.CardDiscard);
        });
        
        pbLevelUp.onClick.AddSingleListener(()=> {
          SceneTransitionManager.GotoScene(SceneType.LevelUpCardList);
        });
      } else {
        // デッキ編成タップ
        _DeckEditButton.onClick.AddListener(()=>{
          SceneTransitionManager.GotoScene(SceneType.DeckMenu);
        });
        
        // 予備知識盤面編集タップ
        _TrainingBoardButton.onClick.AddListener(()=> {
          SceneTransitionManager.GotoScene(SceneType.TreeCardList);
        });
        
        // カード限界突破リストタップ
        _LimitBreakButton.onClick.AddListener(()=> {
          SceneTransitionManager.GotoScene(SceneType.AwakeCardList);   
        });
        
        // カード一覧ボタン押下
        _CardListButton.onClick.AddListener(()=>{
          SceneTransitionManager.GotoScene(SceneType.CardList);
        });

        //カード強化売却
        _pbDiscard.onClick.AddListener(() => {
          SceneTransitionManager.GotoScene(SceneType.CardDiscard);
        });
        
        _pbLevelUp.onClick.AddSingleListener(() => {
          SceneTransitionManager.GotoScene(SceneType.LevelUpCardList);
        });
      }
    }

    public override IEnumerator OnAppearScene() {

      yield return base.OnAppearScene();

      // 【注意】強制進化に戻る場合の事を考えたら最初に開いた時にチュートリアルの処理を判断するようにここでしか置けないです。
      // チュートリアル系
      if(NeedsCardTreeTutorial()) {
        // Started as a separate coroutine, so OnAppearScene finishes without waiting for the tap.
        _cardTutorial = PlayCardTreeTutorial();
        StartCoroutine(_cardTutorial);
      }
    }

    public override IEnumerator OnDisappearScene() {
      if(NeedsCardTreeTutorial()){
        TutorialManager.HideArrow();
        TutorialManager.HideFocusAndOverlay(true);
        TutorialManager.ClearTapEnabledRect();
      }

      yield break;
    }

    public override IEnumerator OnExitScene() {
      if (NeedsCardTreeTutorial()) {
        // The tutorial is ended and awaited before its objects are destroyed.
        yield return TutorialManager.EndTutorialAndWait();
        TutorialManager.DestroyAll();
      }
    }

    public IEnumerator PlayCardTreeTutorial(){
      // Overlayを表示
      TutorialManager.StartTutorial();
      TutorialManager.ShowOverlay();
      // Waits half a second after showing the overlay before measuring the button.
      yield return new WaitForSeconds(0.5f);
      var _switchSceneButton = _isEnableEvolve ? TrainingBoardButton : _TrainingBoardButton;
      Vector2 pos = TransformUtil.GetRelativePositionFromCanvas(_switchSceneButton.transform);
      Vector2 size = _switchSceneButton.GetComponent<RectTransform>().sizeDelta;
      // Pads the focus area. A 200x80 button gives a 254x140 area.
      size.x += 54; size.y += 60;
      // Treats pos as the centre and builds the tap rect from its left and top edges. With pos
      // (100,300) and size 254x140, this gives Rect(-27,370,254,140).
      var rect = new Rect(pos.x - size.x * 0.5f, pos.y + size.y * 0.5f, size.x, size.y);
      TutorialManager.SetTapEnabledRect(rect);
      TutorialManager.ShowFocus(
        pos,
        size,
        TutorialFocusShape.Rectangle,
        false);

      // Places a right-pointing arrow 20 units inside the focus area's left edge and 16 below
      // centre. With the numbers above, that is (-7,284).
      TutorialManager.ShowArrow(pos + new Vector2(-size.x * 0.5f + 20, -16), TutorialArrowDirection.Right);

      // Raised once the focus and tap limits are in place, before waiting for the tap.
      IsReadyTest = true;
      // First() completes after a single click, which ends the tutorial coroutine.
      yield return _switchSceneButton.OnClickAsObservable().First().ToYieldInstruction();
    }

    private bool NeedsCardTreeTutorial(){
      return TutorialUtility.IsTutorialCardTree();
    }
  }
}
