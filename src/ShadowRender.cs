/*
 * Renders a disabled camera on this object into a fixed 256×256 RenderTexture every Update and
 * assigns the result as the main texture of meshRenderer's shared material. The texture is created
 * lazily, recreated if its GPU data was lost, and released and destroyed in OnDestroy.
 */
using UnityEngine;
#pragma warning disable 618

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Camera))]
public class ShadowRender : MonoBehaviour
{
    public MeshRenderer meshRenderer;

    private Canvas m_canvas;
    private Camera m_camera;
    private RectTransform m_rectTransform;
    private RenderTexture m_renderTexture;

    private void Update()
    {
        if (gameObject.activeInHierarchy) UpdateCamera();
    }

    public void UpdateCamera()
    {
        if (m_camera == null) m_camera = GetComponent<Camera>();
        if (m_camera == null) m_camera = gameObject.AddComponent<Camera>();
        m_camera.enabled = false;

        if (m_rectTransform == null) m_rectTransform = GetComponent<RectTransform>();

        if (m_renderTexture == null || !m_renderTexture.IsCreated())
        {
            // A texture object whose GPU data is gone is destroyed before a new one replaces it.
            if (m_renderTexture != null) DestroyImmediate(m_renderTexture);
            m_renderTexture = new RenderTexture(256, 256, 24);
            m_renderTexture.hideFlags = HideFlags.DontSave;
            m_renderTexture.Create();
        }
        m_camera.targetTexture = m_renderTexture;
        m_camera.rect = new Rect(0, 0, 1, 1);
        m_camera.Render();
        // sharedMaterial is the material asset itself, so every renderer using it shows this
        // texture.
        meshRenderer.sharedMaterial.mainTexture = m_renderTexture;
    }

    private void OnDestroy()
    {
        if (m_renderTexture != null)
        {
            m_renderTexture.Release();
            DestroyImmediate(m_renderTexture);
        }
    }

    Canvas GetCanvas()
    {
        return transform.GetComponentInParent<Canvas>();
    }
}
