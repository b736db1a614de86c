/*
 * Empty marker component that navigation code looks up to decide which object counts as a screen.
 */
using UnityEngine;

public class GUIScreen : MonoBehaviour
{
}
