/*
 * Lights a pip by enabling exactly one of its on or off sprites.
 */
using UnityEngine;

public class c4_reload_pip : MonoBehaviour {

	[SerializeField]
	private SpriteRenderer m_off;

	[SerializeField]
	private SpriteRenderer m_on;
	
	public bool On
	{
		set {
			m_off.enabled = value ? false : true;
			m_on.enabled = value ? true : false;
		}
	} 
}
