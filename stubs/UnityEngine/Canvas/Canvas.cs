// Stand-in for Unity's Canvas and RenderMode: holds how the canvas is shown; nothing is drawn.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera { get; set; }

        // Layout is not computed by the stand-in, so there is nothing to bring up to date.
        public static void ForceUpdateCanvases() { }
    }
}
