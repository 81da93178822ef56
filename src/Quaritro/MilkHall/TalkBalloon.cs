/*
 * Animates one speech balloon through its CanvasGroup. It starts invisible and nearly zero-sized;
 * Show pops it in with a fade and an overshooting scale, and Hide fades and shrinks it over 0.2
 * seconds.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.MilkHall
{
    public class TalkBalloon : MonoBehaviour
    {
        [SerializeField] private CanvasGroup _rootGroup;
        [SerializeField] private Text _text;

        private void Awake()
        {
            // Runs when the balloon is instantiated, so a new balloon stays hidden until Show.
            InitView();
        }

        private void InitView()
        {
            _rootGroup.alpha = 0f;
            _rootGroup.transform.localScale = new Vector3(0.01f, 0.01f, 1);
        }

        public void Show()
        {
            // Resets to the hidden state first, so Show always animates from the same start, even
            // on a balloon that is already showing.
            InitView();
            _rootGroup.DOFade(1f, 0.2f);
            _rootGroup.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
        }

        public void Hide()
        {
            _rootGroup.DOFade(0f, 0.2f);
            _rootGroup.transform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.OutQuad);
        }

        public void SetMessage(string message)
        {
            _text.text = message;
        }
    }
}
