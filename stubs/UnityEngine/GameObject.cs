// Stand-in for the Unity engine: game objects, components, the transform hierarchy, behaviours and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, isPrefab, dontDestroyOnLoad;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform { owner = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public int layer { get; set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>In the scene: not destroyed and not part of a prefab.</summary>
        internal bool InScene => !destroyed && !transform.root.gameObject.isPrefab;

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            active = value;
            Engine.Sync(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var requiredType in required.types.Where(t => GetComponent(t) == null))
                    AddComponent(requiredType);
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.owner = this;
            Serializer.FillDefaults(component, 0);
            components.Add(component);
            Engine.Sync(this);
            return component;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            !includeInactive && !activeInHierarchy ? new T[0]
                : GetComponents<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();

        /// <summary>Calls the method of that name on every behaviour of this object.</summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToArray())
                Engine.Send(behaviour, methodName, value);
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public override string name { get => owner.name; set => owner.name = value; }
        public T GetComponent<T>() => owner.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 position
        {
            // Unlike Unity, a parent's scale plays no part here. Only the parents' positions and
            // rotations build the world position, and the setter undoes only those.
            get => parentTransform is null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition;
            set => localPosition = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
        }

        public Quaternion rotation
        {
            get => parentTransform is null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        /// <summary>Setting it keeps the world position and rotation.</summary>
        public Transform parent { get => parentTransform; set => SetParent(value); }
        public Transform root => parentTransform is null ? this : parentTransform.root;

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            if (ReferenceEquals(newParent, parentTransform))
                return;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Attach(newParent);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
            Engine.Sync(gameObject);
        }

        internal void Attach(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        /// <summary>Throws for an index out of range.</summary>
        public Transform GetChild(int index) => children[index];
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
        /// <summary>
        /// Unity's TransformPoint also applies the object's scale. This one applies only rotation
        /// and position, so (1, 0, 0) on an object at the origin with no rotation gives (1, 0, 0)
        /// whatever the scale.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point) => position + rotation * point;
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;
        internal bool awoken, enableCalled, started;

        /// <summary>Turning it off calls OnDisable but stops no coroutine.</summary>
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                Engine.Sync(this);
            }
        }

        public bool isActiveAndEnabled => enableCalled;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs to the first yield at once; on an inactive object it logs an error and starts nothing.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.InScene || !gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(coroutine);
            coroutine.MoveNext();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (var coroutine in Engine.coroutines.Where(c => c.owner == this))
                coroutine.done = true;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        private object wait;
        private int frame, fixedStep;
        private float resumeAt;

        internal void MoveNext()
        {
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more)
            {
                done = true;
                return;
            }
            // Any value other than WaitForFixedUpdate, WaitForSeconds or WaitUntil, including
            // another Coroutine, resumes on the next frame. Unity, by contrast, waits for a
            // yielded coroutine to finish first.
            wait = routine.Current;
            frame = Engine.frame;
            fixedStep = Engine.fixedStep;
            if (wait is WaitForSeconds seconds)
                resumeAt = Time.time + seconds.seconds;
        }

        /// <summary>Whether it resumes now: in the fixed step for WaitForFixedUpdate, else after Update from the next frame on.</summary>
        internal bool Ready(bool fixedPhase) => !done && (fixedPhase
            ? wait is WaitForFixedUpdate && fixedStep < Engine.fixedStep
            : wait is not WaitForFixedUpdate && frame < Engine.frame && wait switch
            {
                WaitForSeconds => Time.time >= resumeAt - 1e-5f,
                WaitUntil until => until.predicate(),
                _ => true,
            });
    }
}
