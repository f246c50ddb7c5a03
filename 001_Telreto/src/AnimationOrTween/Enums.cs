/*
 * Holds the animation and tween enums for play direction, enable and disable conditions, and the
 * input events that can start playback.
 */
namespace AnimationOrTween
{
	/// <summary>
	/// Direction of animation.
	/// </summary>

	public enum Direction
	{
	        /// <summary>
	        /// Reverse and Forward take -1 and +1, with Toggle at zero between them.
	        /// </summary>
	        Reverse = -1,
	        Toggle = 0,
	        Forward = 1,
	}

	public enum EnableCondition
	{
	        DoNothing = 0,
	        EnableThenPlay = 1,
	}

	public enum DisableCondition
	{
	        /// <summary>
	        /// These signs match Direction, so -1 pairs with reverse, +1 with forward, and 0 means
	        /// no disabling.
	        /// </summary>
	        DisableAfterReverse = -1,
	        DoNotDisable = 0,
	        DisableAfterForward = 1,
	}

	/// <summary>
	/// Event that can trigger the animation.
	/// </summary>
	
	public enum Trigger
	{
	        OnClick,
	        OnHover,
	        OnPress,
	        OnHoverTrue,
	        OnHoverFalse,
	        OnPressTrue,
	        OnPressFalse,
	        OnActivate,
	        OnActivateTrue,
	        OnActivateFalse,
	        OnDoubleClick,
	        OnSelect,
	        OnSelectTrue,
	        OnSelectFalse,
	}
}
