/*
 * Forwards a debug UI action to open the ad manager's mediation test suite.
 */
using UnityEngine;

using TMPro;
using Newtonsoft.Json;

public class DebugViewController : MonoBehaviour
{
    public void OnMediationTestSuite()
    {
        MonoSingleton<AdManager>.Instance.ShowMediationTestSuite();
    }
}
