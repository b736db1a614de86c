using UnityEngine;

namespace BrivoBex
{
    // Easing curves: each maps progress 0..1 (clamped) to an eased value that starts at 0 and ends at 1.
    public static class Easing
    {
        public enum EasingType
        {
            LINEAR,
            EASE_OUT,
            QUINTIC_OUT,
            SINE_IN,
            SINE_OUT,
            SINE_IN_OUT,
            SPRING_OUT
        }

        public static float Ease(EasingType type, float t)
        {
            switch (type)
            {
                case EasingType.EASE_OUT: return EaseOut(t);
                case EasingType.QUINTIC_OUT: return QuinticOut(t);
                case EasingType.SINE_IN: return SineIn(t);
                case EasingType.SINE_OUT: return SineOut(t);
                case EasingType.SINE_IN_OUT: return SineInOut(t);
                case EasingType.SPRING_OUT: return SpringOut(t);
                default: return Mathf.Clamp01(t);
            }
        }

        public static float EaseOut(float t)
        {
            t = 1f - Mathf.Clamp01(t);
            return 1f - t * t;
        }

        public static float QuinticOut(float t)
        {
            t = 1f - Mathf.Clamp01(t);
            return 1f - t * t * t * t * t;
        }

        public static float SineIn(float t)
        {
            return 1f - Mathf.Cos(Mathf.Clamp01(t) * Mathf.PI * 0.5f);
        }

        public static float SineOut(float t)
        {
            return Mathf.Sin(Mathf.Clamp01(t) * Mathf.PI * 0.5f);
        }

        public static float SineInOut(float t)
        {
            return 0.5f - 0.5f * Mathf.Cos(Mathf.Clamp01(t) * Mathf.PI);
        }

        // Overshoots past 1 and settles back in a few damped swings.
        public static float SpringOut(float t)
        {
            t = Mathf.Clamp01(t);
            if (t >= 1f)
            {
                return 1f;
            }
            return 1f - Mathf.Pow(2f, -10f * t) * Mathf.Cos(t * Mathf.PI * 4.5f);
        }
    }
}
