// Unity engine stand-in, core part: objects, components, transforms, messages, input, camera, physics and the player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

#pragma warning disable CS0660, CS0661

namespace UnityEngine
{
    /// <summary>
    /// Imitates a core slice of the UnityEngine API in plain C#: game objects with components and a
    /// transform hierarchy, messages such as Awake, Start, Update and OnDestroy found by
    /// reflection, coroutines and Invoke timers, touch input, camera screen projection and
    /// raycasts. A host drives it by calling PlayerLoop.SetTouches or Release, then
    /// PlayerLoop.Frame once per frame. It calls PlayerLoop.Quit to clear all static state before
    /// it builds another scene. Game objects are kept in the static list GameObject.all, so every
    /// scene built here shares one global world.
    /// </summary>
    public enum Space { Self }
    public enum PrimitiveType { Cube, Plane, Quad }
    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public class HideInInspector : Attribute { }

    public class Object
    {
        string nm;
        internal bool dead;

        public string name
        {
            get { return this is Component c ? c.gameObject.name : nm; }
            set { if (this is Component c) c.gameObject.name = value; else nm = value; }
        }

        // A destroyed object is false and equals null, as in Unity.
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.dead;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => PlayerLoop.doomed.Add(obj);
        public static void DestroyImmediate(Object obj) => PlayerLoop.Kill(obj);

        public static Object[] FindObjectsOfType(Type type)
        {
            Object[] found = GameObject.all.Where(g => !g.isAsset && g.activeInHierarchy)
                .SelectMany(g => type == typeof(GameObject) ? new Object[] { g } : g.comps.Where(type.IsInstanceOfType).ToArray<Object>()).ToArray();
            Object[] a = (Object[])Array.CreateInstance(type, found.Length);
            found.CopyTo(a, 0);
            return a;
        }

        // Copies the object, its children and its components' fields; references inside the copy point into the copy.
        public static Object Instantiate(Object original)
        {
            var map = new Dictionary<Object, Object>();
            // The argument is cast to GameObject, so passing a component throws
            // InvalidCastException in this stub. Unity instead clones the component's game object
            // and returns the matching component of the copy.
            GameObject g = Clone((GameObject)original, null, map);
            g.name += "(Clone)";
            foreach (Object o in map.Values)
            {
                for (Type t = o.GetType(); t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.GetValue(o) is Object v && map.TryGetValue(v, out Object n))
                        {
                            f.SetValue(o, n);
                        }
                    }
                }
            }
            PlayerLoop.Wake(g);
            return g;
        }

        static GameObject Clone(GameObject s, Transform parent, Dictionary<Object, Object> map)
        {
            var g = (GameObject)s.MemberwiseClone();
            map[s] = g;
            g.isAsset = false;
            g.comps = s.comps.Select(c =>
            {
                var n = (Component)c.MemberwiseClone();
                n.gameObject = g;
                n.awoken = n.started = false;
                n.seq = ++Component.count;
                map[c] = n;
                return n;
            }).ToList();
            GameObject.all.Add(g);
            Transform t = g.transform;
            t.p = parent;
            t.kids = new List<Transform>();
            if (parent)
            {
                parent.kids.Add(t);
            }
            foreach (Transform k in s.transform.kids)
            {
                Clone(k.gameObject, t, map);
            }
            return g;
        }
    }

    public class Component : Object
    {
        internal static int count;
        internal int seq = ++count;
        internal bool awoken, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) => gameObject.GetComponentsInChildren(type, includeInactive);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs to the first yield now, as Unity does; the player loop resumes it.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { it = routine, owner = this };
            PlayerLoop.routines.Add(c);
            PlayerLoop.Step(c);
            return c;
        }

        public void Invoke(string methodName, float time)
        {
            if (PlayerLoop.Method(GetType(), methodName) == null)
            {
                Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
            }
            else
            {
                PlayerLoop.timers.Add((this, methodName, Time.time + time));
            }
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator it;
        internal MonoBehaviour owner;
        internal object wait;
        internal int tick;
    }

    public sealed class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> comps = new List<Component>();
        internal bool isAsset;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            comps.Add(new Transform { gameObject = this });
            all.Add(this);
            Array.ForEach(components, t => AddComponent(t));
        }

        public Transform transform => (Transform)comps[0];
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.p == null || transform.p.gameObject.activeInHierarchy);

        /// <summary>
        /// Only Awake is sent when an object becomes active. This stub never sends OnEnable or
        /// OnDisable, unlike Unity, which sends them when an object or script is activated or
        /// deactivated.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            PlayerLoop.Wake(this);
        }

        // A RectTransform replaces the Transform; UI graphics and canvases bring one, as in Unity.
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform))
            {
                Transform o = transform;
                var r = new RectTransform { gameObject = this, lp = o.lp, lr = o.lr, ls = o.ls, p = o.p, kids = o.kids };
                comps[0] = r;
                if (o.p)
                {
                    o.p.kids[o.p.kids.IndexOf(o)] = r;
                }
                r.kids.ForEach(k => k.p = r);
                o.dead = true;
                return r;
            }
            if ((typeof(UI.Graphic).IsAssignableFrom(componentType) || componentType == typeof(Canvas)) && !(transform is RectTransform))
            {
                AddComponent(typeof(RectTransform));
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObject = this;
            comps.Add(c);
            if (!isAsset && activeInHierarchy)
            {
                c.awoken = true;
                PlayerLoop.Call(c, "Awake");
            }
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component GetComponent(Type type) => comps.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var r = new List<Component>();
            Collect(transform, type, includeInactive, r);
            return r.ToArray();
        }

        static void Collect(Transform t, Type type, bool inactive, List<Component> r)
        {
            if (inactive || t.gameObject.activeInHierarchy)
            {
                r.AddRange(t.gameObject.comps.Where(type.IsInstanceOfType));
                t.kids.ForEach(k => Collect(k, type, inactive, r));
            }
        }

        // Every script of an active object that has the method, whatever its visibility.
        public void SendMessage(string methodName, object value = null)
        {
            bool got = false;
            if (activeInHierarchy)
            {
                foreach (Component c in comps.ToArray())
                {
                    got |= PlayerLoop.Call(c, methodName, value);
                }
            }
            if (!got)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>
        /// Every primitive gets a BoxCollider sized to its mesh, which is a flat box for Plane and
        /// Quad. Unity gives Plane and Quad a MeshCollider instead.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var g = new GameObject(type.ToString());
            Vector3 size = type == PrimitiveType.Plane ? new Vector3(10, 0, 10) : type == PrimitiveType.Quad ? new Vector3(1, 1, 0)
                : Vector3.one;
            MeshRenderer r = g.AddComponent<MeshRenderer>();
            r.mesh = size;
            r.sharedMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material" };
            g.AddComponent<BoxCollider>().size = size;
            return g;
        }

        public static GameObject Find(string name) => all.FirstOrDefault(g => !g.isAsset && g.activeInHierarchy && g.name == name);
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;
        internal Transform p;
        internal List<Transform> kids = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public Vector3 position { get => p ? p.TransformPoint(lp) : lp; set => lp = p ? p.InverseTransformPoint(value) : value; }
        public Quaternion rotation { get => p ? p.rotation * lr : lr; set => lr = p ? Quaternion.Inverse(p.rotation) * value : value; }
        public Vector3 eulerAngles { set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => p ? Vector3.Scale(p.lossyScale, ls) : ls;
        public Transform parent { get => p; set => SetParent(value); }
        public Transform GetChild(int index) => kids[index];
        public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 wp = position, s = lossyScale;
            Quaternion wr = rotation;
            p?.kids.Remove(this);
            p = parent;
            p?.kids.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                ls = p ? Div(s, p.lossyScale) : s;
            }
            PlayerLoop.Wake(gameObject);
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 v = lp + lr * Vector3.Scale(ls, position);
            return p ? p.TransformPoint(v) : v;
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 v = p ? p.InverseTransformPoint(position) : position;
            return Div(Quaternion.Inverse(lr) * (v - lp), ls);
        }

        public void Rotate(Vector3 eulers)
        {
            lr = lr * Quaternion.Euler(eulers);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle));

        // In Self space the move follows the object's axes, not its scale.
        public void Translate(Vector3 translation, Space relativeTo = Space.Self) => position += rotation * translation;

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        // World box of a local box.
        internal Bounds Box(Vector3 center, Vector3 size)
        {
            var b = new Bounds(TransformPoint(center - size / 2), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                b.Encapsulate(TransformPoint(center + Vector3.Scale(size, new Vector3((i & 1) - .5f, (i >> 1 & 1) - .5f, (i >> 2) - .5f))));
            }
            return b;
        }

        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
    }

    // The rect is centred on the pivot (0.5, 0.5).
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);

        internal RectTransform() { }
    }

    // Screen-space overlay: a UI object's transform.position is in screen pixels.
    public sealed class Canvas : Behaviour { }

    public class Renderer : Component
    {
        internal Vector3 mesh;
        Material own;
        public bool enabled = true;
        public Material sharedMaterial;
        /// <summary>
        /// This is always a one-element array holding sharedMaterial, unlike Unity, which returns
        /// every material slot of the renderer.
        /// </summary>
        public Material[] sharedMaterials => new[] { sharedMaterial };

        // The first read makes the renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (sharedMaterial != own && sharedMaterial)
                {
                    own = sharedMaterial = new Material(sharedMaterial);
                }
                return sharedMaterial;
            }
        }

        public Bounds bounds => transform.Box(Vector3.zero, mesh);
    }

    public class MeshRenderer : Renderer { }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        public override Bounds bounds => transform.Box(center, size);
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            RaycastHit[] h = Hits(ray, float.PositiveInfinity);
            hitInfo = h.FirstOrDefault();
            return h.Length > 0;
        }

        // Enabled colliders of active objects along the ray, nearest first.
        internal static RaycastHit[] Hits(Ray ray, float maxDistance)
        {
            var r = new List<RaycastHit>();
            foreach (Collider c in GameObject.all.Where(g => !g.isAsset && g.activeInHierarchy).SelectMany(g => g.comps.OfType<Collider>()))
            {
                // The ray is tested against the collider's world-aligned bounds. A rotated box is
                // therefore hit anywhere inside its enclosing box, unlike Unity, which tests the
                // collider's actual shape.
                if (c.enabled && c.bounds.IntersectRay(ray, out float d) && d <= maxDistance)
                {
                    r.Add(new RaycastHit { collider = c, point = ray.GetPoint(d), distance = d });
                }
            }
            return r.OrderBy(h => h.distance).ToArray();
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000;
        public Rect rect = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture;

        internal static IEnumerable<Camera> all => GameObject.all.Where(g => !g.isAsset && g.activeInHierarchy).SelectMany(g => g.comps.OfType<Camera>()).Where(c => c.enabled);
        /// <summary>
        /// This is the first enabled camera of an active object, whatever its tag. Unity returns
        /// the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => all.FirstOrDefault();

        // The renderer is not rebuilt: rendering into a texture clears it.
        public void Render()
        {
            if (targetTexture)
            {
                Array.Clear(targetTexture.pixels);
            }
        }

        // Camera space looks down -z (OpenGL); the transform's scale is not used.
        public Matrix4x4 cameraToWorldMatrix => Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(1, 1, -1));

        Rect Pixels
        {
            get
            {
                float w = targetTexture ? targetTexture.width : Screen.width, h = targetTexture ? targetTexture.height : Screen.height;
                return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
            }
        }

        float Tan => Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Rect r = Pixels;
            var d = new Vector3(((pos.x - r.x) / r.width * 2 - 1) * Tan * r.width / r.height, ((pos.y - r.y) / r.height * 2 - 1) * Tan, 1);
            Quaternion q = transform.rotation;
            return new Ray(transform.position + q * (d * nearClipPlane), q * d);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Rect r = Pixels;
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(r.x + (l.x / (l.z * Tan * r.width / r.height) + 1) / 2 * r.width, r.y + (l.y / (l.z * Tan) + 1) / 2 * r.height, l.z);
        }
    }

    public static class Time
    {
        public static int frameCount { get; internal set; }
        /// <summary>
        /// Time advances a fixed 1/30 second per Frame call, not by the clock: after 45 frames time
        /// is 1.5 and deltaTime is always 1/30. Unity measures real elapsed time.
        /// </summary>
        public static float time => frameCount / 30f;
        public static float deltaTime => 1 / 30f;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
        public int tapCount;
    }

    // Touches come from the host through PlayerLoop; touch 0 drives the mouse, as on a phone.
    public static class Input
    {
        internal static Touch[] now = new Touch[0];

        public static int touchCount => now.Length;
        public static Touch GetTouch(int index) => now[index];
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetMouseButtonDown(int button) => button == 0 && now.Length > 0 && now[0].phase == TouchPhase.Began;
    }

    // Stand-in only: the host (example, tests) runs the frames and sets the touches.
    public static class PlayerLoop
    {
        internal static List<Object> doomed = new List<Object>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static List<(MonoBehaviour mb, string name, float due)> timers = new List<(MonoBehaviour, string, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static List<Vector2> down = new List<Vector2>();
        static Vector2[] next;
        static int tick;

        // Finger i is at fingers[i] on the next frame: Began if it was up, Moved if it moved, else Stationary; it stays down.
        public static void SetTouches(Vector2[] fingers) => next = fingers;

        // On the next frame every finger that is down ends at its last position.
        public static void Release() => next = new Vector2[0];

        public static void Frame()
        {
            tick++;
            Vector2[] pos = next ?? down.ToArray();
            var t = new List<Touch>();
            for (int i = 0; i < Math.Max(pos.Length, down.Count); i++)
            {
                TouchPhase ph = i >= pos.Length ? TouchPhase.Ended : i >= down.Count ? TouchPhase.Began : pos[i] != down[i] ? TouchPhase.Moved : TouchPhase.Stationary;
                // tapCount is fixed at 1, whereas Unity counts quick successive taps.
                t.Add(new Touch { fingerId = i, position = i < pos.Length ? pos[i] : down[i], phase = ph, tapCount = 1 });
            }
            down = pos.ToList();
            next = null;
            Input.now = t.ToArray();
            if (t.Count > 0)
            {
                Input.mousePosition = t[0].position;
            }
            EventSystem.Process();

            MonoBehaviour[] live = Live();
            foreach (MonoBehaviour b in live)
            {
                if (!b.started && Alive(b))
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (MonoBehaviour b in live)
            {
                if (Alive(b))
                {
                    Call(b, "Update");
                }
            }

            foreach (var x in timers.ToArray())
            {
                if (Time.time + 1e-4f >= x.due)
                {
                    timers.Remove(x);
                    if (x.mb)
                    {
                        Call(x.mb, x.name);
                    }
                }
            }
            foreach (Coroutine c in routines.ToArray())
            {
                // Only WaitForEndOfFrame and an unfinished WWW hold a coroutine back. Any other
                // yielded value, a Coroutine included, resumes it on the next frame, unlike Unity,
                // which holds the caller until the nested coroutine ends.
                if (!(c.wait is WaitForEndOfFrame) && c.tick < tick && !(c.wait is WWW w && !w.isDone))
                {
                    Step(c);
                }
            }

            foreach (Camera cam in Camera.all.ToArray())
            {
                RenderTexture src = null;
                foreach (MonoBehaviour b in cam.GetComponents<MonoBehaviour>())
                {
                    if (Alive(b) && Method(b.GetType(), "OnRenderImage") != null)
                    {
                        Call(b, "OnRenderImage", src ??= new RenderTexture(Screen.width, Screen.height, 24), null);
                    }
                }
            }
            foreach (MonoBehaviour b in Live())
            {
                if (Alive(b))
                {
                    Call(b, "OnGUI");
                }
            }
            foreach (Coroutine c in routines.ToArray())
            {
                if (c.wait is WaitForEndOfFrame)
                {
                    Step(c);
                }
            }

            while (doomed.Count > 0)
            {
                Object o = doomed[0];
                doomed.RemoveAt(0);
                Kill(o);
            }
            Time.frameCount++;
        }

        public static void Pause(bool pause)
        {
            foreach (MonoBehaviour b in Live(true))
            {
                Call(b, "OnApplicationPause", pause);
            }
        }

        // Ends the scene and resets the loop, so that a new scene can be built.
        public static void Quit()
        {
            foreach (MonoBehaviour b in Live(true))
            {
                Call(b, "OnApplicationQuit");
            }
            foreach (Object o in doomed.Concat(GameObject.all).ToArray())
            {
                Kill(o);
            }
            GameObject.all.Clear();
            doomed.Clear();
            routines.Clear();
            timers.Clear();
            down.Clear();
            next = null;
            Input.now = new Touch[0];
            Input.mousePosition = Vector3.zero;
            Time.frameCount = tick = 0;
            Screen.SetResolution(1280, 720, true);
            EventSystem.current = null;
        }

        // Scripts of active objects that have woken, in the order they were added; enabled ones unless disabled ones are asked for too.
        static MonoBehaviour[] Live(bool disabled = false) => GameObject.all.ToArray().SelectMany(g => g.comps.OfType<MonoBehaviour>())
            .Where(b => b.awoken && (disabled || b.enabled) && b.gameObject.activeInHierarchy).OrderBy(b => b.seq).ToArray();

        static bool Alive(MonoBehaviour b) => b && b.awoken && b.enabled && b.gameObject.activeInHierarchy;

        // Awake for the components of an object that has become active and of its active children, in the order they were added.
        internal static void Wake(GameObject g)
        {
            if (!g.isAsset)
            {
                foreach (Component c in g.GetComponentsInChildren(typeof(Component)).OrderBy(c => c.seq))
                {
                    if (!c.awoken && c.gameObject.activeInHierarchy)
                    {
                        c.awoken = true;
                        Call(c, "Awake");
                    }
                }
            }
        }

        internal static void Kill(Object o)
        {
            if (!o)
            {
                return;
            }
            if (o is GameObject g)
            {
                foreach (Component c in g.comps.ToArray())
                {
                    if (c.awoken)
                    {
                        Call(c, "OnDestroy");
                    }
                }
                foreach (Transform k in g.transform.kids.ToArray())
                {
                    Kill(k.gameObject);
                }
                g.transform.p?.kids.Remove(g.transform);
                g.comps.ForEach(c => c.dead = true);
                GameObject.all.Remove(g);
            }
            else if (o is Component c)
            {
                if (c.awoken)
                {
                    Call(c, "OnDestroy");
                }
                c.gameObject.comps.Remove(c);
            }
            o.dead = true;
        }

        internal static void Step(Coroutine c)
        {
            bool more = false;
            if (c.owner && c.owner.gameObject.activeInHierarchy)
            {
                try
                {
                    more = c.it.MoveNext();
                }
                catch (Exception e)
                {
                    Log(e);
                }
            }
            if (more)
            {
                c.wait = c.it.Current;
                c.tick = tick;
            }
            else
            {
                routines.Remove(c);
            }
        }

        // A script method by name, declared on the script's class or a base class below MonoBehaviour.
        internal static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; m == null && typeof(MonoBehaviour).IsAssignableFrom(t) && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(f => f.Name == name);
                }
                methods[(type, name)] = m;
            }
            return m;
        }

        // Calls the message if the script has it; an exception is logged and the loop goes on.
        internal static bool Call(Component c, string name, params object[] args)
        {
            MethodInfo m = Method(c.GetType(), name);
            if (m == null)
            {
                return false;
            }
            try
            {
                m.Invoke(c, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Log(e.InnerException);
            }
            return true;
        }

        internal static void Log(Exception e) =>
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + string.Join("\n", e.StackTrace.Split('\n').Where(l => !l.Contains(" System.Reflection.") && !l.Contains("InvokeStub_"))));
    }
}
