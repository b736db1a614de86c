using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BrivoBex
{
    // One chain of an ActionHandler: its actions run one after another, each for its time.
    public class ActionChain
    {
        private class TimedAction
        {
            public GameObject target;
            public float time;
            public Easing.EasingType easing;
            public Action start;
            public Action<float> update;
            public float elapsed;
            public bool started;
        }

        private readonly Queue<TimedAction> actions = new Queue<TimedAction>();
        private bool stopped;

        private ActionChain Add(GameObject target, float time, Easing.EasingType easing, Action start, Action<float> update)
        {
            actions.Enqueue(new TimedAction { target = target, time = time, easing = easing, start = start, update = update });
            return this;
        }

        public void Stop()
        {
            stopped = true;
            actions.Clear();
        }

        // Advances the chain by dt; the time left over when an action ends goes to the next one.
        // Returns false once the chain is done or stopped.
        public bool Step(float dt)
        {
            while (!stopped && actions.Count > 0)
            {
                TimedAction action = actions.Peek();
                if (TargetDestroyed(action))
                {
                    actions.Dequeue();
                    continue;
                }
                if (!action.started)
                {
                    action.started = true;
                    if (action.start != null)
                    {
                        action.start();
                    }
                    if (stopped)
                    {
                        return false;
                    }
                }
                action.elapsed += dt;
                float progress = action.time > 0f ? Mathf.Min(action.elapsed / action.time, 1f) : 1f;
                if (action.update != null && !TargetDestroyed(action))
                {
                    action.update(Easing.Ease(action.easing, progress));
                }
                if (progress < 1f || stopped)
                {
                    return !stopped;
                }
                dt = action.elapsed - action.time;
                actions.Dequeue();
            }
            return false;
        }

        // An action whose GameObject was destroyed is skipped (Delay has none).
        private static bool TargetDestroyed(TimedAction action)
        {
            return !ReferenceEquals(action.target, null) && action.target == null;
        }

        public ActionChain Delay(float time)
        {
            return Add(null, time, Easing.EasingType.LINEAR, null, null);
        }

        // Calls func once, then runs up to three update phases in turn, each getting its eased
        // progress for its time.
        public ActionChain Func(GameObject go, Action<GameObject> func,
            Action<GameObject, float> update = null, float updateTime = 0f, Easing.EasingType easing = Easing.EasingType.LINEAR,
            Action<GameObject, float> update2 = null, float updateTime2 = 0f, Easing.EasingType easing2 = Easing.EasingType.LINEAR,
            Action<GameObject, float> update3 = null, float updateTime3 = 0f, Easing.EasingType easing3 = Easing.EasingType.LINEAR)
        {
            Add(go, updateTime, easing, () => { if (func != null) func(go); }, Phase(go, update));
            if (update2 != null || updateTime2 > 0f)
            {
                Add(go, updateTime2, easing2, null, Phase(go, update2));
            }
            if (update3 != null || updateTime3 > 0f)
            {
                Add(go, updateTime3, easing3, null, Phase(go, update3));
            }
            return this;
        }

        private static Action<float> Phase(GameObject go, Action<GameObject, float> update)
        {
            if (update == null)
            {
                return null;
            }
            return t => update(go, t);
        }

        public ActionChain MoveTo(GameObject go, Vector3 to, float time, TransformType type, Easing.EasingType easing)
        {
            Vector3 from = Vector3.zero;
            return Add(go, time, easing, () => from = GetPosition(go, type), t => SetPosition(go, type, Vector3.LerpUnclamped(from, to, t)));
        }

        public ActionChain MoveTo(GameObject go, Vector3 from, Vector3 to, float time, TransformType type, Easing.EasingType easing)
        {
            return Add(go, time, easing, null, t => SetPosition(go, type, Vector3.LerpUnclamped(from, to, t)));
        }

        // Cubic Bezier from a to b with control points c1 and c2, in anchored position for UI,
        // else in local position.
        public ActionChain MoveBezier(GameObject go, Vector3 a, Vector3 b, Vector3 c1, Vector3 c2, float time, Easing.EasingType easing)
        {
            return Add(go, time, easing, null, t =>
            {
                float u = 1f - t;
                Vector3 p = a * (u * u * u) + c1 * (3f * u * u * t) + c2 * (3f * u * t * t) + b * (t * t * t);
                SetPosition(go, go.GetComponent<RectTransform>() != null ? TransformType.RECT_TRANSFORM : TransformType.LOCAL_POSITION, p);
            });
        }

        public ActionChain ScaleTo(GameObject go, Vector3 to, float time, Easing.EasingType easing)
        {
            Vector3 from = Vector3.one;
            return Add(go, time, easing, () => from = go.transform.localScale, t => go.transform.localScale = Vector3.LerpUnclamped(from, to, t));
        }

        public ActionChain ScaleTo(GameObject go, Vector3 from, Vector3 to, float time, Easing.EasingType easing)
        {
            return Add(go, time, easing, null, t => go.transform.localScale = Vector3.LerpUnclamped(from, to, t));
        }

        public ActionChain FadeTo(GameObject go, float to, float time, Easing.EasingType easing)
        {
            float from = 0f;
            return Add(go, time, easing, () => from = go.GetComponent<CanvasGroup>().alpha, t => go.GetComponent<CanvasGroup>().alpha = Mathf.LerpUnclamped(from, to, t));
        }

        public ActionChain FadeTo(GameObject go, float from, float to, float time, Easing.EasingType easing = Easing.EasingType.LINEAR)
        {
            return Add(go, time, easing, null, t => go.GetComponent<CanvasGroup>().alpha = Mathf.LerpUnclamped(from, to, t));
        }

        public ActionChain RotateBy(GameObject go, Vector3 euler, float time, Easing.EasingType easing)
        {
            Quaternion from = Quaternion.identity;
            return Add(go, time, easing, () => from = go.transform.localRotation, t => go.transform.localRotation = from * Quaternion.Euler(euler * t));
        }

        public ActionChain RotateToLocal(GameObject go, Quaternion to, float time, Easing.EasingType easing)
        {
            Quaternion from = Quaternion.identity;
            return Add(go, time, easing, () => from = go.transform.localRotation, t => go.transform.localRotation = Quaternion.SlerpUnclamped(from, to, t));
        }

        // Counts a TMP or UI Text label from one number to another.
        public ActionChain RollNumber(GameObject go, int from, int to, float time = 0.5f, Easing.EasingType easing = Easing.EasingType.SINE_OUT)
        {
            return Add(go, time, easing, null, t =>
            {
                string text = Mathf.RoundToInt(Mathf.LerpUnclamped(from, to, t)).ToString();
                TMP_Text tmp = go.GetComponent<TMP_Text>();
                if (tmp != null)
                {
                    tmp.text = text;
                }
                else
                {
                    go.GetComponent<Text>().text = text;
                }
            });
        }

        public ActionChain Enable(GameObject go)
        {
            return Add(go, 0f, Easing.EasingType.LINEAR, () => go.SetActive(true), null);
        }

        public ActionChain Disable(GameObject go)
        {
            return Add(go, 0f, Easing.EasingType.LINEAR, () => go.SetActive(false), null);
        }

        public ActionChain Destroy(GameObject go)
        {
            return Add(go, 0f, Easing.EasingType.LINEAR, () => UnityEngine.Object.Destroy(go), null);
        }

        private static Vector3 GetPosition(GameObject go, TransformType type)
        {
            switch (type)
            {
                case TransformType.RECT_TRANSFORM: return go.GetComponent<RectTransform>().anchoredPosition;
                case TransformType.LOCAL_POSITION: return go.transform.localPosition;
                default: return go.transform.position;
            }
        }

        private static void SetPosition(GameObject go, TransformType type, Vector3 position)
        {
            switch (type)
            {
                case TransformType.RECT_TRANSFORM: go.GetComponent<RectTransform>().anchoredPosition = position; break;
                case TransformType.LOCAL_POSITION: go.transform.localPosition = position; break;
                default: go.transform.position = position; break;
            }
        }
    }
}
