/*
 * A Button whose color-tint transition is applied to every Graphic under targetGraphic rather than
 * to the target alone. DoStateTransition picks the state's color from colors and passes it, times
 * colorMultiplier, to ColorTween, which cross-fades each cached graphic.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.UI
{
	public class MultiImageButton : Button
	{
		private Graphic[] m_graphics;

		protected Graphic[] Graphics
		{
			get
			{
				if (m_graphics == null)
				{
					// Collected on first access and cached, so graphics added under the target
					// later are not tinted.
					m_graphics = targetGraphic.transform.GetComponentsInChildren<Graphic>();
				}
				return m_graphics;
			}
		}


		protected override void DoStateTransition(SelectionState state, bool instant)
		{
			var targetColor = Color.black;
			switch (state)
			{
				case SelectionState.Normal:
					targetColor = colors.normalColor;
					break;
				case SelectionState.Highlighted:
					targetColor = colors.highlightedColor;
					break;
				case SelectionState.Pressed:
					targetColor = colors.pressedColor;
					break;
				case SelectionState.Disabled:
					targetColor = colors.disabledColor;
					break;
				default:
					break;
			}

			// Inactive objects skip the transition entirely.
			if (gameObject.activeInHierarchy)
			{
				switch (transition)
				{
					case Transition.ColorTint:
						ColorTween(targetColor * colors.colorMultiplier, instant);
						break;

					// これらは使われていないはずなので一旦例外を返す
					// そもそもDoStateTransitionが来ないかもしれない
					case Transition.None:
					case Transition.SpriteSwap:
					case Transition.Animation:
					default:
						// Only ColorTint is handled; any other transition throws while active.
						throw new System.NotSupportedException();
				}

			}
		}

		private void ColorTween(Color targetColor, bool instant)
		{
			// This return comes before Graphics, which reads targetGraphic.transform.
			if (targetGraphic == null)
			{
				return;
			}

            foreach (var graphic in this.Graphics)
            {
				// Instant changes use zero duration; the fade ignores time scale and includes
				// alpha.
				graphic.CrossFadeColor(targetColor, instant ? 0 : colors.fadeDuration, true, true);
			}
		}
	}
}
