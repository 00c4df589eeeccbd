/*
 * Shows class information for a tank by passing an info id to a TutorialPanel, and relays that
 * panel's OnFinished through its own OnFinished action. Show(Tank) acts only on a PlayerTank and
 * picks the id from its class. Other tanks, and classes not in the switch, show nothing.
 */
using UnityEngine;

public class TankInfoPanel : MonoBehaviour 
{
    [SerializeField]
    private TutorialPanel m_panel;

    [SerializeField]
    private TankClassInfo m_balancedInfo;

    [SerializeField]
    private TankClassInfo m_chargeShotInfo;

    [SerializeField]
    private TankClassInfo m_rapidFireInfo;

    [SerializeField]
    private TankClassInfo m_eliteInfo;

    [SerializeField]
    private TankClassInfo m_lieutenantInfo;

    [SerializeField]
    private TankClassInfo m_bossInfo;

    public System.Action OnFinished; 

    [System.Serializable]
    public class TankClassInfo
    {
        public string m_imageName;
        public string m_infoId;
    }

    void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy, so m_panel must be assigned before Awake
        // runs.
        m_panel.OnFinished += TutorialPanelFinished;
    }

    void OnDestroy()
    {
        m_panel.OnFinished -= TutorialPanelFinished;
    }

    public void Show( Tank tank )
    {
        if( tank is PlayerTank )
        {
            PlayerTank player = tank as PlayerTank;

            switch( player.Class )
            {
                // Only the id of each TankClassInfo is used here. Gladiator maps to the rapid-fire
                // entry, Mauler to charge shot, Legion to balanced and Titan to elite.
                case Tank.TankClass.Gladiator:
                    Show( m_rapidFireInfo.m_infoId );
                    break;

                case Tank.TankClass.Mauler:
                    Show( m_chargeShotInfo.m_infoId );
                    break;

                case Tank.TankClass.Legion:
                    Show( m_balancedInfo.m_infoId );
                    break;

                case Tank.TankClass.Titan:
                    Show( m_eliteInfo.m_infoId );
                    break;

                case Tank.TankClass.Lieutenant:
                    Show( m_lieutenantInfo.m_infoId );
                    break;

                case Tank.TankClass.Boss:
                    Show( m_bossInfo.m_infoId );
                    break;
            }
        }
    }

    public void Show( string id )
    {
        m_panel.Show( id );
    }


    public void Hide()
    {
        m_panel.Hide();
    }

    private void TutorialPanelFinished()
    {
        if( OnFinished != null )
        {
            OnFinished();
        }
    }
}
