/*
 * Gives TutorialSystem empty overridable hooks for tutorial and stage changes.
 */
using UnityEngine;

public class TutorialUIPositionClamper : UIPositionClamper 
{
    public virtual void SetTutorialState(TutorialSystem.State state)
    {

    }
	public virtual void SetTutorial(int tutorial)
	{
		
	}
}
