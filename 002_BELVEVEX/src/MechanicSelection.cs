using UnityEngine;

/// <summary>
///  Enable/disable certain game objects based on what mechanic is active.
/// </summary>
public class MechanicSelection : MonoBehaviour {

    // The mechanic for which these objects will be active.
    [SerializeField]
    private BattleMechanicType m_mechanicType;

    // and possible permutations
    [SerializeField]
    private BattleMechanicType[] m_mechanicPermutations;

    // Force active for debugging
    [SerializeField]
    private bool m_debug;


    /// <summary>
    /// Runs once in Awake, so the mechanic must already be chosen before this object wakes; a later
    /// change of mechanic does not re-evaluate it.
    /// </summary>
    private void Awake() {

        bool isActive = false;

        if (m_debug || m_mechanicType == BattleMechanic.MechanicType) {
            isActive = true;
        } else if (m_mechanicPermutations != null) {
            foreach (BattleMechanicType type in m_mechanicPermutations) {
                if (type == BattleMechanic.MechanicType) {
                    isActive = true;
                    break;
                }
            }

        }

        // Deactivating here also stops this object's later Start and Update calls.
        gameObject.SetActive( isActive );

    }

}
