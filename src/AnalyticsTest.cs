using UnityEngine;

public class AnalyticsTest : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {

    }
}
