/*
 * Runs the in-battle pause menu. Open mutes the sound effects that are playing and records the
 * pause state in BackKeyEnums. It also matches the music and sound toggle sprites to the stored
 * settings and picks the full or reduced button set. Resume closes at once. Restart and quit go
 * through a shared TwoButtonPopup, and its success callbacks raise OnRestart/OnResume or OnQuit
 * before closing. OnClose, hooked in Open, restores the sound mute from the stored setting and
 * sets the game state back to Battle. Update treats the back key as resume only while the pause
 * menu itself is the current popup state.
 */
using UnityEngine;

public class PausePopup : Popup
{
    private const string c_musicOnLocId = "id_options_music_on";
    private const string c_musicOffLocId = "id_options_music_off";
    private const string c_soundOnLocId = "id_options_sound_on";
    private const string c_soundOffLocId = "id_options_sound_off";

    /// <summary>
    /// Sprite name used as the image of both the restart and the quit confirmation dialogs.
    /// </summary>
    [SerializeField]
    private string m_characterImageName = "help_arms_dealer";

    /// <summary>
    /// SetMusicButton keeps exactly one of m_musicBtnOn and m_musicBtnOff enabled; SetSoundButton
    /// does the same for the sfx pair.
    /// </summary>
    [SerializeField]
    private UISprite m_musicBtnOn;

    [SerializeField]
    private UISprite m_musicBtnOff;

    [SerializeField]
    private UISprite m_sfxBtnOn;

    [SerializeField]
    private UISprite m_sfxBtnOff;

    /// <summary>
    /// Open hides this during tutorials.
    /// </summary>
    [SerializeField]
    private GameObject m_quitButton;

    /// <summary>
    /// Open activates exactly one of the full and reduced sets; the reduced set is for
    /// DailyAssignment and MultiplayerChallenge ladder battles only.
    /// </summary>
    [SerializeField]
    private GameObject m_buttonsFullSet;

    [SerializeField]
    private GameObject m_buttonsReducedSet;

    /// <summary>
    /// Each listener receives this popup; OnResume is also raised after a confirmed restart, right
    /// after OnRestart.
    /// </summary>
    public System.Action<PausePopup> OnResume;
    public System.Action<PausePopup> OnRestart;
    /// <summary>
    /// The bool is false for a confirmed quit and true when the player accepted going to the shop
    /// because supplies were short.
    /// </summary>
    public System.Action<PausePopup, bool> OnQuit;
    /// <summary>
    /// Settings.m_numberOfSupplies is the supply cost that is checked and deducted when a
    /// non-tutorial battle is restarted, so it must be set before restart can be pressed.
    /// </summary>
    public BattleSettings Settings;

    /// <summary>
    /// A single confirmation dialog shared by restart and quit; every confirmation callback sets it
    /// to null so the next press creates a new one.
    /// </summary>
    private TwoButtonPopup m_dialog;

    /// <summary>
    /// Returns true if the wave the player is playing is a tutorial.
    /// </summary>
    public bool IsTutorial
    {
        get
        {
            // True only when a TutorialSystem exists and reports an abnormal battle; with no
            // TutorialSystem the battle counts as non-tutorial.
            return TutorialSystem.Instance != null && !TutorialSystem.Instance.IsNormalBattle;
        }
    }

    public override void Open()
    {
        // Mute the current sfx playing.
        AudioManager.MuteSound(true);
        // OnClose undoes the pause-time mute and game state once this popup closes.
        OnClosed += OnClose;
        // Update checks these three values before treating the back key as resume.
        BackKeyEnums.setGameState(gameState.BattleStageScene);
        BackKeyEnums.m_menuState = menuState.Pause;
        BackKeyEnums.m_popUpState = popUpState.BattlePausedMenu;
        SetMusicButton(PersistentGameData.Instance.MusicEnabled);
        SetSoundButton(PersistentGameData.Instance.SFXEnabled);

        // Hide the quit button if this is a tutorial.
        m_quitButton.SetActive(IsTutorial == false);

        /// Disable certain parts of the UI during special missions
        if (MissionSettings.Instance != null)
        {
            // A daily assignment or multiplayer challenge gets the reduced set; every other ladder
            // type gets the full set.
            if ((MissionSettings.Instance.CurrentBattleSettings.LadderType == LadderData.LadderMissionType.DailyAssignment) ||
               (MissionSettings.Instance.CurrentBattleSettings.LadderType == LadderData.LadderMissionType.MultiplayerChallenge))
            {
                m_buttonsFullSet.SetActive(false);
                m_buttonsReducedSet.SetActive(true);
            }
            else
            {
                m_buttonsFullSet.SetActive(true);
                m_buttonsReducedSet.SetActive(false);
            }
        }
        else
        {
            // Avoid the case of having no reference to mission settings
            m_buttonsFullSet.SetActive(true);
            m_buttonsReducedSet.SetActive(false);
        }
    }

    /// <summary>
    /// The button argument is unused, which lets Update call this with null; listeners are notified
    /// first, then the popup closes.
    /// </summary>
    private void OnResumePressed(GameObject resumeBtn)
    {
        if (OnResume != null)
        {
            OnResume(this);
        }

        Close();
    }

    private void OnRestartPressed(GameObject restartBtn)
    {
        // Tutorials restart at once with no confirmation, and OnRestartSuccess spends no supplies
        // for them.
        if (IsTutorial == true)
        {
            OnRestartSuccess();
        }
        else
        {
            // Create a confirmation popup
            if (m_dialog == null)
            {
                // Because of the 'as' cast, m_dialog stays null if the created popup is not a
                // TwoButtonPopup, and then no confirmation is set up.
                m_dialog = PopupManager.Instance.CreatePopUpMessage("TwoButtonPopup", true) as TwoButtonPopup;
            }

            if (m_dialog != null)
            {
                m_dialog.Image = m_characterImageName;
                m_dialog.PopupDisplayMode = TwoButtonPopup.DisplayMode.Image;

                // For example, a cost of 5 with enough energy asks to spend 5 supplies and
                // accepting restarts; with less energy, accepting goes to OnGoToShop instead.
                if (SuppliesSystem.Instance.HasEnoughEnergy(Settings.m_numberOfSupplies))
                {
                    m_dialog.TitleID = Localiser.Instance.GetString("id_restart_supplies_title");
                    m_dialog.BodyID = Localiser.Instance.GetString("id_restart_supplies_body", Settings.m_numberOfSupplies);
                    m_dialog.OnSuccess += OnRestartSuccess;
                }
                else
                {
                    m_dialog.TitleID = Localiser.Instance.GetString("id_not_enough_supplies_restart_title");
                    m_dialog.BodyID = Localiser.Instance.GetString("id_not_enough_supplies_restart_body");
                    m_dialog.OnSuccess += OnGoToShop;
                }

                // Rejecting either variant only clears m_dialog, and the pause menu stays open.
                m_dialog.OnReject += OnRestartRejection;
            }

        }
        // Runs on the tutorial path too, and moves the back-key state away from BattlePausedMenu
        // so Update stops resuming.
        BackKeyEnums.setPopUpState(popUpState.PauseRestart.ToString(), true);
    }

    private void OnMusicPressed(GameObject musicBtn)
    {
        // Flips the stored flag, then refreshes the sprites and the analytics event from the new
        // value.
        PersistentGameData.Instance.MusicEnabled = !PersistentGameData.Instance.MusicEnabled;
        SetMusicButton(PersistentGameData.Instance.MusicEnabled);

        // Turning music off stops these three named tracks; turning it back on does not restart
        // them.
        if (!PersistentGameData.Instance.MusicEnabled)
        {
            // Lets stop any non essential music
            AudioManager.StopSound("WinMusic");
            AudioManager.StopSound("LoseMusic");
            AudioManager.StopSound("IntroMusic");
        }

        if (AnalyticsManager.Instance != null)
        {
            AnalyticsManager.Instance.LogEvent(new GAME_MusicButtonToggled
            {
                On = PersistentGameData.Instance.MusicEnabled
            });
        }
    }

    private void OnSoundPressed(GameObject sfxBtn)
    {
        // Sound effects stay muted whatever the new value is; the new setting takes effect when
        // OnClose mutes according to SFXEnabled.
        PersistentGameData.Instance.SFXEnabled = !PersistentGameData.Instance.SFXEnabled;
        // Keep the current sfx muted while paused.
        AudioManager.MuteSound(true);

        SetSoundButton(PersistentGameData.Instance.SFXEnabled);

        if (AnalyticsManager.Instance != null)
        {
            AnalyticsManager.Instance.LogEvent(new GAME_SoundButtonToggled
            {
                On = PersistentGameData.Instance.SFXEnabled
            });
        }
    }

    /// <summary>
    /// For example, on=true shows m_musicBtnOn and hides m_musicBtnOff.
    /// </summary>
    private void SetMusicButton(bool on)
    {
        m_musicBtnOn.enabled = on;
        m_musicBtnOff.enabled = !on;
    }

    private void SetSoundButton(bool on)
    {
        m_sfxBtnOn.enabled = on;
        m_sfxBtnOff.enabled = !on;
    }

    /// <summary>
    /// The button argument is unused.
    /// </summary>
    private void OnQuitPressed(GameObject pauseBtn)
    {
        // Create a confirmation popup
        if (m_dialog == null)
        {
            // Reuses m_dialog if it is still set, otherwise creates one with the same 'as' cast as
            // the restart path.
            m_dialog = PopupManager.Instance.CreatePopUpMessage("TwoButtonPopup", true) as TwoButtonPopup;
        }

        if (m_dialog != null)
        {
            m_dialog.Image = m_characterImageName;
            m_dialog.PopupDisplayMode = TwoButtonPopup.DisplayMode.Image;
            m_dialog.TitleID = Localiser.Instance.GetString("id_are_you_sure_quit_title");
            m_dialog.BodyID = Localiser.Instance.GetString("id_are_you_sure_quit_body");
            m_dialog.OnSuccess += OnQuitSuccess;
            m_dialog.OnReject += OnQuitRejection;
        }

        // Moves the back-key state to the quit confirmation, which stops Update from resuming.
        BackKeyEnums.setPopUpState(popUpState.PauseQuitPopUp.ToString(), true);
    }

    private void OnClose()
    {
        // SFXEnabled true gives MuteSound(false), which ends the mute Open applied.
        AudioManager.MuteSound(!PersistentGameData.Instance.SFXEnabled);
        BackKeyEnums.setGameState(gameState.Battle);
    }

    #region Confirmation Callbacks

    private void OnQuitSuccess()
    {
        m_dialog = null;

        if (OnQuit != null)
        {
            // false marks an ordinary quit, not a trip to the shop.
            OnQuit(this, false);
        }
        Close();
    }

    private void OnQuitRejection()
    {
        m_dialog = null;
    }

    /// <summary>
    /// The shared restart path: confirmed restarts reach it from the dialog, and tutorials reach it
    /// directly from OnRestartPressed.
    /// </summary>
    private void OnRestartSuccess()
    {
        m_dialog = null;
        if (IsTutorial == false)
        {
            if (AnalyticsManager.Instance != null)
            {
                AnalyticsManager.Instance.LogEvent(new GAME_SuppliesUsed
                {
                    PlayerLevel = PersistentGameData.Instance.PlayerLevel,
                    UsedFrom = "Pause Menu"
                });
            }

            // Deducts the same Settings.m_numberOfSupplies that OnRestartPressed checked with
            // HasEnoughEnergy.
            SuppliesSystem.Instance.DecrementEnergy(Settings.m_numberOfSupplies);
        }

        // Perform the callback
        if (OnRestart != null)
        {
            // OnRestart is raised before OnResume, and the popup closes only after both.
            OnRestart(this);
        }

        if (OnResume != null)
        {
            OnResume(this);
        }

        Close();
    }

    /// <summary>
    /// Success of the not-enough-supplies restart dialog, which reports a quit with true so the
    /// listener can route to the shop.
    /// </summary>
    private void OnGoToShop()
    {
        m_dialog = null;
        if (OnQuit != null)
        {
            OnQuit(this, true);
        }
        Close();
    }

    private void OnRestartRejection()
    {
        m_dialog = null;
    }

    #endregion Confirmation Callbacks

    /// <summary>
    /// Polls every frame; all five BackKeyEnums conditions must hold, so the back key does nothing
    /// here while a restart or quit confirmation state is set.
    /// </summary>
    void Update()
    {
        if ((BackKeyEnums.m_gameState == gameState.BattleStageScene) && (BackKeyEnums.m_activeBackKey == true) && (BackKeyEnums.m_exitBackKey == true) && (BackKeyEnums.m_menuState == menuState.Pause) && (BackKeyEnums.m_popUpState == popUpState.BattlePausedMenu))
        {
            OnResumePressed(null);
            // Consumes the back-key press so it is not handled again on the next frame.
            BackKeyEnums.m_exitBackKey = false;
            Debug.Log("------------------Game Pause Popup----------------------");
        }
    }
}
