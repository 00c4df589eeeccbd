/*
 * Empty component that TutorialSystem prompts reference as their owner.
 */
using UnityEngine;

public class TutorialUIPrompt : MonoBehaviour 
{
}
