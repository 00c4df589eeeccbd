using UnityEngine;

/// <summary>
/// Renders the free-deal tank, in its premium camo, into a small or a large texture for the deal
/// banner, the store and the VIP popup; it renders only while something shows it.
/// </summary>
public class FreeTankDealView : MonoBehaviour
{
    [SerializeField] private FreeTankDealData m_dealData;
    [SerializeField] private Camera m_camera;
    [SerializeField] private Transform m_tankRoot;
    [SerializeField] private RenderTexture m_smallTexture;
    [SerializeField] private RenderTexture m_largeTexture;

    private GameObject m_tankInstance;

    public static FreeTankDealView Instance { get; private set; }

    public Texture FreeTankRender { get { return m_camera.targetTexture; } }

    public bool RenderingEnabled
    {
        set
        {
            if (value && m_tankInstance == null)
            {
                BuildTank();
            }
            m_camera.enabled = value;
        }
    }

    void Awake()
    {
        Instance = this;
        m_camera.enabled = false;
        m_camera.targetTexture = m_smallTexture;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void UseSmallTexture()
    {
        m_camera.targetTexture = m_smallTexture;
    }

    public void UseLargeTexture()
    {
        m_camera.targetTexture = m_largeTexture;
    }

    private void BuildTank()
    {
        PlayerTank tank = TankManager.Instance.GetTankForID(m_dealData.FreeTankShopID);
        m_tankInstance = tank.CreateGaragePrefab();
        Transform t = m_tankInstance.transform;
        t.parent = m_tankRoot;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        CamoCompositor.Instance(m_tankInstance).ApplyPremiumTexture(m_tankInstance, tank);
    }
}
