/*
 * Shows or hides a beginner free-tank deal bar and animates it between compact and expanded
 * banners, only while PersistentGameData.CanRedeemFreeTank holds. The State setter and Update both
 * go through ChangeState. ChangeState toggles the GameObject, FreeTankDealView rendering, the two
 * shine objects and the banner clip, then records the state. ForceState jumps to the finished
 * expanded look without animating. Update keeps the countdown text current and turns the bar off
 * once the deal expires.
 */
using UnityEngine;

public class BeginnerDealBar : MonoBehaviour
{
    public enum BarState { Off, Simple, Extended };

    [SerializeField] private Animation m_rootAnimation = null;
    [SerializeField] private UILabel m_timerLabel = null;
    [SerializeField] private UITexture m_tankTexture = null;

    [SerializeField] private GameObject m_simpleShine = null;
    [SerializeField] private GameObject m_extendedShine = null;

    [SerializeField] private Collider m_barCollider;

    [SerializeField] private string m_simpleBannerAnimation = string.Empty;
    [SerializeField] private string m_extendedBannerAnimation = string.Empty;
    /// <summary>
    /// Starts as Off, the enum's default value, so Awake hides the bar and disables the shared
    /// rendering until a state is set.
    /// </summary>
    private BarState m_barState;

    public BarState State
    {
        get
        {
            return m_barState;
        }
        set
        {
            // A request for any state falls back to Off while the free tank cannot be redeemed.
            if (PersistentGameData.Instance.CanRedeemFreeTank())
            {
                ChangeState(value);
            }
            else
            {
                ChangeState(BarState.Off);
            }
        }
    }

    public bool Enabled
    {
        get
        {
            return m_barCollider.enabled;
        }

        set
        {
            m_barCollider.enabled = value;
        }
    }

    public void ForceState(BarState newState)
    {
        switch (newState)
        {
            // Plays the expanded banner forward, then jumps it to its last frame, so the bar
            // appears fully expanded with no transition; the free-tank deal is not checked on this
            // path.
            case BarState.Extended:
                {
                    gameObject.SetActive(true);

                    PlayAnimation(m_extendedBannerAnimation, 1f, 0f);
                    SkipAnimation(m_extendedBannerAnimation);

                    m_extendedShine.SetActive(true);
                    m_simpleShine.SetActive(false);

                    FreeTankDealView.Instance.RenderingEnabled = true;
                    break;
                }

            default:
                {
                    ChangeState(newState);
                    break;
                }
        }

        // Set again after the switch so the Extended branch, which bypasses ChangeState, also
        // records its state.
        m_barState = newState;
    }

    private void Awake()
    {
        ChangeState(m_barState);
    }

    private void Start()
    {
        // Should always at least be a date string like: 00:00:00 (hh:mm:ss)
        m_timerLabel.text = PersistentGameData.Instance.FreeTankDeal.GetTimeFormattedString();
        FreeTankDealView.Instance.UseSmallTexture();
        m_tankTexture.mainTexture = FreeTankDealView.Instance.FreeTankRender;
    }

    private void Update()
    {
        //should always at least be a date string like: 00:00:00 (hh:mm:ss)
        m_timerLabel.text = PersistentGameData.Instance.FreeTankDeal.GetTimeFormattedString();

        // The state guard keeps ChangeState(Off) from running every frame once the bar is already
        // off.
        if (!PersistentGameData.Instance.CanRedeemFreeTank() && m_barState != BarState.Off)
        {
            ChangeState(BarState.Off);
        }
    }

    private void OnDestroy()
    {
        m_tankTexture.mainTexture = null;
    }

    private void ChangeState(BarState newState)
    {
        switch (newState)
        {
            case BarState.Off:
                {
                    gameObject.SetActive(false);
                    FreeTankDealView.Instance.RenderingEnabled = false;
                    break;
                }

            case BarState.Simple:
                {
                    if (!gameObject.activeSelf)
                    {
                        gameObject.SetActive(true);
                        FreeTankDealView.Instance.RenderingEnabled = true;
                    }

                    // Coming from Extended, the expanded clip plays backward (speed -1) from its
                    // end (normalized time 1), which collapses the banner.
                    if (m_barState == BarState.Extended)
                    {
                        PlayAnimation(m_extendedBannerAnimation, -1f, 1f);
                    }

                    m_simpleShine.SetActive(true);
                    m_extendedShine.SetActive(false);
                    break;
                }

            case BarState.Extended:
                {
                    if (!gameObject.activeSelf)
                    {
                        gameObject.SetActive(true);
                        FreeTankDealView.Instance.RenderingEnabled = true;
                    }

                    if (m_rootAnimation.isPlaying)
                    {
                        m_rootAnimation.Stop(m_simpleBannerAnimation);
                    }

                    PlayAnimation(m_extendedBannerAnimation, 1f, 0f);

                    m_simpleShine.SetActive(false);
                    m_extendedShine.SetActive(true);
                    break;
                }
        }

        m_barState = newState;
    }

    private void SkipAnimation(string animation)
    {
        var anim = m_rootAnimation[animation];
        anim.normalizedTime = 1;
        m_rootAnimation.Play(animation);
    }

    private void PlayAnimation(string animation, float direction = 1f, float normalizedTime = 0f)
    {
        var anim = m_rootAnimation[animation];
        anim.speed = direction;

        // Speed always changes, but the start time is only set when nothing is playing; a running
        // clip reverses from where it is, e.g. a banner halfway through expanding collapses from
        // 0.5.
        if (!m_rootAnimation.isPlaying)
        {
            anim.normalizedTime = normalizedTime;
            m_rootAnimation.Play(animation);
        }
    }

    private void OnBarClicked(GameObject button)
    {
        // The popup is only created if one isn't already queued, so repeated clicks do not stack
        // popups.
        if (!PopupManager.Instance.IsPopupAlreadyQueued("BeginnerDealPopup"))
        {
            PopupManager.Instance.CreatePopUpMessage("BeginnerDealPopup");
        }
    }
}
