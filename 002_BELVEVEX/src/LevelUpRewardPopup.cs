/*
 * Shows the level-up reward popup, lets the player collect a main reward and a separate share
 * reward, and persists an unclaimed reward in SecurePrefs so it can be shown again later.
 * StoreUnClaimedRewards writes the rewards, level and collected flags, and the static ClaimRewards
 * reads them back into a new popup and then calls RefreshShareButton. RefreshShareButton must run
 * before a share so that the share analytics report the right currency. The RewardCollected and
 * ShareCollected setters grey out their buttons and, once both are true, call
 * ClearUnClaimedRewards, which resets the persisted flag and unpauses the JourneyManager that
 * Awake paused. Update drives the intro: it waits for the level-up animation to start and then
 * end, lights the level pips, and fills the slider.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Elvevik.Social;

public class LevelUpRewardPopup : Popup
{
	private const string DataSeperator = ";";

	/// <summary>
	/// Set the first time UnClaimedRewards is read, so the persisted flag is loaded from
	/// SecurePrefs once and later reads return the cached value.
	/// </summary>
	private static bool m_statusRead;

	private static bool m_unclaimedRewards = false;
	public static bool UnClaimedRewards
	{
		get
		{
			if(!m_statusRead)
			{
				m_statusRead = true;

				m_unclaimedRewards = SecurePrefs.GetInt("unclaimed_rewards", 0) == 0 ? false : true;
			}

			return m_unclaimedRewards;
		}
		set
		{
			// Every set writes through to SecurePrefs: true stores 1 and false stores 0, which
			// matches the non-zero test the getter uses when reading.
			m_unclaimedRewards = value;

			if (value == false)
			{
				SecurePrefs.SetInt("unclaimed_rewards", 0);
			}
			else
			{
				SecurePrefs.SetInt("unclaimed_rewards", 1);
			}
		}
	}
	
	[SerializeField] private UISprite m_insignia;
	[SerializeField] private UILabel m_levelRank;
	[SerializeField] private UILabelLocalised m_levelNameLbl;
	/// <summary>
	/// Pips are lit from the left to show the player's place within the current row of pips; see
	/// UpdatePlayerLevelPips.
	/// </summary>
	[SerializeField] private List<UISprite> m_sliderPlayerLevelPips = new List<UISprite>();
	[SerializeField] private UILabel m_collectMultiplierLbl;
	[SerializeField] private UIButtonDisable m_shareBtnDisable;
	[SerializeField] private UIButtonDisable m_rewardBtnDisable;

	//Rewards tab buttons
	[SerializeField] private UIPanelAlpha m_rewardButton;
	[SerializeField] private UIPanelAlpha m_shareButton;

	[SerializeField] private UISprite m_rewardBtnBackgroundImage;
	[SerializeField] private UISprite m_rewardBtnGoldImage;
	[SerializeField] private UISprite m_rewardBtnGlowImage;
	
	[SerializeField] private UILabel m_rewardLabel;
	[SerializeField] private UILabel m_rewardAmountLabel;

	[SerializeField] private UISprite m_shareBtnBackgroundImage;
	[SerializeField] private UISprite m_shareBtnIconImage;
	[SerializeField] private UISprite m_shareBtnGoldIconImage;
	[SerializeField] private UISprite m_shareBtnCashIconImage;
    [SerializeField] private UISprite m_shareBtnGlowImage;

	[SerializeField] private UILabel m_shareLabel;
	[SerializeField] private UILabel m_shareAmountLbl;
	/// <summary>
	/// Format string for the share text ID: level 7 gives LEVEL_7_SHARE. It is used for the share
	/// call and as the analytics ShareID.
	/// </summary>
	private string m_levelShareTextID = "LEVEL_{0}_SHARE";

	[SerializeField] private Animation m_levelUpAnimation;
	[SerializeField] private UISlider m_levelUpSlider;

	private int m_cashReward;
	private int m_goldReward;

	private int m_shareCashReward;
	private int m_shareGoldReward;
	private int m_playerLevel;

	/// <summary>
	/// Update moves these intro flags forward in order: m_isLevelUpAnimPlaying when the level-up
	/// animation starts, m_doSliderAnim when it stops, and m_sliderAnimDone when the slider reaches
	/// 1.
	/// </summary>
	private bool m_doSliderAnim = false;
	private bool m_sliderAnimDone = false;
	private bool m_isLevelUpAnimPlaying = false;
	
	private bool m_rewardCollected = false;
	/// <summary>
	/// Setting true persists reward_collected and greys out the collect button. Setting false only
	/// changes the field, so it neither writes prefs nor re-enables the button. Once the share is
	/// also collected, the unclaimed-reward record is cleared.
	/// </summary>
	public bool RewardCollected
	{
		get { return m_rewardCollected; }
		set
		{
			m_rewardCollected = value;

			if (m_rewardCollected)
			{
				SecurePrefs.SetInt("reward_collected", 1);
				EnableCollectButton(false);

				if (ShareCollected == true)
				{
					ClearUnClaimedRewards();
				}
			}
		}
	}

	private bool m_shareCollected = false;
	/// <summary>
	/// Mirrors RewardCollected for the share reward: true persists share_collected, greys out the
	/// share button, and clears the unclaimed record if the main reward was already collected.
	/// </summary>
	public bool ShareCollected
	{
		get { return m_shareCollected; }
		set
		{
			m_shareCollected = value;

			if (m_shareCollected)
			{
				SecurePrefs.SetInt("share_collected", 1);
				EnableShareBtn(false);

				if (RewardCollected == true)
				{
					ClearUnClaimedRewards();
				}
			}
		}
	}

	/// <summary>
	/// Every Animation under this object, including inactive ones, is gathered in Awake so that
	/// Open can fast-forward them when the popup is reopened.
	/// </summary>
	private Animation[] m_anims;
	/// <summary>
	/// Time in seconds that every animation state is set to when the popup opens again after its
	/// first opening.
	/// </summary>
	[SerializeField] private float m_animSkipPointForReEntry = 4.0f;
	private bool m_playedAnims = false;

	private void Awake()
	{
		m_anims = GetComponentsInChildren<Animation>(true);

		// Both start false. These assignments only set the fields, because the setters act only on
		// true.
		RewardCollected = false;
		ShareCollected = false;

		// When the popup closes, the persisted unclaimed flag is cleared and the journey unpaused,
		// whether or not both rewards were taken.
		OnClosed += ClearUnClaimedRewards;

		// The journey stays paused while the popup is up; ClearUnClaimedRewards undoes this.
		if (JourneyManager.Instance != null)
		{
			JourneyManager.Instance.Paused = true;
		}
	}

	public int CashReward
	{
		get { return m_cashReward; }
		set { m_cashReward = value; }
	}

	public int GoldReward
	{
		get { return m_goldReward; }
		set
		{
			m_goldReward = value;
			// The gold amount is copied to the collect multiplier label, so the label always
			// matches the value.
			m_collectMultiplierLbl.text = m_goldReward.ToString();
		}
	}

	public int ShareCashReward
	{
		get { return m_shareCashReward; }
		set
		{
			m_shareCashReward = value;
		}
	}

	public int ShareGoldReward
	{
		get { return m_shareGoldReward; }
		set
		{
			m_shareGoldReward = value;
		}
	}

	public int PlayerLevel
	{
		get { return m_playerLevel; }
		set
		{
			// Setting the level refreshes the insignia sprite and its pixel-perfect size, the rank
			// text and the localised level name. It does not touch the pips, which Update sets
			// after the intro animation.
			m_playerLevel = value;

			m_insignia.spriteName = PersistentGameData.Instance.GetLevelInsigniaName(m_playerLevel);
			m_insignia.MakePixelPerfect();
			m_levelRank.text = Localiser.Instance.GetString("id_profile_level", m_playerLevel);

			//Set the name of the level 
			m_levelNameLbl.TextID = PersistentGameData.Instance.GetLevelNameId(m_playerLevel);
		}
	}

	public override void Open()
	{
		// The first Open only records that the animations have played; later opens skip ahead.
		if (m_playedAnims)
		{
			//skip the animation to the half way point so the user can see the pips and icons immediately
			for (int i = 0; i < m_anims.Length; i++)
			{
				foreach (AnimationState state in m_anims[i])
				{
					state.time = m_animSkipPointForReEntry;
				}
			}
		}
		
		m_playedAnims = true;
	}

	private void Update()
	{
		// Runs the intro sequence until the slider is full; after that Update does nothing.
		if (!m_sliderAnimDone)
		{
			if (m_doSliderAnim)
			{
				// The slider fills at 0.45 per second, so a full fill from 0 takes about 2.2
				// seconds. At 60 fps each frame adds about 0.0075.
				float animSpeed = 450.0f * 0.001f * Time.deltaTime;

				// Clamping makes the last step land on exactly 1, which ends the sequence.
				float clampedVal = Mathf.Clamp01(m_levelUpSlider.sliderValue + animSpeed);

				if (clampedVal >= 1.0f)
				{
					m_sliderAnimDone = true;
				}

				m_levelUpSlider.sliderValue = clampedVal;
			}

			//check if anim is complete
			if (m_isLevelUpAnimPlaying == true && !m_doSliderAnim)
			{
				if (m_levelUpAnimation.isPlaying == false)
				{
					m_doSliderAnim = true;
					UpdatePlayerLevelPips(m_playerLevel);
				}
			}
			
			//check if it's the right time to play
			if (m_isLevelUpAnimPlaying == false)
			{
				if (m_levelUpAnimation.isPlaying == true)
				{
					m_isLevelUpAnimPlaying = true;
				}
			}
		}
	}

	#region functions(1)...
	/// <summary>
	/// Closing with this button collects the main reward first if it has not been taken.
	/// </summary>
	private void OnCloseClicked(GameObject button)
	{
		OnCollectClicked(button);
	}
	#endregion

	#region functions(1)...
	private void OnCollectClicked(GameObject button)
	{
		Debug.Log("OnCollectClicked::" + button.name);

		// The first press awards the main reward and closes only if the share reward was already
		// taken, which leaves the share button usable. A later press just closes.
		if (RewardCollected == false)
		{
			RewardCollected = true;

			AwardRewards(m_goldReward, m_cashReward);

			if (ShareCollected == true)
			{
				Close();
			}
		}
		else
		{
			Close();
		}

		// The analytics event below is sent on every press, including presses that only close.
		// Cash is checked first, so when both rewards are positive only cash is reported. When
		// both are zero, the type stays empty and both amounts stay 0.
		string currencyorgrantType = "";

		int amountBeforeGrant = 0;
		int amountOfCurrency = 0;

		if (m_cashReward > 0)
		{
			currencyorgrantType = "3"; // Cash

			// amountBeforeGrant gets the reward amount, and amountOfCurrency gets the balance
			// after AwardRewards. For example, on the first press a 50 cash reward on a 200
			// balance reports 50 and 250.
			amountBeforeGrant = m_cashReward;
			amountOfCurrency = PersistentGameData.Instance.Cash;
		}
		else if (m_goldReward > 0)
		{
			currencyorgrantType = "1"; // Gold

			amountBeforeGrant = m_goldReward;
			amountOfCurrency = PersistentGameData.Instance.Gold;
		}

		string playerLevelstr = PersistentGameData.Instance.PlayerLevel.ToString();
		string currentLevelString = Localiser.Instance.GetString(PersistentGameData.Instance.GetLevelNameId(PersistentGameData.Instance.PlayerLevel));


		Debug.Log("val:" + amountBeforeGrant);
		Debug.Log("AmountFinal:" + amountOfCurrency);
		if (Debug.isDebugBuild)
		{
			Debug.Log("################################################################################## Event Triggered ##################");
		}

		// The payload is the player level and the localised level name, followed by empty fields,
		// all joined with DataSeperator, for example 7;<level name>;;; and so on.
		RalletecMobileAnalyticsManager.getInstance().SendEvent("Collect_LU_Reward", playerLevelstr + DataSeperator +
			currentLevelString + DataSeperator + String.Empty + DataSeperator + String.Empty + DataSeperator + String.Empty + DataSeperator + String.Empty + DataSeperator + String.Empty + DataSeperator + String.Empty + DataSeperator + String.Empty + DataSeperator + String.Empty + DataSeperator + String.Empty, currencyorgrantType, amountBeforeGrant.ToString(), amountOfCurrency.ToString());
	}

	#endregion functions
	
	private void OnShareClicked(GameObject button)
	{
		// The callback receives the share result and the medium. It does nothing when success is
		// false, so the share reward stays available to try again.
		MonoSingleton<SocialManager>.Instance.Share(string.Format(m_levelShareTextID, m_playerLevel), (success, shareType ) =>
		
		{
			if (Debug.isDebugBuild)
			{
				Debug.Log("tester popup share : --OnShareClicked--------" + success);
			}
			if (success == true)
			{
				if (Debug.isDebugBuild)
				{
					Debug.Log("tester popup share : 1111111111111111111111");
				}
				
				// Gold is chosen when positive, otherwise cash. This is the same order
				// RefreshShareButton uses.
				string rewardType = m_shareGoldReward > 0 ? "Gold" : "Cash";
				int rewardValue = m_shareGoldReward > 0 ? m_shareGoldReward : m_shareCashReward;
				// One GUID links the two share analytics events below.
				string shareGuid = System.Guid.NewGuid().ToString();
				
				AnalyticsManager.Instance.LogEvent(new Social_Share()
				{
					ShareGUID = shareGuid,
					SocialMedium = shareType.ToString(),
					Success = success,
					ShareID = string.Format(m_levelShareTextID, m_playerLevel),
					
					Cash = PersistentGameData.Instance.Cash,
					Gold = PersistentGameData.Instance.Gold,
					PlayerLevel = PersistentGameData.Instance.PlayerLevel,
					Energy = SuppliesSystem.Instance.CurrentEnergy,
				});

				if (Debug.isDebugBuild)
				{
					Debug.Log("tester popup share : 111111111111111111111");
				}
				// UIScreen falls back to Unknown when there is no FrontendManager.
				AnalyticsManager.Instance.LogEvent(new Social_Share2()
				{
					ShareGUID = shareGuid,
					RewardType = rewardType,
					RewardValue = rewardValue,
					UIScreen = FrontendManager.Instance != null ? FrontendManager.Instance.CurrentScreen.name :  "Unknown",
					SessionTime=MonoSingleton<SessionTimer>.Instance.GetTotalSessionTime(),
				});

				if (Debug.isDebugBuild)
				{
					Debug.Log("tester popup share : 11111111111111");
				}
				
				// The rewards are granted before ShareCollected is set, so the balance logged
				// below includes them. Setting the flag may also clear the unclaimed record.
				AwardRewards(m_shareGoldReward, m_shareCashReward);

				ShareCollected = true;

				if (Debug.isDebugBuild)
				{
					Debug.Log("tester popup share : 1111111111111111111   " + RewardCollected);
				}
				// The popup closes only once the main reward is taken as well; otherwise it stays
				// open for the collect button.
				if (RewardCollected == true)
				{
					Close();
				}

				string currencyorgrantType = "";
				
				int amountOfCurrency = 0;
				
				// bcash comes from the last RefreshShareButton call. It decides which balance and
				// currency type are reported, separately from rewardType above.
				if (bcash == false)
				{
					currencyorgrantType = "1"; // Gold
					
					amountOfCurrency = PersistentGameData.Instance.Gold;
				}
				else
				{
					currencyorgrantType = "3"; // Cash
					
					amountOfCurrency = PersistentGameData.Instance.Cash;
				}
				
				int playerLevelstrsharefinal = PersistentGameData.Instance.PlayerLevel;
				string currentLevelStringshare =  Localiser.Instance.GetString(PersistentGameData.Instance.GetLevelNameId(PersistentGameData.Instance.PlayerLevel));
				
				
				Debug.Log("rewardValue:" + rewardValue.ToString());
				Debug.Log("TotalAmount:" + amountOfCurrency.ToString());
				if (Debug.isDebugBuild)
				{
					Debug.Log("################################################################################## Event Triggered ##################");
				}
				
				RalletecMobileAnalyticsManager.getInstance().SendEvent("LevelUp_Share", playerLevelstrsharefinal + DataSeperator + currentLevelStringshare + DataSeperator + String.Empty + DataSeperator +
					String.Empty + DataSeperator + String.Empty + DataSeperator + String.Empty + DataSeperator + String.Empty + DataSeperator + String.Empty + DataSeperator + String.Empty + DataSeperator + String.Empty, currencyorgrantType, rewardValue.ToString(), amountOfCurrency.ToString());

				Debug.Log("OnShareClicked ^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^");

				string currencyCallToAction1b = Localiser.Instance.GetString(PersistentGameData.Instance.GetLevelNameId(PersistentGameData.Instance.PlayerLevel));
				
				Debug.Log("data************************************************##########################################################:" + currencyCallToAction1b);
			}
		} );
	}

	/// <summary>
	/// Lights the first levelVal pips. levelVal is the level modulo the pip count, with 0 mapped to
	/// a full row: with 5 pips, level 7 lights 2 and level 10 lights all 5.
	/// </summary>
	private void UpdatePlayerLevelPips(int currentLevel)
	{
		if (m_sliderPlayerLevelPips != null)
		{
			int levelVal = currentLevel % m_sliderPlayerLevelPips.Count;

			if (levelVal == 0)
			{
				levelVal = m_sliderPlayerLevelPips.Count;
			}

			for (int i = 0; i < m_sliderPlayerLevelPips.Count; i++)
			{
				if (m_sliderPlayerLevelPips[i] != null)
				{
					m_sliderPlayerLevelPips[i].enabled = (i + 1 <= levelVal);
				}
			}
		}
	}

	/// <summary>
	/// Adds both amounts through PersistentGameData even when one is zero, then logs a free-gold
	/// event with the new gold total. The toolbar labels are refreshed even when PersistentGameData
	/// is absent.
	/// </summary>
	private void AwardRewards(int gold, int cash)
	{
		if (PersistentGameData.Instance != null)
		{
			Debug.Log("2222222222222222222222" + gold);
			Debug.Log("2222222222222222222222::" + cash);

			PersistentGameData.Instance.AddCash(cash, false);
			PersistentGameData.Instance.AddGold(gold, 0);

			if (AnalyticsManager.Instance != null)
			{
				AnalyticsManager.Instance.LogEvent(new MONE_PlayerReceivesFreeGold()
				{
					PlayerLevel = PersistentGameData.Instance.PlayerLevel,
					GoldAfterGift = PersistentGameData.Instance.Gold,
					TriggeredFrom = "Leveled Up",
				});
			}
		}

		if (ToolBar.Instance != null)
		{
			ToolBar.Instance.UpdateCashAndGoldLabels();
		}
	}

	/// <summary>
	/// When enabled, the background is white and everything is fully opaque. When disabled, the
	/// background is grey and each icon and label drops to 0.25 alpha with its colour kept. Only
	/// alpha is changed, so the icon visibility chosen by RefreshShareButton is kept.
	/// </summary>
	private void EnableShareBtn(bool enable)
	{
		if (enable)
		{
			m_shareBtnDisable.Enabled = true;
			m_shareBtnGlowImage.enabled = true;

			m_shareBtnBackgroundImage.color = Color.white;

			Color temp = m_shareBtnIconImage.color;
			temp.a = 1.0f;
			m_shareBtnIconImage.color = temp;
			
			temp = m_shareBtnGoldIconImage.color;
			temp.a = 1.0f;
			m_shareBtnGoldIconImage.color = temp;
			
			temp = m_shareAmountLbl.color;
			temp.a = 1.0f;
			m_shareAmountLbl.color = temp;
			
			temp = m_shareBtnCashIconImage.color;
			temp.a = 1.0f;
			m_shareBtnCashIconImage.color = temp;
			
			temp = m_shareLabel.color;
			temp.a = 1.0f;
			m_shareLabel.color = temp;
		}
		else
		{
			m_shareBtnDisable.Enabled = false;
			m_shareBtnGlowImage.enabled = false;

			m_shareBtnBackgroundImage.color = Color.gray;
	
			Color iconImageTemp = m_shareBtnIconImage.color;
			iconImageTemp.a = 0.25f;
			m_shareBtnIconImage.color = iconImageTemp;
			
			iconImageTemp = m_shareBtnGoldIconImage.color;
			iconImageTemp.a = 0.25f;
			m_shareBtnGoldIconImage.color = iconImageTemp;
			
			iconImageTemp = m_shareAmountLbl.color;
			iconImageTemp.a = 0.25f;
			m_shareAmountLbl.color = iconImageTemp;
			
			iconImageTemp = m_shareBtnCashIconImage.color;
			iconImageTemp.a = 0.25f;
			m_shareBtnCashIconImage.color = iconImageTemp;
			
			iconImageTemp = m_shareLabel.color;
			iconImageTemp.a = 0.25f;
			m_shareLabel.color = iconImageTemp;
		}

		m_shareButton.RefreshInitialAlpha();
	}

	/// <summary>
	/// Same scheme as EnableShareBtn, applied to the collect button's gold image and its two
	/// labels.
	/// </summary>
	private void EnableCollectButton(bool enable)
	{
		if (enable)
		{
			m_rewardBtnDisable.Enabled = true;
			m_rewardBtnGlowImage.enabled = true;

			m_rewardBtnBackgroundImage.color = Color.white;

			Color temp = m_rewardBtnGoldImage.color;
			temp.a = 1.0f;
			m_rewardBtnGoldImage.color = temp;

			temp = m_rewardLabel.color;
			temp.a = 1.0f;
			m_rewardLabel.color = temp;

			temp = m_rewardAmountLabel.color;
			temp.a = 1.0f;
			m_rewardAmountLabel.color = temp;
		}
		else
		{
			m_rewardBtnDisable.Enabled = false;
			m_rewardBtnGlowImage.enabled = false;

			m_rewardBtnBackgroundImage.color = Color.gray;
	
			Color temp = m_rewardBtnGoldImage.color;
			temp.a = 0.25f;
			m_rewardBtnGoldImage.color = temp;

			temp = m_rewardLabel.color;
			temp.a = 0.25f;
			m_rewardLabel.color = temp;

			temp = m_rewardAmountLabel.color;
			temp.a = 0.25f;
			m_rewardAmountLabel.color = temp;
		}

		m_rewardButton.RefreshInitialAlpha();
	}
	/// <summary>
	/// True when the share reward is cash. Only RefreshShareButton sets it, and the share callback
	/// reads it to choose which currency is reported.
	/// </summary>
	bool bcash = false;
	string myValue;
	/// <summary>
	/// Shows gold when the share gold reward is positive, otherwise cash, otherwise hides the
	/// amount label and both icons. In that last case bcash keeps its previous value. Call this
	/// after ShareGoldReward and ShareCashReward are set. It also sends the LevelUp analytics event
	/// with the level, the level name and empty currency fields.
	/// </summary>
	public void RefreshShareButton()
	{
		if (m_shareGoldReward > 0)
		{
			bcash = false;
			Debug.Log("GOLD&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&");
			m_shareAmountLbl.text = Localiser.Instance.GetString("id_profile_collect_multiplier",m_shareGoldReward);
			m_shareBtnGoldIconImage.enabled = true;
			m_shareBtnCashIconImage.enabled = false;
			myValue = m_shareAmountLbl.text;
		}
		else if (m_shareCashReward > 0)
		{
			bcash = true;
			Debug.Log("CASh&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&");
			m_shareAmountLbl.text = Localiser.Instance.GetString("id_profile_collect_multiplier",m_shareCashReward);
			m_shareBtnGoldIconImage.enabled = false;
			m_shareBtnCashIconImage.enabled = true;
			myValue = m_shareAmountLbl.text;
		}
		else
		{
			Debug.Log("NONO*******************************************");
			m_shareAmountLbl.enabled = false;
			m_shareBtnGoldIconImage.enabled = false;
			m_shareBtnCashIconImage.enabled = false;
		}

		Debug.Log("LevelUp ************************************************##########################################################");


		int playerLevelstr = PersistentGameData.Instance.PlayerLevel;
		string currentLevelString = Localiser.Instance.GetString(PersistentGameData.Instance.GetLevelNameId(PersistentGameData.Instance.PlayerLevel));


		if (Debug.isDebugBuild)
		{
			Debug.Log("################################################################################## Event Triggered ##################");
		}


		RalletecMobileAnalyticsManager.getInstance().SendEvent("LevelUp", playerLevelstr + DataSeperator + 
			currentLevelString + DataSeperator + String.Empty + DataSeperator + String.Empty + DataSeperator + String.Empty + DataSeperator + String.Empty + DataSeperator + String.Empty + DataSeperator + String.Empty + DataSeperator + String.Empty + DataSeperator + String.Empty + DataSeperator + String.Empty, String.Empty, String.Empty, String.Empty);

		Debug.Log("OnShareClicked ^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^");

		string currencyCallToAction1b = Localiser.Instance.GetString(PersistentGameData.Instance.GetLevelNameId(PersistentGameData.Instance.PlayerLevel));
	}
	
	/// <summary>
	/// Persists everything ClaimRewards needs to rebuild the popup, and the keys must match the
	/// ones ClaimRewards reads. The level is stored under share_gold_val4. Both collected flags are
	/// reset to 0, so a stored reward starts fully unclaimed.
	/// </summary>
	public void StoreUnClaimedRewards()
	{
		UnClaimedRewards = true;
		SecurePrefs.SetInt("cash_reward_val0", CashReward);
		SecurePrefs.SetInt("gold_reward_val1", GoldReward);
		SecurePrefs.SetInt("share_cash_val2", ShareCashReward);
		SecurePrefs.SetInt("share_gold_val3", ShareGoldReward);
		SecurePrefs.SetInt("share_gold_val4", PlayerLevel);
		SecurePrefs.SetInt("reward_collected", 0);
		SecurePrefs.SetInt("share_collected", 0);
	}

	/// <summary>
	/// The cached flag is cleared first in every case, and the popup is rebuilt only when the
	/// persisted flag is 1. Rewards are assigned before RefreshShareButton so the share button
	/// shows them. The restored collected flags grey out buttons already used; if both are set, the
	/// record is cleared at once.
	/// </summary>
	public static void ClaimRewards()
	{
		m_unclaimedRewards = false;

		if (SecurePrefs.GetInt("unclaimed_rewards", 0) == 1)
		{
			LevelUpRewardPopup popup = (LevelUpRewardPopup)PopupManager.Instance.CreatePopUpMessage("LevelUpRewardPopUp", true);

			if (popup != null)
			{
				popup.CashReward = SecurePrefs.GetInt("cash_reward_val0", 0);
				popup.GoldReward = SecurePrefs.GetInt("gold_reward_val1", 0);
				popup.ShareCashReward = SecurePrefs.GetInt("share_cash_val2", 0);
				popup.ShareGoldReward = SecurePrefs.GetInt("share_gold_val3", 0);
				popup.PlayerLevel = SecurePrefs.GetInt("share_gold_val4", 0);

				popup.RewardCollected = (SecurePrefs.GetInt("reward_collected", 0) == 0) ? false : true;
				popup.ShareCollected = (SecurePrefs.GetInt("share_collected", 0) == 0) ? false : true;

				popup.RefreshShareButton();
				popup.OnClosed += ClearUnClaimedRewards;
			}
		}
	}
	
	/// <summary>
	/// Writes 0 to the persisted flag and unpauses the journey when one exists. It runs on close
	/// and once both rewards are collected.
	/// </summary>
	public static void ClearUnClaimedRewards()
	{
		SecurePrefs.SetInt("unclaimed_rewards", 0);

		if (JourneyManager.Instance != null)
		{
			JourneyManager.Instance.Paused = false;
		}
	}
}
