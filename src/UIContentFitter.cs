/*
 * Scales the RectTransform uniformly to fit its parent once, in the first Update after each
 * enable.
 */
using UnityEngine;

public class UIContentFitter : MonoBehaviour
{
    public bool horizontalFit = true;
    public bool verticalFit = true;
    bool init = false;

    void OnEnable()
    {
        init = true;
    }

    void ScaleToFit()
    {
        RectTransform myTransform = GetComponent<RectTransform>();
        RectTransform parentTransform = transform.parent.GetComponent<RectTransform>();

        if (myTransform == null || parentTransform == null)
        {
            Debug.LogError("UIContentFitter doesn't have a RectTransform (or parent doesn't have one)");
            return;
        }

        // To scale to fit, we need to find the not normalized aspect
        float parentAspect = parentTransform.rect.width / parentTransform.rect.height;
        float myAspect = myTransform.rect.width / myTransform.rect.height;
        bool horizontalIsBigging = false;
        bool verticalIsBigging = false;
        float scale;

        // Comparing aspects picks the side that limits the fit, e.g. a 200×100 child in a 100×100
        // parent has aspect 2 > 1, so the horizontal side wins with scale 100 / 200 = 0.5.
        if (myAspect > parentAspect)
        {
            horizontalIsBigging = true;
            scale = parentTransform.rect.width / myTransform.rect.width;
        }
        else
        {
            verticalIsBigging = true;
            scale = parentTransform.rect.height / myTransform.rect.height;
        }

        // The scale is applied only when the limiting side's fit flag is set; otherwise localScale
        // is left unchanged.
        if ((horizontalFit && horizontalIsBigging) || (verticalFit && verticalIsBigging))
        {
            myTransform.localScale = Vector3.one * scale;
        }
    }

    void Update()
    {
        if (init)
        {
            ScaleToFit();
            init = false;
        }
    }
}
