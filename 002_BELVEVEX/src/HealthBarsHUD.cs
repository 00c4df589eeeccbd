/*
 * Drives the battle HUD's two health bars and the tank portraits around them from battle state
 * changes. Start caches the battle controller, subscribes to its state event and loads the profile
 * images once. Each state change then sets whether health is shown and refreshes the tank sprites,
 * tune-up badges and the row of challenge enemy icons as needed. Update pushes normalised player
 * and enemy health into the bars every frame while health is shown and damage is on, and hides
 * both bars otherwise. Challenge layouts apply whenever the current battle's ladder type is
 * MultiplayerChallenge.
 */
using System;
using Battle;
using MobileGameServices.DtoModels;
using UnityEngine;
using Elvevik.MGS.MGSClient;

public class HealthBarsHUD : MonoBehaviour {
	[SerializeField]
	private BattleHUDConnector m_HUDConnector;
	[SerializeField]
	private HealthBarUI m_playerHealthBar;
	[SerializeField]
	private HealthBarUI m_enemyHealthBar;
	[SerializeField]
	private UISprite m_playerTankSprite;
	[SerializeField]
	private UISprite m_enemyTankSprite;
	[SerializeField]
	private UISprite m_playerTankSpriteChallenge;
	[SerializeField]
	private UISprite[] m_enemyTankSpriteChallenge;
	[SerializeField]
	private GameObject m_playerFBImageRoot;
	[SerializeField]
	private GameObject m_enemyFBImageRoot;
	[SerializeField]
	private UITexture m_playerFBImage;
	[SerializeField]
	private UITexture m_enemyFBImage;
	[SerializeField]
	private GameObject m_tuneUpStandard;
	[SerializeField]
	private GameObject m_tuneUpChallenge;
	[SerializeField]
	private MultiplayerChallengeSelector m_challengeSelector;
	[SerializeField]
	private ChallengeTutorialData m_challengeTutorialData;
	/// <summary>
	/// Tint for challenge enemy icons whose index is below the current target index, and for every
	/// tinted icon when the refresh is forced off.
	/// </summary>
	[SerializeField]
	private Color m_completedRoundTankColour = Color.gray;

	private BattleGameAB m_game;
	/// <summary>
	/// Set by the state handler and read by Update each frame; it is false during the idle and
	/// lock-on states.
	/// </summary>
	private bool m_showHealth;

	protected float PlayersHealth
	{
		get
		{
			// A missing tank unit reads as zero health, so the bar empties instead of failing.
			return (!(this.m_game.PlayerTankUnit != null)) ? 0f : this.m_game.PlayerTankUnit.Health;
		}
	}

	protected float PlayersMaxHealth
	{
		get
		{
			return (!(this.m_game.PlayerTankUnit != null)) ? 0f : this.m_game.PlayerTankUnit.MaxHealth;
		}
	}

	/// <summary>
	/// Guarded division: a max of zero or a missing unit gives 0, otherwise 30 of 120 gives 0.25.
	/// </summary>
	protected float PlayersHealthNormalised
	{
		get
		{
			if (this.PlayersMaxHealth > 0f)
			{
				return this.PlayersHealth / this.PlayersMaxHealth;
			}
			return 0f;
		}
	}

	protected float EnemyHealth
	{
		get
		{
			return (!(this.m_game.TargetTankUnit != null)) ? 0f : this.m_game.TargetTankUnit.Health;
		}
	}

	protected float EnemyMaxHealth
	{
		get
		{
			return (!(this.m_game.TargetTankUnit != null)) ? 0f : this.m_game.TargetTankUnit.MaxHealth;
		}
	}

	protected float EnemyHealthNormalised
	{
		get
		{
			if (this.EnemyMaxHealth > 0f)
			{
				return this.EnemyHealth / this.EnemyMaxHealth;
			}
			return 0f;
		}
	}

	private void Start()
	{
		this.m_game = this.m_HUDConnector.BattleController;
		this.m_game.OnStateChange += new Action<BattleConstants.BattleState>(this.HandleM_stateOnStateChange);
		// Profile images load only here; later state changes do not refresh them.
		this.RefreshFacebookImages();
	}

	private void OnDestroy()
	{
		this.m_game.OnStateChange -= new Action<BattleConstants.BattleState>(this.HandleM_stateOnStateChange);
	}

	private void HandleM_stateOnStateChange(BattleConstants.BattleState nextState)
	{
		switch (nextState)
		{
		case BattleConstants.BattleState.Idle:
		case BattleConstants.BattleState.PreLock:
		case BattleConstants.BattleState.Locking:
		case BattleConstants.BattleState.LockingResult:
			// Before combat the bars are hidden while portraits, tune-up badges and enemy icons
			// are refreshed for the tanks now active.
			this.m_showHealth = false;
			this.RefreshTankSprites();
			this.RefreshTuneUpStates();
			this.RefreshChallengeEnemySprites(false);
			break;
		case BattleConstants.BattleState.PreCombat:
		case BattleConstants.BattleState.Combat:
		case BattleConstants.BattleState.PlayerDead:
		case BattleConstants.BattleState.TargetDead:
			this.m_showHealth = true;
			break;
		case BattleConstants.BattleState.Victory:
		case BattleConstants.BattleState.Defeat:
			this.m_showHealth = true;
			// At Victory or Defeat every tinted challenge icon takes the completed colour
			// (forceOff), and the portraits are refreshed again.
			this.RefreshTankSprites();
			this.RefreshChallengeEnemySprites(true);
			break;
		case BattleConstants.BattleState.PostGame:
			this.m_showHealth = true;
			break;
		case BattleConstants.BattleState.SetupNextBattle:
			this.m_showHealth = true;
			this.RefreshChallengeEnemySprites(false);
			break;
		}
	}

	private void Update()
	{
		// IsDamageOff hides both bars even in states where health would otherwise be shown.
		if (this.m_showHealth && !this.m_game.IsDamageOff)
		{
			if (this.m_playerHealthBar != null)
			{
				this.m_playerHealthBar.Health = this.PlayersHealthNormalised;
				this.m_playerHealthBar.Show = true;
			}
			if (this.m_enemyHealthBar != null)
			{
				this.m_enemyHealthBar.Health = this.EnemyHealthNormalised;
				this.m_enemyHealthBar.Show = true;
			}
		}
		else
		{
			if (this.m_playerHealthBar != null)
			{
				this.m_playerHealthBar.Show = false;
			}
			if (this.m_enemyHealthBar != null)
			{
				this.m_enemyHealthBar.Show = false;
			}
		}
	}

	private void RefreshTankSprites()
	{
		this.m_playerTankSprite.spriteName = this.m_HUDConnector.BattleController.ActivePlayerTank.MetaData.AtlasImageName;
		this.m_enemyTankSprite.spriteName = this.m_HUDConnector.BattleController.ActiveEnemyTank.MetaData.AtlasImageName;
		this.m_playerTankSpriteChallenge.spriteName = this.m_HUDConnector.BattleController.ActivePlayerTank.MetaData.AtlasImageName;
		// Challenge battles show the single player sprite beside the enemy icon row; other battles
		// show the player and enemy sprite pair.
		bool isChallenge = MissionSettings.Instance.CurrentBattleSettings.LadderType == LadderData.LadderMissionType.MultiplayerChallenge;
		this.m_playerTankSprite.enabled = !isChallenge;
		this.m_enemyTankSprite.enabled = !isChallenge;
		this.m_playerTankSpriteChallenge.enabled = isChallenge;
		// MakePixelPerfect resizes each sprite to its new atlas image's native size, so images of
		// different sizes are not stretched.
		this.m_playerTankSprite.MakePixelPerfect();
		this.m_enemyTankSprite.MakePixelPerfect();
		this.m_playerTankSpriteChallenge.MakePixelPerfect();
	}

	private void RefreshChallengeEnemySprites(bool forceOff)
	{
		bool enabled = MissionSettings.Instance.CurrentBattleSettings.LadderType == LadderData.LadderMissionType.MultiplayerChallenge;
		// The enable loop covers every icon in the array, but the tint loop covers only the
		// battle's TotalTargets.
		for (int i = 0; i < this.m_enemyTankSpriteChallenge.Length; i++)
		{
			this.m_enemyTankSpriteChallenge[i].enabled = enabled;
		}
		for (int j = 0; j < this.m_HUDConnector.BattleController.TotalTargets; j++)
		{
			// Icons at or after the current target index stay white unless forced off. With
			// current index 2, icons 0 and 1 take the completed colour and 2 onward stay white.
			this.m_enemyTankSpriteChallenge[j].color = ((MissionSettings.Instance.CurrentTargetIndex <= j && !forceOff) ? Color.white : this.m_completedRoundTankColour);
			this.m_enemyTankSpriteChallenge[j].spriteName = this.m_HUDConnector.BattleController.ActiveBattleSettings.Targets[j].MetaData.AtlasImageName;
			this.m_enemyTankSpriteChallenge[j].MakePixelPerfect();
		}
	}

	private void RefreshFacebookImages()
	{
		if (MissionSettings.Instance.CurrentBattleSettings.LadderType == LadderData.LadderMissionType.MultiplayerChallenge)
		{
			this.m_playerFBImageRoot.SetActive(true);
			this.m_enemyFBImageRoot.SetActive(true);
			// The opponent image comes from the challenged user if one is set. Otherwise it comes
			// from the active challenge participant whose id differs from the local user's, and
			// failing both, from the tutorial data's fixed texture.
			if (MissionSettings.Instance.ChallengedUser != null)
			{
				LimitedUserDTO challengedUser = MissionSettings.Instance.ChallengedUser;
				this.m_challengeSelector.LoadFacebookImageOrDefault(challengedUser.FacebookID, challengedUser.AvatarURL, this.m_enemyFBImage);
			}
			else if (MissionSettings.Instance.ActiveChallenge != null)
			{
				LimitedUserDTO user = MissionSettings.Instance.ActiveChallenge.Participants.Find((ChallengeParticipantDTO p) => p.UserId != MGS.Instance.User.Id).User;
				this.m_challengeSelector.LoadFacebookImageOrDefault(user.FacebookID, user.AvatarURL, this.m_enemyFBImage);
			}
			else
			{
				this.m_enemyFBImage.mainTexture = this.m_challengeTutorialData.EnemyPlayerImage;
			}
			// The local user's own image is loaded in every challenge case.
			this.m_challengeSelector.LoadFacebookImageOrDefault(MGS.Instance.User.FacebookID, MGS.Instance.User.AvatarURL, this.m_playerFBImage);
		}
		else
		{
			this.m_playerFBImageRoot.SetActive(false);
			this.m_enemyFBImageRoot.SetActive(false);
		}
	}

	private void RefreshTuneUpStates()
	{
		PlayerTank playerTank;
		// The active player tank is cast to PlayerTank. Badges show only while its tune-up is
		// active, in the challenge or standard variant.
		if ((playerTank = (this.m_HUDConnector.BattleController.ActivePlayerTank as PlayerTank)).TuneUpIsActive)
		{
			bool isChallenge = MissionSettings.Instance.CurrentBattleSettings.LadderType == LadderData.LadderMissionType.MultiplayerChallenge;
			this.m_tuneUpStandard.SetActive(!isChallenge);
			this.m_tuneUpChallenge.SetActive(isChallenge);
		}
		else
		{
			this.m_tuneUpStandard.SetActive(false);
			this.m_tuneUpChallenge.SetActive(false);
		}
	}
}
