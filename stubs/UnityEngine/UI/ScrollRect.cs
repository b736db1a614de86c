// Stand-in for Unity's UnityEngine.UI.ScrollRect: holds scroll settings and positions; velocity decays each frame.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public bool horizontal = true;
        public bool vertical = true;
        public float decelerationRate = 0.135f;
        public float scrollSensitivity = 1f;
        public float horizontalNormalizedPosition;
        public float verticalNormalizedPosition;

        public Vector2 velocity { get; set; }

        // decelerationRate is the share of the speed left after one second.
        void LateUpdate()
        {
            if (velocity == Vector2.zero) return;
            velocity *= Mathf.Pow(decelerationRate, Time.unscaledDeltaTime);
            if (velocity.magnitude < 1f) velocity = Vector2.zero;
        }
    }
}
