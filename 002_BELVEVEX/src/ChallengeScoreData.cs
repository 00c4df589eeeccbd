using UnityEngine;


/// <summary>
/// Contains scoring data for challenges.
/// </summary>
public class ChallengeScoreData : ScriptableObject
{
    [SerializeField]
    private float m_maxTimeTaken;

    [SerializeField]
    private int m_pointsAwardedPerSecondRemaining = 50;

    [SerializeField]
    private int m_pointsDeductedForFullDamage = 200;

    [SerializeField]
    private int m_pointsAwardedForFullPerfect = 200;

    [SerializeField]
    private int m_pointsAwardedForFullGood = 100;

    [SerializeField]
    private int m_pointsAwardedForFullFocus = 100;

    [SerializeField]
    int m_pointsDeductedPerLoss = 700;

    /// <summary>
    /// Calculates the point total using the given values.
    /// </summary>
    /// <param name="numBattlesLost">The number battles lost.</param>
    /// <param name="timeTaken">The time taken.</param>
    /// <param name="damagePercentageTaken">The damage percentage taken.</param>
    /// <returns>The total score.</returns>
    public int CalculateTotalScore(int numBattlesLost, float timeTaken, float damagePercentageTaken)
    {
        int offensiveAmount = Mathf.RoundToInt(GetOffensiveBonus(numBattlesLost, timeTaken));
        int damageReduction = Mathf.RoundToInt(GetDamageReductionAmount(damagePercentageTaken));

        int totalScore = offensiveAmount - damageReduction;

        // The score never goes below zero, however many losses or however much damage.
        return Mathf.Max(0, totalScore);
    }

    /// <summary>
    /// Gets the offensive bonus amount.
    /// </summary>
    /// <param name="numBattlesLost">The num battles lost.</param>
    /// <param name="timeTaken">The time taken.</param>
    /// <returns></returns>
    public float GetOffensiveBonus(int numBattlesLost, float timeTaken)
    {
        // Taking longer than the maximum makes the time bonus negative. Example: a maximum of 120
        // s and 100 s taken gives 20 × 50 = 1000 points.
        float timeBonus = (m_maxTimeTaken - timeTaken) * m_pointsAwardedPerSecondRemaining;
        // This can overflow only with absurd loss counts; one loss already costs 700 points by
        // default.
        int lossReduction = numBattlesLost * m_pointsDeductedPerLoss;

        Debug.Log("Calculating Offensive Bonus. Time taken = " + timeTaken + ", Num Rounds lost: " + numBattlesLost);

        return timeBonus - lossReduction;
    }

    /// <summary>
    /// Gets the skill bonus amount.
    /// </summary>
    /// <param name="perfectShotsPercentage">The perfect shots percentage.</param>
    /// <param name="goodShotPercentage">The good shot percentage.</param>
    /// <param name="focusAmount">The focus amount.</param>
    /// <returns></returns>
    public float GetSkillBonusAmount(float perfectShotsPercentage, float goodShotPercentage, float focusAmount)
    {
        Debug.Log(string.Format("Calculating Skill Bonus. Perfect% = {0:0.00}, Good% = {1:0.00}, Focus% = {2:0.00}", perfectShotsPercentage, goodShotPercentage, focusAmount));
        // The inputs are fractions, so 1.0 earns the full award. Example: 0.5 perfect, 1.0 good
        // and 0 focus give 100 + 100 = 200.
        return perfectShotsPercentage * m_pointsAwardedForFullPerfect + goodShotPercentage * m_pointsAwardedForFullGood + focusAmount * m_pointsAwardedForFullFocus;
    }

    /// <summary>
    /// Gets the damage reduction amount.
    /// </summary>
    /// <param name="damagePercentageTaken">The damage percentage taken.</param>
    /// <returns></returns>
    public float GetDamageReductionAmount(float damagePercentageTaken)
    {
        Debug.Log("Calculating Damage deduction. Damage fraction = " + damagePercentageTaken);
        // Despite the parameter name, the value is a fraction, so 1.0 deducts the full 200 by
        // default.
        return damagePercentageTaken * m_pointsDeductedForFullDamage;
    }
}
