// Stand-in for Unity (UnityEngine): time, input, the application, prefs, resources, logging, audio,
// rendering data, a plain physics step, and the social and analytics services. Nothing is drawn or
// heard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type argument is ignored, so nothing is added alongside the component, unlike Unity,
        /// which adds the required component when the component is added.
        /// </summary>
        public RequireComponent(Type type) { }
    }

    public static class Time
    {
        public const float frameTime = 1f / 60f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;
        public static int frameCount { get; private set; }

        internal static void BeginFrame()
        {
            frameCount++;
            // Each frame advances by a fixed sixtieth of a second times timeScale, unlike Unity,
            // where deltaTime is the measured time since the last frame.
            deltaTime = frameTime * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = 0;
            frameCount = 0;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
        }
    }

    public enum KeyCode { None = 0, Escape = 27 }

    /// <summary>
    /// The host sets the pointer, the buttons and the keys; the Down and Up forms are true on the
    /// frame the state changed.
    /// </summary>
    public static class Input
    {
        static HashSet<string> held = new HashSet<string>(), wasHeld = new HashSet<string>(), next = new HashSet<string>();

        public static Vector3 mousePosition { get; set; }

        public static void SetButton(string buttonName, bool down)
        {
            if (down) next.Add(buttonName);
            else next.Remove(buttonName);
        }

        public static void SetKey(KeyCode key, bool down) => SetButton("key:" + key, down);

        internal static void BeginFrame()
        {
            wasHeld = held;
            held = new HashSet<string>(next);
        }

        internal static void Reset()
        {
            held.Clear();
            wasHeld.Clear();
            next.Clear();
            mousePosition = Vector3.zero;
        }

        /// <summary>
        /// An unknown button name gives false here, unlike Unity, which throws an ArgumentException
        /// for a button not set up in the input settings.
        /// </summary>
        public static bool GetButton(string buttonName) => held.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => held.Contains(buttonName) && !wasHeld.Contains(buttonName);
        public static bool GetButtonUp(string buttonName) => !held.Contains(buttonName) && wasHeld.Contains(buttonName);
        public static bool GetKeyUp(KeyCode key) => GetButtonUp("key:" + key);
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 360 by 640 in this stub, unlike Unity, which reports the real
        /// window or device size.
        /// </summary>
        public static int width => 360;
        public static int height => 640;
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static event Action<string, string, LogType> logMessageReceived;

        /// <summary>
        /// Only prints the address, unlike Unity, which opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[app] open " + url);

        /// <summary>
        /// Ends the host's run.
        /// </summary>
        public static void Quit()
        {
            Console.WriteLine("[app] quit");
            Engine.quitRequested = true;
        }

        internal static void Log(string message, string stackTrace, LogType type)
        {
            Console.WriteLine(message);
            logMessageReceived?.Invoke(message, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Application.Log(message + string.Empty, string.Empty, LogType.Log);
        public static void LogWarning(object message) => Application.Log(message + string.Empty, string.Empty, LogType.Warning);
        public static void LogException(Exception e) => Application.Log("[exception] " + e.GetType().Name + ": " + e.Message, e.StackTrace, LogType.Exception);
    }

    /// <summary>
    /// Ints kept in memory for the run.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) { ints[key] = value; }
        public static void DeleteAll() { ints.Clear(); }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    /// <summary>
    /// Reads from the Resources folder beside the build.
    /// </summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? string.Empty);
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            // Only TextAsset loads; any other type gives null, unlike Unity, which also loads
            // sprites, audio clips and other assets. When several files share the name, the first
            // one the directory listing returns is used, whatever its extension.
            if (file == null || typeof(T) != typeof(TextAsset)) return null;
            return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } as T;
        }
    }

    public class AudioClip : Object { }
    public class Sprite : Object { }
    public class Mesh : Object { }

    public class AudioSource : Behaviour
    {
        public bool mute;

        /// <summary>
        /// No sound is made: a line names the clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
            if (!mute) Console.WriteLine("[sound] " + (clip ? clip.name : "none"));
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            properties = new Dictionary<string, object>(source.properties);
        }

        /// <summary>
        /// Values are kept only in the dictionary, so SetColor("_Color", c) leaves the color field
        /// as it was, unlike Unity, where color is the same property.
        /// </summary>
        public void SetColor(string propertyName, Color value) { properties[propertyName] = value; }
        public void SetFloat(string propertyName, float value) { properties[propertyName] = value; }
    }

    public class Renderer : Component
    {
        Material shared;
        internal bool ownsMaterial;
        public bool enabled = true;

        public Material sharedMaterial { get => shared; set { shared = value; ownsMaterial = false; } }

        /// <summary>
        /// The first read gives the renderer its own copy, as Unity does.
        /// </summary>
        public Material material
        {
            get
            {
                if (!ownsMaterial && shared != null)
                {
                    shared = new Material(shared);
                    ownsMaterial = true;
                }
                return shared;
            }
            set => sharedMaterial = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        internal Color[] pixels;
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public bool Create()
        {
            pixels ??= new Color[width * height];
            return true;
        }

        public void Release()
        {
            pixels = null;
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
        public void Apply() { }

        /// <summary>
        /// Copies from RenderTexture.active.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            if (rt == null) return;
            rt.Create();
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y;
                    if (sx < rt.width && sy < rt.height) SetPixel(destX + x, destY + y, rt.pixels[sy * rt.width + sx]);
                }
        }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float orthographicSize = 5f;
        public CameraClearFlags clearFlags = CameraClearFlags.SolidColor;
        public int cullingMask = -1;
        public Color backgroundColor = Color.black;
        public RenderTexture targetTexture;

        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        /// <summary>
        /// Draws nothing (there is no renderer); a solid-colour clear fills the target.
        /// </summary>
        public void Render()
        {
            if (targetTexture == null) return;
            targetTexture.Create();
            if (clearFlags == CameraClearFlags.SolidColor) Array.Fill(targetTexture.pixels, backgroundColor);
        }
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
        FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1f;
        public float drag;
        public RigidbodyConstraints constraints;
        internal HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void MovePosition(Vector3 p) { transform.position = p; }
        public void MoveRotation(Quaternion q) { transform.rotation = q; }
        public void Sleep() { velocity = Vector3.zero; }

        public void AddRelativeForce(float x, float y, float z)
        {
            velocity += transform.rotation * new Vector3(x, y, z) * (Time.fixedDeltaTime / mass);
        }

        /// <summary>
        /// Pushes away from the point, weaker with distance, nothing past the radius.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 away = position - explosionPosition;
            float falloff = explosionRadius > 0 ? 1f - Mathf.Clamp01(away.magnitude / explosionRadius) : 1f;
            velocity += away.normalized * (explosionForce * falloff * Time.fixedDeltaTime / mass);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody>() is Rigidbody rb) return rb;
                return null;
            }
        }

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// The world box around the turned and scaled collider.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 half = Vector3.Scale(size, transform.lossyScale) * 0.5f;
                Quaternion q = transform.rotation;
                Vector3 ax = q * new Vector3(half.x, 0, 0), ay = q * new Vector3(0, half.y, 0), az = q * new Vector3(0, 0, half.z);
                Vector3 extents = new Vector3(
                    Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                    Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                    Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
                return new Bounds(transform.TransformPoint(center), extents * 2f);
            }
        }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
    }

    /// <summary>
    /// Plain physics: bodies fall, slow by drag, keep their position constraints, and rest on the
    /// top of an enabled collider below them. Nothing turns or tips over.
    /// </summary>
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public static int solverIterationCount = 6;
        const float skin = 1e-3f;

        static Dictionary<Collider, Bounds> boxes = new Dictionary<Collider, Bounds>();

        internal static void Step(float dt)
        {
            boxes.Clear();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.enabled) boxes[c] = c.bounds;
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
            {
                if (rb.isKinematic) continue;
                Collider[] own = boxes.Keys.Where(c => c.attachedRigidbody == rb).ToArray();
                Vector3 v = rb.velocity;
                if (rb.useGravity) v += gravity * dt;
                v *= Mathf.Clamp01(1f - rb.drag * dt);
                if ((rb.constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
                if ((rb.constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
                if ((rb.constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
                Vector3 delta = v * dt;
                float? gap = own.Length > 0 && delta.y <= 0 ? GapBelow(own) : null;
                if (gap.HasValue && -delta.y >= gap.Value - skin)
                {
                    delta.y = -Mathf.Max(gap.Value, 0f);
                    v = Vector3.zero;
                }
                rb.velocity = v;
                if (delta != Vector3.zero)
                {
                    rb.transform.position += delta;
                    foreach (Collider c in own) boxes[c] = c.bounds;
                }
                Touch(rb, own);
            }
        }

        static bool Overlaps(Bounds a, Bounds b) =>
            a.min.x < b.max.x - skin && b.min.x < a.max.x - skin && a.min.z < b.max.z - skin && b.min.z < a.max.z - skin;

        /// <summary>
        /// How far the body can drop before one of its colliders meets a top below it.
        /// </summary>
        static float? GapBelow(Collider[] own)
        {
            float? gap = null;
            foreach (Collider c in own)
            {
                Bounds cb = boxes[c];
                foreach (var (o, ob) in boxes)
                {
                    if (ob.max.y > cb.min.y + skin || own.Contains(o) || !Overlaps(cb, ob)) continue;
                    float g = cb.min.y - ob.max.y;
                    if (gap == null || g < gap) gap = g;
                }
            }
            return gap;
        }

        /// <summary>
        /// Each new contact sends OnCollisionEnter to both sides once.
        /// </summary>
        static void Touch(Rigidbody rb, Collider[] own)
        {
            var now = new HashSet<(Collider, Collider)>();
            foreach (Collider c in own)
            {
                Bounds cb = boxes[c];
                foreach (var (o, ob) in boxes)
                    if (Mathf.Abs(cb.min.y - ob.max.y) <= skin && !own.Contains(o) && Overlaps(cb, ob)) now.Add((c, o));
            }
            foreach ((Collider c, Collider o) in now)
            {
                if (rb.contacts.Contains((c, o))) continue;
                // Only OnCollisionEnter is sent; unlike Unity, no OnCollisionStay or
                // OnCollisionExit follows while a contact lasts or when it ends.
                rb.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = o });
                GameObject other = o.attachedRigidbody ? o.attachedRigidbody.gameObject : o.gameObject;
                other.SendMessage("OnCollisionEnter", new Collision { collider = c });
            }
            rb.contacts = now;
        }
    }

    public static class Social
    {
        public static ILocalUser localUser { get; } = new LocalUser();

        class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                Console.WriteLine("[social] local user signed in");
                authenticated = true;
                callback?.Invoke(true);
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            // Only prints the event and always returns Ok; unlike Unity, nothing is sent to the
            // analytics service.
            Console.WriteLine("[analytics] " + customEventName + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The scene changes at the end of the frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) { Engine.pendingScene = sceneBuildIndex; }
    }
}
