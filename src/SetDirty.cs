using UnityEngine;

//! @file SetDirty.cs


using UnityEngine.UI;

/**
 * @brief This class marks the graphic's vertices dirty every frame
 */

public class SetDirty : MonoBehaviour
{
    public Graphic m_graphic;

    // Called when the script component is reset into its defaults state (used in UNITY Editor).
    void Reset()
    {
        // Reset runs only in the Editor, so when the component is added at runtime m_graphic stays
        // null unless assigned.
        m_graphic = GetComponent<Graphic>();
    }

    /// <summary>
    /// Runs every frame, so the graphic's mesh is rebuilt every frame; m_graphic must not be null.
    /// </summary>
    void Update()
    {
        m_graphic.SetVerticesDirty();

    }// Trigger a Unity Canvas Rebuild
}
