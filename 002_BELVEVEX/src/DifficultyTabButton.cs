using UnityEngine;

/// <summary>
/// Campaign map tab for one difficulty, the stage of the missions a page shows.
/// </summary>
public class DifficultyTabButton : TabButton
{
    [SerializeField] private int m_difficulty;

    public int Difficulty { get { return m_difficulty; } }
}
