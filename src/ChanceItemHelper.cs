/*
 * Holds references to a background image and left and right text labels.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ChanceItemHelper : MonoBehaviour
{
    public MyNineSliceImage bg;

    public TextMeshProUGUI left;
    public TextMeshProUGUI right;
}
