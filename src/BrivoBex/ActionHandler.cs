using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrivoBex
{
    // Runs chains of timed actions: each call here starts a new chain, running beside the others;
    // the calls on the chain it returns run in sequence.
    public class ActionHandler : MonoBehaviour
    {
        private readonly List<ActionChain> chains = new List<ActionChain>();

        private ActionChain NewChain()
        {
            ActionChain chain = new ActionChain();
            chains.Add(chain);
            return chain;
        }

        public void ClearActions()
        {
            foreach (ActionChain chain in chains)
            {
                chain.Stop();
            }
            chains.Clear();
        }

        private void Update()
        {
            float dt = Time.deltaTime;
            // Chains started by an action during this pass begin next frame.
            foreach (ActionChain chain in chains.ToArray())
            {
                if (!chain.Step(dt))
                {
                    chains.Remove(chain);
                }
            }
        }

        public ActionChain Delay(float time)
        {
            return NewChain().Delay(time);
        }

        public ActionChain Func(GameObject go, Action<GameObject> func,
            Action<GameObject, float> update = null, float updateTime = 0f, Easing.EasingType easing = Easing.EasingType.LINEAR,
            Action<GameObject, float> update2 = null, float updateTime2 = 0f, Easing.EasingType easing2 = Easing.EasingType.LINEAR,
            Action<GameObject, float> update3 = null, float updateTime3 = 0f, Easing.EasingType easing3 = Easing.EasingType.LINEAR)
        {
            return NewChain().Func(go, func, update, updateTime, easing, update2, updateTime2, easing2, update3, updateTime3, easing3);
        }

        public ActionChain MoveTo(GameObject go, Vector3 to, float time, TransformType type, Easing.EasingType easing)
        {
            return NewChain().MoveTo(go, to, time, type, easing);
        }

        public ActionChain MoveTo(GameObject go, Vector3 from, Vector3 to, float time, TransformType type, Easing.EasingType easing)
        {
            return NewChain().MoveTo(go, from, to, time, type, easing);
        }

        public ActionChain ScaleTo(GameObject go, Vector3 to, float time, Easing.EasingType easing)
        {
            return NewChain().ScaleTo(go, to, time, easing);
        }

        public ActionChain ScaleTo(GameObject go, Vector3 from, Vector3 to, float time, Easing.EasingType easing)
        {
            return NewChain().ScaleTo(go, from, to, time, easing);
        }

        public ActionChain FadeTo(GameObject go, float to, float time, Easing.EasingType easing)
        {
            return NewChain().FadeTo(go, to, time, easing);
        }

        public ActionChain FadeTo(GameObject go, float from, float to, float time, Easing.EasingType easing = Easing.EasingType.LINEAR)
        {
            return NewChain().FadeTo(go, from, to, time, easing);
        }

        public ActionChain RotateBy(GameObject go, Vector3 euler, float time, Easing.EasingType easing)
        {
            return NewChain().RotateBy(go, euler, time, easing);
        }
    }
}
