/*
 * Runs the main menu screen: enabling it shows the object, starts menu music with a tier
 * parameter, mutes ambiance and starts Game Center sign-in, and entering it requests an ad
 * placement. Button clicks either go to other named screens or, for rankings, start the Google
 * Play flow. The single m_dialog popup is shared by the Google Play sign-in prompt and the
 * back-key exit confirmation, and the handlers attached to it decide whether confirming signs in
 * or quits. m_isLoginPress marks a sign-in started from this menu, so the authentication callback
 * only navigates or reports errors for attempts the user asked for.
 */
using UnityEngine;
using System;

/// <summary>
/// Main menu UI.
/// </summary>
public class MainMenuUI : MonoBehaviour,IFrontendScreen
{
	private TwoButtonPopup m_dialog;
	/// <summary>
	/// Set just before PlayGameServices.authenticate() and cleared at the end of every
	/// OnAuthenticate call.
	/// </summary>
	private bool m_isLoginPress = false;

	[SerializeField]
	private WTFJourney m_startJourney;

	private void Start()
	{
		// Caches the sign-in state at start; OnApplicationPause and OnGoogleService refresh it
		// later.
		GooglePlayMenu.m_SingGooglePlay = PlayGameServices.isSignedIn();
		// Plain assignment, so this replaces any authentication callback registered before rather
		// than adding to it.
		GoogleServicesManager.Instance.Authenticat = OnAuthenticate;
	}

	/// <summary>
	/// Call when unload screen.
	/// </summary>
	private void OnDestroy()
	{
		if(GoogleServicesManager.ISintance != null) {
			GoogleServicesManager.Instance.Authenticat = OnAuthenticate;
		}
	}

	public void EnableScreen(IScreenSetupParams setupParams)
	{
		gameObject.SetActive(true);

		if (PersistentGameData.Instance.MusicEnabled)
		{
			AudioManager.PlayMenuMusic();

			// The tier is clamped to the ladder's maximum and then passed one higher, so the audio
			// parameter starts at 1. For example, unlocked tier 7 with a maximum of 5 gives 5 and
			// sends 6.0.
			int tier = PersistentGameData.Instance.CurrentUnlockedTier;

			// Value will exceed the Limit after all prize currency is exhausted.
			if (tier > PersistentGameObject.Instance.LadderManager.MaxAvailableTier) {
				tier = PersistentGameObject.Instance.LadderManager.MaxAvailableTier;
			}

			AudioManager.UpdateSound("FE_Music", "Tier",(float) (tier+1));
		}

		// Runs whether or not music is enabled, so ambiance is always silenced on the menu.
		AudioManager.SetSoundVolume("AMB/Ambiance", 0);

		if (GameCenter.Instance != null)
		{
			GameCenter.Instance.AuthenticateLocalUser();
		}
	}

	public void EnterScreen()
	{
        PlacementManager.ContentRequest("main_menu_ad");
	}

	public void ExitScreen()
	{
	}

	public void DisableScreen()
	{
		gameObject.SetActive(false);
	}

	public void PlayEnterAnimation()
	{
	}

	public void PlayExitAnimation()
	{
	}

	private void OnNextClicked(GameObject button)
	{
		// While the start journey is active, Next plays the tutorial instead of opening the
		// garage.
		if (WTFJourneyManager.Instance.ActiveJourney != null && WTFJourneyManager.Instance.ActiveJourney == m_startJourney)
		{
			WTFJourneyManager.Instance.PlayTutorial();
		}
		else
		{
		FrontendManager.Instance.Goto("Garage");
		}
	}

	private void OnOptionsClicked(GameObject button)
	{
		FrontendManager.Instance.Goto("Options");
	}

	private void OnRankingClicked(GameObject button)
	{

		OnGoogleService();
	}

	private void OnMedalsClicked(GameObject button)
	{
		FrontendManager.Instance.Goto("Achievements");
	}

	private void OnStatsClicked(GameObject button)
	{
		FrontendManager.Instance.Goto("Stats");
	}

	private void OnApplicationPause(bool pause) {

		if (!pause){
			GooglePlayMenu.m_SingGooglePlay =  PlayGameServices.isSignedIn();
		}

	}

	
	/// <summary>
	/// Re-reads the sign-in state first. A signed-in user goes straight to the Google Play screen;
	/// otherwise a two-button popup is reused or created, and its success and reject events lead to
	/// OnSuccess and OnRejection.
	/// </summary>
	private void OnGoogleService()
	{

		GooglePlayMenu.m_SingGooglePlay =  PlayGameServices.isSignedIn();
		if (GooglePlayMenu.m_SingGooglePlay){
			FrontendManager.Instance.Goto("GooglePlayScreen");
		}else{
			if(m_dialog == null) {
				m_dialog = PopupManager.Instance.CreatePopUpMessage("TwoButtonPopup", true) as TwoButtonPopup;

			}
			if(m_dialog != null) {
				m_dialog.PopupDisplayMode = TwoButtonPopup.DisplayMode.NoImage;
				m_dialog.TitleID = Localiser.Instance.GetString(string.Empty);
				m_dialog.BodyID = Localiser.Instance.GetString("id_googleplayservices_info");
				m_dialog.OnSuccess += OnSuccess;
				m_dialog.OnReject += OnRejection;
			}

		}


	}

	/// <summary>
	/// Clears m_dialog so the next prompt builds a fresh popup. With no network an error popup is
	/// shown and no sign-in starts.
	/// </summary>
	private void OnSuccess() {
		m_dialog = null;
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			SimplePopup m_Simple = (SimplePopup)PopupManager.Instance.CreatePopUpMessage("Simple", true);
			if(m_Simple != null) {
				m_Simple.Title = "id_error";
				m_Simple.Body = "id_network_not_available";
			}
		}else{
			// Must be set before authenticate() so that OnAuthenticate treats the result as
			// user-initiated.
			m_isLoginPress = true;
			PlayGameServices.authenticate();
			if (Debug.isDebugBuild) Debug.Log("Devon  :PlayGameServices.authenticate()");
		}
	}

	private void OnRejection() {
		Debug.Log("Devon : MainMenuUI OnQuitRejection:PRESSS ----------- NO");
		GooglePlayMenu.m_SingGooglePlay =  PlayGameServices.isSignedIn();
	}

	/// <summary>
	/// On success the cached flag is refreshed and the Google Play screen opens only for a
	/// user-started sign-in. On failure an error popup appears only if the user started the sign-in
	/// and the current screen is named "MainMenu".
	/// </summary>
	private void OnAuthenticate()
	{
		if (Debug.isDebugBuild) Debug.Log("Devon  :--------CAll GOOLGE --------authenticate()");

		if(GoogleServicesManager.Instance.isAuthenticat) {

			GooglePlayMenu.m_SingGooglePlay =  PlayGameServices.isSignedIn();
			if (m_isLoginPress) FrontendManager.Instance.Goto("GooglePlayScreen");
		}else{
			if (m_isLoginPress && FrontendManager.Instance != null && FrontendManager.Instance.CurrentScreen.name  =="MainMenu") {
				SimplePopup m_Simple = (SimplePopup)PopupManager.Instance.CreatePopUpMessage("Simple");
				if(m_Simple != null) {
					m_Simple.Title = "id_error";
					m_Simple.Body = "ID_GOOGLEPLAYSERVICES_AUTH_ERROR";
				}
			}
		}
		m_isLoginPress = false;

	}

	private void Update()
	{
		//Launch Exit dialog
		if (BackKeyEnums.m_activeBackKey && BackKeyEnums.m_exitBackKey){
			
			// The exit dialog only opens on the main menu state, outside the special splash
			// screen, and while neither conversion flag is set.
			if (BackKeyEnums.m_menuState!= menuState.onSpecialSplash_Screen && !BackKeyEnums.m_SingleConversion && !BackKeyEnums.m_DualConversion  && BackKeyEnums.m_menuState.Equals( menuState.onMainMenu_Screen)){
				if(m_dialog == null) {
					//Create the pop up.
					m_dialog = PopupManager.Instance.CreatePopUpMessage("TwoButtonPopup", true) as TwoButtonPopup;
				}
				if(m_dialog != null) {
					m_dialog.PopupDisplayMode = TwoButtonPopup.DisplayMode.NoImage;
					m_dialog.TitleID = Localiser.Instance.GetString("exit_confirmation_title");
					m_dialog.BodyID = Localiser.Instance.GetString("exit_confirmation_txt");
					// Detaches the sign-in handlers from the shared popup so that confirming exit
					// quits instead of starting authentication.
					m_dialog.OnSuccess -= OnSuccess;
					m_dialog.OnReject -= OnRejection;
					m_dialog.OnSuccess += OnApplicationQuit;
					m_dialog.OnReject += OnCancel;
				}
				// Clearing the flag means each back-key press sets up the dialog only once, not on
				// every frame.
				BackKeyEnums.m_exitBackKey = false;
			}
		}
	}


	private void OnApplicationQuit() { 
		Debug.Log("OnApplicationQuit");
		Invoke("OnQuit", 0.1f); //Hack To Delay ApplicationQuit for Samsung GPLUS TAB
	}
	/// <summary>
	/// Reached by name through Invoke, so renaming this method would silently stop the quit.
	/// </summary>
	private void OnQuit() {
		Debug.Log("App Closing");
		m_dialog = null;
		Application.Quit ();
	}
	/// <summary>
	/// Dropping the reference makes the next back press create a new popup.
	/// </summary>
	private void OnCancel() {
		m_dialog = null;
	}
}
