using UnityEngine;

/// <summary>
/// Base for reload bars; every method here is an empty hook for subclasses.
/// </summary>
public class ReloadBar : TutorialUIPrompt 
{
	public virtual void Reset()
	{
		// Plain Reset means a reset without the bonus.
		Reset(false);
	}

	public virtual void Reset(bool bonus)
	{
	}

	/// <summary>
	/// Updates the bar.
	/// </summary>
	/// <param name="reloader">Reload state info</param>
	public virtual void UpdateBar(BattleReloadBar reloader)
	{
	}

	/// <summary>
	/// Updates the position.
	/// </summary>
	/// <param name="localPos">Local position is -0.5 to 0.5</param>
	public virtual void UpdatePosition(Vector3 localPos)
	{
	}
}
