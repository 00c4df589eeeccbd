using UnityEngine;

/// <summary>
/// The wreck of a tank: swaps the intact model for the destroyed one and throws the tank back,
/// away from the shot that killed it.
/// </summary>
public class TankDestruction : MonoBehaviour
{
    [SerializeField] private GameObject m_intactModel;
    [SerializeField] private GameObject m_destroyedModel;
    [SerializeField] private float m_force = 200000f;

    public bool IsDestroyed { get; private set; }

    public void ShowDestruction(Vector3 direction)
    {
        IsDestroyed = true;
        SetModels();
        if (rigidbody != null)
        {
            rigidbody.AddForceAtPosition(direction.normalized * m_force, transform.position + Vector3.up * 2f, ForceMode.Impulse);
        }
    }

    public void Reset()
    {
        IsDestroyed = false;
        SetModels();
    }

    private void SetModels()
    {
        if (m_intactModel != null)
        {
            m_intactModel.SetActive(!IsDestroyed);
        }
        if (m_destroyedModel != null)
        {
            m_destroyedModel.SetActive(IsDestroyed);
        }
    }
}
