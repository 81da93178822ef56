/*
 * Runs the hall screen's header bar: the title follows the current phase, and the back button and
 * the device back key share GoBack. While a deck is being edited, going back closes member
 * selection; otherwise it leaves for Home.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.MilkHall
{
  public class NavigationController : MonoBehaviour, RALDATOR.UI.IBackKeyHandler
  {
    public enum Phase
    {
      Top,
      EditDeck,
    }

    /// <summary>
    /// Starts at Top, the first enum value, so before any SetPhase call, going back leads Home.
    /// </summary>
    Phase _phase;

    [SerializeField] Button _backButton;
    [SerializeField] Button _helpButton;
    [SerializeField] Text _titleText;
    [SerializeField] MilkHallTutorialScenario _tutorialScenario;

    void Awake()
    {
      _backButton.onClick.AddListener(() => GoBack());
      _helpButton.onClick.AddListener(() => _tutorialScenario.ShowTutorialPopup());
    }

    void GoBack()
    {
      if (_phase == Phase.EditDeck) {
        var selectMemberView = FindObjectOfType<SelectMemberView>();
        // The phase returns to Top only when a SelectMemberView is found and hidden.
        if (selectMemberView != null) {
          selectMemberView.Hide();
          SetPhase(Phase.Top);
        }
      } else {
        RALDATOR.UpperView.SceneTransitionManager.GotoScene(RALDATOR.UpperView.SceneType.Home, null, RALDATOR.UpperView.TransitionType.FadeBlack);
      }
    }

    public void SetPhase(Phase phase)
    {
      _phase = phase;
      switch (_phase) {
      case Phase.Top:
        _titleText.text = "ミルクホール"; break;
      case Phase.EditDeck:
        _titleText.text = "呼び込み"; break;
      }
    }

    public void OnClickBackKey()
    {
      GoBack();
    }
  }
}
