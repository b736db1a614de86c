/*
 * Each button sends a fixed region code through OnRegionSubmit and closes the host popup. All
 * listeners are removed when the component is disabled, so callers must add theirs again each time
 * the popup opens.
 */
using UnityEngine;
using UnityEngine.Events;

public class RegionPopupHelper : MonoBehaviour
{
    public UnityEventString OnRegionSubmit;

    public void OnEuropeButton(){
        OnRegionSubmit.Invoke("EU");
        GetComponent<PopupController>().Close();
    }

    public void OnUSButton(){
        OnRegionSubmit.Invoke("US");
        GetComponent<PopupController>().Close();
    }

    public void OnAsiaButton(){
        OnRegionSubmit.Invoke("ASIA");
        GetComponent<PopupController>().Close();
    }

    public void OnSAButton(){
        OnRegionSubmit.Invoke("SA");
        GetComponent<PopupController>().Close();
    }

    public void OnINButton(){
        OnRegionSubmit.Invoke("IN");
        GetComponent<PopupController>().Close();
    }

    private void OnDisable(){
        OnRegionSubmit.RemoveAllListeners();
    }
}
