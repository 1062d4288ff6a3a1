// Stand-in for the core of the Unity engine (UnityEngine): objects and their hierarchy, Instantiate and
// Destroy, the player loop with its messages, mouse messages and coroutines. Written from what the
// game's scripts call; Engine is the host's side, which Unity keeps to itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        // As in Unity, a destroyed object compares equal to null and is false.
        public static bool operator ==(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(original, parent, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component from)
                    CopyFields(from, (Component)pair.Value, map);
            }
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            // This stub sends only Awake to the new tree; Unity also sends OnEnable to its enabled
            // scripts.
            Engine.Awaken(clone);
            return clone;
        }

        static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            // Here the clone keeps the original's name. Unity's Instantiate adds "(Clone)" to the
            // copied root's name.
            var clone = new GameObject(original.name, original.transform.GetType()) { tag = original.tag, activeSelf = original.activeSelf };
            clone.transform.parent = parent;
            clone.transform.localPosition = original.transform.localPosition;
            clone.transform.localRotation = original.transform.localRotation;
            map[original] = clone;
            foreach (var component in original.components)
                map[component] = component is Transform ? clone.transform : clone.Attach((Component)Activator.CreateInstance(component.GetType()));
            foreach (var child in original.transform.children)
                CloneTree(child.gameObject, clone.transform, map);
            return clone;
        }

        // Copies what Unity serializes: public and [SerializeField] fields. References into the
        // cloned tree point at the clones.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var type = from.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || !(field.IsPublic || field.IsDefined(typeof(SerializeField))))
                        continue;
                    var value = field.GetValue(from);
                    if (value is Array array)
                    {
                        var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                        for (int i = 0; i < array.Length; i++)
                            copy.SetValue(Remap(array.GetValue(i), map), i);
                        value = copy;
                    }
                    // A value that is neither an array nor a reference into the cloned tree is
                    // assigned as is. So in this stub a List or an AnimationCurve is shared with
                    // the original, whereas Unity's Instantiate gives the clone its own copies of
                    // serialized lists and classes.
                    field.SetValue(to, Remap(value, map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map) =>
            value is Object o && map.TryGetValue(o, out var clone) ? clone : value;

        public static void Destroy(GameObject obj, float t = 0)
        {
            Engine.pendingDestroys.Add((obj, Time.time + t));
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public string name;
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            all.Add(this);
            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
                AddComponent(type);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // This stub sends only Awake on activation and nothing on deactivation; Unity also
            // sends OnEnable and OnDisable to enabled scripts.
            activeSelf = value;
            Engine.Awaken(this);
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public Component AddComponent(Type type)
        {
            var component = Attach((Component)Activator.CreateInstance(type));
            Engine.Awaken(this);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>()
        {
            var found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.childCount; i++)
                found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
            return found;
        }

        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => all.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        internal bool awoken, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            Engine.Resume(coroutine);
            return coroutine;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeAt;
        internal int frame;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>Position and rotation under a parent; scale is not kept.</summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 up
        {
            get => rotation * Vector3.up;
            set => rotation = Quaternion.FromToRotation(Vector3.up, value);
        }

        public Vector3 right
        {
            get => rotation * Vector3.right;
            set => rotation = Quaternion.FromToRotation(Vector3.right, value);
        }

        // Setting the parent keeps the world pose and adds this as the last child.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                if (ReferenceEquals(value, parentTransform))
                    return;
                var worldPosition = position;
                var worldRotation = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    /// <summary>The host's side of the player loop: it calls Frame once a frame.</summary>
    public static class Engine
    {
        internal static readonly List<(GameObject gameObject, float time)> pendingDestroys = new List<(GameObject, float)>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int frameCount;
        static GameObject hovered;

        /// <summary>Destroys every object and clears time, input and the quit flag.</summary>
        public static void Reset()
        {
            foreach (var gameObject in GameObject.all.ToList())
                MarkDestroyed(gameObject);
            pendingDestroys.Clear();
            coroutines.Clear();
            hovered = null;
            Time.time = Time.deltaTime = 0;
            Input.mousePosition = Vector3.zero;
            Input.mouseButton = Input.lastMouseButton = false;
            Input.keysDown.Clear();
            Application.quitRequested = false;
            Cursor.visible = true;
        }

        public static void Frame(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;

            foreach (var component in Running())
            {
                if (!component.started)
                {
                    component.started = true;
                    Send(component, "Start");
                }
            }

            SendMouseMessages();
            SendToStarted("Update");

            foreach (var coroutine in coroutines.ToList())
            {
                if (!coroutine.owner || !coroutine.owner.gameObject.activeInHierarchy)
                    coroutines.Remove(coroutine);
                else if (coroutine.frame != frameCount && Time.time >= coroutine.resumeAt)
                {
                    coroutines.Remove(coroutine);
                    Resume(coroutine);
                }
            }

            SendToStarted("LateUpdate");

            foreach (var due in pendingDestroys.Where(p => p.time <= Time.time).ToList())
            {
                pendingDestroys.Remove(due);
                due.gameObject.transform.parent = null;
                MarkDestroyed(due.gameObject);
            }

            Input.lastMouseButton = Input.mouseButton;
            Input.keysDown.Clear();
        }

        static void MarkDestroyed(GameObject gameObject)
        {
            foreach (var child in gameObject.transform.children)
                MarkDestroyed(child.gameObject);
            // No OnDisable or OnDestroy reaches the destroyed scripts in this stub, unlike Unity.
            gameObject.destroyed = true;
            GameObject.all.Remove(gameObject);
            foreach (var component in gameObject.components)
                component.destroyed = true;
        }

        // The enabled collider under the mouse nearest the camera gets the mouse messages; ties go
        // to the later object, drawn on top.
        static void SendMouseMessages()
        {
            GameObject hit = null;
            var camera = Camera.main;
            if (camera)
            {
                var nearest = float.MaxValue;
                foreach (var collider in Physics2D.CollidersAt(camera.ScreenToWorldPoint(Input.mousePosition)))
                {
                    if (collider.transform.position.z <= nearest)
                    {
                        nearest = collider.transform.position.z;
                        hit = collider.gameObject;
                    }
                }
            }
            // Only OnMouseExit, OnMouseDown and OnMouseOver are sent here; Unity also sends
            // OnMouseEnter, OnMouseDrag, OnMouseUp and OnMouseUpAsButton.
            if (hovered && hovered != hit)
                SendAll(hovered, "OnMouseExit");
            hovered = hit;
            if (hit && Input.GetMouseButtonDown(0))
                SendAll(hit, "OnMouseDown");
            if (hit)
                SendAll(hit, "OnMouseOver");
        }

        static void SendAll(GameObject gameObject, string message)
        {
            foreach (var component in gameObject.components.ToList())
            {
                if (Runs(component))
                    Send(component, message);
            }
        }

        static void SendToStarted(string message)
        {
            foreach (var component in Running())
            {
                if (component.started)
                    Send(component, message);
            }
        }

        // Each component is checked as the loop reaches it, so one stopped earlier in the pass is skipped.
        internal static IEnumerable<Component> Running() =>
            GameObject.all.ToList().SelectMany(g => g.components.ToList()).Where(Runs);

        static bool Runs(Component component) =>
            !component.destroyed && component.gameObject.activeInHierarchy && (!(component is Behaviour behaviour) || behaviour.enabled);

        /// <summary>Awake for each component of the tree that is now active in the hierarchy.</summary>
        internal static void Awaken(GameObject gameObject)
        {
            if (!gameObject.activeInHierarchy)
                return;
            foreach (var component in gameObject.components.Where(c => !c.awoken).ToList())
            {
                component.awoken = true;
                Send(component, "Awake");
            }
            foreach (var child in gameObject.transform.children.ToList())
                Awaken(child.gameObject);
        }

        internal static void Resume(Coroutine coroutine)
        {
            if (!Guard(() => coroutine.routine.MoveNext()))
                return;
            coroutine.frame = frameCount;
            // Any yielded value other than WaitForSeconds resumes on the next frame here. So
            // yielding a nested Coroutine or IEnumerator does not wait for it to finish, as it
            // does in Unity.
            coroutine.resumeAt = Time.time + (coroutine.routine.Current is WaitForSeconds wait ? wait.seconds : 0);
            coroutines.Add(coroutine);
        }

        static void Send(Component component, string message)
        {
            var key = (component.GetType(), message);
            if (!methods.TryGetValue(key, out var method))
                methods[key] = method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            Guard(() => method?.Invoke(component, null) != null);
        }

        // As in Unity, a script's exception is logged and the loop goes on.
        static bool Guard(Func<bool> call)
        {
            try
            {
                return call();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e is TargetInvocationException ? e.InnerException : e);
                return false;
            }
        }
    }
}
