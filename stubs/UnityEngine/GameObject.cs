// Stand-in for Unity's GameObject: components, active state (with OnEnable/OnDisable down the hierarchy), tag, layer; a blank placeholder adds what GetComponent asks for.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal int sceneHandle;       // on roots: the scene they belong to; 0 = not in the world (a prefab)
        internal int placeholderDepth;  // > 0: a blank placeholder, which adds what GetComponent asks for
        Transform tr;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, true) { }

        internal GameObject(string name, bool rect, bool inWorld)
        {
            this.name = name;
            tr = rect ? new RectTransform() : new Transform();
            tr.attachedTo = this;
            components.Add(tr);
            if (inWorld) World.AddRoot(this, SceneManager.activeHandle);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string t) => tag == t;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeSelfFlag && (tr.parent is null || tr.parent.gameObject.activeInHierarchy);
        internal bool InWorld => tr.root.gameObject.sceneHandle != 0 && !isDestroyed;
        internal bool Live => InWorld && activeInHierarchy;

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool was = Live;
            activeSelfFlag = value;
            World.ActiveChanged(this, was);
        }

        internal void ReplaceTransform(RectTransform rt)
        {
            Vector3 pos = tr.localPosition;
            rt.attachedTo = this;
            rt.localRotation = tr.localRotation;
            rt.localScale = tr.localScale;
            foreach (var child in tr.children) child.parentTr = rt;
            rt.children.AddRange(tr.children);
            tr.children.Clear();
            var parent = tr.parentTr;
            if (parent != null) { parent.children[parent.children.IndexOf(tr)] = rt; rt.parentTr = parent; }
            components[components.IndexOf(tr)] = rt;
            tr.isDestroyed = true;
            tr = rt;
            rt.localPosition = pos;
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(tr is RectTransform)) ReplaceTransform(new RectTransform());
                return tr;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && Find(req) == null && !req.IsAbstract) AddComponent(req);
            var c = (Component)NewInstance(type);
            c.attachedTo = this;
            components.Add(c);
            if (placeholderDepth > 0) Placeholders.Fill(c, placeholderDepth + 1, this);
            if (Live) World.Awaken(c);
            return c;
        }

        internal Component Find(Type type)
        {
            foreach (var c in components)
                if (!c.isDestroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            var c = Find(type);
            if (c is null && placeholderDepth > 0 && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !isDestroyed)
                c = AddComponent(type);
            return c;
        }
        public T[] GetComponents<T>() => components.Where(c => !c.isDestroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive) => InChildren(type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => InChildren(typeof(T), includeInactive).Cast<T>().ToArray();

        internal IEnumerable<Component> InChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (var c in components.ToArray())
                if (!c.isDestroyed && type.IsInstanceOfType(c)) yield return c;
            foreach (var child in tr.children.ToArray())
                foreach (var c in child.gameObject.InChildren(type, includeInactive)) yield return c;
        }

        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type type)
        {
            for (var t = tr; t != null; t = t.parent)
            {
                var c = t.gameObject.Find(type);
                if (c != null) return c;
            }
            return null;
        }
    }
}
