using System;
using UnityEngine;

/// <summary>
/// The garage's 3D tank: shows the player's current tank, rebuilding the model when it changes,
/// and tells the personalise screens the new tank and model.
/// </summary>
public class GarageView : MonoBehaviour
{
    [SerializeField] private Transform m_tankRoot;

    public static event Action<PlayerTank, GameObject> OnTankChanged;

    private PlayerTank m_shownTank;
    private GameObject m_tankInstance;

    void Update()
    {
        if (PersistentGameData.Instance != null && PersistentGameData.Instance.CurrentTank != m_shownTank)
        {
            ShowTank(PersistentGameData.Instance.CurrentTank);
        }
    }

    private void ShowTank(PlayerTank tank)
    {
        if (m_tankInstance != null)
        {
            Destroy(m_tankInstance);
            m_tankInstance = null;
        }
        m_shownTank = tank;
        if (tank != null)
        {
            m_tankInstance = tank.CreateGaragePrefab();
            Transform t = m_tankInstance.transform;
            t.parent = m_tankRoot;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            CamoCompositor.Instance(m_tankInstance).Build(m_tankInstance, tank);
        }
        if (OnTankChanged != null)
        {
            OnTankChanged(tank, m_tankInstance);
        }
    }
}
