using UnityEngine;

public class PopupSetCurrentTier : MonoBehaviour
{

	[SerializeField]
	private int m_setTierTo;


	void Start ()
	{
		// Only raises the tier; a higher saved tier stays.
		if(PersistentGameData.Instance != null && PersistentGameData.Instance.CurrentUnlockedTier < m_setTierTo)
		{
			PersistentGameData.Instance.CurrentUnlockedTier = m_setTierTo;
			Cheats.Log("Player has now unlocked Tier " + m_setTierTo);
		}
	}

}
