using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Godamned GridLayoutGroup constraint should have constraintCount instead of cellSize to work adaptively.
/// Not a perfect solution but serves good enough purpose for our needs.
/// Just manipulates cell size (either width or height depends on chosen constraint) according to rect transform width/height.
/// Padding and spacing are considered in all cases.
/// </summary>
public class GUIGridLayoutGroupCellScaler : MonoBehaviour
{
    private GridLayoutGroup gridLayoutGroup;
    [SerializeField]
    private RectTransform rectTransform;

    private void Awake()
    {
        gridLayoutGroup = GetComponent<GridLayoutGroup>();
    }

    private void OnEnable()
    {
        StartCoroutine(ResizeOnEnableRoutine());
    }

    private System.Collections.IEnumerator ResizeOnEnableRoutine()
    {
        // Waiting until the end of the frame lets the layout pass finish first, so rect.width and
        // rect.height hold their final values when the cells are sized.
        yield return new WaitForEndOfFrame();
        ResizeCells();
    }

    /// <summary>
    /// Resizes layout grid cells to adapt itself to rect transform size without overflowing.
    /// </summary>
    public void ResizeCells()
    {
        if (gridLayoutGroup != null && rectTransform != null)
        {
            switch (gridLayoutGroup.constraint)
            {
                case GridLayoutGroup.Constraint.FixedColumnCount:

                    // A constraint count of zero would divide by zero below, so the cell size is
                    // then left as it is.
                    if (gridLayoutGroup.constraintCount > 0)
                    {
                        float totalHorizontalPadding = gridLayoutGroup.padding.left + gridLayoutGroup.padding.right;
                        float totalSpacing = (gridLayoutGroup.constraintCount - 1) * gridLayoutGroup.spacing.x;
                        // Example: a width of 500, padding of 10 and 10, 3 columns and spacing of
                        // 5 give (500 - 20 - 10) / 3, which is about 156.7 per cell.
                        float cellWidth = (rectTransform.rect.width - totalHorizontalPadding - totalSpacing) / gridLayoutGroup.constraintCount;
                        gridLayoutGroup.cellSize = new Vector2(cellWidth, gridLayoutGroup.cellSize.y);
                    }
                    break;

                case GridLayoutGroup.Constraint.FixedRowCount:

                    if (gridLayoutGroup.constraintCount > 0)
                    {
                        float totalVerticalPadding = gridLayoutGroup.padding.top + gridLayoutGroup.padding.bottom;
                        float totalSpacing = (gridLayoutGroup.constraintCount - 1) * gridLayoutGroup.spacing.y;
                        float cellHeight = (rectTransform.rect.height - totalVerticalPadding - totalSpacing) / gridLayoutGroup.constraintCount;
                        // Only the height is adapted here; the width keeps whatever value the cell
                        // size already had.
                        gridLayoutGroup.cellSize = new Vector2(gridLayoutGroup.cellSize.x, cellHeight);
                    }
                    break;

                // With the Flexible constraint there is no count to divide by, so the cells are
                // not touched.
                default:
                    break;
            }
        }
    }
}
