/*
 * Builds multiplayer challenges. GetChallengeTanks picks enemy tanks whose TPI lies in a window
 * around the current player tank's TPI, either fresh or by reusing and topping up the enemies
 * recorded in a ChallengeMetaData. Both pickers read the PersistentGameData and TankManager
 * singletons and draw their candidate pool from GetEligibleChallengeTanks. SerializeChallenge and
 * DeserializeChallenge turn a challenge record into a Base64 string and back, so the two must keep
 * the same field order. RefreshLeaderboardID looks up and caches the ranked leaderboard's GUID
 * from the MGS service, and the last two methods set a UI texture and a localised enemy name.
 */
using System.IO;
using MobileGameServices.DtoModels;
using UnityEngine;
using System.Collections.Generic;
using Elvevik.MGS.MGSClient;
using System.Linq;
using System;

public class MultiplayerChallengeSelector : ScriptableObject
{
    /// <summary>
    /// Record of a challenger's battle: the enemies faced, the tank and TPI they used, and their
    /// shot and time stats; it is the payload SerializeChallenge encodes.
    /// </summary>
    public class ChallengeMetaData
    {
        public EnemyTank[] Enemies;
        public PlayerTank ChallengerTank;
        public int ChallengerTankTPI;
        public int   PerfectShots;
        public int   MissedShots;
        public int   DPS;
        public int   SingleShotDamage;
        public float BattleTime;

        /// <summary>
        /// A record needs a challenger tank and at least one enemy; SerializeChallenge returns null
        /// for anything else, and DeserializeChallenge of an empty string yields an invalid record.
        /// </summary>
        public bool IsValid { get { return Enemies != null && ChallengerTank != null && Enemies.Length > 0; } }
    }

    /// <summary>
    /// Only exposes the configured cost; nothing in this class deducts it.
    /// </summary>
    public int EnergyConsumed { get { return m_energyConsumedForChallenge; } }
    
    [SerializeField]
    private Texture2D m_defaultFacebookImage = null;

    /// <summary>
    /// m_minTPIRange and m_maxTPIRange are offsets added to the player's TPI to form an inclusive
    /// window, e.g. TPI 50 with the defaults gives 40 to 60.
    /// </summary>
    [SerializeField]
    private int m_minTPIRange = -10;

    [SerializeField]
    private int m_maxTPIRange = 10;
    
    /// <summary>
    /// How many enemy tanks a challenge aims to contain.
    /// </summary>
    [SerializeField]
    private int m_numTanksToPick = 2;

    [SerializeField]
    private int m_energyConsumedForChallenge = 2;
        
    /// <summary>
    /// These two bound how far a recorded challenger's TPI may sit above or below the player's
    /// before GetChallengeTanks(ChallengeMetaData) rebuilds the enemy list.
    /// </summary>
    [SerializeField]
    private int m_acceptableOpponentAdvantage = 10;
        
    [SerializeField]
    private int m_acceptableOpponentDisadvantage = 10;

    [SerializeField]
    private string m_rankedLeaderboardName = null;

    /// <summary>
    /// Stays Guid.Empty until RefreshLeaderboardID finds the board named m_rankedLeaderboardName,
    /// which is the only place it is set.
    /// </summary>
    public Guid RankedLeaderboardGUID { get; private set; }

    [SerializeField]
    private string m_enemyTankNameTextID = string.Empty;


    /// <summary>
    /// Calls back true at once when the GUID is already cached; otherwise it asks the leaderboard
    /// service and calls back later, true only if a board's name matches exactly. A failed lookup
    /// leaves the GUID empty, so the next call asks again. The callback may be null.
    /// </summary>
    public void RefreshLeaderboardID(Action<bool> callback)
    {
        if (RankedLeaderboardGUID == Guid.Empty)
        {
            MGS.Instance.Leaderboards.GetLeaderboards((lb, success, statusCode) =>
            {
                if (success)
                {
                    LeaderboardDTO rankedBoard = null;
                    for (int i = 0; i < lb.Count; ++i)
                    {
                        if (lb[i].Name == m_rankedLeaderboardName)
                        {
                            rankedBoard = lb[i];
                            break;
                        }
                    }
                    if (rankedBoard == null)
                    {
                        if(callback != null)
                        {
                            callback(false);
                        }
                    }
                    else
                    {
                        RankedLeaderboardGUID = rankedBoard.LeaderboardID;
                        if(callback != null)
                        {
                            callback(true);
                        }
                    }
                }
                else
                {
                    if(callback != null)
                    {
                        callback(false);
                    }
                }
            }
            );

        }
        else
        {
            if(callback != null)
            {
                callback(true);
            }
        }
    }

    /// <summary>
    /// Returns null if either singleton is missing, and an empty array, with an error log, when no
    /// enemy tank falls in the window around the current tank's TPI.
    /// </summary>
    public EnemyTank[] GetChallengeTanks()
    {
        if (PersistentGameData.Instance != null && TankManager.Instance != null)
        {
            // based on client's TPI, get a tank within a reasonable distance, up to a certain number
            // needs: client TPI, min/max range values, max number of tanks to pick

            PlayerTank currentTank = PersistentGameData.Instance.CurrentTank;
            int playerTier = currentTank.Tier;
            int playerTPI = TankManager.Instance.GetTankTPI(currentTank, false);

            List<EnemyTank> eligibleTanks = GetEligibleChallengeTanks(playerTPI + m_minTPIRange, playerTPI + m_maxTPIRange);

            List<EnemyTank> tanksToUse = new List<EnemyTank>();

            // if there are zero options, log an error and exit
            if (eligibleTanks.Count == 0)
            {
                UnityEngine.Debug.LogError("Zero eligible tanks found.");
                return eligibleTanks.ToArray();
            }

            // With enough candidates, tanks are drawn at random and removed so none repeats; with
            // too few, they are taken in list order and wrap around, e.g. one candidate and two to
            // pick gives the same tank twice.
            bool shouldRemoveEligibleTanks = eligibleTanks.Count >= m_numTanksToPick;

            for (int i = m_numTanksToPick; i > 0; --i)
            {
                EnemyTank tankToAdd = eligibleTanks[shouldRemoveEligibleTanks ? UnityEngine.Random.Range(0, eligibleTanks.Count) : tanksToUse.Count % eligibleTanks.Count];
                tanksToUse.Add(tankToAdd);
                UnityEngine.Debug.Log("Adding  tank: " + tankToAdd.name + ", TPI: " + tankToAdd.TPI);

                if (shouldRemoveEligibleTanks) { eligibleTanks.Remove(tankToAdd); }
            }

            // Orders the result by each tank's TPI member, lowest first; tanks with equal TPI keep
            // no guaranteed order.
            tanksToUse.Sort(delegate(EnemyTank x, EnemyTank y)
            {
                if (x.TPI < y.TPI)
                {
                    return -1;
                }
                else if (x.TPI > y.TPI)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            });

            return tanksToUse.ToArray();
        }

        return null;
    }

    /// <summary>
    /// Reuses a recorded challenge's enemies when the challenger's TPI was close to the player's,
    /// otherwise builds up to m_numTanksToPick tanks in a shifted window. Returns null if either
    /// singleton is missing.
    /// </summary>
    public EnemyTank[] GetChallengeTanks(ChallengeMetaData metaData)
    {
        if (PersistentGameData.Instance != null && TankManager.Instance != null)
        {
            PlayerTank currentTank = PersistentGameData.Instance.CurrentTank;
            int playerTPI = TankManager.Instance.GetTankTPI(currentTank, false);
            
            // sliding window
            int leewayFromPlayerTPI = metaData.ChallengerTankTPI - playerTPI; // this will be > 0 if they were always stronger than us

            // Leeway is clamped to the range from -m_acceptableOpponentDisadvantage to
            // m_acceptableOpponentAdvantage; a value exactly at a bound counts as in bounds.
            bool challengerTPIWasOutOfBounds = false;

            if (leewayFromPlayerTPI > m_acceptableOpponentAdvantage)
            {
                leewayFromPlayerTPI = m_acceptableOpponentAdvantage;
                challengerTPIWasOutOfBounds = true;
            }
            else if (leewayFromPlayerTPI < -m_acceptableOpponentDisadvantage)
            {
                leewayFromPlayerTPI = -m_acceptableOpponentDisadvantage;
                challengerTPIWasOutOfBounds = true;
            }

            // make sure the challenger's tpi wasn't way out of our range, and adjust it to be something that is.
            if (!challengerTPIWasOutOfBounds)
            {
                // Returns the recorded array itself, unsorted and unfiltered.
                return metaData.Enemies;
            }
            else
            {
                // The window moves by the clamped leeway: player 50, challenger 80 and advantage
                // 10 give leeway 30 clamped to 10, and with the default offsets a window of 50 to
                // 70.
                int offsetMinTPIRange = playerTPI + m_minTPIRange + leewayFromPlayerTPI;
                int offsetMaxTPIRange = playerTPI + m_maxTPIRange + leewayFromPlayerTPI;

                List<EnemyTank> tanksToUse = new List<EnemyTank>();

                // put tanks in the list that are in the range.
                for (int eTankIndex = 0; eTankIndex < metaData.Enemies.Length; ++eTankIndex)
                {
                    int tankTPI = TankManager.Instance.GetTankTPI(metaData.Enemies[eTankIndex]);
                    if (tankTPI >= offsetMinTPIRange && tankTPI <= offsetMaxTPIRange)
                    {
                        UnityEngine.Debug.Log("Adding existing tank: " + metaData.Enemies[eTankIndex] + ", TPI: " + metaData.Enemies[eTankIndex].TPI);
                        tanksToUse.Add(metaData.Enemies[eTankIndex]);
                    }
                }

                int numTanksToPickRandomly = m_numTanksToPick - tanksToUse.Count;
                if (numTanksToPickRandomly > 0)
                {
                    List<EnemyTank> eligibleChallengeTanks = GetEligibleChallengeTanks(offsetMinTPIRange, offsetMaxTPIRange);
                    
                    // The pool size is compared before kept tanks are taken out of it, so the pool
                    // can run empty in the loop below, which then stops with a warning and returns
                    // fewer tanks.
                    bool shouldRemoveEligibleTanks = eligibleChallengeTanks.Count >= m_numTanksToPick - tanksToUse.Count;

                    // Taking kept tanks out of the pool stops a random draw from picking them
                    // again.
                    if (shouldRemoveEligibleTanks)
                    {
                        if (tanksToUse.Count > 0)
                        {
                            UnityEngine.Debug.Log("Removing existing challenge tanks to avoid duplicates");
                        }

                        for (int i = 0; i < tanksToUse.Count; ++i)
                        {
                            eligibleChallengeTanks.Remove(tanksToUse[i]);
                        }
                    }

                    for (; numTanksToPickRandomly > 0; --numTanksToPickRandomly)
                    {
                        if (eligibleChallengeTanks.Count == 0)
                        {
                            UnityEngine.Debug.LogWarning("Ran out of tanks. NumToPick = " + numTanksToPickRandomly);
                            break;
                        }
                        else
                        {
                            // Without removal, the index cycles with the current list length, so
                            // picks can repeat kept or already added tanks.
                            EnemyTank tankToAdd = eligibleChallengeTanks[shouldRemoveEligibleTanks ? UnityEngine.Random.Range(0, eligibleChallengeTanks.Count) : tanksToUse.Count%eligibleChallengeTanks.Count];
                            tanksToUse.Add(tankToAdd);
                            UnityEngine.Debug.Log("Adding tank: " + tankToAdd.name + ", TPI: " + tankToAdd.TPI);

                            if (shouldRemoveEligibleTanks) { eligibleChallengeTanks.Remove(tankToAdd); }
                        }
                    }
                }

                tanksToUse.Sort(delegate(EnemyTank x, EnemyTank y)
                    {
                        if (x.TPI < y.TPI)
                        {
                            return -1;
                        }
                        else if (x.TPI > y.TPI)
                        {
                            return 1;
                        }
                        else
                        {
                            return 0;
                        }
                    });

                return tanksToUse.ToArray();
            }
        }

        return null;
    }

    /// <summary>
    /// Scans TankManager.AllTanks for tanks whose runtime type is exactly EnemyTank, so subclasses
    /// are excluded, and keeps those with MetaData whose TPI lies in the inclusive range, in
    /// AllTanks order.
    /// </summary>
    private List<EnemyTank> GetEligibleChallengeTanks(int minTPIRange, int maxTPIRange)
    {
        Tank[] enemyTanks = TankManager.Instance.AllTanks.FindAll(t => t.GetType() == typeof(EnemyTank)).ToArray();

        List<EnemyTank> tanksToUse = new List<EnemyTank>();

        for (int i = 0; i < enemyTanks.Length; ++i)
        {
            int tankTPI = TankManager.Instance.GetTankTPI(enemyTanks[i]);

            if (tankTPI >= minTPIRange && tankTPI <= maxTPIRange && enemyTanks[i].MetaData != null)
            {
               tanksToUse.Add((EnemyTank)enemyTanks[i]);
            }
        }

        return tanksToUse;
    }
        
    /// <summary>
    /// Writes the enemy count, each enemy ID, the challenger ID and TPI, then the stats with
    /// BinaryWriter, and returns the bytes as Base64; DeserializeChallenge reads them back in
    /// exactly this order, so both must change together. Returns null for an invalid record.
    /// </summary>
    public static string SerializeChallenge(ChallengeMetaData challengeMetaData)
    {
        string encodedString = null;

        if (challengeMetaData.IsValid)
        {
            using (MemoryStream memStream = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(memStream))
                {
                    // write # tanks
                    writer.Write(challengeMetaData.Enemies.Length);
                    // write the tank ids.
                    for (int i = 0; i < challengeMetaData.Enemies.Length; ++i)
                    {
                        writer.Write(challengeMetaData.Enemies[i].ID);
                    }
                    // write challenger tank id
                    writer.Write(challengeMetaData.ChallengerTank.ID);
                    // write challenger tank tpi
                    writer.Write(challengeMetaData.ChallengerTankTPI);
                    // write perfect shots
                    writer.Write(challengeMetaData.PerfectShots);
                    // write missed shots
                    writer.Write(challengeMetaData.MissedShots);
                    // write DPS
                    writer.Write(challengeMetaData.DPS);
                    // write SingleShotDamage
                    writer.Write(challengeMetaData.SingleShotDamage);
                    // write Battle length
                    writer.Write(challengeMetaData.BattleTime);                    
                }

                encodedString = System.Convert.ToBase64String(memStream.GetBuffer());
            }
        }
        return encodedString;
    }

    /// <summary>
    /// Null or empty input gives an empty, invalid record; malformed Base64 makes
    /// Convert.FromBase64String throw a FormatException.
    /// </summary>
    public static ChallengeMetaData DeserializeChallenge(string encodedString)
    {
        ChallengeMetaData metaData = new ChallengeMetaData();

        if (!string.IsNullOrEmpty(encodedString))
        {
            byte[] byteArepresentation = System.Convert.FromBase64String(encodedString);
            using (MemoryStream memStream = new MemoryStream(byteArepresentation))
            {
                using (BinaryReader reader = new BinaryReader(memStream))
                {
                    // get the number of enemies
                    List<EnemyTank> enemies = new List<EnemyTank>();
                    int numTanks = reader.ReadInt32();
                    for (int i = 0; i < numTanks; ++i)
                    {
                        // get the id
                        string id = reader.ReadString();
                        // try to get the tank.
                        Tank tank = TankManager.Instance.GetAnyTankForID(id);
                        // IDs that do not resolve to an EnemyTank are skipped, so Enemies can end
                        // up shorter than the stored count, even empty.
                        if (tank is EnemyTank)
                        {
                            enemies.Add(tank as EnemyTank);
                        }
                    }
                    metaData.Enemies = enemies.ToArray();

                    // get the id
                    string challengerID = reader.ReadString();

                    metaData.ChallengerTank = TankManager.Instance.GetTankForID(challengerID);
                    metaData.ChallengerTankTPI = reader.ReadInt32();

                    metaData.PerfectShots = reader.ReadInt32();
                    metaData.MissedShots = reader.ReadInt32();
                    metaData.DPS = reader.ReadInt32();
                    metaData.SingleShotDamage = reader.ReadInt32();
                    metaData.BattleTime = reader.ReadSingle();
                }
            }
        }
        return metaData;
    }
    
    /// <summary>
    /// An empty URL sets the default texture at once; otherwise the texture is set in the delegate
    /// passed to FacebookImageCacher.RequestImage whenever it runs, and its fbid argument is
    /// ignored.
    /// </summary>
    public void LoadFacebookImageOrDefault(string FBID, string imageURL, UITexture referenceTexture)
    {
        if (string.IsNullOrEmpty(imageURL))
        {
            referenceTexture.mainTexture = m_defaultFacebookImage;
        }
        else
        {
            FacebookImageCacher.RequestImage(FBID, imageURL, delegate(string fbid, Texture2D image)
            {
                referenceTexture.mainTexture = image;
            });         
        }   
    }

    /// <summary>
    /// Looks up the localised string for m_enemyTankNameTextID, passing targetIndex as its
    /// argument.
    /// </summary>
    public string GetChallengeEnemyName(int targetIndex)
    {
      return Localiser.Instance.GetString(m_enemyTankNameTextID, targetIndex);
    }

}
