/*
 * Plays each clip of the attached legacy Animation component once, in enumeration order: Start
 * gathers the clips and plays the first, and Update starts the next whenever playback stops.
 */
using UnityEngine;
using System.Collections.Generic;

public class LogoIdleScript : MonoBehaviour
{
	private List<AnimationClip> m_clips = new List<AnimationClip>();

	private int m_index;
	private int NumClips { get { return m_clips.Count; } }

	private void Start()
	{
        foreach (AnimationState state in animation)
		{
			m_clips.Add(state.clip);
		}
		animation.Play(m_clips[m_index].name);
	}

	private void Update()
	{
		if (!animation.isPlaying && m_index < NumClips - 1)
		{
			++m_index;
			animation.Play(m_clips[m_index].name);
		}
	}

	private void TriggerEvent0()
	{
	}

}
