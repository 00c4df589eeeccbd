/*
 * Provides the kill-shot camera framing the player tank and the target tank. Once both tanks are
 * set, each Update picks a view in this order: the fixed override, the tutorial override outside
 * normal battles, then the view chosen by ChooseRandomView. It slows Time.timeScale to that view's
 * value until a countdown runs out, then places the camera along the player-to-target line.
 * GetFrame only returns the frame built by the last Update.
 */
using UnityEngine;


public class KillCamera : CameraFrameProvider
{
    [SerializeField]
    private KillCamView[] m_views;

    [SerializeField]
    private KillCamView m_viewOverride;

    [SerializeField]
    private KillCamView m_tutorialViewOverride;
	
	public AnimationCurve TransitionCurve;
    [SerializeField]
    private float m_slowTimeTimeout = 2f;

    /// <summary>
    /// Starts at 1, so the first slow-motion runs one second unless ResetTimeScaleTimer loads
    /// m_slowTimeTimeout.
    /// </summary>
    private float m_timeScaleTimer = 1f;

    public GameObject PlayerTank
    {
        get { return m_player; }
        set { m_player = value; }
    }

    public GameObject TargetTank
    {
        get { return m_target; }
        set { m_target = value; }
    }

    private GameObject m_player;
    private GameObject m_target;
    private int m_viewIndex;
    private CameraFrame m_frame;
    private BattleGameAB m_game;

    void Awake()
    {
        m_frame = CameraFrame.CreateInstance<CameraFrame>();
        m_game = BattleGameAB.Instance;
    }

    public void ChooseRandomView()
    {
        if (m_views != null && m_views.Length > 0)
        {
            // The integer Random.Range excludes its maximum, so the index is 0 to Length-1; with
            // no views it is left unchanged.
            m_viewIndex = Random.Range(0, m_views.Length);
        }
    }

    public override CameraFrame GetFrame()
    {
        return m_frame;
    }

    public void ResetTimeScaleTimer() { m_timeScaleTimer = m_slowTimeTimeout; }
    // Update is called once per frame
    void Update()
    {
        if (m_player != null && m_target != null)
        {
            KillCamView view = null;

            if (m_viewOverride != null)
            {
                view = m_viewOverride;
            }
            else if (TutorialSystem.Instance != null && !TutorialSystem.Instance.IsNormalBattle && m_tutorialViewOverride != null)
            {
                view = m_tutorialViewOverride;
            }
            else if (m_views != null && m_views.Length > 0 && m_viewIndex < m_views.Length)
            {
                view = m_views[m_viewIndex];
            }

            if (view != null)
            {

                // While the game is stopped the countdown freezes and timeScale is not written.
                if (!m_game.IsStopped)
                {
                    // Scaled delta time is used, so under a view TimeScale of 0.5 a 2-second
                    // timeout lasts about 4 real seconds.
                    m_timeScaleTimer -= Time.deltaTime;
                    if (m_timeScaleTimer <= 0)
                    {
                        Time.timeScale = 1;
                        // Clamped at zero; later frames keep writing timeScale 1 until the timer
                        // is reset.
                        m_timeScaleTimer = 0;
                    }
                    else
                    {
                        Time.timeScale = view.TimeScale;
                    }
                }

                Vector3 PTpos = m_player.transform.position;
                Vector3 targetPos = m_target.transform.position;

                Vector3 dir = targetPos - PTpos;
                // Horizontal perpendicular to the line of fire; for dir along +z it is (-1,0,0),
                // so a positive HorizontalOffset moves the camera toward -x.
                Vector3 side = Vector3.Cross(dir, Vector3.up).normalized;

                switch (view.Type)
                {
                    case KillCamView.ViewType.RearView:
                        {
                            // Rear view sits beyond the target on the far side from the player.
                            Vector3 position = targetPos
                                             + (dir.normalized * view.DistanceFromTarget)
                                             + (Vector3.up * view.VerticalOffset)
                                             + (side * view.HorizontalOffset);

                            // NormTargetDistAlongDirVec is a fraction of the player-to-target
                            // line: 0 looks at the player, 1 at the target, 0.5 at the midpoint.
                            Vector3 lookAtPos = PTpos + (dir * view.NormTargetDistAlongDirVec);
                            Vector3 screenDir = lookAtPos - position;
                            // The view's pitch, yaw and roll are applied after the look rotation,
                            // as an adjustment in the camera's own frame.
                            Quaternion rot = Quaternion.LookRotation(screenDir) * Quaternion.Euler(view.Pitch, view.Yaw, view.Roll);
                            m_frame.Set(position, rot, view.FOV, 10f);
                        }

                        break;
                    case KillCamView.ViewType.FrontView:
                        {
                            // Front view sits on the player's side of the target and always looks
                            // straight at the target before the angle adjustment.
                            Vector3 position = targetPos
                                               - (dir.normalized * view.DistanceFromTarget)
                                               + (Vector3.up * view.VerticalOffset)
                                               + (side * view.HorizontalOffset);

                            Vector3 screenDir = targetPos - position;
                            Quaternion rot = Quaternion.LookRotation(screenDir) * Quaternion.Euler(view.Pitch, view.Yaw, view.Roll);

                            m_frame.Set(position, rot, view.FOV, 10f);
                        }
                        break;
                }
            }
        }
    }
}
