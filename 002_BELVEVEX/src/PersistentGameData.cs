/*
 * Acts as the game's single access point to the saved player profile and derived player progress.
 * Most properties read and write straight through to the PlayerProfile instance that Awake caches,
 * while invite limits, the level table, device metadata and the free tank deal come from inspector
 * fields. Start wires the ad-reward callback, builds default tank lists and the tier array, loads
 * the profile, advances session counters, initialises supplies, achievements and shop, and clears
 * daily invite counts once the UTC date has moved on. Currency methods turn cash value into XP
 * through AddXP, which walks the level table and raises PlayerXpHasChanged. Setters that call
 * NotifyPropertyChanged raise a flag that LateUpdate turns into IsDirty. Awake must run before any
 * profile property is read, because the cached profile reference is null until then.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MobileGameServices.DtoModels;

public class PersistentGameData : MonoBehaviour
{
    /// <summary>
    /// Divisor for converting cash into XP. Each full multiple of this amount earns
    /// m_xpEarnedPerCashIncrement XP, and the remainder is dropped by integer division. For
    /// example, 250 cash with the default 100 and 1 XP per increment gives 2 XP. Start raises any
    /// value of zero or less to 1, so the division in the currency methods never divides by zero.
    /// </summary>
    [SerializeField]
    private int m_cashIncrementForXP = 100;

    // NOTE: This will invite 1 for every FB, tweeter, mail and sms invites successfully sent
    //		 So, (fb + twitter + mail + sms = 1 Reward) and do not mix up each types for rewarding energy.
    [SerializeField]
    private int m_energyRewardForInvitingAFriend = 1;
    /// <summary>
    /// Daily cap across all channels combined. HasExceededTotalInvites compares
    /// NumberOfFriendsInvitedToday against it. The four per-channel caps below are tested
    /// separately in CanInviteFriend, and only when this total cap has not been reached.
    /// </summary>
    [SerializeField]
    private int m_maxTotalInvitesPerDay = 12;
    [SerializeField]
    private int m_maxFBInvitesPerDay = 3;
    [SerializeField]
    private int m_maxTweetInvitesPerDay = 3;
    [SerializeField]
    private int m_maxMailInvitesPerDay = 3;
    [SerializeField]
    private int m_maxSMSInvitesPerDay = 3;
    /// <summary>
    /// Level table read by NextXPLevel, AddXP, GetPlayerXPNormalisedPercentage and the level name
    /// lookups. These index it both by the current level and by level minus one, so it must be
    /// assigned before any of them runs.
    /// </summary>
    [SerializeField]
    private PlayerLevelData m_playerLevelData = null;

    /// <summary>
    /// XP granted for each full m_cashIncrementForXP of cash value. It is multiplied after the
    /// integer division, so fractions of an increment never earn a share.
    /// </summary>
    [SerializeField]
    private int m_xpEarnedPerCashIncrement = 1;

    /// <summary>
    /// Tank ID handed to SetCurrentTank in Start and ResetData, right after SetupInitialTankStates
    /// has rebuilt the unlocked and owned lists.
    /// </summary>
    [SerializeField]
    private string m_defaultSelectedTank = string.Empty;

    /// <summary>
    /// Copied into m_deviceMetaMap in Start, keyed by DeviceID. Two entries with the same DeviceID
    /// make Dictionary.Add throw, which ends Start before CheckExternalMusic runs.
    /// </summary>
    [SerializeField]
    private List<DeviceMetaData> m_deviceMetaData = new List<DeviceMetaData>();

    /// <summary>
    /// Deal object queried by CanRedeemFreeTank and RedeemFreeTank, which always pass it the
    /// profile's DealStartTime rather than keeping a start time here.
    /// </summary>
    [SerializeField]
    private FreeTankDealData m_freeTankDeal = null;

    /// <summary>
    /// Save-format version numbers, one per stored feature, rising by one each time.
    /// </summary>
    public const int c_versionBase = 1;
    public const int c_versionSFXMusic = 2;
    public const int c_versionEnergySystem = 3;
    public const int c_versionStatsSystem = 4;
    public const int c_versionUnlockedAchievements = 5;
    public const int c_versionAddedAchievementRules = 6;
    public const int c_versionAddedCamoCustomization = 7;
    public const int c_versionShopPurchases = 8;
    public const int c_versionFacebookLogin = 9;
    public const int c_versionInviteAFriend = 10;
    public const int c_versionFacebookPublishPermissions = 11;
    public const int c_versionPlayerXP = 12;
    public const int c_versionWaitingForDeliveryItems = 13;
    public const int c_versionUpgrades = 14;
    public const int c_versionLadderProgression = 15;
    public const int c_versionLadderDailies = 16;
    public const int c_versionLadderDailiesConsecutive = 17;
    public const int c_versionTuneUpGuy = 18;
    public const int c_versionMonetisationPopupsFirstPass = 19;
    public const int c_versionCampaignFlowBoolHack = 20;
    public const int c_versionAddedMoreAchievementRules = 21;
    public const int c_versionAddedMissionAchievementRules = 22;
    public const int c_versionMonetisationPopupsSecPass = 23;
    public const int c_versionTankDeals = 24;
    public const int c_versionTankDealsTwo = 25;
    public const int c_versionAddedFullTankAchivementRule = 26;
    public const int c_versionWinLossStats = 27;
    public const int c_versionTotalScore = 28;
    public const int c_versionInviteFriendsPopup = 29;
    public const int c_versionCurrentUnlockedTier = 30;
    public const int c_versionAddedIAPTracking = 31;
    public const int c_versionAddedTierTanksTracking = 32;
    public const int c_versionAddedUpgradeHurriedTracking = 33;
    public const int c_versionNumDailiesWon = 34;
    public const int c_versionDailiesCompleteShown = 35;
    public const int c_versionLastTierDeal = 36;
    public const int c_versionTimeSinceInviteShown = 37;
    public const int c_versionTierFix = 38;
    public const int c_versionLossCounts = 39;
    public const int c_versionDailyResets = 40;
    public const int c_versionDailyConsecutiveFix = 41;
    public const int c_versionGarageTilt = 42;
    public const int c_versionFreeTankDeal = 43;
    public const int c_versionCamoFix = 44;
    public const int c_acceptChallengeMode = 45;
    public const int c_challengeMode = 46;
    public const int c_challengeStateCounts = 47;
    public const int c_versionUnlimitedSupplies = 48;
    /// <summary>
    /// Equals the newest constant above (48). A new version constant needs this raised to the same
    /// value.
    /// </summary>
    public const int c_currentVersion = 48;

    /// <summary>
    /// Localisation key looked up by PlayerName when Game Center has no authenticated user.
    /// </summary>
    public const string c_defaultPlayerName = "id_default_player";

    /// <summary>
    /// Raised only by AddXP, after both XP and level are written, with the progress fraction inside
    /// the current level and the new level number.
    /// </summary>
    public static event Action<float, int> PlayerXpHasChanged;
    /// <summary>
    /// Unlike PlayerXpHasChanged, these three are plain static delegate fields rather than events,
    /// so any code can invoke them directly or assign over existing subscribers.
    /// </summary>
    public static Action ProfileLoaded;
    public static Action<int> GoldHasChanged;
    public static Action<int> CashHasChanged;

    /// <summary>
    /// Created fresh in Start, so it is null for any code that reads it before Start has run.
    /// </summary>
    public TweekingData Tweeking { get; set; }

    /// <summary>
    /// Set only by the first instance to run Awake. Later instances never overwrite it, and their
    /// own profile reference stays null.
    /// </summary>
    private static PersistentGameData ms_instance = null;
    public static PersistentGameData Instance
    {
        get { return ms_instance; }
    }

    /// <summary>
    /// Cached PlayerProfile.Instance, assigned in Awake of the registered instance. Nearly every
    /// property forwards to it without a null check; CurrentTankID and StartSession are the only
    /// guarded readers.
    /// </summary>
    private PlayerProfile PlayerProfileManager;

    /// <summary>
    /// Two-stage dirty flag. NotifyPropertyChanged sets m_propertyChanged during a frame, and
    /// LateUpdate moves it into m_isDirty and clears it. IsDirty therefore reads true from the end
    /// of the frame in which a change happened until the next LateUpdate.
    /// </summary>
    private bool m_propertyChanged = false;
    private bool m_isDirty = false;
    /// <summary>
    /// Starts true and changes only through the IsJustLaunched setter. Nothing in this class clears
    /// it.
    /// </summary>
    private bool m_isJustLaunched = true;

    /// <summary>
    /// Kept only in memory on this component, whereas HasFacebookPublishPermissions is stored on
    /// the profile.
    /// </summary>
    private bool m_isLoggedIntoFacebook = false;

    /// <summary>
    /// Key chosen by the latest CanInviteFriend call and read by DisplayIntivePopup two seconds
    /// later. Another CanInviteFriend call inside that delay replaces it before the popup reads it.
    /// </summary>
    private string inviteString;

    /// <summary>
    /// Lookup filled from m_deviceMetaData in Start. GetDeviceMetaData falls back to the entry
    /// keyed "default".
    /// </summary>
    private Dictionary<string, DeviceMetaData> m_deviceMetaMap = new Dictionary<string,DeviceMetaData>();

    /// <summary>
    /// Built in Start, so FreeTuneUps returns null before Start has run.
    /// </summary>
    private FreeItem m_freeTuneUps = null;
	
	/// <summary>
	/// Each member has an explicit value, so reordering the members keeps their numbers stable.
	/// </summary>
	public enum LocalNotificationTypes
	{
		None = 0,
		Supplies = 1,
		ItemDelivery = 2,
		Dailies = 3,
	}

    public bool IsJustLaunched
    {
        get
        {
            return m_isJustLaunched;
        }

        set
        {
            m_isJustLaunched = value;
        }
    }

    /// <summary>
    /// Worked out afresh on every read. It uses the Game Center user name when a user is
    /// authenticated, otherwise the localised default. It ignores both the Facebook name and the
    /// name SetPlayerName stores on the profile, so the two can differ.
    /// </summary>
    public string PlayerName
    {
        get
        {
            string retVal = string.Empty;

            if (GameCenter.Instance != null && GameCenter.Instance.IsUserAuthenticated)
            {
                retVal = GameCenter.Instance.UserName;
            }
            else
            {
                retVal = Localiser.Instance.GetString(c_defaultPlayerName);
            }

            return retVal;
        }
    }

    public bool IsVIP
    {
        get
        {
            return this.PlayerProfileManager.IsVIP;
        }
    }

    /// <summary>
    /// Returns an empty string when the profile reference was never set, for example on an instance
    /// that did not become the singleton.
    /// </summary>
    public string CurrentTankID
    {
        get
        {
            if (PlayerProfileManager != null)
            {
                return PlayerProfileManager.CurrentTankID;
            }
            else return string.Empty;
        }
    }

    public string SelectedArmsDealerTankID
    {
        get
        {
            return PlayerProfileManager.SelectedArmsDealerTankID;
        }
    }

    public PlayerTank SelectedArmsDealerTank
    {
        get
        {
            return PlayerProfileManager.SelectedArmsDealerTank;
        }
    }

    public PlayerTank CurrentTank
    {
        get
        {
            return PlayerProfileManager.CurrentTank;
        }
    }

    public List<string> UnlockedTanks
    {
        get
        {
            return this.PlayerProfileManager.UnlockedTanks;
        }
    }

    public List<string> OwnedTanks
    {
        get
        {
            return this.PlayerProfileManager.OwnedTanks;
        }
    }

    public bool MusicEnabled
    {
        get
        {
            return this.PlayerProfileManager.MusicEnabled;
        }

        set
        {
            this.PlayerProfileManager.MusicEnabled = value;
        }
    }

    public bool SFXEnabled
    {
        get
        {
            return this.PlayerProfileManager.SFXEnabled;
        }

        set
        {
            this.PlayerProfileManager.SFXEnabled = value;
        }
    }

    /// <summary>
    /// True only for the span between the LateUpdate that saw a change and the next LateUpdate.
    /// Changes made through setters that skip NotifyPropertyChanged never turn it on.
    /// </summary>
    public bool IsDirty
    {
		get
        {
			return this.m_isDirty;
		}
	}

    public int Cash 
    {
		get 
        {
			return PlayerProfileManager.Cash;
		}
	}

    public int CashEarned 
    {
		get 
        {
			return PlayerProfileManager.CashEarned;
		}
	}

    public int CashSpent 
    {
		get 
        {
			return PlayerProfileManager.CashSpent;
		}
	}

    public int Gold 
    {
		get 
        {
			return PlayerProfileManager.Gold;
		}
	}

    public int GoldEarned
    {
		get 
        {
			return PlayerProfileManager.GoldEarned;
		}
	}

    public int GoldSpent
    {
		get
        {
			return PlayerProfileManager.GoldSpent;
		}
	}

    /// <summary>
    /// The setter writes through and then calls NotifyPropertyChanged, so IsDirty turns on at the
    /// end of the frame. Several other setters in this class write the profile without that call,
    /// including HasInvitedAnyFriends, TotalWins, TotalLosses and TotalScore.
    /// </summary>
    public int TotalNumberOfTanksKilled
    {
		get
        {
			return PlayerProfileManager.TotalNumberOfTanksKilled;
		}

		set 
        {
			PlayerProfileManager.TotalNumberOfTanksKilled = value;
			NotifyPropertyChanged();
		}
	}

    public int TotalConsecutiveWins
    {
		get
        {
            return PlayerProfileManager.TotalConsecutiveWins;
		}

		set
        {
            PlayerProfileManager.TotalConsecutiveWins = value;
			NotifyPropertyChanged();
		}
	}

    public int TotalConsecutiveLosses
    {
		get
        {
			return PlayerProfileManager.TotalConsecutiveLosses;
		}
		
		set
        {
			PlayerProfileManager.TotalConsecutiveLosses = value;
			NotifyPropertyChanged();
		}
	}

    public int TotalFriendsInvited
    {
		get
        {
			return PlayerProfileManager.TotalFriendsInvited;
		}
		
		set
        {
			PlayerProfileManager.TotalFriendsInvited = value;
			NotifyPropertyChanged();
		}
	}

    /// <summary>
    /// This setter does not call NotifyPropertyChanged, so setting it leaves IsDirty unchanged.
    /// </summary>
    public bool HasInvitedAnyFriends
    {
        get
        {
            return PlayerProfileManager.HasInvitedAnyFriends;
        }

        set
        {
            PlayerProfileManager.HasInvitedAnyFriends = value;
        }
    }

    public int TotalPhotosOfTankShared
    {
		get
        {
			return PlayerProfileManager.TotalPhotosOfTankShared;
		}
		
		set
        {
			PlayerProfileManager.TotalPhotosOfTankShared = value;
			NotifyPropertyChanged();
		}
	}

    public int TotalNumberOfSinglePerfectShotKill
    {
		get
        {
			return PlayerProfileManager.TotalNumberOfSinglePerfectShotKill;
		}
		
		set
        {
			PlayerProfileManager.TotalNumberOfSinglePerfectShotKill = value;
			NotifyPropertyChanged();
		}
	}

    public int TotalConsectutivePerfectShotsPerBattle
    {
		get
        {
			return PlayerProfileManager.TotalConsectutivePerfectShotsPerBattle;
		}

		set
        {
			PlayerProfileManager.TotalConsectutivePerfectShotsPerBattle = value;
			NotifyPropertyChanged();
		}
	}

    public int DamageDealtPerShot
    {
		get
        {
			return PlayerProfileManager.DamageDealtPerShot;
		}
		
		set
        {
			PlayerProfileManager.DamageDealtPerShot = value;
			NotifyPropertyChanged();
		}
	}

    public int TotalDamgeDealt
    {
		get
        {
			return PlayerProfileManager.TotalDamgeDealt;
		}
		
		set
        {
			PlayerProfileManager.TotalDamgeDealt = value;
			NotifyPropertyChanged();
		}
	}

    public int TotalHurriedDeliveries
    {
		get
        {
            return PlayerProfileManager.TotalHurriedDeliveries;
		}
		
		set
        {
            PlayerProfileManager.TotalHurriedDeliveries = value;
			NotifyPropertyChanged();
		}
	}

    public int TotalUpgradeHurriedDeliveries
    {
        get
        {
            return PlayerProfileManager.TotalUpgradeHurriedDeliveries;
        }

        set
        {
            PlayerProfileManager.TotalUpgradeHurriedDeliveries = value;
            NotifyPropertyChanged();
        }
    }

    public int TotalCamosPurchased
    {
		get
        {
			return PlayerProfileManager.TotalCamosPurchased;
		}
		
		set
        {
			PlayerProfileManager.TotalCamosPurchased = value;
			NotifyPropertyChanged();
		}
	}

    public int TotalSwatchesPurchased
    {
		get
        {
			return PlayerProfileManager.TotalSwatchesPurchased;
		}
		
		set
        {
			PlayerProfileManager.TotalSwatchesPurchased = value;
			NotifyPropertyChanged();
		}
	}

    public int TotalTanksPurchased
    {
		get
        {
			return PlayerProfileManager.TotalTanksPurchased;
		}
		
		set
        {
			PlayerProfileManager.TotalTanksPurchased = value;
			NotifyPropertyChanged();
		}
	}

    public int TotalUpgradesPurchased
    {
		get
        {
			return PlayerProfileManager.TotalUpgradesPurchased;
		}
		
		set
        {
			PlayerProfileManager.TotalUpgradesPurchased = value;
            NotifyPropertyChanged();
        }
    }

    public int TotalMaxedOutUpgradePurchased
    {
        get
        {
            return PlayerProfileManager.TotalMaxedOutUpgradePurchased;
        }

        set
        {
            PlayerProfileManager.TotalMaxedOutUpgradePurchased = value;
            NotifyPropertyChanged();
        }
    }

    public int TotalMaxedOutTankUpgradePurchased
    {
        get
        {
            return PlayerProfileManager.TotalMaxedOutTankUpgradePurchased;
        }

        set
        {
            PlayerProfileManager.TotalMaxedOutTankUpgradePurchased = value;
            NotifyPropertyChanged();
        }
    }

    public int TotalMaxedOutTankCamoPurchased
    {
        get
        {
            return PlayerProfileManager.TotalMaxedOutTankCamoPurchased;
        }

        set
        {
            PlayerProfileManager.TotalMaxedOutTankCamoPurchased = value;
            NotifyPropertyChanged();
        }
    }

    /// <summary>
    /// Maps to the profile's TotalMaxedOutTankSwatchPurchased; the property name here differs from
    /// the profile member it uses.
    /// </summary>
    public int TotalMaxedOutSwatchPurchased
    {
        get
        {
            return PlayerProfileManager.TotalMaxedOutTankSwatchPurchased;
        }

        set
        {
            PlayerProfileManager.TotalMaxedOutTankSwatchPurchased = value;
            NotifyPropertyChanged();
        }
    }

    public int MaxAllTankTierPurchased
    {
        get
        {
            return PlayerProfileManager.MaxAllTankTierPurchased;
        }

        set
        {
            PlayerProfileManager.MaxAllTankTierPurchased = value;
            NotifyPropertyChanged();
        }
    }

    /// <summary>
    /// Holds one slot per tier, sized HighestTier + 1 in Start and in ResetData. Index it by
    /// zero-based tier.
    /// </summary>
    public int[] TierTanksOwned
    {
        get
        {
            return this.PlayerProfileManager.TierTanksOwned;
        }
    }

    /// <summary>
    /// ResetData sets both the ladder ID and the mission number to -1.
    /// </summary>
    public int LastSuccessfulMissionLadderId
    {
        get
        {
            return this.PlayerProfileManager.LastSuccessfulMissionLadderId;
        }

        set
        {
            PlayerProfileManager.LastSuccessfulMissionLadderId = value;
            NotifyPropertyChanged();
        }
    }

    public int LastSuccessfulMissionNumber
    {
        get
        {
            return this.PlayerProfileManager.LastSuccessfulMissionNumber;
        }

        set
        {
            PlayerProfileManager.LastSuccessfulMissionNumber = value;
            NotifyPropertyChanged();
        }
    }

    /// <summary>
    /// AddXP writes the level through this setter, so every XP gain that reaches the level write
    /// also raises the dirty flag.
    /// </summary>
    public int PlayerLevel
    {
        get
        {
            return this.PlayerProfileManager.PlayerLevel;
        }

        set
        {
            this.PlayerProfileManager.PlayerLevel = value;
            NotifyPropertyChanged();
        }
    }

    public int TotalEngagementsCompleted
    {
        get
        {
            return this.PlayerProfileManager.TotalEngagementsCompleted;
        }

        set
        {
            this.PlayerProfileManager.TotalEngagementsCompleted = value;
            NotifyPropertyChanged();
        }
    }

    public int TotalMaxedOutTankUpgradeCamoSwatchPurchased
    {
        get
        {
            return this.PlayerProfileManager.TotalMaxedOutTankUpgradeCamoSwatchPurchased;
        }

        set
        {
            this.PlayerProfileManager.TotalMaxedOutTankUpgradeCamoSwatchPurchased = value;
            NotifyPropertyChanged();
        }
    }

    /// <summary>
    /// ResetData clears the returned list in place instead of assigning a new one.
    /// </summary>
    public List<string> UnlockedAchievementIds
    {
        get
        {
            return this.PlayerProfileManager.UnlockedAchievementIds;
        }

        set
        {
            this.PlayerProfileManager.UnlockedAchievementIds = value;
        }
    }

    public string[] PurchasedItems
    {
        get
        {
            return this.PlayerProfileManager.PurchasedItems;
        }
    }

    public PlayerProfile.WaitingForDeliveryItem[] WaitingForDeliveryItems
    {
        get
        {
            return this.PlayerProfileManager.WaitingForDeliveryItems;
        }
    }

    public bool IsLoggedIntoFacebook
    {
        get
        {
            return m_isLoggedIntoFacebook;
        }
        set
        {
            this.m_isLoggedIntoFacebook = value;
        }
    }

    public bool HasFacebookPublishPermissions
    {
        get
        {
            return this.PlayerProfileManager.HasFacebookPublishPermissions;
        }
        set
        {
            this.PlayerProfileManager.HasFacebookPublishPermissions = value;
        }
    }

    public int EnergyRewardForInvitingAFriend
    {
        get
        {
            return m_energyRewardForInvitingAFriend;
        }
    }

    public int PlayerXP
    {
        get
        {
            return this.PlayerProfileManager.PlayerXP;
        }
    }

    /// <summary>
    /// Returns the threshold stored at index PlayerLevel while the level is below the last index,
    /// otherwise the last entry's threshold. With thresholds 0, 100, 250, 500, level 2 returns 250,
    /// and level 3 or higher returns 500.
    /// </summary>
    public int NextXPLevel
    {
        get
        {
            int nextLevelXP = 0;
            // Despite its name, this holds the entry count; the last valid index is maxLevelIndex
            // - 1.
            int maxLevelIndex = m_playerLevelData.PlayerLevels.Length;

            if (this.PlayerLevel < maxLevelIndex - 1)
            {
                nextLevelXP = m_playerLevelData.PlayerLevels[this.PlayerLevel].XpThreshold;
            }
            else
            {
                // last level, no next level
                nextLevelXP = m_playerLevelData.PlayerLevels[maxLevelIndex - 1].XpThreshold;
            }

            return nextLevelXP;
        }
    }

    public PlayerLevelData CurrentPlayerLevelData
    {
        get
        {
            return m_playerLevelData;
        }
    }

    /// <summary>
    /// Negative values are ignored, while 0 is accepted. The setter calls FlagForSave on the
    /// profile rather than NotifyPropertyChanged, so IsDirty is not raised here.
    /// </summary>
    public int CurrentUnlockedTier
    {
        get
        {
            return this.PlayerProfileManager.CurrentUnlockedTier;
        }
        set
        {
            // Allow an unlocked tier of 0, which exists to allow unlocked ladders to be tracked
            if (value < 0)
            {
                return;
            }
            PlayerProfileManager.CurrentUnlockedTier = value;
            PlayerProfileManager.FlagForSave();
        }
    }

    /// <summary>
    /// Caps the unlocked tier at the ladder manager's MaxAvailableTier; for example, unlocked 5
    /// with a maximum of 3 gives 3. There is no lower bound, so a stored 0 stays 0.
    /// </summary>
    public int ClampedUnlockedTier
    {
        get
        {
            int retVal = CurrentUnlockedTier;
			if (retVal > PersistentGameObject.Instance.LadderManager.MaxAvailableTier)
			{
				retVal = PersistentGameObject.Instance.LadderManager.MaxAvailableTier;
			}
			
            return retVal;
        }
    }

    public bool HasExperiencedDeliveryTime
    {
        get
        {
            return this.PlayerProfileManager.HasExperiencedDeliveryTime;
        }

        set
        {
            this.PlayerProfileManager.HasExperiencedDeliveryTime = value;
        }
    }

    public System.DateTime ProfileCreationTime
    {
        get
        {
            return this.PlayerProfileManager.ProfileCreationTime;
        }
    }

    public int NumSessionsSinceFirstUpsell
    {
        get
        {
            return this.PlayerProfileManager.NumSessionsSinceFirstUpsell;
        }

        set
        {
            this.PlayerProfileManager.NumSessionsSinceFirstUpsell = value;
            NotifyPropertyChanged();
        }
    }

    public int NumSessionsSinceSecondUpsell
    {
        get
        {
            return this.PlayerProfileManager.NumSessionsSinceSecondUpsell;
        }

        set
        {
            this.PlayerProfileManager.NumSessionsSinceSecondUpsell = value;
            NotifyPropertyChanged();
        }
    }

    /// <summary>
    /// ResetData sets this to Int32.MaxValue.
    /// </summary>
    public int NumBattlesSinceLastDeal
    {
        get
        {
            return this.PlayerProfileManager.NumBattlesSinceLastDeal;
        }
        set
        {
            this.PlayerProfileManager.NumBattlesSinceLastDeal = value;
        }
    }

    public int NumBattlesInLowerTier
    {
        get
        {
            return this.PlayerProfileManager.NumBattlesInLowerTier;
        }
        set
        {
            this.PlayerProfileManager.NumBattlesInLowerTier = value;
        }
    }

    public int TotalWins
    {
        get
        {
            return this.PlayerProfileManager.TotalWins;
        }
        set
        {
            this.PlayerProfileManager.TotalWins = value;
        }
    }

    public int TotalLosses
    {
        get
        {
            return this.PlayerProfileManager.TotalLosses;
        }
        set
        {
            this.PlayerProfileManager.TotalLosses = value;
        }
    }

    public int TotalScore
    {
        get
        {
            return this.PlayerProfileManager.TotalScore;
        }
        set
        {
            this.PlayerProfileManager.TotalScore = value;
        }
    }

    public int NumBattlesPassedInSession
    {
        get
        {
            return this.PlayerProfileManager.NumBattlesPassedInSession;
        }
        set
        {
            PlayerProfileManager.NumBattlesPassedInSession = value;
        }
    }

    public int NumTimesAppLaunched
    {
        get
        {
            return PlayerProfileManager.NumTimesAppLaunched;
        }
        set
        {
            this.PlayerProfileManager.NumTimesAppLaunched = value;
        }
    }


    public int NumLossesWithTankInSession
    {
		get
        {
			return this.PlayerProfileManager.NumLossesWithTankInSession;
		}
		set
        {
			this.PlayerProfileManager.NumLossesWithTankInSession = value;
		}
	}

    public string ChosenTankSessionLosses
    {
		get
        {
			return this.PlayerProfileManager.ChosenTankSessionLosses;
		}
		set
        {
			this.PlayerProfileManager.ChosenTankSessionLosses = value;
		}
	}

    public int UpgradePartCriteriaMetCount
    {
        get 
        {
            return this.PlayerProfileManager.UpgradePartCriteriaMetCount;
        }
        set
        {
            this.PlayerProfileManager.UpgradePartCriteriaMetCount = value;
        }
    }

    /// <summary>
    /// Null until Start creates it.
    /// </summary>
    public FreeItem FreeTuneUps
    {
        get
        {
            return this.m_freeTuneUps;
        }
    }

    public bool HasCompletedDailiesOnce
    {
        get
        {
            return this.PlayerProfileManager.HasCompletedDailiesOnce;
        }
        set
        {
            this.PlayerProfileManager.HasCompletedDailiesOnce = value;
        }
    }

    public int LastTierDeal
    {
        get
        {
            return this.PlayerProfileManager.LastTierDeal;
        }
        set
        {
            this.PlayerProfileManager.LastTierDeal = value;
        }
    }

    public System.DateTime TimeSinceInviteDisplayed
    {
        get
        {
            return this.PlayerProfileManager.TimeSinceInviteDisplayed;
        }
        set
        {
            this.PlayerProfileManager.TimeSinceInviteDisplayed = value;
        }
    }

    public int NumSessionsSinceInviteDisplayed
    {
        get
        {
            return this.PlayerProfileManager.NumSessionsSinceInviteDisplayed;
        }
        set
        {
            this.PlayerProfileManager.NumSessionsSinceInviteDisplayed = value;
        }
    }

    public int SelectedCampaign
    {
        get
        {
            return this.PlayerProfileManager.SelectedCampaign;
        }
        set
        {
            this.PlayerProfileManager.SelectedCampaign = value;
        }
    }

    public LadderData.LadderMissionType SelectedMissionType
    {
        get
        {
            return this.PlayerProfileManager.SelectedMissionType;
        }
        set
        {
            this.PlayerProfileManager.SelectedMissionType = value;
        }
    }

    public bool GarageTiltEnabled
    {
        get
        {
            return this.PlayerProfileManager.GarageTiltEnabled;
        }
        set
        {
            this.PlayerProfileManager.GarageTiltEnabled = value;
        }
    }

    public DateTime DealStartTime
    {
        get
        {
            return this.PlayerProfileManager.DealStartTime;
        }
        set
        {
            this.PlayerProfileManager.DealStartTime = value;
        }
    }

    public FreeTankDealData FreeTankDeal
    {
        get
        {
            return m_freeTankDeal;
        }
    }

    /// <summary>
    /// Auto-property held only on this component and never written to the profile. StartSession
    /// does not clear it, so it keeps its value until set again or until the component is
    /// recreated.
    /// </summary>
    public bool HasEnteredChallengeThisSession
    {
        get;
        set;
    }

    public int NumIncomingChallenges
    {
        get
        {
            return this.PlayerProfileManager.NumIncomingChallenges;
        }
        set
        {
            this.PlayerProfileManager.NumIncomingChallenges = value;
        }
    }

    public int NumFinishedChallenges
    {
        get
        {
            return this.PlayerProfileManager.NumFinishedChallenges;
        }
        set
        {
            this.PlayerProfileManager.NumFinishedChallenges = value;
        }
    }

    public int TotalNumChallenges
    {
        get
        {
            return this.PlayerProfileManager.TotalNumChallenges;
        }
        set
        {
            this.PlayerProfileManager.TotalNumChallenges = value;
        }
    }

    public bool HasChallengeNotifications
    {
        get
        {
            return this.PlayerProfileManager.HasChallengeNotifications;
        }
        set
        {
            this.PlayerProfileManager.HasChallengeNotifications = value;
        }
    }

    public bool HasUnlimitedSupplies
    {
        get
        {
            return this.PlayerProfileManager.HasUnlimitedSupplies;
        }
        set
        {
            this.PlayerProfileManager.HasUnlimitedSupplies = value;
        }
    }

	/// <summary>
	/// Singleton registration. Only the first instance takes the slot and the profile reference;
	/// any later instance keeps a null profile reference.
	/// </summary>
	void Awake()
    {
		if(ms_instance == null)
        {
			ms_instance = this;
            this.PlayerProfileManager = PlayerProfile.Instance;
		}
	}

    /// <summary>
    /// Pairs with RegisterActions in Start. Both run on every instance, not only the registered
    /// one.
    /// </summary>
    void OnDestroy()
    {
        WatefallRewardModel.Instance.UnRegisterActions();
    }

	/// <summary>
	/// Order matters: default tank lists, upgrade slots and the tier array are built from
	/// TankManager before LoadProfile is called. The supplies, achievements and shop Init calls,
	/// the date check and the device map all follow the load.
	/// </summary>
	void Start()
    {
        // Subscribes the private one-argument AddGold overload at the end of the file, not the
        // public two-argument one.
        AdcolonyManager.Instance.OnAddGold += AddGold;
        WatefallRewardModel.Instance.RegisterActions();
        Tweeking = new TweekingData();

        m_freeTuneUps = new FreeItem(ShopItem.ShopItemType.TuneUp, "tuneup", 1); // once free tuneup

        SetPlayerName();

		// Without a TankManager, the profile gets empty tank lists, no default tank is selected,
		// and the tier array below is not allocated.
		if (TankManager.Instance != null)
		{
			SetupInitialTankStates();
			SetCurrentTank(m_defaultSelectedTank);
		}
		else
		{
            this.PlayerProfileManager.UnlockedTanks = new List<string>();
            this.PlayerProfileManager.OwnedTanks = new List<string>();
		}

        // The array has one slot per tier, from 0 through HighestTier, and is only set up when
        // TankManager.Instance exists.
        if (TankManager.Instance != null)
        {
            // For example, a HighestTier of 4 gives an array of 5 slots, indices 0 through 4.
            PlayerProfileManager.TierTanksOwned = new int[TankManager.Instance.HighestTier + 1];
        }

        PlayerProfile.Instance.LoadProfile();

        // StartSession repeats this call and also bumps NumTimesAppLaunched, so a launch followed
        // by StartSession counts twice.
        IncrementSessionCounts();
		SuppliesSystem.Instance.Init();
        AchievementManager.Instance.Init();
        PersistentGameObject.Instance.Shop.Init();

        // Same reset as in HasExceededTotalInvites. It runs only when the current UTC date is
        // later than the stored date, and then records the current time as the new date.
        if (HasDateChanged())
        {
            this.PlayerProfileManager.NumberOfFriendsInvitedToday = 0;
            this.PlayerProfileManager.NumberOfFBFriendsInvitedToday = 0;
            this.PlayerProfileManager.NumberOfTweetFriendsInvitedToday = 0;
            this.PlayerProfileManager.NumberOfMailFriendsInvitedToday = 0;
            this.PlayerProfileManager.NumberOfSMSFriendsInvitedToday = 0;
            this.PlayerProfileManager.LastDateRecorded = GetNewDate();
        }

        // Overwrites the stored campaign choice with the current unlocked tier on every launch.
        PlayerProfileManager.SelectedCampaign = this.PlayerProfileManager.CurrentUnlockedTier;
        this.PlayerProfileManager.NumTimesAppLaunched++;
        // Guards the integer division used by every cash-to-XP conversion against a zero or
        // negative increment set in the inspector.
        if (m_cashIncrementForXP <= 0)
        {
            m_cashIncrementForXP = 1;
        }
        // Dictionary.Add throws on a duplicate DeviceID; see the note on m_deviceMetaData.
        foreach (DeviceMetaData deviceMetaData in m_deviceMetaData)
        {
            m_deviceMetaMap.Add(deviceMetaData.DeviceID, deviceMetaData);
        }

        // Runs last, after LoadProfile, so external playback overrides the loaded music setting.
        CheckExternalMusic();
	}

    void LateUpdate()
    {
		// Copies this frame's change flag into IsDirty and then clears it, so each frame's changes
		// are reported exactly once.
		m_isDirty = m_propertyChanged;
		m_propertyChanged = false;
	}

    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
        }
    }

    public void StartSession()
    {
		// Does nothing when the profile reference is null, for example on an instance that never
		// became the singleton.
		if (PlayerProfileManager != null)
        {
			this.IncrementSessionCounts();
            this.PlayerProfileManager.NumBattlesPassedInSession = 0;
            this.PlayerProfileManager.NumTimesAppLaunched++;
            this.PlayerProfileManager.NumLossesWithTankInSession = 0;
		}
	}

    /// <summary>
    /// If music is playing when the game starts, disable in-game music
    /// and stop the menu music
    /// </summary>
    private void CheckExternalMusic()
    {
        if (UNPCommon.IsMusicPlaying())
        {
            Instance.MusicEnabled = false;
            AudioManager.StopMenuMusic(true);
        }
    }

    private void IncrementSessionCounts()
    {
        // An upsell counter that is zero stays zero here, so counting starts only after other code
        // sets it to 1 or more. These two increments go through the properties, which also raise
        // the dirty flag.
        if (PlayerProfileManager.NumSessionsSinceFirstUpsell > 0)
        {
            NumSessionsSinceFirstUpsell++;
        }

        if (PlayerProfileManager.NumSessionsSinceSecondUpsell > 0)
        {
            NumSessionsSinceSecondUpsell++;
        }

        // Stops at Int32.MaxValue instead of wrapping to a negative number. ResetData sets the
        // counter to Int32.MaxValue, so it stays pinned there until other code lowers it.
        if (PlayerProfileManager.NumSessionsSinceInviteDisplayed < Int32.MaxValue)
        {
            NumSessionsSinceInviteDisplayed++;
        }
    }

    /*
     * @brief Resets Profile data to the default state, clears the slate - Use for debug/testing
     */
    public void ResetData()
    {
        // Clears in place the lists that UnlockedTanks and OwnedTanks return. When TankManager
        // exists, SetupInitialTankStates below then replaces them with new lists.
        UnlockedTanks.Clear ();
        OwnedTanks.Clear ();

        PlayerProfileManager.ClearPurchasedItems();
        PlayerProfileManager.ClearWaitingForDeliveryItems();
        PersistentGameObject.Instance.Shop.Reset();

		// Rebuilds the default unlocked and owned tanks and selects the default tank, matching
		// what Start does.
		if (TankManager.Instance != null)
		{
			SetupInitialTankStates();
			SetCurrentTank(m_defaultSelectedTank);
		}
		
		// Sound preferences
		MusicEnabled = true;
		SFXEnabled = true;
		
		this.PlayerProfileManager.Cash = 0;
        this.PlayerProfileManager.CashEarned = 0;
        this.PlayerProfileManager.CashSpent = 0;

        this.PlayerProfileManager.Gold = 0;
        this.PlayerProfileManager.GoldEarned = 0;
        this.PlayerProfileManager.GoldSpent = 0;
       

        // The level starts at 1, which matches the lower bound AddXP clamps to.
        this.PlayerProfileManager.PlayerLevel = 1;
        this.PlayerProfileManager.TotalEngagementsCompleted = 0;

        this.PlayerProfileManager.TotalTuneUps = 0;

        this.PlayerProfileManager.TotalConsecutiveWins = 0;        
        this.PlayerProfileManager.TotalFriendsInvited = 0;		
        this.PlayerProfileManager.TotalPhotosOfTankShared = 0;
        this.PlayerProfileManager.TotalNumberOfSinglePerfectShotKill = 0;
        this.PlayerProfileManager.TotalConsectutivePerfectShotsPerBattle = 0;
        this.PlayerProfileManager.DamageDealtPerShot = 0;
        this.PlayerProfileManager.TotalDamgeDealt = 0;
        this.PlayerProfileManager.TotalHurriedDeliveries = 0;
        this.PlayerProfileManager.TotalCamosPurchased = 0;
        this.PlayerProfileManager.TotalSwatchesPurchased = 0;
        this.PlayerProfileManager.TotalTanksPurchased = 0;
        this.PlayerProfileManager.TotalUpgradesPurchased = 0;
        this.PlayerProfileManager.TotalMaxedOutUpgradePurchased = 0;
        this.PlayerProfileManager.TotalMaxedOutTankUpgradePurchased = 0;
        this.PlayerProfileManager.TotalMaxedOutTankCamoPurchased = 0;
        this.PlayerProfileManager.TotalMaxedOutTankSwatchPurchased = 0;
        this.PlayerProfileManager.MaxAllTankTierPurchased = 0;
        this.PlayerProfileManager.LastSuccessfulMissionLadderId = -1;
        this.PlayerProfileManager.LastSuccessfulMissionNumber = -1;
        this.PlayerProfileManager.TotalMaxedOutTankUpgradeCamoSwatchPurchased = 0;
        // Unlike the guarded block in Start, this line reads TankManager.Instance directly, so
        // ResetData needs a TankManager present.
        this.PlayerProfileManager.TierTanksOwned = new int[TankManager.Instance.HighestTier + 1];
        // Assigned through the property, so this reset raises the dirty flag.
        TotalNumberOfTanksKilled = 0;
        RevokeVIP();

		SuppliesSystem.Instance.Init();
        UnlockedAchievementIds.Clear();
        AchievementManager.Instance.Reset();

        PlayerProfileManager.NumberOfFriendsInvitedToday = 0;
        PlayerProfileManager.NumberOfFBFriendsInvitedToday = 0;
        PlayerProfileManager.NumberOfTweetFriendsInvitedToday = 0;
        PlayerProfileManager.NumberOfMailFriendsInvitedToday = 0;
        PlayerProfileManager.NumberOfSMSFriendsInvitedToday = 0;
        PlayerProfileManager.HasInvitedAnyFriends = false;
        // Stores the current time so the next date check sees no change and does not reset the
        // invite counts a second time.
        PlayerProfileManager.LastDateRecorded = GetNewDate();
        
        PlayerProfileManager.CurrentUnlockedTier = 0;
        PlayerProfileManager.PlayerXP = 0;
        PlayerProfileManager.HasExperiencedDeliveryTime = false;
        // Creation time uses local time, while DealStartTime below uses UTC.
        PlayerProfileManager.ProfileCreationTime = System.DateTime.Now;
        // Int32.MaxValue here mirrors NumSessionsSinceInviteDisplayed below.
        this.PlayerProfileManager.NumBattlesSinceLastDeal = Int32.MaxValue;
        PlayerProfileManager.NumBattlesInLowerTier = 0;
        PlayerProfileManager.TotalWins = 0;
        PlayerProfileManager.TotalLosses = 0;
        PlayerProfileManager.TotalScore = 0;
        PlayerProfileManager.NumBattlesPassedInSession = 0;
        PlayerProfileManager.NumTimesAppLaunched = 1;
        PlayerProfileManager.ChosenTankSessionLosses = String.Empty;
        PlayerProfileManager.NumLossesWithTankInSession = 0;
        PlayerProfileManager.UpgradePartCriteriaMetCount = 0;
        PlayerProfileManager.ResetDailyWinCounts();
        PlayerProfileManager.ResetShownDailyComplete();
        this.PlayerProfileManager.HasCompletedDailiesOnce = false;
        PlayerProfileManager.LastTierDeal = 0;
        PlayerProfileManager.TimeSinceInviteDisplayed = DateTime.MinValue;
        PlayerProfileManager.NumSessionsSinceInviteDisplayed = Int32.MaxValue;
        PlayerProfileManager.ResetLossCounts();
		PlayerProfileManager.ResetNextDailyResetTimes();
        PlayerProfileManager.TotalHurriedDeliveries = 0;
        PlayerProfileManager.TotalUpgradeHurriedDeliveries = 0;
        PlayerProfileManager.GarageTiltEnabled = true;
        PlayerProfileManager.DealStartTime = System.DateTime.UtcNow;
        PlayerProfileManager.AcceptedChallengeMode = false;
        PlayerProfileManager.NumFinishedChallenges = 0;
        PlayerProfileManager.NumIncomingChallenges = 0;
        PlayerProfileManager.TotalNumChallenges = 0;
        PlayerProfileManager.HasChallengeNotifications = false;
        PlayerProfileManager.HasUnlimitedSupplies = false;
        // Asks the profile to save once after every field above has been written.
        this.PlayerProfileManager.FlagForSave();
    }

    /// <summary>
    /// Adds cashDiff to both the balance and the lifetime earned total. When giveXP is set, it
    /// grants (cashDiff / increment) * XP per increment; for example, 350 cash with 100 and 1 gives
    /// 3 XP. A negative cashDiff produces zero or negative XP, which AddXP ignores.
    /// </summary>
    public void AddCash(int cashDiff, bool giveXP)
    {
        PlayerProfileManager.Cash += cashDiff;
        PlayerProfileManager.CashEarned += cashDiff;
        if (giveXP)
        {
            AddXP((cashDiff / m_cashIncrementForXP) * m_xpEarnedPerCashIncrement);
        }
        
        NotifyPropertyChanged();
    }

    /// <summary>
    /// Subtracts from the balance with no floor and adds to the lifetime spent total. The new
    /// CashSpent total is reported to the Game Center CashSpent leaderboard, so GameCenter.Instance
    /// must exist. Spending can also earn XP when giveXP is set.
    /// </summary>
    public void SpendCash(int cashDiff, bool giveXP)
    {
        PlayerProfileManager.Cash -= cashDiff;
        PlayerProfileManager.CashSpent += cashDiff;

		GameCenter.Instance.ReportScore(GameCenter.LeaderBoard.CashSpent, PlayerProfileManager.CashSpent);

        if (giveXP)
        {
            AddXP((cashDiff / m_cashIncrementForXP) * m_xpEarnedPerCashIncrement);
        }
        NotifyPropertyChanged();
    }

    /// <summary>
    /// XP is based on cashWorth, not goldDiff, so a cashWorth of 0 adds gold without XP. The
    /// ad-reward handler at the end of the file relies on this by passing 0.
    /// </summary>
    public void AddGold(int goldDiff, int cashWorth)
    {
        PlayerProfileManager.Gold += goldDiff;
        PlayerProfileManager.GoldEarned += goldDiff;
        if (cashWorth > 0)
        {
            AddXP((cashWorth / m_cashIncrementForXP) * m_xpEarnedPerCashIncrement);
        }        
        NotifyPropertyChanged();
    }

    /// <summary>
    /// Subtracts goldDiff with no floor and adds it to GoldSpent. XP again comes only from
    /// cashWorth.
    /// </summary>
    public void SpendGold(int goldDiff, int cashWorth)
    {
        PlayerProfileManager.Gold -= goldDiff;
        PlayerProfileManager.GoldSpent += goldDiff;

        if (cashWorth > 0)
        {
            AddXP((cashWorth / m_cashIncrementForXP) * m_xpEarnedPerCashIncrement);
        }        
        NotifyPropertyChanged();
    }

    /// <summary>
    /// Non-positive gains return at once, so XP never drops here. Otherwise the method finds the
    /// level for the new total by walking the table upward from the current level, clamps it, caps
    /// XP at the top level, writes both values and raises PlayerXpHasChanged.
    /// </summary>
    public void AddXP(int xpIncrement)
    {
        if (xpIncrement <= 0)
        {
            return;
        }
        int newXP = PlayerXP + xpIncrement;
        // Stays 1 only when the loop below does not run, which happens when the stored level is at
        // or past the table length.
        int newLevel = 1;

        // Each threshold met moves newLevel to that entry's Level; the first threshold not met
        // takes the previous entry's Level and stops. With thresholds 0, 100, 250, 500 and Levels
        // 1 to 4, level 1 with 90 XP plus 200 gives 290 XP. 290 meets 100 and 250, fails 500, and
        // ends at Level 3.
        for (int nextLvl = this.PlayerLevel; nextLvl < m_playerLevelData.PlayerLevels.Length; ++nextLvl)
        {
            if (newXP < m_playerLevelData.PlayerLevels[nextLvl].XpThreshold)
            {
                newLevel = m_playerLevelData.PlayerLevels[nextLvl - 1].Level;
                break;
            }
            else
            {
                newLevel = m_playerLevelData.PlayerLevels[nextLvl].Level;
            }
        }

        // Keeps the level between 1 and the last index. Continuing the example, 90 XP plus 1000
        // gives 1090, which meets every threshold and reaches Level 4; the clamp brings it to 3,
        // the top level.
        newLevel = Mathf.Clamp(newLevel, 1, m_playerLevelData.PlayerLevels.Length - 1);

		//once the level cap is reached make sure its XP is the xp required to get to the max level
		if (newLevel == m_playerLevelData.PlayerLevels.Length - 1)
		{
			// At the top level XP is capped at the last threshold. Further gains are discarded,
			// and the progress fraction stays at 1 and does not run past it.
			newXP = Mathf.Min(newXP, m_playerLevelData.PlayerLevels[m_playerLevelData.PlayerLevels.Length-1].XpThreshold);
		}

        // XP is written before the level, and the level goes through its property setter, which
        // raises the dirty flag.
        this.PlayerProfileManager.PlayerXP = newXP;
        this.PlayerLevel = newLevel;

        // Raised only after both values are stored, so handlers that read PlayerXP or PlayerLevel
        // see the new values.
        if (PlayerXpHasChanged != null)
        {
            PlayerXpHasChanged(GetPlayerXPNormalisedPercentage(), this.PlayerLevel);
        }
    }

    /// <summary>
    /// Returns (XP - threshold[level - 1]) / (threshold[level] - threshold[level - 1]), using 0 as
    /// the lower bound at level 1 and the last threshold at the top. With thresholds 0, 100, 250,
    /// 500, level 3 and 290 XP gives (290 - 250) / (500 - 250) = 0.16. Adjacent thresholds must
    /// differ, or the divisor is zero.
    /// </summary>
    public float GetPlayerXPNormalisedPercentage()
    {
        int prevXP = PlayerProfileManager.PlayerLevel > 1 ? m_playerLevelData.PlayerLevels[PlayerProfileManager.PlayerLevel - 1].XpThreshold : 0;
        int nextXP = PlayerProfileManager.PlayerLevel < (m_playerLevelData.PlayerLevels.Length - 1) ? m_playerLevelData.PlayerLevels[PlayerProfileManager.PlayerLevel].XpThreshold : m_playerLevelData.PlayerLevels[m_playerLevelData.PlayerLevels.Length - 1].XpThreshold;
        return (float)(PlayerProfileManager.PlayerXP - prevXP) / (float)(nextXP - prevXP);
    }

    public float GetPlayerXPPercentage()
    {
        // The same fraction on a 0 to 100 scale; for example, 0.16 becomes 16.
        return 100f * GetPlayerXPNormalisedPercentage();
    }

    private bool HasExceededTotalInvites()
    {
        // Side effect: on a new UTC date, all five daily counters return to zero before the check
        // runs. This keeps the limits daily even when the app stays open past midnight.
        if (HasDateChanged())
        {
            this.PlayerProfileManager.NumberOfFriendsInvitedToday = 0;
            this.PlayerProfileManager.NumberOfFBFriendsInvitedToday = 0;
            this.PlayerProfileManager.NumberOfTweetFriendsInvitedToday = 0;
            this.PlayerProfileManager.NumberOfMailFriendsInvitedToday = 0;
            this.PlayerProfileManager.NumberOfSMSFriendsInvitedToday = 0;
            this.PlayerProfileManager.LastDateRecorded = GetNewDate();
        }

        // The total cap is inclusive. With the default 12, a player who has already sent 12
        // invites today is refused.
        if (this.PlayerProfileManager.NumberOfFriendsInvitedToday >= m_maxTotalInvitesPerDay)
        {
            return true;
        }
        return false;
    }

    public bool CanInviteFriend(Elvevik.Social.SocialMethod socialMethod)
    {
        bool retVal = true;
        // Starts with the total-cap message. Each channel case below replaces it even when the
        // answer is true, so the key only matters when the result is false.
        inviteString = "id_invite_a_friend_exceeded_total_invites";

        if (HasExceededTotalInvites())
        {
            retVal = false;
        }
        else
        {
            switch (socialMethod)
            {
                case Elvevik.Social.SocialMethod.Facebook:
                    // The per-channel test passes while today's count is at or below the limit.
                    // With the default of 3, a count of 3 still returns true.
                    retVal = this.PlayerProfileManager.NumberOfFBFriendsInvitedToday <= m_maxFBInvitesPerDay;
                    inviteString = "id_invite_a_friend_exceeded_fb_invites";
                    break;

                case Elvevik.Social.SocialMethod.Twitter:
                    retVal = this.PlayerProfileManager.NumberOfTweetFriendsInvitedToday <= m_maxTweetInvitesPerDay;
                    inviteString = "id_invite_a_friend_exceeded_tweet_invites";
                    break;

                case Elvevik.Social.SocialMethod.Mail:
                    retVal = this.PlayerProfileManager.NumberOfMailFriendsInvitedToday <= m_maxMailInvitesPerDay;
                    inviteString = "id_invite_a_friend_exceeded_mail_invites";
                    break;

                case Elvevik.Social.SocialMethod.iMessage:
                    retVal = this.PlayerProfileManager.NumberOfSMSFriendsInvitedToday <= m_maxSMSInvitesPerDay;
                    inviteString = "id_invite_a_friend_exceeded_sms_invites";
                    break;

                // Any other channel skips the per-channel limit and is decided by the total cap
                // alone.
                default: break;
            }
        }

        // A refusal does not show a message straight away; the popup comes two seconds later from
        // the coroutine.
        if (!retVal)
        {
            Debug.Log("EnergyAllowed::EnergyAllowed");
            StartCoroutine(DelayPopUp());
        }

        return retVal;
    }

    /// <summary>
    /// Runs as a coroutine on this component, so Unity stops it, and the popup never appears, if
    /// the GameObject is deactivated or destroyed during the wait.
    /// </summary>
    System.Collections.IEnumerator DelayPopUp()
    {
        yield return new WaitForSeconds(2f);
        DisplayIntivePopup();
    }

    private void DisplayIntivePopup()
    {
        SimplePopup popup = (SimplePopup)PopupManager.Instance.CreatePopUpMessage("Simple", true);
        if (popup != null)
        {
            popup.Title = "id_error";
            // Shows whichever key the latest CanInviteFriend call left in inviteString, not
            // necessarily the one from the call that scheduled this popup.
            popup.Body = inviteString;
        }
    }

    /// <summary>
    /// Records successful invites by adding numOfFriends to today's total, to the lifetime total
    /// (through the property, so the dirty flag is raised) and to the matching channel count. No
    /// limit or date rollover is checked here; CanInviteFriend is where those are tested.
    /// </summary>
    public void InvitedFriends(Elvevik.Social.SocialMethod socialMethod, int numOfFriends)
    {
        PlayerProfileManager.HasInvitedAnyFriends = true;
        this.PlayerProfileManager.NumberOfFriendsInvitedToday += numOfFriends;
        TotalFriendsInvited += numOfFriends;

        switch (socialMethod)
        {
            case Elvevik.Social.SocialMethod.Facebook:
                this.PlayerProfileManager.NumberOfFBFriendsInvitedToday += numOfFriends;
                break;

            case Elvevik.Social.SocialMethod.Twitter:
                this.PlayerProfileManager.NumberOfTweetFriendsInvitedToday += numOfFriends;
                break;

            case Elvevik.Social.SocialMethod.Mail:
                this.PlayerProfileManager.NumberOfMailFriendsInvitedToday += numOfFriends;
                break;

            case Elvevik.Social.SocialMethod.iMessage:
                this.PlayerProfileManager.NumberOfSMSFriendsInvitedToday += numOfFriends;
                break;

            default: break;
        }
    }

    /// <summary>
    /// Only marks the current frame as changed; it does not save. LateUpdate turns the mark into
    /// IsDirty.
    /// </summary>
    public void NotifyPropertyChanged()
    {
        m_propertyChanged = true;
    }

    /// <summary>
    /// Compares calendar dates only. A record at 23:50 UTC one day and a check at 00:10 UTC the
    /// next gives true. If the clock is set back to an earlier date, it gives false.
    /// </summary>
    private bool HasDateChanged()
    {
        // only interested in the Dates but not the timings
        return GetNewDate().Date.Ticks > this.PlayerProfileManager.LastDateRecorded.Date.Ticks;
    }

    private DateTime GetNewDate()
    {
        return DateTime.UtcNow;
    }
	
	public string GetLevelNameId(int level)
	{
		// The table is indexed by level minus one, so level 1 reads entry 0; a level below 1 is
		// outside the array.
		return m_playerLevelData.PlayerLevels[level-1].LevelNameId;
	}

	public string GetLevelInsigniaName(int level)
	{
		return m_playerLevelData.PlayerLevels[level-1].LevelInsigniaName;
	}

    /// <summary>
    /// Looks up a name and stores it on the profile. It uses the Game Center name unless that is
    /// empty or equals a localised not-available or not-logged-in message, then tries the Facebook
    /// name under the same empty or not-available test, and finally falls back to the localised
    /// default.
    /// </summary>
    private void SetPlayerName()
    {
        string playerName = GameCenter.Instance.UserName;

        if (string.IsNullOrEmpty(playerName) || playerName == Localiser.Instance.GetString("id_network_not_available") || playerName == Localiser.Instance.GetString("id_social_game_center_not_logged_in"))
        {
            playerName = SDFacebook.Instance.UserName;

            if (string.IsNullOrEmpty(playerName) || playerName == Localiser.Instance.GetString("id_network_not_available"))
            {
                playerName = Localiser.Instance.GetString("id_profile_default_player_name");
            }
        }

        this.PlayerProfileManager.PlayerName = playerName;
    }

    /// <summary>
    /// Looks up the given device first, then the "default" entry, and returns null if neither is
    /// present.
    /// </summary>
    public DeviceMetaData GetDeviceMetaData(string deviceID)
    {
        DeviceMetaData retVal = null;

        if (!this.m_deviceMetaMap.TryGetValue(deviceID, out retVal))
        {
            this.m_deviceMetaMap.TryGetValue("default", out retVal);
        }

        return retVal;
    }

    public DeviceMetaData GetCurrentDeviceMetaData()
    {
        return this.GetDeviceMetaData(this.GetDeviceID());
    }

    /// <summary>
    /// Picks an ID from Screen.width and Screen.height as reported, so orientation swaps which
    /// value each test checks, and the largest bracket is checked first. For example, 2048 by 1536
    /// gives "iPhone5", 1024 by 768 gives "iPadMini", 1136 by 640 gives "iPhone4S", and anything
    /// below 600 by 400 falls through to "iPhone5".
    /// </summary>
    public string GetDeviceID()
    {
        // Note: iPad is essentially two devices, the 2048 resolution space and the 1024 one
        //       Reading from the screen, is more useful
        int currWidth = Screen.width;
        int currHeight = Screen.height;

        if (currWidth >= 1800 && currHeight >= 900)
        {
            return "iPhone5";
        }

        if (currWidth >= 1000 && currHeight >= 650)
        {
            return "iPadMini";
        }

        if (currWidth >= 600 && currHeight >= 400)
        {
            return "iPhone4S";
        }

        return "iPhone5";
    }

    /// <summary>
    /// Replaces the profile's tank lists with new ones and clears upgrades, then sorts every
    /// TankManager tank by its configured unlock state. Unlocked tanks go to one list, owned tanks
    /// to the other, and any other state to neither. Each tank that has upgrades gets a slot per
    /// upgrade item.
    /// </summary>
    public void SetupInitialTankStates()
    {
        this.PlayerProfileManager.ClearUpgrades();
        this.PlayerProfileManager.UnlockedTanks = new List<string>();
        this.PlayerProfileManager.OwnedTanks = new List<string>();

        PlayerTank[] tanks = TankManager.Instance.Tanks; 
        for (int tankIndex = 0; tankIndex < tanks.Length; ++tankIndex)
		{
            switch(tanks[tankIndex].UnlockState)
			{
                case Tank.TankUnlockState.Unlocked	:	this.PlayerProfileManager.UnlockedTanks.Add(tanks[tankIndex].ID);	break;
                case Tank.TankUnlockState.Owned		:	this.PlayerProfileManager.OwnedTanks.Add(tanks[tankIndex].ID);	break;
			}
			if (tanks[tankIndex].Upgrades != null)
			{
				this.PlayerProfileManager.SetupUpgradesForTank(tanks[tankIndex].ID, tanks[tankIndex].Upgrades.Items.Count);
			}
        }
    }

    public void SetBoughtUpgradeLevelForTank(string tankID, int upgradeIndex, int upgradeLevel)
    {
		this.PlayerProfileManager.SetBoughtUpgradeLevelForTank(tankID, upgradeIndex, upgradeLevel);
	}

    public int GetBoughtUpgradeLevelForTank(string tankID, int upgradeIndex)
    {
		return this.PlayerProfileManager.GetBoughtUpgradeLevelForTank(tankID, upgradeIndex);
	}

    public void SetUpgradeLevelForTank(string tankID, int upgradeIndex, int upgradeLevel)
    {
		this.PlayerProfileManager.SetUpgradeLevelForTank(tankID, upgradeIndex, upgradeLevel);
	}
	
	public int GetUpgradeLevelForTank(string tankID, int upgradeIndex)
	{
		return this.PlayerProfileManager.GetUpgradeLevelForTank(tankID, upgradeIndex);
	}
	
	public void UnlockTank(string tankID)
	{
		this.PlayerProfileManager.UnlockTank(tankID);
	}
	
	public void BuyTank(string tankID)
	{
		this.PlayerProfileManager.BuyTank(tankID);
	}
	
	public bool IsTankUnlocked(string tankID)
	{
		return this.PlayerProfileManager.IsTankUnlocked(tankID);
	}
	
	public bool IsTankOwned(string tankID)
	{
		return this.PlayerProfileManager.IsTankOwned(tankID);
	}
	
	/// <summary>
	/// This overload only sets the tank by ID; unlike the PlayerTank overload below, it logs no
	/// analytics event.
	/// </summary>
	public void SetCurrentTank(string tankID)
    {
				this.PlayerProfileManager.SetCurrentTank(tankID);

    }

    public void SetCurrentTank(PlayerTank tankObject)
    {
    
        // The profile is updated before the analytics event is logged, so the event reads the
        // already-updated PlayerLevel.
        this.PlayerProfileManager.SetCurrentTank(tankObject);
		
        if (AnalyticsManager.Instance != null)
        {
            AnalyticsManager.Instance.LogEvent(new GAME_TankSelected
            {
                PlayerLevel = this.PlayerLevel,
                TankSelected = tankObject.MetaData.TankName,
                SelectedTankTier = (tankObject.Tier + 1)// tier in backend is zero-indexed, UI one-indexed

            });
        }
    }

    /// <summary>
    /// Stores both the shop ID and the tank object, so SelectedArmsDealerTankID and
    /// SelectedArmsDealerTank always come from the same call.
    /// </summary>
    public void SetCurrentArmsDealerTank(PlayerTank tankObject)
    {
        this.PlayerProfileManager.SelectedArmsDealerTankID = tankObject.ShopId;
        this.PlayerProfileManager.SelectedArmsDealerTank = tankObject;
    }

    public static bool IsMusicEnabled()
    {
        // Returns true when no singleton exists yet, so audio counts as enabled before Awake has
        // registered an instance.
        return (PersistentGameData.ms_instance == null) || (PersistentGameData.ms_instance != null && PersistentGameData.ms_instance.MusicEnabled);
    }
    
    public static bool IsSFXEnabled()
    {
        return (PersistentGameData.ms_instance == null) || (PersistentGameData.ms_instance != null && PersistentGameData.ms_instance.SFXEnabled);
    }
	
	public CamoDefinition GetCamoCustomization(string tankId)
	{
		return this.PlayerProfileManager.GetCamoCustomization(tankId);
	}

    public bool HasAttemptedCampaignInFlow()
    {
        return this.PlayerProfileManager.HasAttemptedCampaignInFlow();
    }

    public void SetAttemptedCampaignInFlow(bool value)
    {
        this.PlayerProfileManager.SetAttemptedCampaignInFlow(value);
    }

    public int GetCurrentMissionForLadder(string ladderId)
    {
        return this.PlayerProfileManager.CurrentMission(ladderId);
    }

    public bool HasCompletedMissionForLadder(string ladderId, int missionNumber)
    {
        return this.PlayerProfileManager.HasCompletedMission(ladderId, missionNumber);
    }

    public void SetMissionComplete(string ladderId, int missionNumber)
    {
        this.PlayerProfileManager.SetMissionCompleted(ladderId, missionNumber);
    }

    public void DebugOverwriteCurrentLadderMission(string ladderId, int missionNumber)
    {
        this.PlayerProfileManager.DebugOverwriteCurrentLadderMission(ladderId, missionNumber);
    }

    public void DebugResetAllLadders()
    {
        this.PlayerProfileManager.DebugResetAllLadders();
    }

    public void DebugResetAllDailies()
    {
        this.PlayerProfileManager.DebugResetAllDailies();
    }

    public void DebugResetDailyConsecutiveCount()
    {
        this.PlayerProfileManager.DebugResetDailyConsecutiveCount();
    }

    public void UnlockAllLadders()
    {
        this.PlayerProfileManager.UnlockAllLadders();
    }

    public void SetAllDailiesAsComplete()
    {
        this.PlayerProfileManager.DebugSetAllDailiesComplete();
    }

    public void SetAllDailiesToPenultimate()
    {
        this.PlayerProfileManager.DebugSetAllDailiesToPenultimate();
    }

    public int NumRemainingDailyMissions(string ladderId)
    {
        return this.PlayerProfileManager.NumRemainingMissionsInDaily(ladderId);
    }

	public bool IsDailyChallengeFree(string ladderId)
	{
		return this.PlayerProfileManager.IsDailyLadderAvailible(ladderId);
	}
	
	public void SetDailyChallengeForTomorrow(string ladderId)
	{
		this.PlayerProfileManager.SetDailyLadderTimeForNextDay(ladderId);
	}

	public List<KeyValuePair<string, DateTime>> DebugDailyTimes()
	{
		return this.PlayerProfileManager.DebugDailyTimes();
	}

    public List<KeyValuePair<string, int>> LadderProgression()
    {
        return this.PlayerProfileManager.DebugLadderProgression();
    }

    public void UnlockAllDailies()
    {
        this.PlayerProfileManager.UnlockAllDailies();
    }

	public DateTime LastDailyCompleteDate()
	{
		return this.PlayerProfileManager.LastDailyCompleteDate();
	}

	public int ConsecutiveDailyCount()
	{
		return this.PlayerProfileManager.ConsecutiveDailyCount();
	}
	
	public int ModifyDailyReward(int baseReward)
	{
		return this.PlayerProfileManager.ModifyDailyReward(baseReward);
	}

	public int ModifyDailyRewardTomorrow(int baseReward)
	{
		return this.PlayerProfileManager.ModifyDailyRewardTomorrow(baseReward);
	}

    public void AddDailyWon(string ladderID)
    {
        this.PlayerProfileManager.AddDailyWon(ladderID);
    }

    public int GetDailyWonCount(string ladderID)
    {
        return this.PlayerProfileManager.GetDailyWonCount(ladderID);
    }

    public void SetDailyCompleteShown(string ladderID, bool hasShown)
    {
        this.PlayerProfileManager.SetDailyCompleteShown(ladderID, hasShown);
    }

    public bool HasShownDailyComplete(string ladderID)
    {
        return this.PlayerProfileManager.HasShownDailyComplete(ladderID);
    }

	public void AddLossCount(LadderData.LadderMissionType missionType)
	{
		this.PlayerProfileManager.AddLossCount(missionType);
	}

	public int GetLossCount(LadderData.LadderMissionType missionType)
	{
		return this.PlayerProfileManager.GetLossCount(missionType);
	}
	
	#region Purchase items functions

    public void AddPurchasedItem(string itemID)
    {
        this.PlayerProfileManager.AddPurchasedItem(itemID);
    }

    public void AddWaitingForDeliveryItem(string itemId, DateTime purchasedTime, int remaingDeliveryTime)
    {
        this.PlayerProfileManager.AddWaitingForDeliveryItem(itemId, purchasedTime, remaingDeliveryTime);
    }

    public bool IsWaitingForDelivery(string itemID)
    {
        return this.PlayerProfileManager.IsWaitingForDelivery(itemID);
    }

    public int GetTimeLeftInSecondsForDelivery(string itemID)
    {
        // Returns 0 when the item is not in the waiting list.
        PlayerProfile.WaitingForDeliveryItem waitingForDeliveryItem = this.PlayerProfileManager.FindWaitingForDeliveryItem(itemID);
        if (waitingForDeliveryItem != null)
        {
            return waitingForDeliveryItem.RemainingDeliveryTime;
        }
        return 0;
    }

    /// <summary>
    /// Cost is the number of started delivery intervals left, rounded up, times the item's gold
    /// cost per interval. For example, 250 seconds left with a 60-second interval gives ceil(4.17)
    /// = 5 intervals. It returns 0 when PersistentGameObject is absent or the item is not waiting.
    /// </summary>
    public int GetGoldCostForDelivery(string itemID)
    {
        if (PersistentGameObject.Instance != null)
        {
            PlayerProfile.WaitingForDeliveryItem waitingForDeliveryItem = this.PlayerProfileManager.FindWaitingForDeliveryItem(itemID);
            ShopItem item = PersistentGameObject.Instance.Shop.GetItem(itemID);

            if (waitingForDeliveryItem != null)
            {
                float timeToDeliver = waitingForDeliveryItem.RemainingDeliveryTime;
                float timeIntervalInSeconds = item.DeliveryIntervalInSeconds;
                int pricingCostModifier = Mathf.CeilToInt(timeToDeliver / timeIntervalInSeconds);
                return item.GoldDeliveryCostPerInterval * pricingCostModifier;
            }
        }
        return 0;
    }

    /// <summary>
    /// Cancels the matching local notification first: the tank notification for tank items, the
    /// part notification for every other type. It then marks the item delivered on the profile and
    /// finally lets the shop apply the delivery.
    /// </summary>
    public void DeliverPurchasedItem(string itemId)
    {
        ShopItem shopItem = PersistentGameObject.Instance.Shop.GetItem(itemId);
        if (shopItem.ItemType == ShopItem.ShopItemType.Tank)
        {
            LocalNotificationScheduler.Instance.CancelNotification("ID_LOCAL_TANK_DELIVERED", itemId);
        }
        else // part
        {
            LocalNotificationScheduler.Instance.CancelNotification("ID_LOCAL_PART_DELIVERED", itemId);
        }

        this.PlayerProfileManager.DeliverPurchasedItem(itemId);
        PersistentGameObject.Instance.Shop.Deliver(shopItem);
    }

    public void RedeemFreeTank()
    {
        // Passes the profile's stored DealStartTime; ResetData sets that time to the current UTC
        // time.
        this.m_freeTankDeal.RedeemFreeTank(this.PlayerProfileManager.DealStartTime);
    }

    public bool CanRedeemFreeTank()
    {
        return this.m_freeTankDeal.CanRedeemFreeTank(this.PlayerProfileManager.DealStartTime);
    }

    #endregion

	#region VIP functions
	
	public void BecomeVIP()
	{
		this.PlayerProfileManager.BecomeVIP();
	}
	
	public void RevokeVIP()
	{
		this.PlayerProfileManager.RevokeVIP();
	}

	public void UnlockNextTier(int currentTier)
	{
		this.PlayerProfileManager.UnlockNextTier(currentTier);
	}

	#endregion

    #region TuneUp functions

    /// <summary>
    /// These tune-up methods read PlayerProfile.Instance directly rather than the cached reference,
    /// so they do not depend on this instance having won Awake.
    /// </summary>
    public int TotalTuneUps()
    {
        return PlayerProfile.Instance.TotalTuneUps;
    }

    public bool HasTuneUps()
    {
		return TotalTuneUps() > 0;
	}
	
	public void SpendTuneUp()
	{
        DebugUtils.Assert(TotalTuneUps() > 0, "Trying to spend a Tune Up when we have none");

        // The guard keeps the count from dropping below zero even when the assert above is not
        // enforced.
        if (TotalTuneUps() > 0)
		{
            PlayerProfile.Instance.TotalTuneUps--;
		}
	}

    public void AddTuneUps(int amount)
    {
        // No bound is checked here, so a negative amount lowers the count and can take it below
        // zero, unlike RemoveTuneUps.
        PlayerProfile.Instance.TotalTuneUps += amount;
    }
	
	public void RemoveTuneUps(int amount)
	{
        // The result is floored at zero; for example, removing 5 from 2 leaves 0.
        PlayerProfile.Instance.TotalTuneUps -= amount;

        if (PlayerProfile.Instance.TotalTuneUps < 0)
        {
            PlayerProfile.Instance.TotalTuneUps = 0;
        }
    }

    #endregion

    public static void DoProfileReset()
    {
        // Deletes every stored preference first. The in-memory reset that follows then writes
        // default values and flags them for saving. The prefs deletion runs even when no instance
        // exists.
        SDDPrefs.DeleteAll();
        
        if (Instance != null)
        {
            Instance.ResetData();
            Instance.DebugResetAllLadders();
        }

        if (SuppliesSystem.Instance != null)
        {
            SuppliesSystem.Instance.ReplenishEnergy();
        }

        if (GameCenter.Instance != null)
        {
            GameCenter.Instance.Reset();
        }
    }

    /// <summary>
    /// Handler for the ad reward subscribed in Start. When the supplies-video flag is set, it
    /// grants energy equal to the invite energy reward and clears the flag. Otherwise it adds gold
    /// through the singleton with a cashWorth of 0, so no XP is earned, refreshes the toolbar
    /// labels if a toolbar exists and sends an analytics event.
    /// </summary>
    private void AddGold(int amount)
    {
        if(WatefallRewardModel.IsSuppliesVideo)
        {
            SuppliesSystem.Instance.IncrementEnergy(Instance.EnergyRewardForInvitingAFriend);

            WatefallRewardModel.IsSuppliesVideo = false;
        }
        else
        {
            // Passing 0 as cashWorth selects the public two-argument overload and skips the XP
            // conversion.
            PersistentGameData.Instance.AddGold(amount, 0);

            if(ToolBar.Instance != null)
            {
                ToolBar.Instance.UpdateCashAndGoldLabels();
            }

            if (UnityEngine.Debug.isDebugBuild)
            {
                UnityEngine.Debug.Log("################################################################################## Event Triggered ##################");
            }
            // The last two arguments are the amount granted and the gold balance after the grant,
            // both sent as strings.
            RalletecMobileAnalyticsManager.getInstance().SendEvent("Free Gold", "Watched Video;" + string.Empty + ";" + string.Empty + ";" + string.Empty + ";" + string.Empty +
                ";" + string.Empty + ";" + string.Empty + ";" + string.Empty + ";" + string.Empty + ";" + string.Empty +
                ";" + string.Empty, "1", amount.ToString(), PersistentGameData.Instance.Gold.ToString());
        }
    }

    /// <summary>
    /// Holds tuning values with defaults set in the constructor; HealthFactor starts at 1.0.
    /// </summary>
    public class TweekingData
    {
        public TweekingData()
        {
            this.HealthFactor = 1.0f;
        }

        public float HealthFactor
        {
            get;
            set;
        }
    }
}
