/*
 * Handles one energy slot's visuals. Awake snapshots each sprite's transform and color-animation
 * values, Hide plays every attached Animation, and Show puts the snapshot back at once. SetVisible
 * acts only on a change, so repeated calls with the same value do not restart animations.
 * HasFinished reports true once none of the animations is playing.
 */
using UnityEngine;
using System.Collections.Generic;

public class SupplyWidget : MonoBehaviour {

    [System.Serializable]
    private class UISupplyWidget 
    {
        [SerializeField]
        private UISprite            m_barSprite;

        [SerializeField]
        private UIWidgetAnimateColor m_widgetColour;

        private Transform           m_spriteTransform;
        private Vector3             m_scale;
        private Vector3             m_position;
        private float               m_fillAmount;
        private float               m_additive;
        private Color               m_colour;

        /// <summary>
        /// Must run before Restore, which uses the cached transform; SupplyWidget calls it in
        /// Awake.
        /// </summary>
        public void Init()
        {
            m_spriteTransform = m_barSprite.transform;
            m_position = m_spriteTransform.localPosition;
            m_scale = m_spriteTransform.localScale;
            m_fillAmount = m_widgetColour.fillAmount;
            m_additive = m_widgetColour.additive;
            m_colour = m_widgetColour.color;
        }

        public void Restore()
        {
            m_spriteTransform.localScale = m_scale;
            m_spriteTransform.localPosition = m_position;
            m_widgetColour.fillAmount = m_fillAmount;
            m_widgetColour.additive = m_additive;
            m_widgetColour.color = m_colour;
        }
    }

    [SerializeField]
    private List<UISupplyWidget> m_widgets;

    [SerializeField]
    private List<Animation>     m_animations;

    public bool HasFinished
    {
        get
        {
            bool isFinished = true;

            for( int i = 0; i < m_animations.Count && isFinished; ++i )
            {
                isFinished &= !m_animations[i].isPlaying;
            }

            return isFinished;
        }
    }

    /// <summary>
    /// Starts true, so a first SetVisible(true) does nothing and a first SetVisible(false) plays
    /// the hide animations.
    /// </summary>
    private bool m_visible = true;

    void Awake()
    {
        for( int i = 0; i < m_widgets.Count; ++i )
        {
            m_widgets[i].Init();
        }
    }

    void OnEnable()
    {
        // A slot hidden before being disabled jumps straight to each animation's end pose and is
        // stopped, so re-enabling shows it hidden without replaying the animation. A visible slot
        // is restored to its snapshot.
        if( m_visible != true )
        {
            for( int i = 0; i < m_animations.Count; ++i )
            {
                foreach( AnimationState anim in m_animations[i] )
                {
                    anim.normalizedTime = 1.0f;
                }

                m_animations[i].Play();
                m_animations[i].Sample();
                m_animations[i].Stop();
            }

        }
        else
        {
            Show();
        }

    }

    public void SetVisible( bool visible )
    {
        if( m_visible != visible )
        {
            m_visible = visible;

            if( visible )
                Show();
            else
                Hide();
        }
    }

    void Hide()
    {
        for( int i = 0; i < m_animations.Count; ++i )
        {
            m_animations[i].Play();
        }
    }

    void Show()
    {
        // Undoes whatever the hide animations changed in scale, position, fill, additive and
        // color.
        for( int i = 0; i < m_widgets.Count; ++i )
        {
            m_widgets[i].Restore();
        }
    }
}
