// Stand-in of the Unity engine: Camera, with Unity's view and projection math (screen, viewport and world points, rays).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    /// <summary>
    /// Imitates Unity's Camera: a projection built from field of view or orthographic size, aspect
    /// and clip planes, and a view matrix taken from the transform, carry points between world,
    /// viewport and screen space, measured in pixels of the target texture or the screen.
    /// </summary>
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour {
        static readonly List<Camera> all = new List<Camera>();
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float depth;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0.02f);
        public RenderTexture targetTexture;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        float? fixedAspect;
        Matrix4x4? customProjection;

        public Camera() { all.Add(this); }

        /// The first enabled camera tagged MainCamera on an active object.
        public static Camera main {
            get {
                all.RemoveAll(c => c.destroyed);
                return all.FirstOrDefault(c => c.enabledOf && !c.gameObjectOf.isAsset && c.gameObjectOf.activeInHierarchy && c.gameObjectOf.CompareTag("MainCamera"));
            }
        }

        public Rect pixelRect {
            get {
                float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
            }
        }
        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }
        /// The pixel width over height, until set.
        public float aspect {
            get { Rect r = pixelRect; return fixedAspect ?? (r.height > 0f ? r.width / r.height : 1f); }
            set { fixedAspect = value; }
        }

        /// Built from the field of view (or size), aspect and clip planes, until set.
        public Matrix4x4 projectionMatrix {
            get {
                if (customProjection.HasValue) return customProjection.Value;
                if (!orthographic) return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
                float w = orthographicSize * aspect, depthRange = farClipPlane - nearClipPlane;
                Matrix4x4 m = Matrix4x4.identity;
                m.m00 = 1f / w; m.m11 = 1f / orthographicSize;
                m.m22 = -2f / depthRange; m.m23 = -(farClipPlane + nearClipPlane) / depthRange;
                return m;
            }
            set { customProjection = value; }
        }
        /// Unity's view space: the camera at the origin looking down -z, the transform's scale left out.
        public Matrix4x4 worldToCameraMatrix {
            // Always rebuilt from the transform, with no setter, unlike Unity, where an assigned
            // matrix is kept until it is reset.
            get {
                Matrix4x4 m = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
                m.m20 = -m.m20; m.m21 = -m.m21; m.m22 = -m.m22; m.m23 = -m.m23;
                return m;
            }
        }
        public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

        /// x and y from 0 to 1 across the view, z the depth in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position) {
            Vector3 view = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
            return new Vector3((clip.x / clip.w + 1f) * 0.5f, (clip.y / clip.w + 1f) * 0.5f, -view.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position) {
            Vector3 near, far;
            ViewSegment(position, out near, out far);
            float t = Math.Abs(far.z - near.z) < 1e-12f ? 0f : (-position.z - near.z) / (far.z - near.z);
            return cameraToWorldMatrix.MultiplyPoint3x4(near + (far - near) * t);
        }
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
        public Vector3 ViewportToScreenPoint(Vector3 position) {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 position) {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }
        /// From the near plane through the point, as in Unity.
        public Ray ViewportPointToRay(Vector3 position) {
            Vector3 near, far;
            ViewSegment(position, out near, out far);
            Matrix4x4 toWorld = cameraToWorldMatrix;
            Vector3 origin = toWorld.MultiplyPoint3x4(near);
            return new Ray(origin, toWorld.MultiplyPoint3x4(far) - origin);
        }
        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

        // The view-space points under a viewport point on the near and far planes.
        void ViewSegment(Vector3 viewport, out Vector3 near, out Vector3 far) {
            Matrix4x4 inv = projectionMatrix.inverse;
            float x = viewport.x * 2f - 1f, y = viewport.y * 2f - 1f;
            Vector4 a = inv * new Vector4(x, y, -1f, 1f), b = inv * new Vector4(x, y, 1f, 1f);
            near = new Vector3(a.x, a.y, a.z) / a.w;
            far = new Vector3(b.x, b.y, b.z) / b.w;
        }

        /// <summary>
        /// Nothing is drawn in this stub, unlike Unity, where Render draws the camera's view at
        /// once.
        /// </summary>
        public void Render() { }
    }
}
