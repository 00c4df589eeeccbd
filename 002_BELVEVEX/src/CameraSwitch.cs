using System;
using UnityEngine;

/// <summary>
/// Turns on the camera rig of one frontend scene (the garage, the arms dealer's runway) and turns
/// the others off.
/// </summary>
public class CameraSwitch : MonoBehaviour
{
    public enum CameraScene
    {
        Garage,
        Runway
    }

    [Serializable]
    public class SceneCamera
    {
        public CameraScene Scene;
        public GameObject Rig;
    }

    [SerializeField] private SceneCamera[] m_cameras;

    public static CameraSwitch Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void SwitchCamera(CameraScene scene)
    {
        foreach (SceneCamera sceneCamera in m_cameras)
        {
            sceneCamera.Rig.SetActive(sceneCamera.Scene == scene);
        }
    }
}
