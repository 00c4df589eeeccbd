/*
 * Loads the MechanicsMenu scene as soon as this component starts.
 */
using UnityEngine;

public class MechanicsLoader : MonoBehaviour
{
	private void Start()
	{
		Application.LoadLevel("MechanicsMenu");
	}
}
