/*
 * Looks up currency definitions by ID, falling back to the first entry when none matches; an empty
 * list makes that fallback throw.
 */
using System.Collections.Generic;

using UnityEngine;

public class CurrencyManager : MonoSingleton<CurrencyManager>
{
    public List<CurrencyDef> currencies = new List<CurrencyDef>();

    public CurrencyDef GetCurrencyDef(string currencyID)
    {
        for(int i = 0; i < currencies.Count; i++)
        {
            if (currencyID == currencies[i].currencyID) return currencies[i];
        }

        return currencies[0];
    }
}
