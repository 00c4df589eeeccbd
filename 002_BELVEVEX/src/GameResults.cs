/*
 * Gathers one battle's figures for the results screen in a singleton that survives scene loads.
 * ResetResults clears everything before a battle. During play the Add methods and
 * IncrmentNumberOfKills add to the totals, while the other figures are set directly by callers.
 * Only the first instance becomes Instance; a later copy stays in the scene but is never returned
 * by Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Battle;

/// <summary>
/// What happened in the last battle, for the results screen: the outcome, the rewards, the shots,
/// the enemies met and the time taken.
/// </summary>
public class GameResults : MonoBehaviour
{
    public enum GameResult
    {
        Loss,
        Win
    }

    private static GameResults ms_instance;

    private List<EnemyTank> m_tanksEncountered = new List<EnemyTank>();

    public static GameResults Instance { get { return ms_instance; } }

    public GameResult CurrentGameResult { get; set; }
    public int CashReward { get; set; }
    public int GoldReward { get; set; }
    public string CurrentMissionLadderId { get; set; }
    public int CurrentMissionNumber { get; set; }
    public int NumberOfHitsTaken { get; set; }
    public int NumberOfPerfectShots { get; private set; }
    public int NumberOfGoodShots { get; private set; }
    public int NumberOfEnemiesKilled { get; private set; }
    public bool PlayerQuit { get; set; }
    public bool SuccessfulChallengeSubmission { get; set; }
    public float PlayerRemaingHealth { get; set; }
    public float EnemyRemaingHealth { get; set; }
    public TimeSpan BattleDuration { get; private set; }
    public List<EnemyTank> TanksEncountered { get { return m_tanksEncountered; } }

    /// <summary>
    /// Localisation id of the threat level: the class of the toughest enemy met.
    /// </summary>
    public string Threat { get; private set; }

    void Awake()
    {
        if (ms_instance == null)
        {
            ms_instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    void OnDestroy()
    {
        if (ms_instance == this)
        {
            ms_instance = null;
        }
    }

    public void ResetResults()
    {
        // The result starts as Loss and only becomes Win through AddBattleDuration with
        // targetKilled set.
        CurrentGameResult = GameResult.Loss;
        CashReward = 0;
        GoldReward = 0;
        CurrentMissionLadderId = string.Empty;
        CurrentMissionNumber = 0;
        NumberOfHitsTaken = 0;
        NumberOfPerfectShots = 0;
        NumberOfGoodShots = 0;
        NumberOfEnemiesKilled = 0;
        PlayerQuit = false;
        SuccessfulChallengeSubmission = false;
        PlayerRemaingHealth = 0f;
        EnemyRemaingHealth = 0f;
        BattleDuration = TimeSpan.Zero;
        Threat = null;
        m_tanksEncountered.Clear();
    }

    public void AddTankEncounter(EnemyTank tank)
    {
        m_tanksEncountered.Add(tank);
        // The list cannot be empty here because the tank was just added. The toughest tank is the
        // one with the highest Health. Because the test is a strict greater-than, ties keep the
        // earliest tank: for healths 50, 80, 80, the first 80 wins.
        EnemyTank toughest = m_tanksEncountered[0];
        foreach (EnemyTank encountered in m_tanksEncountered)
        {
            if (encountered.Health > toughest.Health)
            {
                toughest = encountered;
            }
        }
        // Threat is rebuilt on every encounter from the toughest tank so far, using the
        // lower-cased name of its Class.
        Threat = "id_threat_" + toughest.Class.ToString().ToLower();
    }

    /// <summary>
    /// Adds a round's time; the battle's result is that of its last round.
    /// </summary>
    public void AddBattleDuration(TimeSpan duration, bool targetKilled)
    {
        // Durations add up across rounds, but each call overwrites the result, so the last round
        // decides the outcome.
        BattleDuration += duration;
        CurrentGameResult = targetKilled ? GameResult.Win : GameResult.Loss;
    }

    public void AddShotDetail(BattleConstants.ShotDetails details)
    {
        // Shots of any other quality are not counted.
        if (details.Quality == BattleConstants.ShotQuality.Perfect)
        {
            NumberOfPerfectShots++;
        }
        else if (details.Quality == BattleConstants.ShotQuality.Good)
        {
            NumberOfGoodShots++;
        }
    }

    public void IncrmentNumberOfKills(int kills)
    {
        // A single call may add several kills.
        NumberOfEnemiesKilled += kills;
    }
}
