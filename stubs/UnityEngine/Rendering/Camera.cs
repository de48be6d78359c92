// Stand-in for the Unity engine's Camera: keeps its settings and projects world points with a plain perspective.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        // The first enabled camera tagged MainCamera, else any enabled camera.
        public static Camera main
        {
            get
            {
                Camera[] all = FindObjectsOfType<Camera>();
                foreach (Camera c in all) if (c.isActiveAndEnabled && c.gameObject.tag == "MainCamera") return c;
                foreach (Camera c in all) if (c.isActiveAndEnabled) return c;
                return null;
            }
        }

        // Pixels from the bottom left; z is the depth in front of the camera (negative behind it).
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float f = pixelHeight / 2f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            return new Vector3(pixelWidth / 2f + p.x / p.z * f, pixelHeight / 2f + p.y / p.z * f, p.z);
        }
    }
}
