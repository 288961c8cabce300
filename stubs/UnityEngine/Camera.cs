// Stand-in for UnityEngine.Camera, Screen and Resolution (Unity engine): projection maths for a fixed-size screen.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Unity reports the real screen or window size; this stub always gives 1024 by 768.
        /// </summary>
        public static int width => 1024;
        public static int height => 768;
        /// <summary>
        /// Unity's currentResolution is the display's mode, which can differ from Screen.width and
        /// height in a window; here they always match.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        // The screen keeps its fixed size.
        public static void SetResolution(int width, int height, bool fullscreen) { }
    }

    public class Camera : Behaviour
    {
        internal static readonly List<Camera> cameras = new List<Camera>();

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        /// <summary>
        /// Unity's Camera.aspect can also be set; here it is always the screen's width over height.
        /// </summary>
        public float aspect => (float)Screen.width / Screen.height;

        // The first enabled, active camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in cameras)
                    if (!c.destroyed && c.m_Enabled && c.go.tag == "MainCamera" && c.go.activeInHierarchy) return c;
                return null;
            }
        }

        float HalfHeight(float depth) => orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * depth;

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hh = HalfHeight(position.z);
            var local = new Vector3((position.x * 2f - 1f) * hh * aspect, (position.y * 2f - 1f) * hh, position.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float hh = HalfHeight(local.z);
            return new Vector3(local.x / (hh * aspect) * 0.5f + 0.5f, local.y / hh * 0.5f + 0.5f, local.z);
        }
        /// <summary>
        /// Unity maps screen points through the camera's pixel rect; this stub ignores any viewport
        /// rect and uses the whole screen.
        /// </summary>
        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        public Vector3 ViewportToScreenPoint(Vector3 position) => new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 start = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.forward : (start - transform.position).normalized;
            return new Ray(start, dir);
        }
        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));

        // Whether a world box reaches into the view volume (projected corners overlap the viewport).
        internal bool Sees(Bounds b)
        {
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            bool any = false;
            Vector3 mn = b.min, mx = b.max;
            for (int i = 0; i < 8; i++)
            {
                var p = new Vector3((i & 1) == 0 ? mn.x : mx.x, (i & 2) == 0 ? mn.y : mx.y, (i & 4) == 0 ? mn.z : mx.z);
                Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
                if (local.z < nearClipPlane || local.z > farClipPlane) continue;
                Vector3 v = WorldToViewportPoint(p);
                any = true;
                minX = Math.Min(minX, v.x); maxX = Math.Max(maxX, v.x);
                minY = Math.Min(minY, v.y); maxY = Math.Max(maxY, v.y);
            }
            return any && maxX >= 0f && minX <= 1f && maxY >= 0f && minY <= 1f;
        }
    }
}
