/*
 * Chooses the player's battle mechanic and loads the UI prefab for the variant named by the static
 * BattleMechanic.MechanicType. Awake loads and instantiates that UI, then passes its transform, or
 * null, to LoadAimingUI. The player mechanic is usually the serialized reference. For C4 and C5 it
 * is instead a new child object carrying the matching component.
 */
using UnityEngine;

public class BattleMechanicSelector : MonoBehaviour
{
    /// <summary>
    /// Each read under C4 or C5 deactivates the serialized player mechanic's object and creates
    /// another child GameObject with a new component. Any type not named as C4 or C5, including
    /// unknown values through default, returns the serialized mechanic.
    /// </summary>
    public BattleMechanic PlayerMechanic
    {
        get
        {
            switch(BattleMechanic.MechanicType)
            {
                case BattleMechanicType.Mechanic_C4:
                        m_playerMechanic.gameObject.SetActive(false);
                        GameObject mechanicC4Obj = new GameObject("mechanic_c4");
                        mechanicC4Obj.transform.parent = transform;
                        MechanicC4 c4 = mechanicC4Obj.AddComponent<MechanicC4>();
                        return c4;
                case BattleMechanicType.Mechanic_C5:
                        m_playerMechanic.gameObject.SetActive(false);
                        GameObject mechanicC5Obj = new GameObject("mechanic_c5");
                        mechanicC5Obj.transform.parent = transform;
                        MechanicC5 c5 = mechanicC5Obj.AddComponent<MechanicC5>();
                        return c5;
                    
                case BattleMechanicType.Original:
                case BattleMechanicType.Mechanic_C1:
                case BattleMechanicType.Mechanic_C2:
                case BattleMechanicType.Mechanic_C3:
                case BattleMechanicType.Mechanic_C6:
                case BattleMechanicType.Mechanic_C7:
                default:
                    return m_playerMechanic;
            }
        }
    }

    /// <summary>
    /// Always the serialized reference, whatever the mechanic type.
    /// </summary>
    public BattleMechanic TargetMechanic
    {
        get
        {
            return m_targetMechanic;
        }
    }

    [SerializeField]
    private BattleMechanic m_playerMechanic;
    [SerializeField]
    private BattleMechanic m_targetMechanic;

    private GameObject m_loadedUI;

    /// <summary>
    /// Runs once on creation, so MechanicType has to be set before this component wakes for the
    /// matching UI to be loaded.
    /// </summary>
    protected void Awake()
    {
        GameObject loadedUI = LoadUI();

        LoadAimingUI(loadedUI != null ? loadedUI.transform : null);
    }

    /// <summary>
    /// Each named variant loads its prefab from the static asset bundle under the path "UI/" plus
    /// the variant name plus "_UI". Original loads nothing, and so does any value not listed.
    /// </summary>
    public GameObject LoadUI()
    {
        GameObject mechanicUI = null;
        switch(BattleMechanic.MechanicType)
        {
            case BattleMechanicType.Original:
                break;
            case BattleMechanicType.Mechanic_C1:
                {
                    mechanicUI = AssetBundles.LoadResource("UI/Mechanic_C1_UI", AssetBundles.GetAssetBundleRef(eAssetBundleType.STATIC), typeof(GameObject)) as GameObject;
                }
                break;
            case BattleMechanicType.Mechanic_C2:
                {
                    mechanicUI = AssetBundles.LoadResource("UI/Mechanic_C2_UI", AssetBundles.GetAssetBundleRef(eAssetBundleType.STATIC), typeof(GameObject)) as GameObject;
                }
                break;
            case BattleMechanicType.Mechanic_C3:
                {
                    mechanicUI = AssetBundles.LoadResource("UI/Mechanic_C3_UI", AssetBundles.GetAssetBundleRef(eAssetBundleType.STATIC), typeof(GameObject)) as GameObject;
                }
                break;
            case BattleMechanicType.Mechanic_C4:
                {
                    mechanicUI = AssetBundles.LoadResource("UI/Mechanic_C4_UI", AssetBundles.GetAssetBundleRef(eAssetBundleType.STATIC), typeof(GameObject)) as GameObject;
                }
                break;
            case BattleMechanicType.Mechanic_C5:
                {
                    mechanicUI = AssetBundles.LoadResource("UI/Mechanic_C5_UI", AssetBundles.GetAssetBundleRef(eAssetBundleType.STATIC), typeof(GameObject)) as GameObject;
                }
                break;
            case BattleMechanicType.Mechanic_C6:
                {
                    mechanicUI = AssetBundles.LoadResource("UI/Mechanic_C6_UI", AssetBundles.GetAssetBundleRef(eAssetBundleType.STATIC), typeof(GameObject)) as GameObject;
                }
                break;
            case BattleMechanicType.Mechanic_C7:
                {
                    mechanicUI = AssetBundles.LoadResource("UI/Mechanic_C7_UI", AssetBundles.GetAssetBundleRef(eAssetBundleType.STATIC), typeof(GameObject)) as GameObject;
                }
                break;
        }
        
        // m_loadedUI keeps the loaded prefab itself, not the copy placed in the scene.
        m_loadedUI = mechanicUI;
        if(mechanicUI != null)
        {
            // Only a prefab that loaded and cast to GameObject is instantiated. If nothing loaded,
            // the method returns null and no object is created.
            mechanicUI = Instantiate(mechanicUI) as GameObject;
        }
        
        return mechanicUI;
    }

    /// <summary>
    /// Builds nothing and returns null whatever transform it is given.
    /// </summary>
    public GameObject LoadAimingUI(Transform firingUI)
    {
        GameObject aimingTool = null;
        return aimingTool;
    }

    protected void OnDestroy()
    {
    }
}
