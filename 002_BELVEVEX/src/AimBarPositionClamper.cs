using UnityEngine;

public class AimBarPositionClamper : TutorialUIPositionClamper 
{
    private int c_firstTutorial = 0;

    [SerializeField]
    private TutorialPanel m_panel;

    [SerializeField]
    private float m_normalVerticalLimit = 300;

    private int m_tutorial;

    void Start()
    {
        SmoothMovement = true;
    }

    /// <summary>
    /// Only during the first tutorial, the limit holds while the panel is collapsing or sits
    /// expanded. While expanding, or once fully collapsed, it is lifted so the bar moves without
    /// popping.
    /// </summary>
    public override void DoUpdate()
    {
        // @note: This make it so that the aim bar doesn't pop into place on the first tutorial.

        if( m_panel != null && m_tutorial == c_firstTutorial )
        {
            if( m_panel.Expanded && m_panel.Animating )
            {
                EnforceLimit = false;
            }
            else if( !m_panel.Expanded && !m_panel.Animating )
            {
                EnforceLimit = false;
            }
            else
            {
                EnforceLimit = true;
            }
        }
    }

    public override void SetTutorialState( TutorialSystem.State state )
    {

    }

    // @note: The second part kicks in after the first tutorial, sort of hacky.
    public override void SetTutorial( int tutorial )
    {
        m_tutorial = tutorial;

        // From the second tutorial on, the bar has a fixed vertical limit of m_normalVerticalLimit
        // and is no longer tied to another element.
        if( m_tutorial != c_firstTutorial )
        {
            RelativeTo = null;
            EnforceLimit = true;
            LimitOffset = new Vector3( 0, m_normalVerticalLimit, 0 );
        }
    }
}
