/*
 * Launches itself once, in Start, with an impulse along its forward axis.
 */
using UnityEngine;

public class Projectile : MonoBehaviour {
	[SerializeField] float m_power = 50;
	void Start () 
	{
		rigidbody.AddForce(  transform.forward * m_power, ForceMode.Impulse);
	}
	
	void Update () {
	
	}
}
