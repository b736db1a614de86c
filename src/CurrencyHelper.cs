/*
 * Shows the balance of one currency and refreshes it whenever the backend reports an update while
 * the object is active in the hierarchy. Changes are animated from the last shown value, except on
 * the first update after enabling.
 */
using UnityEngine;
using BrivoBex;

using UnityEngine.UI;
using TMPro;

public class CurrencyHelper : MonoBehaviour
{
    public CurrencyDef currency;

    public TextMeshProUGUI currencyLabel;
    public Image currencyIcon;

    /// <summary>
    /// Static, so shared by every instance: gems use A and all other currency IDs share B; -1 means
    /// nothing shown yet.
    /// </summary>
    private static int previousValueA = -1;
    private static int previousValueB = -1;

    private bool iconInit = false;
    private bool skipAnimation = false;

    public void Start()
    {
        Backend.OnBackendUpdate += UpdateBalance;
    }

    private void OnDestroy()
    {
        Backend.OnBackendUpdate -= UpdateBalance;
    }

    void OnEnable()
    {
        // OnEnable runs before Start on first activation, so this first update sets the text
        // directly.
        skipAnimation = true;
        UpdateBalance();
    }

    private void UpdateBalance()
    {
        if (gameObject.activeInHierarchy)
        {
            int value = BackendHelper.GetBalance(currency.currencyID);
            int previousValue;

            if (currency.currencyID == "gems")
            {
                previousValue = previousValueA;
            }
            else
            {
                previousValue = previousValueB;
            }

            if (previousValue < 0 || skipAnimation == true)
            {
                currencyLabel.text = value.ToString();
            }
            else
            {
                // The change is handed to this object's ActionHandler with a 0.3 second delay,
                // rolling from the remembered value to the new one.
                gameObject.GetComponent<ActionHandler>().Delay(0.3f).RollNumber(currencyLabel.gameObject, previousValue, value);
            }

            if (currency.currencyID == "gems")
            {
                previousValueA = value;
            }
            else
            {
                previousValueB = value;
            }

            skipAnimation = false;


            if (iconInit == false)
            {
                iconInit = true;
                currencyIcon.sprite = currency.currencyIcon;
            }
        }
    }
}
