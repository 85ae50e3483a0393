// Stand-in for the Unity engine (see README.md): objects, components, messages and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base of all scene objects; a destroyed one compares equal to null, as in the engine.
    /// </summary>
    public class Object
    {
        private static int lastInstanceId;
        private readonly int instanceId = ++lastInstanceId;
        internal bool destroyed;

        public virtual string name { get; set; }

        public int GetInstanceID() => instanceId;

        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        private static bool IsNull(Object obj) => ReferenceEquals(obj, null) || obj.destroyed;

        /// <summary>
        /// An active copy of the original's GameObject: the same component types, their public and
        /// [SerializeField] fields copied, references to the original's own parts pointed at the copy's.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject copy = new GameObject(source.name + "(Clone)") { layer = source.layer };
            copy.SetActive(false);
            // The rotation argument is ignored, unlike Unity, which gives the copy that rotation.
            copy.transform.position = position;
            // Only the source object's own components are copied; Unity also clones its child
            // objects.
            List<Component> sources = source.components;
            Component[] copies = sources.Select(c => c is Transform ? copy.transform : copy.Attach(c.GetType())).ToArray();

            for (int i = 1; i < copies.Length; i++)
            {
                for (Type type = sources[i].GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    {
                        object value = field.GetValue(sources[i]);

                        if (ReferenceEquals(value, source))
                        {
                            value = copy;
                        }
                        else if (value is Component component && ReferenceEquals(component.gameObject, source))
                        {
                            value = copies[sources.IndexOf(component)];
                        }

                        field.SetValue(copies[i], value);
                    }
                }
            }

            // The copy is always switched on, unlike Unity, where the clone of an inactive
            // original starts inactive.
            copy.SetActive(true);
            return original is GameObject ? (T)(Object)copy : (T)(Object)copies[sources.IndexOf((Component)(Object)original)];
        }

        /// <summary>
        /// Takes only a GameObject, unlike Unity, whose Destroy also removes a single component or
        /// other object.
        /// </summary>
        public static void Destroy(GameObject obj, float t = 0f) => EngineLoop.pendingDestroys.Add((obj, Time.now + t));

        public static T FindFirstObjectByType<T>() where T : Object => EngineLoop.Live<T>().FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public int layer;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = (Transform)Attach(typeof(Transform));
            EngineLoop.scene.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            List<GameObject> changed = Subtree().Where(g => g.activeInHierarchy != value).ToList();
            active = value;

            foreach (GameObject obj in changed.Where(g => g.activeInHierarchy == value))
            {
                obj.components.OfType<MonoBehaviour>().ToList().ForEach(b => b.SetLive(value));
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        private Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes<RequireComponent>(true))
            {
                if (!required.requiredComponent.IsAbstract && GetComponent(required.requiredComponent) == null)
                {
                    AddComponent(required.requiredComponent);
                }
            }

            Component component = Attach(type);

            if (activeInHierarchy && component is MonoBehaviour behaviour)
            {
                behaviour.SetLive(true);
            }

            return component;
        }

        internal Component Attach(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        private Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInParent<T>()
        {
            T found = GetComponent<T>();
            return found != null || transform.parent == null ? found : transform.parent.gameObject.GetComponentInParent<T>();
        }

        /// <summary>
        /// Includes components on inactive objects, unlike Unity, whose default overload skips
        /// them.
        /// </summary>
        public T[] GetComponentsInChildren<T>() => Subtree().SelectMany(g => g.components).OfType<T>().ToArray();

        // This object, then every scene object whose Transform.parent chain reaches it.
        internal IEnumerable<GameObject> Subtree() => new[] { this }.Concat(EngineLoop.scene.Where(g => g.Below(this)));

        private bool Below(GameObject ancestor) =>
            transform.parent != null && (ReferenceEquals(transform.parent.gameObject, ancestor) || transform.parent.gameObject.Below(ancestor));
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Transform : Component
    {
        /// <summary>
        /// Position is stored as set and does not follow a parent, unlike Unity, where moving a
        /// parent moves its children.
        /// </summary>
        public Vector3 position { get; set; }

        public Transform parent { get; set; }
    }

    // A disabled one gets no Start, Update or FixedUpdate.
    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field, so changing it sends no OnEnable or OnDisable, unlike Unity's enabled
        /// property.
        /// </summary>
        public bool enabled = true;

        internal bool IsLive => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        private bool awoken;
        internal bool started;

        internal void SetLive(bool live)
        {
            if (live && !awoken)
            {
                awoken = true;
                EngineLoop.Send(this, "Awake");
            }

            if (enabled)
            {
                EngineLoop.Send(this, live ? "OnEnable" : "OnDisable");
            }

            // Coroutines end with their object, as in the engine.
            if (!live)
            {
                StopAllCoroutines();
            }
        }

        // Runs to the first yield now; the loop resumes it from the next frame on.
        public void StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = this, routine = routine };

            if (coroutine.MoveNext())
            {
                EngineLoop.coroutines.Add(coroutine);
            }
        }

        public void StopAllCoroutines() => EngineLoop.coroutines.RemoveAll(c => c.owner == this);
    }

    internal sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double resumeAt;
        internal int frame;

        internal bool MoveNext()
        {
            frame = EngineLoop.frame;

            if (!routine.MoveNext())
            {
                return false;
            }

            resumeAt = routine.Current is WaitForSeconds wait ? Time.now + wait.seconds : 0d;
            return true;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
