// Stand-in for Unity's Camera (UnityEngine), written from the game's calls: it renders nothing, but projects
// between world and screen for real (perspective, fieldOfView, the screen's or target texture's size).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; }
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        public static Camera main
        {
            get
            {
                foreach (Camera c in allCameras) if (c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                List<Camera> found = new List<Camera>();
                foreach (Object o in FindObjectsOfType(typeof(Camera))) if (((Camera)o).enabled) found.Add((Camera)o);
                return found.ToArray();
            }
        }

        public static Camera current { get { return null; } }

        /// <summary>
        /// Draws nothing; Unity renders the camera's view.
        /// </summary>
        public void Render() { }
        /// <summary>
        /// Reports success without drawing; Unity renders into the cubemap and returns false when
        /// it can't.
        /// </summary>
        public bool RenderToCubemap(Cubemap cubemap, int faceMask) { return true; }

        float HalfHeight(float depth) { return (float)Math.Tan(fieldOfView * Math.PI / 360.0) * depth; }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Transform.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(v.z), w = h * pixelWidth / pixelHeight;
            return new Vector3((v.x / w + 1f) * 0.5f * pixelWidth, (v.y / h + 1f) * 0.5f * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z), w = h * pixelWidth / pixelHeight;
            Vector3 v = new Vector3((position.x / pixelWidth * 2f - 1f) * w, (position.y / pixelHeight * 2f - 1f) * h, position.z);
            return transform.position + transform.rotation * v;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 d = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f)) - near;
            float n = (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
            return new Ray(near, new Vector3(d.x / n, d.y / n, d.z / n));
        }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, Depth = 3, Nothing = 4 }
}
