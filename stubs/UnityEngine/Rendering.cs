// Stand-in for the Unity 4 engine (no engine can be had here): cameras with the real orthographic
// mapping, 2D point hits, and the rendering parts. Nothing is drawn: renderers, texts, animators and
// particle systems keep the values the scripts set, so that a test or a person can read them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float depth;

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>The enabled camera tagged "MainCamera" in an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                {
                    Camera c = go.Find<Camera>();
                    if (c != null && go.tag == "MainCamera" && c.enabled && go.activeInHierarchy && !go.destroyed) return c;
                }
                return null;
            }
        }

        /// <summary>Screen pixels (origin bottom-left) to the world; z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect,
                               c.y + (p.y / Screen.height - 0.5f) * 2 * orthographicSize,
                               c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(((p.x - c.x) / (2 * orthographicSize * aspect) + 0.5f) * Screen.width,
                               ((p.y - c.y) / (2 * orthographicSize) + 0.5f) * Screen.height,
                               p.z - c.z);
        }
    }

    public class Collider2D : Behaviour { }

    /// <summary>A box of 1 x 1 times the object's scale, centred on its position.</summary>
    public class BoxCollider2D : Collider2D { }

    public static class Physics2D
    {
        /// <summary>The collider of an active object whose box holds p; where several do, the lowest z.</summary>
        public static Collider2D OverlapPoint(Vector2 p)
        {
            Collider2D hit = null;
            foreach (GameObject go in Engine.objects)
            {
                Collider2D c = go.Find<Collider2D>();
                if (c == null || !c.enabled || !go.activeInHierarchy || go.destroyed) continue;
                Vector3 at = go.transform.position;
                Vector3 s = go.transform.lossyScale;
                if (System.Math.Abs(p.x - at.x) <= System.Math.Abs(s.x) / 2 && System.Math.Abs(p.y - at.y) <= System.Math.Abs(s.y) / 2
                    && (hit == null || at.z < hit.transform.position.z))
                    hit = c;
            }
            return hit;
        }
    }

    public class Renderer : Component
    {
        public int sortingOrder;

        /// <summary>Blank placeholder art is one unit square, times the object's scale.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds { size = new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y), 0) };
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = new Color(1, 1, 1, 1);
        public Sprite sprite = new Sprite();
    }

    public class Sprite : Object
    {
        public Texture2D texture = new Texture2D();
    }

    public class Texture : Object
    {
        public FilterMode filterMode;
    }

    public class Texture2D : Texture { }

    public enum FilterMode { Point, Bilinear, Trilinear }

    /// <summary>A text on the screen; each new text shown is reported.</summary>
    public class GUIText : Behaviour
    {
        string shown = "";

        public string text
        {
            get { return shown; }
            set
            {
                if (value != shown && value != "") Engine.Report("text " + name + ": " + value.Replace("\n", " "));
                shown = value;
            }
        }

        public int fontSize;
        public Vector2 pixelOffset;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        /// <summary>The state asked for last by Play.</summary>
        public string state;

        public void Play(string stateName) { state = stateName; }

        public void SetInteger(string name, int value) { ints[name] = value; }

        public int GetInteger(string name)
        {
            int v;
            return ints.TryGetValue(name, out v) ? v : 0;
        }
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission = true;
        public float emissionRate;
        public bool isPlaying;

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }

        public void Pause() { isPlaying = false; }
    }

    public sealed class HideInInspector : System.Attribute { }
}
