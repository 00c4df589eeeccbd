/*
 * Displays one leaderboard row. Assigning Record fills the rank, name and score text. Setup lines
 * the columns up with header transforms along x, and UpdateEntryState picks the colours and
 * background for a normal, friend or own row. IsVisible drives the avatar: becoming visible
 * requests the user's image, or uses the default when the record has no user, and becoming hidden
 * releases it and restores the default. IsVisible and OnDestroy both read the User of the last
 * assigned record.
 */
using UnityEngine;
using MobileGameServices.DtoModels;

public class LeaderboardEntry : MonoBehaviour
{
    public enum EntryState
    {
        Normal,
        Friend,
        Me,
    }

    [SerializeField] private UILabel m_playerRank;
    [SerializeField] private UILabel m_playerName;
    [SerializeField] private UILabel m_playerScore;
    [SerializeField] private UILabel m_positionChange;
    [SerializeField] private UITexture m_facebookImage;
    [SerializeField] private GameObject m_positionIncreasedRoot;
    [SerializeField] private GameObject m_positionDecreasedRoot;
    [SerializeField] private GameObject m_positionNoChangeRoot;
    [SerializeField] private GameObject m_evenBackground;
    [SerializeField] private GameObject m_oddBackground;
    [SerializeField] private GameObject m_meBackground;
    [SerializeField] private Transform m_rankTransform;
    [SerializeField] private Transform m_playerNameTransform;
    [SerializeField] private Transform m_pointsTransform;

    [SerializeField] private Color m_normalColour = Color.white;
    [SerializeField] private Color m_friendColour = Color.blue;
    [SerializeField] private Color m_meColour = Color.yellow;

    /// <summary>
    /// The image logic uses this record's User to decide whose avatar to request or release.
    /// </summary>
    private LeaderboardRecord m_relatedRecord;

    /// <summary>
    /// Filled on the first CachedTransform read so later reads skip the transform lookup.
    /// </summary>
    private Transform m_cachedTransform;

    /// <summary>
    /// Starts false, so the first IsVisible = true requests the image, while a first IsVisible =
    /// false does nothing.
    /// </summary>
    private bool m_isVisible;

    #region Properties

    public LeaderboardRecord Record
    {
        // Write-only: the value is kept in m_relatedRecord by UpdateEntry rather than read back.
        set { UpdateEntry(value); }
    }

    public Transform CachedTransform
    {
        get
        {
            if (m_cachedTransform == null)
            {
                m_cachedTransform = transform;
            }

            return m_cachedTransform;
        }
    }

    public bool IsVisible
    {
        set
        {
            // Only a change acts, so setting the same value twice does not request or release the
            // image a second time, which keeps requests and releases paired.
            if (m_isVisible != value)
            {
                m_isVisible = value;

                // Request image
                if (m_isVisible)
                {
                    // Check if this entry belongs to a user
                    if (m_relatedRecord.User != null)
                    {
                        // Load and set in widget
                        FacebookImageCacher.RequestImage(m_relatedRecord.User.FacebookID, m_relatedRecord.User.AvatarURL, (fbid, texture) =>
                          {
                              // The null check skips the assignment if the widget reference is
                              // gone by the time the callback runs.
                              if (m_facebookImage != null)
                                  m_facebookImage.mainTexture = texture;
                          });
                    }
                    else
                    {
                        // Set player default image atlas file
                        m_facebookImage.mainTexture = MonoSingleton<FacebookImageCacher>.Instance.DefaultFBImage;
                    }
                }
                // Release Image
                else
                {
                    // Release the FBImage related to the user
                    if (m_relatedRecord.User != null)
                    {
                        // The handler is attached before ReleaseImage so that a release notice for
                        // this id can reach FacebookImageReleased, which detaches it when the id
                        // matches.
                        FacebookImageCacher.ImageReleased_Event += FacebookImageReleased;

                        // Release image
                        FacebookImageCacher.ReleaseImage(m_relatedRecord.User.FacebookID);
                    }

                    // Reset to default
                    m_facebookImage.mainTexture = MonoSingleton<FacebookImageCacher>.Instance.DefaultFBImage;
                }
            }
        }
    }

    /// <summary>
    /// Detaches only when the released id is this row's user and the widget still exists; notices
    /// for other ids leave the handler attached, and OnDestroy removes it in any case.
    /// </summary>
    void FacebookImageReleased(string fbid)
    {
        // Check the related and current fbid
        if (m_relatedRecord.User != null && fbid == m_relatedRecord.User.FacebookID
            && m_facebookImage != null)
        {
            // Remove the receiver
            FacebookImageCacher.ImageReleased_Event -= FacebookImageReleased;
        }
    }

    #endregion

    #region Popular Unity Method

    /// <summary>
    /// Releases the avatar only while the row is shown, since hiding it released it already, and
    /// always drops the event handler so the cacher holds no reference to a destroyed row.
    /// </summary>
    void OnDestroy()
    {
        if (m_relatedRecord.User != null && m_isVisible)
        {
            // Clear memory
            FacebookImageCacher.ReleaseImage(m_relatedRecord.User.FacebookID);
        }

        FacebookImageCacher.ImageReleased_Event -= FacebookImageReleased;
    }

    #endregion

    #region Private Method

    private void UpdateEntry(LeaderboardRecord record)
    {
        // Stored first so that later visibility changes use this record's user.
        m_relatedRecord = record;

        m_playerRank.text = record.Entry.Rank.ToString();
        // Records without a user show an empty name.
        m_playerName.text = record.User != null ? record.User.DisplayName : string.Empty;
        m_playerScore.text = record.Entry.Value.ToString();
    }

    #endregion

    #region Public Method

    /// <summary>
    /// Copies only the x of each given transform and keeps this row's own y and z, so the three
    /// columns sit under the header positions.
    /// </summary>
    public void Setup(Transform rankTransform, Transform nameTransform, Transform pointsTransform)
    {
        Vector3 pos = m_rankTransform.localPosition;
        pos.x = rankTransform.localPosition.x;
        m_rankTransform.localPosition = pos;

        pos = m_playerNameTransform.localPosition;
        pos.x = nameTransform.localPosition.x;
        m_playerNameTransform.localPosition = pos;

        pos = m_pointsTransform.localPosition;
        pos.x = pointsTransform.localPosition.x;
        m_pointsTransform.localPosition = pos;
    }

    /// <summary>
    /// entryIndex matters only for non-Me rows, whose backgrounds alternate. For example, index 3
    /// gives 3 % 2 = 1, which shows the odd background, while index 4 shows the even one.
    /// </summary>
    public void UpdateEntryState(EntryState state, int entryIndex)
    {
        switch (state)
        {
            case EntryState.Normal:
                {
                    m_playerRank.color = m_normalColour;
                    m_playerName.color = m_normalColour;

                    m_positionIncreasedRoot.SetActive(false);
                    m_positionDecreasedRoot.SetActive(false);
                    m_positionNoChangeRoot.SetActive(false);
                    m_positionChange.enabled = false;
                }
                break;
            case EntryState.Friend:
                {
                    m_playerRank.color = m_friendColour;
                    m_playerName.color = m_friendColour;
                    m_playerScore.color = m_friendColour;

                    m_positionIncreasedRoot.SetActive(false);
                    m_positionDecreasedRoot.SetActive(false);
                    m_positionNoChangeRoot.SetActive(false);
                    m_positionChange.enabled = false;
                }
                break;
            case EntryState.Me:
                {
                    m_playerRank.color = m_meColour;
                    m_playerName.color = m_meColour;
                    m_playerScore.color = m_meColour;

                    m_oddBackground.SetActive(false);
                    m_evenBackground.SetActive(false);
                    m_meBackground.SetActive(true);

                    m_positionIncreasedRoot.SetActive(false);
                    m_positionDecreasedRoot.SetActive(false);
                    m_positionNoChangeRoot.SetActive(false);
                    m_positionChange.enabled = false;
                }
                break;
        }

        // Me already chose its own background in the switch, so the alternating backgrounds are
        // applied only to the other states.
        if (state != EntryState.Me)
        {
            m_evenBackground.SetActive((entryIndex % 2) == 0);
            m_oddBackground.SetActive(!((entryIndex % 2) == 0));
            m_meBackground.SetActive(false);
        }
    }

    #endregion
}
