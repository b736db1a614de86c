/*
 * Moves the RectTransform back and forth along offset: position is the start plus offset times 1 +
 * 0.5·sin(timer), a factor from 0.5 to 1.5.
 */
using UnityEngine;

public class MovingUIController : MonoBehaviour
{
    Vector2 originalPosition;
    float timer;
    public Vector2 offset;
    public float speed;

    void Start()
    {
        originalPosition = GetComponent<RectTransform>().anchoredPosition;
    }

    void LateUpdate()
    {
        timer += Time.deltaTime * speed;
        float f = 1 + Mathf.Sin(timer) * 0.5f;
        GetComponent<RectTransform>().anchoredPosition = originalPosition + offset * f;
    }
}
