using System;
using UnityEngine;

/// <summary>
/// Follows the Google Play games sign-in for the whole game and tells Authenticat of each result.
/// Instance makes the manager when first asked; ISintance only answers an existing one.
/// </summary>
public class GoogleServicesManager : MonoBehaviour
{
    private static GoogleServicesManager ms_instance;

    public Action Authenticat;

    public bool isAuthenticat { get; private set; }

    public static GoogleServicesManager ISintance { get { return ms_instance; } }

    public static GoogleServicesManager Instance
    {
        get
        {
            if (ms_instance == null)
            {
                GameObject go = new GameObject("GoogleServicesManager");
                DontDestroyOnLoad(go);
                ms_instance = go.AddComponent<GoogleServicesManager>();
            }
            return ms_instance;
        }
    }

    void Awake()
    {
        ms_instance = this;
        isAuthenticat = PlayGameServices.isSignedIn();
    }

    void OnDestroy()
    {
        if (ms_instance == this)
        {
            ms_instance = null;
        }
    }

    void Update()
    {
        bool signedIn = PlayGameServices.isSignedIn();
        if (signedIn != isAuthenticat)
        {
            OnAuthenticationResult(signedIn);
        }
    }

    /// <summary>
    /// A sign-in attempt's answer.
    /// </summary>
    public void OnAuthenticationResult(bool success)
    {
        isAuthenticat = success;
        if (Authenticat != null)
        {
            Authenticat();
        }
    }
}
