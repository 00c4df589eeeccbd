using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Helper class to play tank particle effects
/// and cache them so we don't make new particle
/// objects on every replay. See our prefab definitions
/// for more details
/// </summary>
public class PlayParticles : MonoBehaviour
{
    /// <summary>
    /// FX definitions defined in the inspector. Each gets an entry in m_fxContainers
    /// filled out containing cached child particle systems.
    /// </summary>
    [SerializeField]
    private FXDefinition m_GunShotDef;
    [SerializeField]
    private FXDefinition m_HitTankPoorDef;
    [SerializeField]
    private FXDefinition m_HitTankGoodDef;
    [SerializeField]
    private FXDefinition m_HitTankPerfectDef;
    [SerializeField]
    private FXDefinition m_DamageSmokeDef;
    [SerializeField]
    private FXDefinition m_DestroyTankDef;
    [SerializeField]
    private FXDefinition m_DestroySmokeDef;
    [SerializeField]
    private FXDefinition m_HitGroundDef;
    [SerializeField]
    private FXDefinition m_DustPloomDef;

    /// <summary>
    /// Class holding a reference to a single FX's particles
    /// </summary>
    public class FXContainer
    {
        public GameObject Particles;
        public GameObject Location;
        public ParticleSystem[] Children;
        public Vector3 LocalPosition;
        public Quaternion LocalRotation;
    }

    /// <summary>
    /// An FX definition, which is a container type
    /// holding a set of containers. Specific instances
    /// are created for each FXDefinition defined in 
    /// the inspector.
    /// </summary>
    [Serializable]
    public class FXDefinition
    {
        /// <summary>
        /// How particles should be spawned when play is called
        /// </summary>
        public enum SpawnMethod
        {
            FollowTank,     //Spawned at prefab position, parented to tank
            StayPut,        //Spawned at instantiation position, stays there
            OnTerrain       //Tries to find terrain below the selected position
        }

        /// <summary>
        /// How particles should be selected from the containers
        /// that have been defined
        /// </summary>
        public enum SelectionMethod
        {
            All,            //Play all containers
            Randomly,       //Pick a random container to play
            ClosestToEnemy  //Pick the container closest to the held enemy position
        }

        /// <summary>
        /// All the defined locations for this effect
        /// </summary>
        [SerializeField]
        public GameObject[] Locations;

        /// <summary>
        /// The meat of the FX!
        /// </summary>
        [SerializeField]
        public GameObject PrefabLink;

        /// <summary>
        /// How to spawn/select particles
        /// </summary>
        [SerializeField]
        public SpawnMethod SpawnMode;
        [SerializeField]
        public SelectionMethod SelectMode;
        
        /// <summary>
        /// Override for using diferent particle FX for different
        /// environments
        /// </summary>
        [SerializeField]
        public GameObject DesertOverride;
        [SerializeField]
        public GameObject EuropeOverride;
        [SerializeField]
        public GameObject ArticOverride;

        /// <summary>
        /// Environment names
        /// </summary>
        private string c_desertName = "Desert";
        private string c_europeName = "Europe";
        private string c_articName = "Arctic";

        public GameObject DefaultRoot { get; set; }

        /// <summary>
        /// Initialise all the child FX containers that are defined
        /// in this FX definition
        /// </summary>
        /// <param name="envName"></param>
        /// <param name="defaultRoot"></param>
        /// <param name="uniquePrefabs"></param>
        /// <returns></returns>
        public List<FXContainer> InitialiseContainers(string envName, GameObject defaultRoot, Dictionary<GameObject, GameObject> uniquePrefabs)
        {
            List<FXContainer> containers = new List<FXContainer>();

            DefaultRoot = defaultRoot;

            if (Locations != null)
            {
                foreach (GameObject location in Locations)
                {
                    if (location != null)
                    {
                        GameObject prefabToUse = null;

                        //Pick the override to use if needed
                        if (DesertOverride != null && envName == c_desertName)
                        {
                            prefabToUse = DesertOverride;
                        }
                        else if (EuropeOverride != null && envName == c_europeName)
                        {
                            prefabToUse = EuropeOverride;
                        }
                        else if (ArticOverride != null && envName == c_articName)
                        {
                            prefabToUse = ArticOverride;
                        }
                        else
                        {
                            prefabToUse = PrefabLink;
                        }

                        if (prefabToUse != null)
                        {
                            //See if we've instantiated this prefab before
                            //If we have, use the existing copy instead
                            GameObject particles;
                            // The instance is shared by prefab asset, not by location or
                            // definition. Every container whose prefab resolves to the same asset
                            // points at one GameObject, so moving or playing one moves or plays
                            // them all.
                            if (!uniquePrefabs.TryGetValue(prefabToUse, out particles))
                            {
                                //Instantiate and parent as needed
                                particles = GameObject.Instantiate(prefabToUse) as GameObject;
                                uniquePrefabs.Add(prefabToUse, particles);

                                if (defaultRoot != null)
                                {
                                    particles.transform.parent = defaultRoot.transform;
                                }
                            }

                            //Build the FX container
                            FXContainer newContainer = new FXContainer();

                            newContainer.Particles = particles;
                            // The prefab asset's own world pose is stored here. GetContainersForFX
                            // later applies it as a local offset under the new parent.
                            newContainer.LocalPosition = prefabToUse.transform.position;
                            newContainer.LocalRotation = prefabToUse.transform.rotation;
                            newContainer.Location = location;
                            // Children is captured once. Particle systems added to the instance
                            // later are never played, stopped or deactivated through this
                            // container.
                            newContainer.Children = particles.GetComponentsInChildren<ParticleSystem>();
                            containers.Add(newContainer);
                        }
                    }
                }
            }

            return containers;
        }
    }

    /// <summary>
    /// Flag to say that we're actually playing the damage smoke particle stuff
    /// </summary>
    private bool m_playingDamageSmoke = false;

    /// <summary>
    /// Environment name for the overrides
    /// </summary>
    private string m_environmentName;

    /// <summary>
    /// The root object holding all of the particles (so they're under one
    /// parent in the heirarchy and make for easier reading!)
    /// </summary>
    private GameObject m_particlesRoot;

    /// <summary>
    /// Dictionary of instantiated prefabs so we don't double instantiate
    /// any particles FX
    /// </summary>
    private Dictionary<GameObject, GameObject> m_uniquePrefabs;

    /// <summary>
    /// Our containers
    /// </summary>
    private Dictionary<FXDefinition, List<FXContainer>> m_fxContainers = new Dictionary<FXDefinition, List<FXContainer>>();

    /// <summary>
    /// Cached from select routine, for use with play
    /// </summary>
    private FXContainer m_cachedContainer;

    /// <summary>
    /// Terrain layer to match against
    /// </summary>
    private int m_terrainLayerMask = int.MaxValue;

    /// <summary>
    /// Cluster of particles right off the bat
    /// </summary>
    private List<ParticleSystem> m_dustPlooms = new List<ParticleSystem>();

    /// <summary>
    /// Last enemy location, used to play closest to enemy container on tank destroyed
    /// </summary>
    private Vector3 m_lastEnemyLoc = Vector3.zero;

    /// <summary>
    /// The environment name must be read before any InitialiseContainers call, because the
    /// overrides are chosen from it. Without a LevelLoader it stays null and every definition uses
    /// PrefabLink.
    /// </summary>
    private void Start()
    {
        //Get enviroment name string
        LevelLoader lv = FindObjectOfType(typeof(LevelLoader)) as LevelLoader;
        if (lv != null)
        {
            m_environmentName = lv.ActiveEnvironmentSettings.name;
        }

        //Create particles root object
        m_particlesRoot = new GameObject("Particles Root");
        m_particlesRoot.transform.position = Vector3.zero;

        //Initialise dictionary for duplicate prefabs
        m_uniquePrefabs = new Dictionary<GameObject, GameObject>();

        //Initialise containers
        m_fxContainers.Add(m_GunShotDef, m_GunShotDef.InitialiseContainers(m_environmentName, m_particlesRoot, m_uniquePrefabs));
        m_fxContainers.Add(m_HitTankPoorDef, m_HitTankPoorDef.InitialiseContainers(m_environmentName, m_particlesRoot, m_uniquePrefabs));
        m_fxContainers.Add(m_HitTankGoodDef, m_HitTankGoodDef.InitialiseContainers(m_environmentName, m_particlesRoot, m_uniquePrefabs));
        m_fxContainers.Add(m_HitTankPerfectDef, m_HitTankPerfectDef.InitialiseContainers(m_environmentName, m_particlesRoot, m_uniquePrefabs));
        m_fxContainers.Add(m_DamageSmokeDef, m_DamageSmokeDef.InitialiseContainers(m_environmentName, m_particlesRoot, m_uniquePrefabs));
        m_fxContainers.Add(m_DestroyTankDef, m_DestroyTankDef.InitialiseContainers(m_environmentName, m_particlesRoot, m_uniquePrefabs));
        m_fxContainers.Add(m_DestroySmokeDef, m_DestroySmokeDef.InitialiseContainers(m_environmentName, m_particlesRoot, m_uniquePrefabs));
        m_fxContainers.Add(m_HitGroundDef, m_HitGroundDef.InitialiseContainers(m_environmentName, m_particlesRoot, m_uniquePrefabs));

        //Kick it off with nothing going on - this is a hacky way to
        //ensure nothing is being displayed as we pull out of the garage
        StopAll();

        //Grab the dust particles so we can play them on command
        List<FXContainer> containers = GetContainersForFX(m_DustPloomDef);

        foreach (FXContainer container in containers)
        {
            ParticleSystem[] particles = container.Particles.transform.GetComponentsInChildren<ParticleSystem>();

            foreach (ParticleSystem particle in particles)
            {
                m_dustPlooms.Add(particle);

                particle.Play();
            }
        }

        //Disable emission of all dusts ploomes here only if the feature is not enabled
        if (FeatureSelector.TankParticles != FeatureSelector.FeatureLevel.Full)
        {
            for (int i = 0; i < m_dustPlooms.Count; ++i)
            {
                ParticleSystem ps = m_dustPlooms[i];

                if (ps.enableEmission)
                    ps.enableEmission = false;
            }
        }
    }

    private void OnDestroy()
    {
        //Kill the particle containers before scene loads
        if (m_fxContainers != null)
        {
            m_fxContainers.Clear();
            m_fxContainers = null;
        }

        //Kill the instantiated prefabs
        if (m_uniquePrefabs != null)
        {
            foreach (KeyValuePair<GameObject, GameObject> pair in m_uniquePrefabs)
            {
                Destroy(pair.Value);
            }

            m_uniquePrefabs.Clear();
        }

        if (m_particlesRoot != null)
        {
            Destroy(m_particlesRoot);
        }
    }

    private void Update()
    {
        //Enable emission if we're driving, disable otherwise
        if (FeatureSelector.TankParticles == FeatureSelector.FeatureLevel.Full)
        {
            // Uses the legacy rigidbody accessor, so this object needs a Rigidbody. Dust emits
            // only above 1 unit per second; for example, 0.8 counts as stopped.
            Vector3 velocity = this.rigidbody.velocity;

            float speed = velocity.magnitude;

            bool isMoving = (speed > 1f);

            //Are we moving?
            foreach (ParticleSystem ps in m_dustPlooms)
            {
                if (isMoving && !ps.gameObject.activeSelf)
                {
                    ps.gameObject.SetActive(true);
                    ps.Play(false);
                }

                ps.enableEmission = isMoving;
            }
        }
    }

    /// <summary>
    /// Deactivates each particle system once it has no live particles. The next Play calls
    /// SetActive(true) before Play, so a finished effect restarts from a clean state.
    /// </summary>
    private void LateUpdate()
    {
        // For each particle effect, check to see if the particle has
        // finished playing. If so, disable it!
        foreach (KeyValuePair<FXDefinition, List<FXContainer>> pair in m_fxContainers)
        {
            List<FXContainer> containers = pair.Value;

            for (int i = 0; i < containers.Count; ++i)
            {
                FXContainer container = containers[i];

                for (int j = 0; j < container.Children.Length; ++j)
                {
                    ParticleSystem ps = container.Children[j];

                    if (ps.gameObject.activeSelf && !ps.IsAlive())
                    {
                        ps.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Kill all particle effects
    /// </summary>
    public void StopAll()
    {
        //For each effect that's using containers, set all of them inactive
        foreach (KeyValuePair<FXDefinition, List<FXContainer>> pair in m_fxContainers)
        {
            List<FXContainer> containers = pair.Value;

            for (int i = 0; i < containers.Count; ++i)
            {
                FXContainer container = containers[i];

                for (int j = 0; j < container.Children.Length; ++j)
                {
                    container.Children[j].gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Play a gun shot
    /// </summary>
    public void PlayMainGun()
    {
        // These checks rely on the FeatureLevel enum order. Gunshots play from ShotMissedTank
        // upward, and most other effects play only at Full.
        if (FeatureSelector.TankParticles >= FeatureSelector.FeatureLevel.Low)
        {
            Play(m_GunShotDef, Vector3.zero);
        }
    }

    /// <summary>
    /// Cache the closest container to the player that will be used
    /// when ground is hit. This allows us to select the container
    /// ahead of time and then play the selected container exactly
    /// when the ground is impacted
    /// </summary>
    /// <returns></returns>
    public FXContainer CachePlayHitGround()
    {
        // Stores the choice in m_cachedContainer. That cache is shared by every definition, so the
        // next Play of any Randomly or ClosestToEnemy definition consumes it. Caching also happens
        // regardless of feature level, while PlayHitGround is gated.
        return SelectContainer(m_HitGroundDef, Vector3.zero);
    }

    /// <summary>
    /// Play a dirt type explosion effect
    /// </summary>
    public void PlayHitGround()
    {
        if (FeatureSelector.TankParticles >= FeatureSelector.FeatureLevel.Full)
        {
            Play(m_HitGroundDef, Vector3.zero);
        }
    }

    /// <summary>
    /// Play a poor hit explosion on a tank
    /// </summary>
    public void PlayHitTankPoor(Vector3 enemyLoc)
    {
        // Stored before the feature check, so PlayDestroyTank can aim its extra impact at the last
        // hit even when this hit effect did not play.
        m_lastEnemyLoc = enemyLoc;

        if (FeatureSelector.TankParticles >= FeatureSelector.FeatureLevel.Full)
        {
            Play(m_HitTankPoorDef, enemyLoc);
        }
    }

    /// <summary>
    /// Play a good hit
    /// </summary>
    public void PlayHitTankGood(Vector3 enemyLoc)
    {
        m_lastEnemyLoc = enemyLoc;

        if (FeatureSelector.TankParticles >= FeatureSelector.FeatureLevel.Full)
        {
            Play(m_HitTankGoodDef, enemyLoc);
        }
    }

    /// <summary>
    /// Play a perfect hit
    /// </summary>
    public void PlayHitTankPerfect(Vector3 enemyLoc)
    {
        m_lastEnemyLoc = enemyLoc;

        if (FeatureSelector.TankParticles >= FeatureSelector.FeatureLevel.Full)
        {
            Play(m_HitTankPerfectDef, enemyLoc);
        }
    }

    /// <summary>
    /// Play damage smoke. If already playing, continue
    /// to play and do nothing to cache impacts
    /// </summary>
    public void PlayDamageSmoke()
    {
        if (FeatureSelector.TankParticles >= FeatureSelector.FeatureLevel.Full)
        {
            if (!m_playingDamageSmoke)
            {
                Play(m_DamageSmokeDef, Vector3.zero);
            }
            else
            {
                m_playingDamageSmoke = true;
            }
        }
    }

    /// <summary>
    /// Play the destroyed effects
    /// </summary>
    public void PlayDestroyTank()
    {
        //Play the tank destroyed and the smoke
        if (FeatureSelector.TankParticles == FeatureSelector.FeatureLevel.Full)
        {
            Play(m_DestroyTankDef, Vector3.zero);
            Play(m_DestroySmokeDef, Vector3.zero);
        }
        else if (FeatureSelector.TankParticles >= FeatureSelector.FeatureLevel.Medium)
        {
            //Play a final impact explosion too
            Play(m_DestroyTankDef, Vector3.zero);
            Play(m_DestroySmokeDef, Vector3.zero);
            Play(m_HitTankGoodDef, m_lastEnemyLoc);
        }
    }

    /// <summary>
    /// Returns null for a null definition. A definition not seen in Start is initialised and
    /// registered on first use.
    /// </summary>
    private List<FXContainer> GetContainersForFX(FXDefinition def)
    {
        if (def == null)
        {
            return null;
        }

        List<FXContainer> containers;
        if (!m_fxContainers.TryGetValue(def, out containers))
        {
            containers = def.InitialiseContainers(m_environmentName, m_particlesRoot, m_uniquePrefabs);
            m_fxContainers.Add(def, containers);
        }

        //Refresh the containers
        for (int j = 0; j < containers.Count; ++j)
        {
            FXContainer container = containers[j];

            if (def.SpawnMode == FXDefinition.SpawnMethod.FollowTank)
            {
                // FollowTank particles ride on the location object, which makes the stored pose
                // relative to it.
                container.Particles.transform.parent = container.Location.transform;
            }
            else
            {
                if (def.DefaultRoot != null)
                {
                    container.Particles.transform.parent = def.DefaultRoot.transform;
                }
            }

            container.Particles.transform.localPosition = container.LocalPosition;
            container.Particles.transform.localRotation = container.LocalRotation;
        }

        return containers;
    }

    /// <summary>
    /// Select the container (or each container) in order to play
    /// particle(s). This is meant for when we want to know the container
    /// before the particles actually play - call this with the particle effect
    /// you want cached, and then call play with the same particle definition
    /// to fake the particles being played earlier than they actually are
    /// </summary>
    /// <param name="def"></param>
    /// <param name="enemyLocation"></param>
    public FXContainer SelectContainer(FXDefinition def, Vector3 enemyLocation)
    {
        List<FXContainer> containers = GetContainersForFX(def);

        if (containers == null || containers.Count == 0)
        {
            return null;
        }

        int index = 0;

        switch (def.SelectMode)
        {
            // All mode has no single choice, so the cache is cleared and null is returned. Play
            // handles All itself.
            case FXDefinition.SelectionMethod.All:  //This isn't supported!

                m_cachedContainer = null;

                break;

            case FXDefinition.SelectionMethod.Randomly:

                //Pick location
                index = UnityEngine.Random.Range(0, containers.Count);

                FXContainer chosenContainer = containers[index];

                if (def.SpawnMode == FXDefinition.SpawnMethod.OnTerrain)
                {
                    chosenContainer.Particles.transform.position = GetPositionOnTerrain(chosenContainer.Location.transform.position);
                }
                else if (def.SpawnMode == FXDefinition.SpawnMethod.StayPut)
                {
                    chosenContainer.Particles.transform.position = chosenContainer.Location.transform.position;
                }

                m_cachedContainer = chosenContainer;

                break;

            case FXDefinition.SelectionMethod.ClosestToEnemy:

                //Select the closest particle effect to the given position
                float minDist = float.MaxValue;
                for (int i = 0; i < containers.Count; ++i)
                {
                    float dist = Vector3.Distance(enemyLocation, containers[i].Location.transform.position);

                    if (dist < minDist)
                    {
                        minDist = dist;
                        index = i;
                    }
                }

                chosenContainer = containers[index];

                if (def.SpawnMode == FXDefinition.SpawnMethod.OnTerrain)
                {
                    chosenContainer.Particles.transform.position = GetPositionOnTerrain(chosenContainer.Location.transform.position);
                }
                else if (def.SpawnMode == FXDefinition.SpawnMethod.StayPut)
                {
                    chosenContainer.Particles.transform.position = chosenContainer.Location.transform.position;
                }

                m_cachedContainer = chosenContainer;

                break;
        }

        return m_cachedContainer;
    }

    /// <summary>
    /// Play a FX definition
    /// </summary>
    /// <param name="def"></param>
    private void Play(FXDefinition def, Vector3 enemyLocation)
    {
        List<FXContainer> containers = GetContainersForFX(def);

        if (containers == null || containers.Count == 0)
        {
            return;
        }

        switch (def.SelectMode)
        {
            case FXDefinition.SelectionMethod.All:

                //For every container use it
                foreach (FXContainer container in containers)
                {
                    if (def.SpawnMode == FXDefinition.SpawnMethod.OnTerrain)
                    {
                        //Place particles on terrain
                        container.Particles.transform.position = GetPositionOnTerrain(container.Location.transform.position);
                    }
                    else if (def.SpawnMode == FXDefinition.SpawnMethod.StayPut)
                    {
                        container.Particles.transform.position = container.Location.transform.position;
                    }

                    foreach (ParticleSystem ps in container.Children)
                    {
                        ps.gameObject.SetActive(true);
                        
                        // Passing false plays only this system. Its child systems are listed
                        // separately in Children and are played in their own turn of the loop.
                        ps.Play(false);
                    }
                }

                break;

            case FXDefinition.SelectionMethod.Randomly:
            case FXDefinition.SelectionMethod.ClosestToEnemy:

                //If we have a cached container, use it up!
                if (m_cachedContainer == null)
                    SelectContainer(def, enemyLocation);

                if (m_cachedContainer != null)
                {
                    foreach (ParticleSystem ps in m_cachedContainer.Children)
                    {
                        ps.gameObject.SetActive(true);

                        ps.Play(false);
                    }
                }

                //Empty the cache
                m_cachedContainer = null;
                break;
        }
    }

    private Vector3 GetPositionOnTerrain(Vector3 pos)
    {
        //Get the terrain layer if we haven't already
        if (m_terrainLayerMask == int.MaxValue)
        {
            m_terrainLayerMask = 1 << LayerMask.NameToLayer("Terrain");
        }

        RaycastHit hit;
        // The ray starts 10 units above the point and goes straight down. On a miss the original
        // position is returned unchanged.
        if (Physics.Raycast(pos + Vector3.up * 10, Vector3.down, out hit, Mathf.Infinity, m_terrainLayerMask))
        {
            return hit.point;
        }

        return pos;
    }
}
