/*
 * Names three transform targets: rect transform, local position and world position.
 */
namespace BrivoBex
{

    public enum TransformType
    {
        RECT_TRANSFORM,
        LOCAL_POSITION,
        WORLD_POSITION
    }

}
