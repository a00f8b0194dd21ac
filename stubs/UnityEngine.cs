// Stand-in for the Unity engine (namespace UnityEngine). It is not Unity: a plain host that builds
// the scenes and prefabs that the host program registers with Engine and runs the game's
// MonoBehaviour scripts frame by frame, with the behaviour of Unity that the scripts rely on.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    /// <summary>The host's side: scenes, prefabs, keys, pauses and the frame loop.</summary>
    public static class Engine
    {
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();
        public static bool Quit;

        internal static readonly List<GameObject> world = new List<GameObject>();
        internal static readonly List<(MonoBehaviour mb, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        internal static bool building, asset;
        internal static float time;
        internal static KeyCode key;
        internal static string nextScene, activeScene = "";
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>Builds a prefab: an asset that gets no calls and outlives every scene.</summary>
        public static GameObject Prefab(Func<GameObject> build)
        {
            asset = true;
            GameObject prefab = build();
            asset = false;
            Assets[prefab.name] = prefab;
            return prefab;
        }

        public static void Press(KeyCode pressed)
        {
            key = pressed;
            Step();
        }

        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in Live())
            {
                mb.Send("OnApplicationPause", paused);
            }
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < seconds * 60 && !Quit; i++)
            {
                Step();
            }
        }

        public static void Step()
        {
            time += Time.deltaTime;
            List<MonoBehaviour> live = Live();
            foreach (MonoBehaviour mb in live.Where(m => !m.started))
            {
                mb.started = true;
                mb.Send("Start");
            }
            foreach (MonoBehaviour mb in live.Where(m => m.on))
            {
                mb.Send("Update");
            }
            key = KeyCode.None;

            // Overlap means centre distance below the sum of radii, needing no Rigidbody2D or
            // trigger setting as Unity does. A pair gets OnTriggerEnter2D once until the two
            // separate, and never Stay or Exit.
            List<Collider2D> colliders = world.Where(g => g.activeInHierarchy).SelectMany(g => g.comps.OfType<Collider2D>()).Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (Vector3.Distance(a.transform.position, b.transform.position) < a.radius + b.radius && now.Add((a, b)) && !touching.Contains((a, b)))
                    {
                        Enter(a, b);
                        Enter(b, a);
                    }
                }
            }
            touching = now;

            foreach (var due in invokes.Where(i => i.at <= time).OrderBy(i => i.at).ToList())
            {
                invokes.Remove(due);
                if (!due.mb.destroyed)
                {
                    due.mb.Send(due.method);
                }
            }

            while (doomed.Count > 0)
            {
                List<GameObject> dying = doomed.ToList();
                doomed.Clear();
                Kill(dying);
            }
            if (nextScene != null)
            {
                activeScene = nextScene;
                nextScene = null;
                Kill(world.Where(g => g.transform.parent is null && !g.kept).ToList());
                Console.WriteLine("Scene: " + activeScene);
                building = true;
                Scenes[activeScene]();
                building = false;
                world.ToList().ForEach(Refresh);
            }
        }

        static void Enter(Collider2D collider, Collider2D other)
        {
            foreach (MonoBehaviour mb in collider.gameObject.comps.OfType<MonoBehaviour>().Where(m => m.on).ToList())
            {
                mb.Send("OnTriggerEnter2D", other);
            }
        }

        static List<MonoBehaviour> Live()
        {
            return world.SelectMany(g => g.comps.OfType<MonoBehaviour>()).Where(m => m.on).ToList();
        }

        internal static IEnumerable<GameObject> Tree(GameObject go)
        {
            return new[] { go }.Concat(go.transform.children.SelectMany(t => Tree(t.gameObject)));
        }

        /// <summary>Awake and OnEnable when an object becomes live, OnDisable when it stops.</summary>
        internal static void Refresh(GameObject go)
        {
            bool on = go.inWorld && !go.destroyed && !building && go.activeInHierarchy;
            foreach (MonoBehaviour mb in go.comps.OfType<MonoBehaviour>().Where(m => m.on != on).ToList())
            {
                mb.on = on;
                if (on && !mb.awoken)
                {
                    mb.awoken = true;
                    mb.Send("Awake");
                }
                mb.Send(on ? "OnEnable" : "OnDisable");
            }
            go.transform.children.ToList().ForEach(t => Refresh(t.gameObject));
        }

        /// <summary>Marks every object of the trees destroyed first, then sends OnDisable and OnDestroy.</summary>
        static void Kill(List<GameObject> roots)
        {
            List<GameObject> all = roots.SelectMany(Tree).Where(g => !g.destroyed).Distinct().ToList();
            foreach (GameObject go in all)
            {
                go.destroyed = true;
                go.comps.ForEach(c => c.destroyed = true);
            }
            world.RemoveAll(g => g.destroyed);
            foreach (GameObject go in all)
            {
                if (go.transform.parent != null)
                {
                    go.transform.parent.children.Remove(go.transform);
                }
                foreach (MonoBehaviour mb in go.comps.OfType<MonoBehaviour>())
                {
                    if (mb.on)
                    {
                        mb.on = false;
                        mb.Send("OnDisable");
                    }
                    if (mb.awoken)
                    {
                        mb.Send("OnDestroy");
                    }
                }
            }
        }

        /// <summary>Copies a tree with its components; references inside the tree point to the copy.</summary>
        internal static GameObject Clone(GameObject original, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = Copy(original, null, map);
            clone.name = original.name + "(Clone)";
            clone.transform.position = position ?? original.transform.position;
            clone.transform.rotation = rotation ?? original.transform.rotation;
            foreach (Component c in map.Values.OfType<Component>())
            {
                for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object copy))
                        {
                            f.SetValue(c, copy);
                        }
                    }
                }
            }
            Refresh(clone);
            return clone;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name) { active = original.active };
            go.transform.parent = parent;
            go.transform.localPosition = original.transform.localPosition;
            go.transform.localEulerAngles = original.transform.localEulerAngles;
            map[original] = go;
            map[original.transform] = go.transform;
            foreach (Component c in original.comps.Where(c => !(c is Transform)))
            {
                // MemberwiseClone is shallow: a list or array field stays shared between original
                // and clone, and only references to objects of the copied tree are redirected
                // afterwards. Unity's Instantiate gives the clone its own copies of serialised
                // lists and arrays.
                Component copy = (Component)c.Copy();
                copy.gameObject = go;
                if (copy is MonoBehaviour mb)
                {
                    mb.awoken = mb.on = mb.started = false;
                }
                go.comps.Add(copy);
                map[c] = copy;
            }
            original.transform.children.ForEach(t => Copy(t.gameObject, go.transform, map));
            return go;
        }
    }

    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        /// <summary>As in Unity, a destroyed object equals null.</summary>
        public static bool operator ==(Object a, Object b)
        {
            return ReferenceEquals(a, b) || (a is null || a.destroyed) && (b is null || b.destroyed);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other == null ? destroyed : ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal object Copy()
        {
            return MemberwiseClone();
        }

        public static GameObject Instantiate(GameObject original)
        {
            return Engine.Clone(original, null, null);
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            return Engine.Clone(original, position, rotation);
        }

        /// <summary>Deferred to the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            // A component passed here is ignored, whereas Unity would remove that component from
            // its object.
            if (obj is GameObject go)
            {
                Engine.doomed.Add(go);
            }
        }

        /// <summary>
        /// Casts to GameObject, so passing a component throws InvalidCastException, whereas Unity
        /// keeps the component's GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).kept = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.world.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.comps.OfType<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool active = true, inWorld, kept;
        public readonly Transform transform;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            comps.Add(transform);
            if (!Engine.asset)
            {
                inWorld = true;
                Engine.world.Add(this);
            }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            active = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            comps.Add(component);
            Engine.Refresh(this);
            return component;
        }

        public T GetComponent<T>()
        {
            return comps.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Includes components on inactive children, unlike Unity, which leaves them out unless
        /// asked to include inactive objects.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            return Engine.Tree(this).SelectMany(g => g.comps.OfType<T>()).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; !(t is null); t = t.parent)
            {
                T component = t.gameObject.GetComponent<T>();
                if (component != null)
                {
                    return component;
                }
            }
            return default(T);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }

        public T GetComponentInParent<T>()
        {
            return gameObject.GetComponentInParent<T>();
        }
    }

    /// <summary>World position is the parent's plus the local one; children are not rotated.</summary>
    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localEulerAngles;

        public Transform parent
        {
            get { return _parent; }
            set
            {
                _parent?.children.Remove(this);
                _parent = value;
                _parent?.children.Add(this);
            }
        }

        public Vector3 position
        {
            get { return _parent is null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent is null ? value : value - _parent.position; }
        }

        public Vector3 eulerAngles
        {
            get { return _parent is null ? localEulerAngles : _parent.eulerAngles + localEulerAngles; }
            set { localEulerAngles = _parent is null ? value : value - _parent.eulerAngles; }
        }

        public Quaternion rotation
        {
            get { return Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z); }
            set { eulerAngles = value.eulerAngles; }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, on, started;
        static readonly Dictionary<(Type, string, int), MethodInfo> Messages = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>Calls the instance method of that name and arity, whatever its visibility.</summary>
        internal void Send(string message, params object[] args)
        {
            var key = (GetType(), message, args.Length);
            if (!Messages.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                }
                Messages[key] = method;
            }
            try
            {
                method?.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                // The script's exception is rethrown with its own stack and leaves Step at once,
                // whereas Unity logs it and goes on with the other scripts.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add((this, methodName, Engine.time + time));
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Collider2D : Behaviour
    {
        public float radius = 0.5f;
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Animation : Behaviour
    {
        /// <summary>
        /// Empty, like Rewind, Animator.CrossFade, AudioSource.PlayOneShot and the Material
        /// methods: nothing is played or changed, where Unity would animate, sound or alter the
        /// material.
        /// </summary>
        public void Play()
        {
        }

        public void Rewind()
        {
        }
    }

    public class Animator : Behaviour
    {
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1)
        {
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    public class Material
    {
        public void EnableKeyword(string keyword)
        {
        }

        public void SetColor(int nameID, Color value)
        {
        }
    }

    public class ParticleSystem : Component
    {
        public ColorOverLifetimeModule colorOverLifetime = new ColorOverLifetimeModule();

        public class ColorOverLifetimeModule
        {
            public bool enabled;
            public Gradient color;
        }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys;
        public GradientAlphaKey[] alphaKeys;

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time)
        {
            this.color = color;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    /// <summary>Linear between its keys, clamped outside them.</summary>
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public float Evaluate(float time)
        {
            // Straight lines join the keys here; Unity blends with each key's tangents, so its
            // values between keys can differ.
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (time < keys[i].time)
                {
                    Keyframe a = keys[i - 1], b = keys[i];
                    return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0f, 0f, 0f); }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }
    }

    /// <summary>Holds its Euler angles only.</summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion Euler(float x, float y, float z)
        {
            return new Quaternion { eulerAngles = new Vector3(x, y, z) };
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public static Color white
        {
            get { return new Color { r = 1f, g = 1f, b = 1f, a = 1f }; }
        }
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180.0);

        public static int Min(int a, int b)
        {
            return Math.Min(a, b);
        }

        public static float Min(float a, float b)
        {
            return Math.Min(a, b);
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Math.Clamp(t, 0f, 1f);
        }

        public static float Cos(float f)
        {
            return (float)Math.Cos(f);
        }

        public static float Sin(float f)
        {
            return (float)Math.Sin(f);
        }
    }

    public static class Random
    {
        static System.Random _random = new System.Random();

        public static void InitState(int seed)
        {
            _random = new System.Random(seed);
        }

        /// <summary>The maximum is excluded; with min above max, the result lies in (max, min].</summary>
        public static int Range(int min, int max)
        {
            return min < max ? _random.Next(min, max) : min - _random.Next(min - max);
        }

        public static float Range(float min, float max)
        {
            // NextDouble stays below 1, so max itself never comes out, whereas Unity's float Range
            // can return it.
            return min + (float)_random.NextDouble() * (max - min);
        }
    }

    public static class Time
    {
        public static float deltaTime
        {
            // Always 1/60 s, so timing here is an exact count of frames; Unity gives the measured
            // length of the last frame.
            get { return 1f / 60f; }
        }
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.key == key;
        }
    }

    public enum KeyCode
    {
        None,
        Escape
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android,
        IPhonePlayer,
        OSXPlayer
    }

    public enum SystemLanguage
    {
        Unknown, Arabic, Chinese, Dutch, English, French, German, Italian, Japanese, Korean, Portuguese, Russian, Spanish, Turkish
    }

    public static class Application
    {
        /// <summary>
        /// Fixed at LinuxPlayer unless code assigns it; in Unity this value is read-only and
        /// reports the platform the game runs on.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate;

        /// <summary>A folder under the user's local data folder (XDG_DATA_HOME here).</summary>
        public static string persistentDataPath
        {
            get { return Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ColourLines")).FullName; }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                // Matches the English name of the UI language against this enum's short list, so
                // any language missing from it gives Unknown; Unity's list is far longer.
                Enum.TryParse(new CultureInfo(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName).EnglishName, out SystemLanguage language);
                return language;
            }
        }

        public static void Quit()
        {
            Engine.Quit = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    /// <summary>Reads Resources/ beside the program. Assets are JSON naming their class in m_Script.</summary>
    public static class Resources
    {
        static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static T Load<T>(string path) where T : Object
        {
            string full = Path.Combine(Root, path), folder = Path.GetDirectoryName(full);
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(full) + ".*").FirstOrDefault() : null;
            // Apart from ScriptableObjects, a found file only yields a blank object of type T with
            // the file's name, plus the text for a TextAsset, so an AudioClip from here holds no
            // sound, unlike Unity's. A missing file gives null, as in Unity.
            if (file == null || typeof(ScriptableObject).IsAssignableFrom(typeof(T)))
            {
                return file == null ? null : (T)LoadAsset(file, typeof(T));
            }
            T asset = (T)Activator.CreateInstance(typeof(T));
            asset.name = Path.GetFileNameWithoutExtension(file);
            if (asset is TextAsset text)
            {
                text.text = File.ReadAllText(file);
            }
            return asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return Directory.GetFiles(Path.Combine(Root, path), "*.asset", SearchOption.AllDirectories).Select(f => LoadAsset(f, typeof(T))).OfType<T>().ToArray();
        }

        static Object LoadAsset(string file, Type type)
        {
            JsonElement json = JsonDocument.Parse(File.ReadAllText(file)).RootElement;
            if (json.GetProperty("m_Script").GetString() != type.Name)
            {
                return null;
            }
            var asset = (Object)Activator.CreateInstance(type);
            asset.name = Path.GetFileNameWithoutExtension(file);
            JsonUtility.Populate(asset, json);
            return asset;
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, Converters = { new AssetReference() } };

        public static string ToJson(object obj)
        {
            return JsonSerializer.Serialize(obj, obj.GetType(), Options);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            Populate(objectToOverwrite, JsonDocument.Parse(json).RootElement);
        }

        internal static void Populate(object obj, JsonElement json)
        {
            foreach (JsonProperty p in json.EnumerateObject())
            {
                // Only public fields are matched by JSON name, and other names are skipped; Unity
                // would also fill private fields marked SerializeField.
                FieldInfo field = obj.GetType().GetField(p.Name);
                field?.SetValue(obj, p.Value.Deserialize(field.FieldType, Options));
            }
        }

        /// <summary>An asset field holds the name of a registered prefab, else of a blank placeholder.</summary>
        class AssetReference : JsonConverter<Object>
        {
            public override bool CanConvert(Type type)
            {
                return typeof(Object).IsAssignableFrom(type);
            }

            public override Object Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
            {
                string name = reader.GetString();
                if (Engine.Assets.TryGetValue(name, out Object asset))
                {
                    return asset;
                }
                var blank = (Object)Activator.CreateInstance(type);
                blank.name = name;
                return blank;
            }

            public override void Write(Utf8JsonWriter writer, Object value, JsonSerializerOptions options)
            {
                writer.WriteStringValue(value.name);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName;
    }

    public class HideInInspectorAttribute : Attribute
    {
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    /// <summary>Android's Java bridge: a call prints class.method(args); exit ends the app.</summary>
    public class AndroidJavaObject : IDisposable
    {
        readonly string _name;

        public AndroidJavaObject(string name)
        {
            _name = name;
        }

        public T GetStatic<T>(string fieldName)
        {
            return (T)(object)new AndroidJavaObject(_name + "." + fieldName);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Console.WriteLine(_name + "." + methodName + "(" + string.Join(", ", args) + ")");
            if (methodName == "exit")
            {
                Application.Quit();
            }
        }

        public void Dispose()
        {
        }

        public override string ToString()
        {
            return _name;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
