/*
 * Builds a dynamic quad in front of a camera each frame and maps onto it the part of a texture
 * that uvRect covers inside bgRect. The quad's corners are the camera's far-plane frustum corners
 * scaled by distance. Its UVs place uvRect relative to bgRect in screen pixels, with both rects
 * measured through Camera.main.
 */
using UnityEngine;


public class QuadToCamera : MonoBehaviour {
    public Camera cam;
    public MeshFilter mf;
    public MeshRenderer rend;
    public Material mat;
    public RectTransform bgRect;
    public RectTransform uvRect;
    /// <summary>
    /// Fraction of the far-plane corner vectors used for the quad; 0.5 puts it halfway to the far
    /// clip plane.
    /// </summary>
    public float distance = 0.5f;

    /// <summary>
    /// Two triangles over corners 0-1-3 and 1-2-3, matching the bottom-left, top-left, top-right,
    /// bottom-right order of the frustum corners and of the UVs.
    /// </summary>
    int[] indices =  {0, 1, 3, 1, 2, 3};
    Vector3[] vertices = new Vector3[4];
    Vector2[] uvs = new Vector2[4];

    Rect rect = new Rect(0, 0, 1, 1);
    Mesh m;
    bool init;

    void Start () {
    }

    private void LateUpdate() {
        UpdateMesh();
    }

    private void OnEnable() {
        CheckInit();
    }

    /// <summary>
    /// Creates the reusable mesh once. MarkDynamic suits a mesh whose data is rewritten every
    /// LateUpdate.
    /// </summary>
    void CheckInit () {
        if (!init) {
            m = new Mesh();
            init = true;
			m.MarkDynamic ();

        }
    }


    void UpdateMesh() {
        CheckInit();
        cam.CalculateFrustumCorners(rect, cam.farClipPlane, Camera.MonoOrStereoscopicEye.Mono, vertices);
        // Dividing by the camera's world x scale keeps the quad's size independent of a uniformly
        // scaled camera.
        var invScale = 1f / cam.transform.lossyScale.x;

        for (int i = 0; i < 4; i++) {
            vertices[i] = vertices[i] * distance * invScale;
        }


        var u = RectTransformToScreenSpace(uvRect, Camera.main);
        var p = RectTransformToScreenSpace(bgRect, Camera.main);

        // Clamping guards against division by zero while the background rect has no size.
        var bgWidth = Mathf.Clamp(p.width, 1, 20000);
        var bgHeight = Mathf.Clamp(p.height, 1, 20000);
        var width = u.width / bgWidth;
        var height = u.height / bgHeight;
        
        // Example: bgRect at (0,0) sized 1000x500 and uvRect at (250,100) sized 500x250 give uv1
        // (0.25,0.2) and a width and height of 0.5. The corners then run (0.25,0.2), (0.25,0.7),
        // (0.75,0.7), (0.75,0.2).
        var uv1 = new Vector2((u.min.x - p.min.x) / bgWidth, (u.min.y - p.min.y) / bgHeight);
        var uv2 = new Vector2(uv1.x, uv1.y + height);
        var uv3 = new Vector2(uv1.x + width, uv1.y + height);
        var uv4 = new Vector2(uv1.x + width, uv1.y);

        uvs[0] = uv1;
        uvs[1] = uv2;
        uvs[2] = uv3;
        uvs[3] = uv4;

        m.SetVertices(vertices);
        m.SetIndices(indices, MeshTopology.Triangles, 0);
        m.SetUVs(0, uvs);
        mf.mesh = m;
        rend.material = mat;
    }

    /// <summary>
    /// Builds a screen-space rect from the bottom-left world corner (index 0) to the top-right one
    /// (index 2). For a rotated RectTransform it gives only the box spanned by that diagonal.
    /// </summary>
    public static Rect RectTransformToScreenSpace(RectTransform transform, Camera cam, bool cutDecimals = false) {
        var worldCorners = new Vector3[4];
        var screenCorners = new Vector3[4];
        transform.GetWorldCorners(worldCorners);
        for (int i = 0; i < 4; ++i) {
            screenCorners[i] = cam.WorldToScreenPoint(worldCorners[i]);
        }

        return new Rect(screenCorners[0].x, screenCorners[0].y, screenCorners[2].x - screenCorners[0].x,
                        screenCorners[2].y - screenCorners[0].y);
    }

}
