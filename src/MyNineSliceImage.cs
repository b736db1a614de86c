using UnityEngine.UI;

// A nine-slice UI image: its sprite, color and material are the Image's own.
public class MyNineSliceImage : Image
{
}
