/*
 * Applies one tint colour to a list of UI sprites, in edit mode too; UpdateColors remembers the
 * last tint it applied and repaints when the tint differs or nothing has been painted yet.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class TintScript : MonoBehaviour
{
	
	[SerializeField]
	private List<UISprite> m_sprites;

	[SerializeField]
	private Color m_tint = Color.white;
	private Color m_lastTint = Color.white;
	
	private bool m_updated = false;
	
	// Use this for initialization
	void Awake ()
	{
		UpdateColors();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	private void UpdateColors()
	{
		if(m_sprites != null)
		{
			if(m_lastTint != m_tint)
			{
				m_updated = false;
			}

			if(!m_updated)
			{
				foreach(UISprite spr in m_sprites)
				{
					spr.color = m_tint;
				}
				m_lastTint = m_tint;
				m_updated = true;
			}
		}
	}
}
