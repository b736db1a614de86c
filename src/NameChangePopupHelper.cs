/*
 * Lets the player submit a new name. A stored flag picks whether the free or the paid button group
 * is shown, and each button passes the input text to its own event and then closes the popup.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using BrivoBex;
using UnityEngine.UI;

public class NameChangePopupHelper : MonoBehaviour
{
    public TMP_InputField inputField;

    public UnityEventString OnNameChangeFree;

    public UnityEventString OnNameChangeCost;

    public GameObject costRoot;

    public GameObject freeRoot;

    public void OnEnable(){
        // A missing key counts as a free change, since the default is 1.
        bool freeChange = PlayerPrefs.GetInt("FREE_NAME_CHANGE", 1) > 0;

        costRoot.SetActive(!freeChange);
        freeRoot.SetActive(freeChange);        
    }

    public void OnFreeButton(){
        if(OnNameChangeFree != null) OnNameChangeFree.Invoke(inputField.text);
        GetComponent<PopupController>().Close();
    }

    public void OnCostButton(){
        if(OnNameChangeCost != null) OnNameChangeCost.Invoke(inputField.text);
        GetComponent<PopupController>().Close();
    }

    private void OnDisable(){
        OnNameChangeFree.RemoveAllListeners();
        OnNameChangeCost.RemoveAllListeners();
    }
}
