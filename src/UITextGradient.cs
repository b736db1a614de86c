/*
 * Mesh effect that tints UI text with a two-colour gradient. For each vertex it takes one of four
 * unit-quad corner positions by vertex index, transforms it by a matrix built from the configured
 * angle, and multiplies the vertex colour by a blend of the two colours taken from the transformed
 * y.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Text Gradient")]
public class UITextGradient : BaseMeshEffect
{
    public Color m_color1 = Color.white;
    
    public Color m_color2 = Color.white;

    /// <summary>
    /// Limited to -180..180 in the inspector and turned into a direction by RotationDir.
    /// </summary>
    [Range(-180, 180)]
    public float m_angle = 0;
    
    public override void ModifyMesh(VertexHelper vh) 
    {
        if (enabled) {
            var rect = graphic.rectTransform.rect;
            Vector2 dir = UIGradientUtils.RotationDir (m_angle);
            var localPositionMatrix = UIGradientUtils.LocalPositionMatrix(new Rect(0, 0, 1, 1), dir);
            
            UIVertex vertex = new UIVertex();
            for (int i = 0; i < vh.currentVertCount; i++)  
            {  
                vh.PopulateUIVertex(ref vertex, i);
                // Vertices map to corners by i % 4, so the gradient repeats over each group of
                // four vertices, which for text is each character quad.
                Vector2 normalizedPosition = UIGradientUtils.VerticePositions[i % 4];
                Vector2 localPosition =  localPositionMatrix * normalizedPosition;
                // Lerp clamps t, so y of 0 or below gives m_color2, 1 or above gives m_color1, and
                // 0.5 gives their midpoint; the result multiplies the existing colour rather than
                // replacing it.
                vertex.color *= Color.Lerp(m_color2,m_color1, localPosition.y);
                vh.SetUIVertex(vertex, i);  
            }
        }
    }
}
