/*
 * Frees unused assets on start when the flag is set, and swaps the UI camera's event receiver mask
 * between an active and an inactive layer mask. Every screens-loaded notification after the first
 * jumps the frontend to the PostGame screen.
 */
using UnityEngine;
using System.Collections;

public class FrontendFramework : MonoBehaviour
{
	[SerializeField] private UICamera m_uiCamera = null;
    [SerializeField] private LayerMask m_uiActiveMask;
	[SerializeField] private LayerMask m_uiInactiveMask;
    [SerializeField] private bool m_unloadAssets = false;

    /// <summary>
    /// This is static, so every instance shares it: the first OnScreensLoaded call only clears it,
    /// and each later call jumps to PostGame.
    /// </summary>
    private static bool m_firstTime = true;
    private void Awake()
    {
    }

    private IEnumerator Start()
    {
        if (m_unloadAssets)
        {
            AsyncOperation unload = Resources.UnloadUnusedAssets();

            yield return unload;
        }
    }

    private void Update()
    {
    }

    private void OnScreensLoaded()
    {
        if (!m_firstTime)
        {
            Debug.Log("OnScreensLoaded : PostGame");
            FrontendManager.Instance.JumpTo("PostGame");
        }
        else
        {
            m_firstTime = false;
        }
    }

    private void OnEnableUI()
    {
        if (m_uiCamera != null) {
            // The masks select which layers the UI camera sends input events to, so the inactive
            // mask is how input is shut off while the UI is disabled.
            m_uiCamera.eventReceiverMask = m_uiActiveMask;
        }
    }
    
    private void OnDisableUI()
    {
        if (m_uiCamera != null) {
            m_uiCamera.eventReceiverMask = m_uiInactiveMask;
        }
    }
}
