using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Picks the canvas match mode once at start from the screen aspect ratio.
/// </summary>
public class CanvasScaleHelper : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        float aspectRatioElevenToNine = 1.6f;

        // Below a 1.6 aspect ratio the scaler matches halfway between width and height; at 1.6 or
        // above it matches height fully.
        if ((float)Screen.width / Screen.height < aspectRatioElevenToNine)
        {
            // we are taller
            GetComponent<CanvasScaler>().matchWidthOrHeight = 0.5f;
        }
        else
        {
            // we are wider
            GetComponent<CanvasScaler>().matchWidthOrHeight = 1f;
        }
    }
}
