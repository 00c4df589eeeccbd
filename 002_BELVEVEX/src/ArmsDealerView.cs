using UnityEngine;

/// <summary>
/// The arms dealer's 3D scene: the tank on show in its default or premium camo, a camera that
/// turns around it or moves to the stats view, and a camo camera that renders the tank into
/// textures for the upsell popup.
/// </summary>
public class ArmsDealerView : MonoBehaviour
{
    [SerializeField] private TankMode m_mode = TankMode.LookAtPlayer;
    [SerializeField] private Transform m_tankRoot;
    [SerializeField] private Transform m_cameraPivot;
    [SerializeField] private Transform m_cameraTransform;
    [SerializeField] private Transform m_defaultView;
    [SerializeField] private Transform m_statsView;
    [SerializeField] private float m_rotationSpeed = 10f;
    [SerializeField] private Camera m_camoRenderCamera;
    [SerializeField] private Transform m_camoRenderPivot;
    [SerializeField] private float m_camoSpinSpeed = 30f;

    public static TankMode Mode { get; private set; }

    public bool EnableCameraRotation { get; set; }

    public bool SpinCamoRenderCam { get; set; }

    private PlayerTank m_shownTank;
    private GameObject m_tankInstance;
    private bool m_showPremium;

    void Awake()
    {
        Mode = m_mode;
        EnableCameraRotation = true;
    }

    void Update()
    {
        if (EnableCameraRotation)
        {
            m_cameraPivot.Rotate(0f, m_rotationSpeed * Time.deltaTime, 0f);
        }
        if (SpinCamoRenderCam)
        {
            m_camoRenderPivot.Rotate(0f, m_camoSpinSpeed * Time.deltaTime, 0f);
        }
    }

    /// <summary>
    /// Shows the arms dealer's selected tank (the button's tank in that tier's list).
    /// </summary>
    public void ChangeTank(int buttonIndex, int tier)
    {
        PlayerTank tank = PersistentGameData.Instance.SelectedArmsDealerTank;
        if (tank == m_shownTank && m_tankInstance != null)
        {
            return;
        }
        if (m_tankInstance != null)
        {
            Destroy(m_tankInstance);
        }
        m_shownTank = tank;
        m_tankInstance = tank.CreateGaragePrefab();
        Transform t = m_tankInstance.transform;
        t.parent = m_tankRoot;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        CamoCompositor.Instance(m_tankInstance).Build(m_tankInstance, tank);
        ApplyCamo(m_showPremium);
    }

    public void TogglePremiumCamo()
    {
        m_showPremium = !m_showPremium;
        ApplyCamo(m_showPremium);
    }

    public void ShowStatsView(bool show)
    {
        Transform view = show ? m_statsView : m_defaultView;
        m_cameraTransform.position = view.position;
        m_cameraTransform.rotation = view.rotation;
    }

    public void ResetCamoRenderCamera()
    {
        m_camoRenderPivot.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Renders the tank in the asked-for camo into target, then puts back the camo on show.
    /// </summary>
    public void GetTankRender(RenderTexture target, bool premium)
    {
        ApplyCamo(premium);
        m_camoRenderCamera.targetTexture = target;
        m_camoRenderCamera.Render();
        ApplyCamo(m_showPremium);
    }

    private void ApplyCamo(bool premium)
    {
        if (m_tankInstance == null)
        {
            return;
        }
        CamoCompositor compositor = CamoCompositor.Instance(m_tankInstance);
        if (premium)
        {
            compositor.ApplyPremiumTexture(m_tankInstance, m_shownTank);
        }
        else
        {
            compositor.ApplyDefaultTexture(m_tankInstance, m_shownTank);
        }
    }
}
