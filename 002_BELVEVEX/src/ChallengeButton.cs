/*
 * Shows one challenge row: the opponent's name and avatar, one of four state widgets, and a win or
 * loss marker. The Challenge setter picks the opponent as the first participant whose user id
 * differs from the local MGS user, then switches widgets by state. The TutorialData setter fills
 * the name and image directly and leaves no challenge or opponent. IsVisible requests the avatar
 * from FacebookImageCacher when turned on and releases it when turned off, listening for the
 * release event to put the default image back. OnDestroy unsubscribes and releases any image still
 * held, and ChallengePressed hands this button to the listener.
 */
using UnityEngine;
using System;
using Elvevik.MGS.MGSClient;
using DtoModels = MobileGameServices.DtoModels;
using MobileGameServices.DtoModels;

public class ChallengeButton : MonoBehaviour
{
	#region Exposed To Editor
	[SerializeField]
	private UILabel m_username = default(UILabel);

	[SerializeField]
	private UITexture m_facebookImage = default(UITexture);

	[SerializeField]
	private GameObject m_myTurnState = default(GameObject);

	[SerializeField]
	private GameObject m_opponentTurnState = default(GameObject);

	[SerializeField]
	private GameObject m_completeState = default(GameObject);

	[SerializeField]
	private GameObject m_resultsAcknowledgedState = default(GameObject);

	[SerializeField]
	private GameObject m_wonOutcome = default(GameObject);

	[SerializeField]
	private GameObject m_lossOutcome = default(GameObject);
	#endregion

	/// <summary>
	/// Stays null on the tutorial path, where only TutorialData is assigned.
	/// </summary>
	private ChallengeDTO m_challenge;
	private ChallengeParticipantDTO m_opponent;
	private Transform m_cachedTransform;

	/// <summary>
	/// Chooses the widget set in UpdateButtonState, and ChallengeMode reads it through
	/// ChallengeState to route presses.
	/// </summary>
	private ChallengeDTO.ParticipantState m_challengeState;

	/// <summary>
	/// True between an image request and its release, so OnDestroy knows whether a release is still
	/// owed.
	/// </summary>
	private bool m_isVisible = false;

	public Action<ChallengeButton> ChallengePressed;

	public ChallengeTutorialData TutorialData
	{
		set
		{
			// UpdateButtonState is not called, so the widgets stay as the prefab has them, and
			// m_opponent stays null, which makes IsVisible ignore every assignment.
			m_challengeState = MobileGameServices.DtoModels.ChallengeDTO.ParticipantState.WaitingForTurn;
			m_username.text = value.EnemyPlayerName;
			m_facebookImage.mainTexture = value.EnemyPlayerImage;
		}
	}

	public ChallengeDTO Challenge
	{
		get
		{
			return m_challenge;
		}
		set
		{
			// A null value is ignored and the previous challenge stays.
			if (value != null)
			{
				m_challenge = value;

				m_challengeState = m_challenge.CurrentState;

				m_opponent = m_challenge.Participants.Find(p => p.User.Id != MGS.Instance.User.Id);
				m_username.text = m_opponent.User.DisplayName;

				UpdateButtonState();
			}
		}
	}

	public DtoModels.ChallengeDTO.ParticipantState ChallengeState
	{
		get
		{
			return m_challengeState;
		}
	}

	public Transform CachedTransform
	{
		get
		{
			return this.m_cachedTransform;
		}
	}

	public bool IsVisible
	{
		set
		{
			// Acts only on a change, so the per-frame assignments from ChallengeMode do not repeat
			// requests or releases.
			if (m_opponent != null && m_isVisible != value)
			{
				m_isVisible = value;

				if (m_isVisible)
				{
					FacebookImageCacher.RequestImage(m_opponent.User.FacebookID, m_opponent.User.AvatarURL, (fbid, texture) =>
					{
						// The callback can arrive after the button's objects are destroyed;
						// Unity's null check on the texture skips that case.
						if (m_facebookImage != null)
						{
							m_facebookImage.mainTexture = texture;
						}
					});
				}
				else
				{
					// Subscribing before the release means the notification is caught even if the
					// cacher raises it during ReleaseImage.
					FacebookImageCacher.ImageReleased_Event += FacebookImageReleased;
					FacebookImageCacher.ReleaseImage(m_opponent.User.FacebookID);
				}
			}
		}
	}

	private void FacebookImageReleased(string fbid)
	{
		// The event is static and shared by every button, so only the id of this button's opponent
		// counts, and the handler removes itself after its first match.
		if (fbid == m_opponent.User.FacebookID)
		{
			FacebookImageCacher.ImageReleased_Event -= FacebookImageReleased;
			if (m_facebookImage != null)
			{
				m_facebookImage.mainTexture = FacebookImageCacher.Instance.DefaultFBImage;
			}
		}
	}

	private void Awake()
	{
		m_cachedTransform = transform;
	}

	private void OnDestroy()
	{
		FacebookImageCacher.ImageReleased_Event -= FacebookImageReleased;

		if (m_opponent != null && m_isVisible)
		{
			FacebookImageCacher.ReleaseImage(m_opponent.User.FacebookID);
		}
	}

	private void UpdateButtonState()
	{
		// Any other state leaves the widgets as they were.
		switch (m_challengeState)
		{
			// WaitingForTurn means the local player must respond, so the "my turn" widget is
			// shown; WaitingForOponents shows the waiting state.
			case ChallengeDTO.ParticipantState.WaitingForTurn:
				m_myTurnState.SetActive(true);
				m_opponentTurnState.SetActive(false);
				m_completeState.SetActive(false);
				m_resultsAcknowledgedState.SetActive(false);
				break;
			case ChallengeDTO.ParticipantState.WaitingForOponents:
				m_myTurnState.SetActive(false);
				m_opponentTurnState.SetActive(true);
				m_completeState.SetActive(false);
				m_resultsAcknowledgedState.SetActive(false);
				break;
			case ChallengeDTO.ParticipantState.Finished:
				m_myTurnState.SetActive(false);
				m_opponentTurnState.SetActive(false);
				m_completeState.SetActive(true);
				m_resultsAcknowledgedState.SetActive(false);
				break;
			case ChallengeDTO.ParticipantState.ResultsAcknowledged:
				m_myTurnState.SetActive(false);
				m_opponentTurnState.SetActive(false);
				m_completeState.SetActive(false);
				m_resultsAcknowledgedState.SetActive(true);
				UpdateVictoryState();
				break;
		}
	}

	private void UpdateVictoryState()
	{
		bool localWon = m_challenge.ResultState == ChallengeResultDTO.ChallengeResult.Win;
		Debug.Log("UpdateVictoryState localWon:" + localWon);
		// On a forfeit the Win check is overridden: the local player wins when the opponent took
		// no turns. For example, an opponent with Turns null or empty gives a win, and one turn
		// gives a loss.
		if (m_challenge.ResultState == ChallengeResultDTO.ChallengeResult.Forfit)
		{
			localWon = m_opponent.Turns == null || (m_opponent.Turns != null && m_opponent.Turns.Count == 0);
		}
		m_wonOutcome.SetActive(localWon);
		m_lossOutcome.SetActive(!localWon);
	}

	private void OnChallengePressed(GameObject go)
	{
		if (ChallengePressed != null)
		{
			ChallengePressed(this);
		}
	}

}
