// Stand-in for Unity's Component, Behaviour, MonoBehaviour (coroutines, Invoke) and ScriptableObject.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject attachedTo;
        internal bool awoken, enableCalled, started;

        public GameObject gameObject => attachedTo;
        public Transform transform => attachedTo?.transform;
        public override string name { get => attachedTo?.name; set { if (attachedTo != null) attachedTo.name = value; } }
        public bool CompareTag(string t) => attachedTo.CompareTag(t);

        public T GetComponent<T>() => attachedTo.GetComponent<T>();
        public T GetComponentInChildren<T>() => attachedTo.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => attachedTo.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => attachedTo.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => attachedTo.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;
        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (!isDestroyed && attachedTo != null && attachedTo.Live) World.EnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled => enabledFlag && attachedTo != null && attachedTo.activeInHierarchy && awoken;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => World.StartCoroutine(this, routine);
        public void StopAllCoroutines() => World.StopCoroutines(this, c => true);

        public void Invoke(string methodName, float time) => World.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => World.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke(string methodName) => World.CancelInvoke(this, methodName);
    }

    public class ScriptableObject : Object
    {
    }
}
