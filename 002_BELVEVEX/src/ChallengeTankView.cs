/*
 * Renders the player's current tank and a list of enemy tanks into a camouflage render texture,
 * using a two-step state machine that Update advances once per frame. RefreshLocalTank and the
 * EnemyChallengeTanks setter only schedule work. On a later frame the UpdateTank step builds and
 * places a tank instance, and on the frame after that the RenderTank step draws it with a camera
 * that is enabled only for that call. Enemy tanks are handled one at a time in the order given by
 * m_tankRenderOrder, and DeleteEnemyTank releases and destroys the instances built so far.
 */
using System;

using UnityEngine;

/// <summary>
///   ChallengeTankView: Given a render target texture, this class
/// will instantiate a tank from an internal prefab database and
/// then render it onto the specified render target texture.
/// </summary>
public class ChallengeTankView : MonoBehaviour 
{
    public enum ViewState
    {
        None = -1,

        // Update the tank view
        UpdateTank,

        // Render Loop
        RenderTank
    }

    /// <summary>
    /// Set by the first Awake; any later copy destroys its own game object.
    /// </summary>
    private static ChallengeTankView ms_instance;

    //
    // Variables for the instantiated tanks for the Local 
    // Player.
    //
    [SerializeField] private Camera  m_localTankCamera       = null;
    [SerializeField] private Camera  m_enemyTanksCamera      = null;
    [SerializeField] private LayerMask  m_localTankLayer     = 0;
    [SerializeField] private Transform  m_localTankTransform = null;

    // This render order will render the tanks in a order.
    // We are using this order assuming that we have only
    // three remote participants in a challenge.
    [SerializeField] private int[] m_tankRenderOrder = new int[]{0, 2, 1};
    
    /// Variables for the instantiated tanks for the Enemy
    /// Players.
    ///  @{
    [SerializeField] private LayerMask  m_enemyTankLayer    = 0;
    /// <summary>
    /// Indexed by render index, the same value that picks the enemy tank, not by the step counter.
    /// </summary>
    [SerializeField] private Transform[] m_enemyTankTransforms = null;
    /// @}

    // Local Player View

    // Instantiated Tank for the player using this application
    private GameObject m_localTankInstance = null;

    private GameObject m_currentEnemyTankInstance = null;
    /// <summary>
    /// Filled by step number, so with the default order slot 0 holds enemy 0 and slot 1 holds enemy
    /// 2.
    /// </summary>
    private GameObject[] m_EnemyTankInstanceArr = null;

    private EnemyTank[] m_enemyChallengeTanks = null;
    /// <summary>
    /// Step counter into m_tankRenderOrder; it advances after each enemy render and is compared
    /// with the enemy count to stop the cycle.
    /// </summary>
    private int m_currentEnemyTank = 0;

    /// <summary>
    /// Update acts on the next state and records it as current; a next state of None means that
    /// side is idle.
    /// </summary>
    private ViewState m_currentLocalState = ViewState.None;
    private ViewState m_nextLocalState = ViewState.None;

    private ViewState m_currentEnemyState = ViewState.None;
    private ViewState m_nextEnemyState = ViewState.None;

    public static ChallengeTankView Instance
    {
        get { return ms_instance; }
    }

    /// <summary>
    /// The local and enemy properties return the same render texture, so both cameras draw into one
    /// target, each clearing it to transparent first.
    /// </summary>
    public RenderTexture LocalTankTexture
    {
        get
        {
            return PersistentGameObject.Instance.CamoRTs[(int)CAMO_RT.CAMO_RT_CHALLENGE_VIEW];
        }
    }

    public RenderTexture EnemyTankTexture
    {
        get
        {
            return PersistentGameObject.Instance.CamoRTs[(int)CAMO_RT.CAMO_RT_CHALLENGE_VIEW];
        }
    }

    /// <summary>
    /// Write-only: restarts the enemy cycle at step 0 and allocates a new instance array of the
    /// same length, so value must be non-null. The old array is replaced, so instances from an
    /// earlier set can only be reached by calling DeleteEnemyTank before this setter.
    /// </summary>
    public EnemyTank[] EnemyChallengeTanks
    {
        set
        {
            m_currentEnemyTank = 0;
            
            m_enemyChallengeTanks = value;
            
            m_nextEnemyState = ViewState.UpdateTank;
            
            m_EnemyTankInstanceArr = new GameObject[value.Length];
        }
    }

    void Awake()
    {
        if(ms_instance != null)
        {
            Destroy(base.gameObject);
        }
        else
        {
            ms_instance = this;
        }
    }

    void Update()
    {
        // Build and render happen on separate frames, so the previous instance's Object.Destroy,
        // which Unity defers to the end of the frame, has finished before the camera renders.
        if(m_nextLocalState != ViewState.None)
        {
            m_currentLocalState = m_nextLocalState;

            switch(m_currentLocalState)
            {
            case ViewState.UpdateTank:

                UpdateLocalTank();

                m_nextLocalState = ViewState.RenderTank;
                break;

            case ViewState.RenderTank:

                RenderLocalTank();

                m_nextLocalState = ViewState.None;
                break;
            }
        }
        
        if(m_nextEnemyState != ViewState.None)
        {
            m_currentEnemyState = m_nextEnemyState;
            
            switch(m_currentEnemyState)
            {
            case ViewState.UpdateTank:
                
                UpdateEnemyTanks();
                
                m_nextEnemyState = ViewState.RenderTank;
                break;
                
            case ViewState.RenderTank:
                
                RenderEnemyTanks();

                // Example with three enemies and order {0, 2, 1}: the frames run update 0, render,
                // update 2, render, update 1, render. After the third render the counter is 3 and
                // the cycle stops.
                if(m_currentEnemyTank >= m_enemyChallengeTanks.Length)
                {
                    m_nextEnemyState = ViewState.None;
                }
                else
                {
                    m_nextEnemyState = ViewState.UpdateTank;
                }
                break;
            }
        }
    }

    /// <summary>
    ///   RenderLocalTank: For rendering the Tanks we just need to
    /// define a Camera with a destination of RenderTexture.
    /// </summary>
    void RenderLocalTank()
    {
        // The camera stays disabled except during this manual Render call, so it never draws on
        // its own each frame; the culling mask limits it to the tank's layer.
        m_localTankCamera.enabled = true;
        m_localTankCamera.cullingMask = m_localTankLayer;
        m_localTankCamera.clearFlags = CameraClearFlags.Color;
        m_localTankCamera.backgroundColor = Color.clear;
        m_localTankCamera.targetTexture = LocalTankTexture;
        m_localTankCamera.Render();
        m_localTankCamera.enabled = false;
    }

    public void RefreshLocalTank()
    {
        m_nextLocalState = ViewState.UpdateTank;
    }

    /// <summary>
    /// Destroys the previous local instance before building a new garage prefab; with no current
    /// tank nothing is built, but the render step still runs on the next frame.
    /// </summary>
    void UpdateLocalTank()
    {
        if(m_localTankInstance != null)
        {
            Destroy(m_localTankInstance);
            m_localTankInstance = null;
        }

        PlayerTank playerTank = PersistentGameData.Instance.CurrentTank;

        if(playerTank != null)
        {
            // Create a new Garage prefab tank

            m_localTankInstance = playerTank.CreateGaragePrefab();

            InitialiseTank(m_localTankInstance, playerTank, m_localTankLayer, m_localTankTransform, false);
        }
    }

    void RenderEnemyTanks()
    {
        m_enemyTanksCamera.enabled = true;
        m_enemyTanksCamera.cullingMask = m_enemyTankLayer;
        m_enemyTanksCamera.clearFlags = CameraClearFlags.Color;
        m_enemyTanksCamera.backgroundColor = Color.clear;
        m_enemyTanksCamera.targetTexture = EnemyTankTexture;
        m_enemyTanksCamera.Render();
        m_enemyTanksCamera.enabled = false;
        
        m_currentEnemyTank++;
    }

    void UpdateEnemyTanks()
    {
        // m_tankRenderOrder needs an entry for each step, and each entry must be a valid index
        // into both m_enemyChallengeTanks and m_enemyTankTransforms.
        int renderIndex = m_tankRenderOrder[m_currentEnemyTank];

        m_currentEnemyTankInstance = m_enemyChallengeTanks[renderIndex].LoadTargetPrefab().gameObject;
        m_EnemyTankInstanceArr[m_currentEnemyTank] = m_currentEnemyTankInstance;   
            
        InitialiseTank(m_currentEnemyTankInstance, m_enemyChallengeTanks[renderIndex], m_enemyTankLayer, m_enemyTankTransforms[renderIndex], true);     
    }

    void DestroyCurrentEnemyTank()
    {
        CamoCompositor compositor = m_currentEnemyTankInstance.GetComponentInChildren<CamoCompositor>();
        compositor.ReleaseTextures(-1);

        Destroy(m_currentEnemyTankInstance);
    }

    /// <summary>
    /// Any exception, such as a null array before the setter has run or an empty slot for a tank
    /// not yet built, is caught and ends the loop, leaving later instances in place.
    /// </summary>
    public void DeleteEnemyTank()
    {
        try
        {
            Debug.Log("m_EnemyTankInstanceArr Length  : " +m_EnemyTankInstanceArr.Length);

            for(int i = 0; i < m_EnemyTankInstanceArr.Length; i++)
            {
                m_currentEnemyTankInstance = m_EnemyTankInstanceArr[i];
                            
                DestroyCurrentEnemyTank();
            }
        }
        catch(Exception )
        {
        }
    }
    
    /// <summary>
    /// Parents the tank at the target transform with zero local offset and rotation, and moves it
    /// and its children to the layer from tankLayer so only the matching camera sees it. It then
    /// turns off particles and turret aiming, makes the rigidbody kinematic so physics does not
    /// move it, and builds the camo. Enemies pass true for useDefaultCamo and the local tank passes
    /// false.
    /// </summary>
    void InitialiseTank(GameObject tankInstance, Tank tankData, LayerMask tankLayer, Transform targetTransform, bool useDefaultCamo)
    {
                
        //
        // cache the transform
        //
        Transform tankTransform = tankInstance.transform;

        //
        // now set the parent and reset the correct layers
        //
        tankTransform.parent = targetTransform;
        tankTransform.localPosition = Vector3.zero;
        tankTransform.localRotation = Quaternion.identity;
        
        Utilities.SetLayerRecursively(tankInstance, Utilities.GetLayerValue(tankLayer));
        
        tankInstance.GetComponent<PlayParticles>().enabled = false;

        TurretControl tc = tankInstance.GetComponent<TurretControl>();
        tc.AimAtTarget = false;

        tankInstance.rigidbody.isKinematic = true;
             
        CamoCompositor.Instance(tankInstance).Build(tankInstance, tankData, useDefaultCamo);
    }
}
