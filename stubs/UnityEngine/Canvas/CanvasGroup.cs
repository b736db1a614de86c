// Stand-in for Unity's CanvasGroup: holds the alpha and interactable flag of a UI subtree.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }
}
