/*
 * Animates a UI Image's hue. On Start the Image gets its own copy of its material, so other users
 * of the shared material are not affected. Each frame the hue shift is swept along a sine wave
 * between 0.08 and 0.18.
 */
using UnityEngine;
using UnityEngine.UI;

public class BGHueController : MonoBehaviour
{
    Material m;
    Image img;
    float timer = 0;

    // Start is called before the first frame update
    void Start()
    {
        img = GetComponent<Image>();
        m = new Material(img.material);
        img.material = m;
    }

    void LateUpdate()
    {
        timer += Time.deltaTime * 3;

        float blend = (Mathf.Sin(timer) + 1f) / 2f;
        float hue = Mathf.Lerp(0.08f, 0.18f, blend);

        m.SetVector("_HSVAAdjust", new Vector4(hue, -0.29f, 0.4f, 0f));

    }
}
