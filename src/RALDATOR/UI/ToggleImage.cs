/*
 * Hides the Toggle's target graphic while the toggle is on and shows it while off, by setting its
 * alpha on Start and on every value change. Under ColorTint the off alpha comes from the normal
 * colour's alpha; under other transitions it is 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RALDATOR.UI
{
    /// <summary>
    /// Imageのアルファ変更回避用
    /// </summary>
    [RequireComponent(typeof(Toggle))]
    public class ToggleImage : MonoBehaviourWithInit
    {
        private Toggle _toggle;

        protected override void Init()
        {
            _toggle = GetComponent<Toggle>();
            _toggle.onValueChanged.AddListener((value) => OnValueChanged(value));
        }

        void Start()
        {
            Repaint();
        }

        void OnValueChanged(bool value)
        {
            Repaint();
        }

        void Repaint()
        {
            if (_toggle.targetGraphic == null)
            {
                return;
            }

            switch (_toggle.transition)
            {
                case Selectable.Transition.ColorTint:
                    _toggle.targetGraphic.SetAlpha(_toggle.isOn ? 0 : _toggle.colors.normalColor.a);
                    break;
                case Selectable.Transition.None:
                default:
                    _toggle.targetGraphic.SetAlpha(_toggle.isOn ? 0 : 1);
                    break;
            }
        }
    }
}
