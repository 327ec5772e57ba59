// Stand-in for the Unity engine (UnityEngine): components that only hold values headless
// (cameras, canvases, renderers, meshes); nothing is drawn. Camera maths (screen/world/viewport)
// follows Unity's orthographic camera.
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
    }

    public sealed class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.FindObjects(typeof(Camera), false))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public RenderTexture targetTexture { get; set; }
        public bool useOcclusionCulling { get; set; } = true;
        public bool layerCullSpherical { get; set; }
        public float[] layerCullDistances { get; set; } = new float[32];

        // normalized viewport rectangle on the screen
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public Rect pixelRect
        {
            get
            {
                Rect r = rect;
                return new Rect(r.x * ScreenWidth, r.y * ScreenHeight, r.width * ScreenWidth, r.height * ScreenHeight);
            }
        }

        float ScreenWidth
        {
            get { return targetTexture != null ? targetTexture.width : Screen.width; }
        }

        float ScreenHeight
        {
            get { return targetTexture != null ? targetTexture.height : Screen.height; }
        }

        public int pixelWidth
        {
            get { return (int)pixelRect.width; }
        }

        public int pixelHeight
        {
            get { return (int)pixelRect.height; }
        }

        public float aspect
        {
            get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; }
        }

        /// <summary>
        /// Empty here: aspect has no setter and is always worked out from pixelRect, so there is
        /// nothing to undo, whereas Unity's ResetAspect drops an aspect that was set and goes back
        /// to the screen's.
        /// </summary>
        public void ResetAspect()
        {
        }

        /// <summary>
        /// Does nothing, since nothing is drawn, unlike Unity, which renders the camera's view
        /// (into targetTexture when one is set).
        /// </summary>
        public void Render()
        {
        }

        // Viewport (0..1) to world, on the orthographic view; z is the distance from the camera.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            // The orthographic maths is used even when orthographic is false, unlike Unity, which
            // projects a perspective camera through fieldOfView; ScreenPointToRay inherits this,
            // so all its rays run parallel along transform.forward.
            float halfH = orthographicSize;
            float halfW = halfH * aspect;
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfW, (position.y - 0.5f) * 2f * halfH, position.z);
            return transform.TransformPoint(new Vector3(local.x / Safe(transform.lossyScale.x), local.y / Safe(transform.lossyScale.y), local.z / Safe(transform.lossyScale.z)));
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformPoint(position);
            Vector3 s = transform.lossyScale;
            local = new Vector3(local.x * s.x, local.y * s.y, local.z * s.z);
            float halfH = orthographicSize;
            float halfW = halfH * aspect;
            return new Vector3(local.x / (2f * Safe(halfW)) + 0.5f, local.y / (2f * Safe(halfH)) + 0.5f, local.z);
        }

        static float Safe(float f)
        {
            return f == 0f ? 1f : f;
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3((position.x - p.x) / Safe(p.width), (position.y - p.y) / Safe(p.height), position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, transform.forward);
        }
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public bool isVisible
        {
            // Always false, whereas Unity gives true while some camera renders the object.
            get { return false; }
        }

        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        // Bounds of what is drawn; headless the renderer has no size, it sits at the object's position.
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        public override Bounds bounds
        {
            get
            {
                if (sprite == null)
                {
                    return base.bounds;
                }
                Rect r = sprite.rect;
                float ppu = sprite.pixelsPerUnit > 0f ? sprite.pixelsPerUnit : 100f;
                Vector3 size = Vector3.Scale(new Vector3(r.width / ppu, r.height / ppu, 0f), transform.lossyScale);
                Vector2 centreOffset = new Vector2((r.width / 2f - sprite.pivot.x) / ppu, (r.height / 2f - sprite.pivot.y) / ppu);
                return new Bounds(transform.TransformPoint(centreOffset), new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), 0f));
            }
        }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public sealed class Mesh : Object
    {
        /// <summary>
        /// The getter hands back the stored array itself, so editing its elements changes the mesh
        /// at once, unlike Unity, which returns a new copy on every read.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Color[] colors { get; set; } = new Color[0];

        /// <summary>
        /// The argument is ignored and the arrays stay readable, whereas in Unity passing true
        /// frees the script-side copy of the mesh data.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable)
        {
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
        }
    }

    public static class Graphics
    {
        /// <summary>
        /// Both overloads leave dest untouched, unlike Unity, which copies source into dest
        /// (through the material's shader when one is given).
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }

        public static void SetRenderTarget(RenderTexture rt)
        {
            RenderTexture.active = rt;
        }
    }

    public static class RectTransformUtility
    {
        // Screen point to a point in the rectangle's local space, through the camera (none: screen space overlay).
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // Always returns true and takes the world point at z = 0, whereas Unity casts the
            // camera's ray onto the rectangle's plane and returns false when the ray misses it.
            Vector3 world = cam == null ? new Vector3(screenPoint.x, screenPoint.y, 0f) : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            Vector3 local = rect.InverseTransformPoint(world);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }
    }
}
