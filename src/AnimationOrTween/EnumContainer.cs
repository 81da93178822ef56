using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// Each comment gives the event and the Play argument it triggers.
	/// </summary>
	public enum Trigger
	{
		OnClick,					// OnClick -> Play(true)
		OnHover,					// OnHover(isOver == true) -> Play(true), OnHover(isOver == false) -> Play (false)
		OnPress,					// OnPress(isDown == true) -> Play(true), OnPress(isDown == false) -> Play (false)
		OnHoverTrue,				// OnHover(isOver == true) -> Play(true)
		OnHoverFalse,				// OnHover(isOver == false) -> Play (false)
		OnPressTrue,				// OnPress(isDown == true) -> Play(true)
		OnPressFalse,				// OnPress(isDown == false) -> Play (false)
		OnActivate,				// OnActivate(yes or no) -> Play(true or false)
		OnActivateTrue,			// OnActivate(yes) -> Play(true)
		OnActivateFalse,			// OnActivate(no) -> Play(false)
		OnDoubleClick,				// OnDoubleClick -> Play(true)
		OnSelect,					// OnSelected(yes or no) -> Play(true or false)
		OnSelectTrue,				// OnSelected(yes) -> Play(true)
		OnSelectFalse,				// OnSelected(no) -> Play(false)
	}

	/// <summary>
	/// Tween direction. You can play it forwards, in reverse, or toggle based on which direction it's already playing.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// The sign gives the play direction: negative is reverse, positive is forward, and zero
		/// toggles.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	/// <summary>
	/// Check to see if the tweened object is enabled.
	/// </summary>

	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay = 1,
		IgnoreDisabledState = 2,
	}

	/// <summary>
	/// What to do with the tweened object after the tween finishes?
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// The sign matches Direction: -1 disables after a reverse play and 1 after a forward play.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}
