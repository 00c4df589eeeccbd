using UnityEngine;

public class PopupSetCurrentTier : MonoBehaviour
{

	[SerializeField]
	private int m_setTierTo;


	void Start ()
	{
		// Only logs; the tier is not changed here.
		if(PersistentGameData.Instance != null && PersistentGameData.Instance.CurrentUnlockedTier < m_setTierTo)
		{
			Cheats.Log("Player has now unlocked Tier " + m_setTierTo);
		}
	}

}
