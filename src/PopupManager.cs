using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using BrivoBex;
using UnityEngine.UI;

public class PopupManager : MonoSingleton<PopupManager>
{
    public Transform popupRoot;

    public GameObject shadow;

    private Dictionary<string, PopupController> popupInstances;

    private ActionHandler actionHandler;

    public override void OnAwake()
    {
        actionHandler = GetComponent<ActionHandler>();

        shadow.gameObject.SetActive(false);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            foreach (var item in popupInstances)
            {
                if (item.Value.gameObject.activeInHierarchy)
                {
                    if (!item.Value.blockBack)
                    {
                        item.Value.Close();
                    }
                }
            }
        }
    }

    public bool IsPopupActive()
    {
        foreach (var item in popupInstances)
        {
            if (item.Value.gameObject.activeInHierarchy)
            {
                return true;
            }
        }

        return false;
    }

    private GameObject LoadPopup(string popupName)
    {
        GameObject go = Instantiate(Resources.Load("Popups/" + popupName) as GameObject);

        go.transform.SetParent(popupRoot, false);
        go.transform.localPosition = Vector3.zero;

        return go;
    }

    public static event System.Action<string> OnPopupOpened;

    public static event System.Action OnPopupClosed;

    public static event System.Action<string> OnCloseMessage;

    public bool IsPopupOpen(string popupName)
    {
        return popupInstances.ContainsKey(popupName) && popupInstances[popupName].gameObject.activeInHierarchy;
    }

    public bool IsBlockingPopupOpen()
    {
        foreach (KeyValuePair<string, PopupController> item in popupInstances)
        {
            if (item.Value.gameObject.activeInHierarchy && item.Value.blockBack)
            {
                return true;
            }
        }
        return false;
    }

    public void CloseBlockingPopup()
    {
        foreach (KeyValuePair<string, PopupController> item in popupInstances)
        {
            if (item.Value.gameObject.activeInHierarchy && item.Value.blockBack && item.Value.allowEscapeClosing)
            {
                item.Value.Close();
                return;
            }
        }
    }

    public override bool DontDestroy()
    {
        return false;
    }

    private HashSet<string> m_popupsToIgnore;

    public PopupController OpenPopup(string popupName, float showDelay = 0)
    {
        if (m_popupsToIgnore.Contains(popupName))
        {
            // Ignore popup
#if (UNITY_EDITOR)
            Debug.Log("Platform (STEAM) restricted popup: " + popupName);
#endif

            return null;
        }

        ActionHandler actionHandler = GetComponent<ActionHandler>();

        PopupController popup = null;
        if (popupInstances.ContainsKey(popupName))
        {
            popup = popupInstances[popupName];
        }
        else
        {
            GameObject popupObject = LoadPopup(popupName);
            popup = popupObject.GetComponent<PopupController>();
            popup.GetComponent<CanvasGroup>().alpha = 0;
            popupInstances.Add(popupName, popup);

            popup.ID = popupName;
        }

        popup.GetComponent<CanvasGroup>().alpha = 0;
        popup.GetComponent<RectTransform>().SetAsLastSibling();
        popup.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        popup.GetComponent<CanvasGroup>().interactable = false;
        popup.gameObject.SetActive(true);

        if (OnPopupOpened != null)
        {
            OnPopupOpened(popupName);
        }

        actionHandler.Delay(showDelay).Enable(shadow).FadeTo(shadow, 0, 1, 0.25f);
        actionHandler.Delay(showDelay).Func(this.gameObject, (GameObject go) =>
        {
            actionHandler.FadeTo(popup.gameObject, 0, 1, 0.25f);
            actionHandler.ScaleTo(popup.gameObject, Vector3.one * 0.25f, Vector3.one, 0.6f, Easing.EasingType.SPRING_OUT);
            actionHandler.Delay(0.4f).Func(popup.gameObject, (GameObject p) =>
            {
                p.GetComponent<CanvasGroup>().interactable = true;
            });
        });

        return popup;
    }

    public void ClosePopup(string popupName, Action onClosed = null)
    {
        if (OnPopupClosed != null)
        {
            OnPopupClosed();
        }

        actionHandler.FadeTo(shadow, 1, 0, 0.25f).Disable(shadow);

        if (popupInstances.ContainsKey(popupName))
        {
            PopupController popup = popupInstances[popupName];
            if (popup.gameObject.activeInHierarchy)
            {
                popup.GetComponent<CanvasGroup>().interactable = false;
                actionHandler.FadeTo(popup.gameObject, 1, 0, 0.15f);
                actionHandler.ScaleTo(popup.gameObject, Vector3.one, Vector3.one * 0.5f, 0.2f, Easing.EasingType.SINE_IN_OUT).Func(this.gameObject, (GameObject go) =>
                {
                    popup.gameObject.SetActive(false);
                    if (onClosed != null)
                    {
                        onClosed();
                    }
                });
            }
            else
            {
                // Already closed
                if (onClosed != null)
                {
                    onClosed();
                }
            }
        }
        else
        {
            Debug.Log("popup instance not found!");
            if (onClosed != null)
            {
                onClosed();
            }
        }
    }

    public PopupManager()
    {
        popupInstances = new Dictionary<string, PopupController>();
        m_popupsToIgnore = new HashSet<string>(){
            "OfferPopup", "Offer1Popup", "Offer2Popup", 
            "RatePopup", "FacebookLinkPopup", "UpdatePopup"
        };
    }
}
