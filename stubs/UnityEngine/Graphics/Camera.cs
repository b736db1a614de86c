// Stand-in for Unity's Camera: holds its settings and projects points with plain perspective/orthographic maths; Render draws nothing.
using System;

namespace UnityEngine
{
    [Flags]
    public enum DepthTextureMode { Depth = 1 }

    public class Camera : Behaviour
    {
        public enum MonoOrStereoscopicEye { Mono }

        float? fixedAspect;

        public float fieldOfView { get; set; } = 60f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture { get; set; }
        public DepthTextureMode depthTextureMode { get; set; }

        // The first enabled camera tagged MainCamera, as in Unity.
        public static Camera main
        {
            get
            {
                foreach (var cam in FindObjectsOfType<Camera>())
                    if (cam.enabled && cam.CompareTag("MainCamera")) return cam;
                return null;
            }
        }

        public int pixelWidth => targetTexture != null ? targetTexture.width : (int)(Screen.width * rect.width);
        public int pixelHeight => targetTexture != null ? targetTexture.height : (int)(Screen.height * rect.height);

        public float aspect
        {
            get => fixedAspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f);
            set => fixedAspect = value;
        }

        public void ResetAspect() => fixedAspect = null;

        public void Render() { }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = orthographic ? orthographicSize : p.z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfWidth = halfHeight * aspect;
            return new Vector3(0.5f + 0.5f * p.x / halfWidth, 0.5f + 0.5f * p.y / halfHeight, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            float left = targetTexture != null ? 0 : rect.x * Screen.width;
            float bottom = targetTexture != null ? 0 : rect.y * Screen.height;
            return new Vector3(left + v.x * pixelWidth, bottom + v.y * pixelHeight, v.z);
        }

        // Corners of the viewport rect at distance z, in camera space: bottom-left, top-left, top-right, bottom-right.
        public void CalculateFrustumCorners(Rect viewport, float z, MonoOrStereoscopicEye eye, Vector3[] outCorners)
        {
            float halfHeight = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfWidth = halfHeight * aspect;
            float x0 = (viewport.x * 2 - 1) * halfWidth, x1 = ((viewport.x + viewport.width) * 2 - 1) * halfWidth;
            float y0 = (viewport.y * 2 - 1) * halfHeight, y1 = ((viewport.y + viewport.height) * 2 - 1) * halfHeight;
            outCorners[0] = new Vector3(x0, y0, z);
            outCorners[1] = new Vector3(x0, y1, z);
            outCorners[2] = new Vector3(x1, y1, z);
            outCorners[3] = new Vector3(x1, y0, z);
        }
    }
}
