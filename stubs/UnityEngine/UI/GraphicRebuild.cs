// Stand-in for Unity's UI mesh generation (Graphic's colour, dirty marking and rebuild, CanvasUpdateRegistry): a Graphic
// marked dirty (enabled, recoloured, or by a mesh effect beside it) builds its mesh once, after LateUpdate, as the canvas
// does before it renders: OnPopulateMesh, then each mesh effect on its GameObject, into its CanvasRenderer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public partial class Graphic
    {
        Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (m_Color.Equals(value)) return;
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public CanvasRenderer canvasRenderer
        {
            get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); }
        }

        protected override void OnEnable()
        {
            SetVerticesDirty();
        }

        public virtual void SetVerticesDirty()
        {
            if (IsActive()) CanvasUpdateRegistry.dirty.Add(this);
        }

        // The rect as one quad in the graphic's colour.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Rect r = GetPixelAdjustedRect();
            AddQuad(vh, new Vector3(r.xMin, r.yMin), new Vector3(r.xMin, r.yMax), new Vector3(r.xMax, r.yMax), new Vector3(r.xMax, r.yMin));
        }

        // Four corners in the graphic's colour, as two triangles.
        private protected void AddQuad(VertexHelper vh, Vector3 a, Vector3 b, Vector3 c, Vector3 d)
        {
            int first = vh.currentVertCount;
            foreach (var corner in new[] { a, b, c, d }) vh.AddVert(new UIVertex { position = corner, color = color });
            vh.AddTriangle(first, first + 1, first + 2);
            vh.AddTriangle(first + 2, first + 3, first);
        }

        internal void Rebuild()
        {
            var vh = new VertexHelper();
            OnPopulateMesh(vh);
            foreach (var effect in gameObject.GetComponents<BaseMeshEffect>()) effect.ModifyMesh(vh);
            var mesh = new Mesh();
            vh.FillMesh(mesh);
            canvasRenderer.SetMesh(mesh);
        }
    }

    internal static class CanvasUpdateRegistry
    {
        internal static readonly HashSet<Graphic> dirty = new HashSet<Graphic>();

        internal static void PerformUpdate()
        {
            if (dirty.Count == 0) return;
            var graphics = dirty.ToArray();
            dirty.Clear();
            foreach (var g in graphics)
            {
                if (!Object.Alive(g) || !g.IsActive()) continue;
                try { g.Rebuild(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
