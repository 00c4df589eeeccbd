using UnityEngine;

/// <summary>
/// Contains test code related to camo builds.
/// </summary>
public class CamoTest : MonoBehaviour
{
    /// <summary>
    /// The compositor being debugged.
    /// </summary>
    [SerializeField]
    private CamoCompositor m_compositor;

    /// <summary>
    /// The tank being debugged.
    /// </summary>
    [SerializeField]
    private Tank m_tank;

    private GameObject m_tankObject;

    /// <summary>
    /// Called on activation.
    /// </summary>
    void Awake()
    {
        if (m_tank != null)
        {
            // The spawned tank is raised 3 units so it sits above the ground for inspection.
            m_tankObject = m_tank.LoadTargetPrefab();
            m_tankObject.transform.position = new Vector3(0.0f, 3.0f, 0.0f);
        }
    }

    /// <summary>
    /// Called when the OnGUI event fires.
    /// </summary>
    void OnGUI()
    {
        float buttonWidth = 200;
        float buttonHeight = 30;
        float x = (Screen.width - buttonWidth)*.5f;
        float y = buttonHeight + 40.0f;

        if (GUI.Button(new Rect(x, y, buttonWidth, buttonHeight), "Build"))
        {
            if (m_compositor != null)
            {
                // This build needs the compositor's camo list and definition to be set already, in
                // the inspector or elsewhere; otherwise it does nothing.
                m_compositor.Build(m_tankObject);
            }
        }
    }
}
