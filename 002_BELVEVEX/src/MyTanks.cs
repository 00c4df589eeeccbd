/*
 * Builds the paged tank selection screen. Enabling it subscribes to shop deliveries and rebuilds
 * one button per tank, sorted owned first, then by tier, then by localised description. Buttons
 * are split into grids of m_numTanksPerGrid, one grid per page, and the spring panel is told the
 * page count. Owned buttons send clicks to OnButtonSelected by name through UIButtonMessage;
 * selecting sets the current tank, refreshes every button's highlight and, during m_journey, moves
 * to the garage. Disabling unsubscribes, and Update locks dragging while m_journey is the active
 * journey.
 */
using UnityEngine;
using System.Collections.Generic;

public class MyTanks : MonoBehaviour,IFrontendScreen
{
	[SerializeField]
	private TankButton m_tankButtonPrefab;
	[SerializeField]
	private UIGrid m_tankGridPrefab;
	[SerializeField]
	private UIGrid m_horizontalGrid = null;
	[SerializeField]
	private Transform m_tankGridParent;
	[SerializeField]
	private string m_tankButtonFunction = "OnButtonSelected";
	[SerializeField]
	private UIDraggablePanel m_dragPanel;
	[SerializeField]
	private UISpringPanel m_springPanel; // allows us to snap to vertical regions
	[SerializeField]
	private GameObject m_pageMarkerPanel;
	/// <summary>
	/// Page size. For example, 14 tanks at 6 per grid give grids of 6, 6 and 2, so three pages.
	/// </summary>
	[SerializeField]
	private int m_numTanksPerGrid = 6;

	[SerializeField]
	private Journey m_journey;

	/// <summary>
	/// Owned by this screen: destroyed and recreated on every SetupTankButtons call.
	/// </summary>
	private List<TankButton> m_currentButtons;
	private List<UIGrid> m_currentGrids;

	public void EnableScreen(IScreenSetupParams setupParams)
	{
		gameObject.SetActive(true);

		Shop.ItemHasBeenDelivered += NewItemDelivered;

		SetupTankButtons();

	}

	public void EnterScreen()
	{
	}

	public void ExitScreen()
	{
	}

	public void DisableScreen()
	{
		gameObject.SetActive(false);

		Shop.ItemHasBeenDelivered -= NewItemDelivered;
	}

	public void PlayEnterAnimation()
	{
	}

	public void PlayExitAnimation()
	{
	}

	private void Start()
	{
		// Without a journey manager the screen enables itself on start.
		if ( WTFJourneyManager.Instance == null )
		{
		EnableScreen (null ) ;
	}
	}


	private void Update()
	{
		// Checked every frame, so the drag panel is re-enabled as soon as m_journey stops being
		// active.
		if ((WTFJourneyManager.Instance != null) && (WTFJourneyManager.Instance.ActiveJourney == m_journey))
		{
			m_dragPanel.enabled = false;
		}
		else {
			m_dragPanel.enabled = true;
		}

	}

	private void SetupTankButtons()
	{
		// Destroy the old tank buttons...
		DestroyOldGrids();
		DestroyOldButtons();

		m_dragPanel.ResetPosition();

		m_currentButtons = new List<TankButton>();
		m_currentGrids = new List<UIGrid>();

		if(PersistentGameData.Instance != null && PersistentGameObject.Instance != null) {
			Shop shop = PersistentGameObject.Instance.Shop;

			// The first grid is created before the loop, so even with no tanks one empty grid is
			// added and the page count is 1.
			UIGrid currentTankGrid = (UIGrid)Object.Instantiate(m_tankGridPrefab);
			// Setting transform.parent keeps world scale, so the prefab's local scale is saved and
			// restored after reparenting.
			Vector3 localScale = currentTankGrid.transform.localScale;
			currentTankGrid.transform.parent = m_tankGridParent;
			currentTankGrid.transform.localScale = localScale;

			List<PlayerTank> allTanks = null;
			if (TankManager.Instance != null)
			{
				// Create a copy of the tank array...
				allTanks = new List<PlayerTank>(TankManager.Instance.Tanks);
			}
			else
			{
				allTanks = new List<PlayerTank>();
			}

			// Sort the tanks so that the owned ones are the first...
			allTanks.Sort(TankSortComparison);


			for(int i = 0; i < allTanks.Count; i++) {
				// A new grid starts at every nonzero multiple of the page size; with 6 per grid, i
				// = 6 closes the first grid and opens the second.
				if(i > 0 && (i % m_numTanksPerGrid) == 0) {
					m_currentGrids.Add(currentTankGrid);
					currentTankGrid.repositionNow = true;
					currentTankGrid = (UIGrid)Object.Instantiate(m_tankGridPrefab);
					localScale = currentTankGrid.transform.localScale;
					currentTankGrid.transform.parent = m_tankGridParent;
					currentTankGrid.transform.localScale = localScale;
				}


				TankButton tankButton = null;
				bool purchasable = shop.IsPurchasable(allTanks[i].ShopId);

				// A tank counts as owned if it is not sold in the shop or has been bought. Only
				// owned buttons get a click target; the rest are set up as not owned and send no
				// message.
				if(!purchasable || (purchasable && shop.IsPurchased(allTanks[i].ShopId))) {
					tankButton = CreateTankButton(currentTankGrid);
					UIButtonMessage buttonMessage = tankButton.GetComponent<UIButtonMessage>();

					buttonMessage.target = gameObject;
					buttonMessage.functionName = m_tankButtonFunction;

					tankButton.Setup(allTanks[i], true);
				}
				else {
					tankButton = CreateTankButton(currentTankGrid);
					tankButton.Setup(allTanks[i], false);
				}

				// Every button, owned or not, is tied to the drag panel so dragging over it
				// scrolls the pages.
				UIDragPanelContents dragContents = tankButton.GetComponent<UIDragPanelContents>();
				dragContents.draggablePanel = m_dragPanel;

				m_currentButtons.Add(tankButton);
			}

			// Add teh last grid to our list of grids...
			m_currentGrids.Add(currentTankGrid);
			// The last grid is laid out at once, while earlier grids were only flagged with
			// repositionNow.
			currentTankGrid.Reposition();

			m_horizontalGrid.repositionNow = true;
		}

		UIPanel panel = m_dragPanel.GetComponent<UIPanel>();
		if(panel != null) {
			panel.Refresh();
		}

		m_horizontalGrid.Reposition();

		// One page per grid, with markers under m_pageMarkerPanel.
		m_springPanel.SetTotalPages(m_currentGrids.Count,m_pageMarkerPanel);

		m_dragPanel.ResetPosition();

		Utilities.JumpTo(m_dragPanel, new Vector3(0.0f, 0.0f, 0.0f));
	}

	private TankButton CreateTankButton(UIGrid tankGrid)
	{
		TankButton newTankButton = (TankButton)Object.Instantiate(m_tankButtonPrefab);
		Transform t = newTankButton.transform;

		Vector3 localScale = t.localScale;
		t.parent = tankGrid.transform;
		t.localScale = localScale;

		return newTankButton;
	}

	private void DestroyOldButtons()
	{
		if(m_currentButtons == null) {
			return;
		}

		for(int i = 0; i < m_currentButtons.Count; ++i) {
			// Detached first because Destroy only takes effect at the end of the frame, and the
			// grids are rebuilt straight after.
			m_currentButtons[i].gameObject.transform.parent = null;
			Destroy(m_currentButtons[i].gameObject);
		}

		m_currentButtons.Clear();
	}

	private void DestroyOldGrids()
	{
		if(m_currentGrids == null) {
			return;
		}

		for(int i = 0; i < m_currentGrids.Count; ++i) {
			m_currentGrids[i].gameObject.transform.parent = null;
			Destroy(m_currentGrids[i].gameObject);
		}

		m_currentGrids.Clear();
	}

	/// <summary>
	/// Called by name through UIButtonMessage using m_tankButtonFunction, so renaming it breaks the
	/// button wiring.
	/// </summary>
	private void OnButtonSelected(GameObject button)
	{
		TankButton tankButton = button.GetComponent<TankButton>();
		DebugUtils.Assert(tankButton != null, "TankButton component is missing from the selected button...");

		tankButton.OnButtonSelected();

		// Every button is refreshed so the previously selected tank loses its highlight.
		RefreshTankButtons();

		// This check uses JourneyManager, while Update checks WTFJourneyManager.
		if ((m_journey != null) && (JourneyManager.Instance != null) && (JourneyManager.Instance.ActiveJourney == m_journey))
		{
			FrontendManager.Instance.SetHistory("MainMenu");
			FrontendManager.Instance.Goto("Garage", true);
		}
	}

	private void RefreshTankButtons()
	{
		for(int i = 0; i < m_currentButtons.Count; i++) {
			m_currentButtons[i].Refresh();
		}
	}

	// Rebuild if a new tank has been purchased...
	void NewItemDelivered(string itemId)
	{
		// Only updates the matching button to owned and does not re-sort, so a newly bought tank
		// stays where it was.
		ShopItem item = PersistentGameObject.Instance.Shop.GetItem(itemId);

		if(item.ItemType == ShopItem.ShopItemType.Tank) {
			// Need a new tank button...
			TankButton button = m_currentButtons.Find(delegate(TankButton tb) {
				return tb.RelatedTank.ID == itemId;
			});
			if(button != null) {
				button.Setup(button.RelatedTank, /* IsOwned */ true);
			}
		}
	}

	/// <summary>
	/// Orders owned before unowned, then lower tier first, then by localised description. For
	/// example, an owned tier-2 tank sorts before an unowned tier-0 tank.
	/// </summary>
	int TankSortComparison(PlayerTank tankOne, PlayerTank tankTwo)
	{
		Shop shop = PersistentGameObject.Instance.Shop;

		bool purchasableTankOne = shop.IsPurchasable(tankOne.ID);
		bool purchasableTankTwo = shop.IsPurchasable(tankTwo.ID);

		bool isOwnedTankOne = !purchasableTankOne || (purchasableTankOne && shop.IsPurchased(tankOne.ID));
		bool isOwnedTankTwo = !purchasableTankTwo || (purchasableTankTwo && shop.IsPurchased(tankTwo.ID));

		if(isOwnedTankOne && !isOwnedTankTwo) {
			return -1;
		}

		if(isOwnedTankTwo && !isOwnedTankOne) {
			return 1;
		}

		if(tankOne.Tier < tankTwo.Tier) {
			return -1;
		}

		if(tankOne.Tier > tankTwo.Tier) {
			return 1;
		}

		string tankOneDesc = Localiser.Instance.GetString(tankOne.Description);
		string tankTwoDesc = Localiser.Instance.GetString(tankTwo.Description);

		return tankOneDesc.CompareTo(tankTwoDesc);
	}
}
