/*
 * Base for tip widgets: virtual auto-properties hold the settings, and Refresh does nothing until
 * a subclass overrides it.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class TutorialTipWidget : MonoBehaviour
{
	public virtual string Text
	{
		get;
		set;
	}

	public virtual bool LockPointer
	{
		get;
		set;
	}

	public virtual Transform PointAt
	{
		get;
		set;
	}
	
	public virtual float Width
	{
		get;
		set;
	}

	public virtual void Refresh()
	{
	}
}
