/*
 * Returns from a sub-screen by showing the configured return screen and hiding itself; with no
 * return screen set, Back does nothing.
 */
using UnityEngine;

public class GUISubScreen : MonoBehaviour
{
    [SerializeField] private GUIScreen returnScreen;

    public void Back()
    {
        if (returnScreen != null)
        {
            returnScreen.gameObject.SetActive(true);
            gameObject.SetActive(false);
        }
    }
}
