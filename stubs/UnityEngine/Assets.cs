// Stand-in for the Unity engine (UnityEngine): asset types as plain holders of values (no art is loaded
// headless; a missing image is a blank asset). ScriptableObject.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Asset types are plain holders of values; CreateInstance sends the new object no Awake or
    /// OnEnable, unlike Unity, which calls both when it creates a ScriptableObject.
    /// </summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = string.Empty;
            return so;
        }
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    // A sprite made without Sprite.Create is a blank placeholder for missing art: 100x100 pixels, pivot in the centre.
    public class Sprite : Object
    {
        Texture2D m_Texture;
        bool m_Created;

        public Texture2D texture
        {
            get
            {
                if (m_Texture == null && !m_Created)
                {
                    m_Texture = new Texture2D((int)rect.width, (int)rect.height);
                }
                return m_Texture;
            }
        }

        public Rect rect { get; internal set; } = new Rect(0f, 0f, 100f, 100f);

        public Rect textureRect
        {
            get { return rect; }
        }

        // pivot given normalized (0..1), kept in pixels as Unity's Sprite.pivot is
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            Sprite s = new Sprite();
            s.m_Created = true;
            s.m_Texture = texture;
            s.rect = rect;
            s.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            s.pixelsPerUnit = pixelsPerUnit;
            return s;
        }
        public Vector2 pivot { get; internal set; } = new Vector2(50f, 50f);
        public float pixelsPerUnit { get; internal set; } = 100f;
    }

    public class Material : Object
    {
        public Material(Material source)
        {
            foreach (System.Collections.Generic.KeyValuePair<string, object> p in source.m_Properties)
            {
                m_Properties[p.Key] = p.Value;
            }
        }

        /// <summary>
        /// The shader is ignored and the material starts with no properties, unlike Unity, where
        /// the new material uses that shader.
        /// </summary>
        public Material(Shader shader)
        {
        }

        internal Material()
        {
        }

        readonly System.Collections.Generic.Dictionary<string, object> m_Properties = new System.Collections.Generic.Dictionary<string, object>();

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string name, Color value) { m_Properties[name] = value; }
        public void SetFloat(string name, float value) { m_Properties[name] = value; }
        public void SetVector(string name, Vector4 value) { m_Properties[name] = value; }
        public void SetTexture(string name, Texture value) { m_Properties[name] = value; }

        public Color GetColor(string name)
        {
            object v;
            return m_Properties.TryGetValue(name, out v) && v is Color ? (Color)v : Color.white;
        }

        public float GetFloat(string name)
        {
            object v;
            return m_Properties.TryGetValue(name, out v) && v is float ? (float)v : 0f;
        }
    }

    public sealed class Shader : Object
    {
        internal Shader()
        {
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
    }
}
