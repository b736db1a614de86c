/*
 * Renders a disabled camera on the same object into a RenderTexture sized to the pixel area this
 * UI element covers on screen, then shows that texture as the graphic's mainTexture. Each Update
 * measures the element's screen rectangle, fits the camera's orthographic size or aspect to it,
 * recreates the texture whenever the truncated pixel size changes, and calls Render by hand. The
 * texture is released and destroyed on disable and rebuilt on the next Update after enabling.
 */
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable 618

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Camera))]
public class RenderImage : MaskableGraphic
{
    public float size;

    private Canvas m_canvas;
    private Camera m_camera;
    private RectTransform m_rectTransform;
    private RenderTexture m_renderTexture;

    protected override void OnEnable()
    {
        m_rectTransform = GetComponent<RectTransform>();
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        if (m_renderTexture != null)
        {
            m_renderTexture.Release();
            DestroyImmediate(m_renderTexture);
            m_renderTexture = null;
        }

        base.OnDisable();
    }

    private void Update()
    {
        if (gameObject.activeInHierarchy) UpdateCamera();
    }

     public void UpdateCamera()
     {
        if (m_camera == null) m_camera = GetComponent<Camera>();
        if (m_camera == null) m_camera = gameObject.AddComponent<Camera>();
        // The camera stays disabled so it renders only through the explicit Render call below.
        m_camera.enabled = false;

        Rect screenRect = GetScreenRect(m_rectTransform);
        // Widths or heights near zero become 1, so the divisions below never divide by zero and
        // the texture is at least one pixel.
        if (screenRect.width <= 0.001f) screenRect.width = 1.0f;
        if (screenRect.height <= 0.001f) screenRect.height = 1.0f;
        // size relates units to pixels via the shorter side, e.g. a 400×200 rect with size 0.5
        // gives 100 pixels per unit, so an orthographic camera gets a half-height of 200 / 2 / 100
        // = 1 unit.
        float pixelsPerUnit = size * Mathf.Min(screenRect.width, screenRect.height);

        if (m_camera.orthographic)
        {
            m_camera.orthographicSize = screenRect.height / 2 / pixelsPerUnit;
            m_camera.ResetAspect();
        }
        else
        {
            m_camera.aspect = screenRect.width / screenRect.height;
        }

        if (m_renderTexture != null)
        {
            // Sizes are compared after truncating to int, matching how the texture is created, so
            // sub-pixel layout changes do not rebuild it.
            if (m_renderTexture.width != (int)screenRect.width || m_renderTexture.height != (int)screenRect.height)
            {
                m_renderTexture.Release();
                DestroyImmediate(m_renderTexture);
                m_renderTexture = null;
            }
        }
        if (screenRect.width > 0 && screenRect.height > 0)
        {
            if (m_renderTexture == null || !m_renderTexture.IsCreated())
            {
                m_renderTexture = new RenderTexture((int)screenRect.width, (int)screenRect.height, 24);
                m_renderTexture.hideFlags = HideFlags.DontSave;
                m_renderTexture.Create();
                // Marking the material dirty makes the canvas pick up the new texture returned by
                // mainTexture.
                SetMaterialDirty();
            }
            m_camera.targetTexture = m_renderTexture;
            m_camera.rect = new Rect(0, 0, 1, 1);
            m_camera.Render();
        }
	}

    Rect GetScreenRect(RectTransform rectTransform)
    {
        Vector3[] corners = new Vector3[4];
        rectTransform.GetWorldCorners(corners);

        float xMin = float.PositiveInfinity;
        float xMax = float.NegativeInfinity;
        float yMin = float.PositiveInfinity;
        float yMax = float.NegativeInfinity;

        Canvas canvas = GetCanvas();
        Camera cam = null;

        // Overlay canvases project with a null camera; camera-space and world-space canvases use
        // their worldCamera.
        if (canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay)
        {
            cam = canvas.worldCamera;
        }

        for (int i = 0; i < 4; i++)
        {
            Vector2 screenCoord = RectTransformUtility.WorldToScreenPoint(cam, corners[i]);

            if (screenCoord.x < xMin) xMin = screenCoord.x;
            if (screenCoord.x > xMax) xMax = screenCoord.x;
            if (screenCoord.y < yMin) yMin = screenCoord.y;
            if (screenCoord.y > yMax) yMax = screenCoord.y;
        }

        Rect result = new Rect(
                xMin,
                yMin,
                xMax - xMin,
                yMax - yMin);

        return result;
    }

    Canvas GetCanvas()
    {
        return transform.GetComponentInParent<Canvas>();
    }

    public override Texture mainTexture
    {
        get
        {
            return m_renderTexture;
        }
    }
}
