/*
 * Builds a dynamic four-vertex quad that trails the object. One edge sits at the object's local
 * origin. The other sits at a tail point that eases toward the object's world position each frame.
 * The tail snaps onto the object when horizontal movement flips to the resetSide sign, which
 * collapses the trail to zero length.
 */
using UnityEngine;

public class PaintMeshController : MonoBehaviour
{

    MeshFilter mf;
    MeshRenderer mr;
    Mesh m;

    Vector3[] vertices = new Vector3[4];
    public float width = 1;

    public Vector3 tailOffset = Vector3.zero;
    public int resetSide = 1;
    Vector3 oldPos = Vector3.zero, oldPosition = Vector3.zero;
    int oldSign = -1;
    void Start()
    {
        mf = GetComponent<MeshFilter>();
        mr = GetComponent<MeshRenderer>();
        m = new Mesh();
        m.MarkDynamic();

        // Triangles 0-1-2 and 1-3-2 share the 1-2 diagonal. The UVs give the tail edge v=0 and the
        // origin edge v=1.
        int[] triangles = new int[] { 0, 1, 2, 1, 3, 2 };
        Vector2[] uv = new Vector2[4];
        uv[0] = new Vector2(0, 0);
        uv[1] = new Vector2(1, 0);
        uv[2] = new Vector2(0, 1);
        uv[3] = new Vector2(1, 1);

        m.SetVertices(vertices);
        m.SetIndices(triangles, MeshTopology.Triangles, 0);
        m.SetUVs(0, uv);

        oldPosition = transform.position;
        oldPos = transform.position;
    }

    void LateUpdate()
    {
        int[] triangles = new int[] { 0, 1, 2, 1, 3, 2 };

        // The tail is stored in world space and converted to local space each frame, because the
        // mesh vertices are local to this transform.
        Vector3 tailSide = transform.worldToLocalMatrix.MultiplyPoint(oldPosition) + tailOffset;
        Vector3 zeroSide = Vector3.zero;
        Vector3 direction = Vector3.forward;
        vertices[0] = tailSide - direction * width;
        vertices[1] = tailSide + direction * width;
        vertices[2] = zeroSide - direction * width;
        vertices[3] = zeroSide + direction * width;
        m.SetVertices(vertices);
        m.SetIndices(triangles, MeshTopology.Triangles, 0);
        mf.mesh = m;



        // The factor is deltaTime times 1. At 60 fps that is about 0.0167, so the tail closes
        // about 1.7% of the remaining gap each frame.
        oldPosition = Vector3.Lerp(oldPosition, transform.position, Time.deltaTime * 1);
        // Mathf.Sign returns 1 for zero, so a frame with no horizontal movement counts as moving
        // in the positive direction.
        int currentSign = (int)Mathf.Sign((transform.position - oldPos).x);

        if (currentSign != oldSign)
        {
            if (resetSide == currentSign) oldPosition = transform.position;
        }

        oldSign = currentSign;
        oldPos = transform.position;
    }
}
