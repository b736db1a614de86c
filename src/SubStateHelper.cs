using UnityEngine;

// Marks a sub-state panel of the customize view; stateID is the name it opens under.
public class SubStateHelper : MonoBehaviour
{
    public string stateID;
}
