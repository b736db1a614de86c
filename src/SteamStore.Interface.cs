/*
 * Implements the Unity Purchasing store interface for Steam. Initialize logs and keeps the store
 * callback. Product retrieval, purchase and transaction completion have empty bodies and do
 * nothing.
 */
using Steamworks;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

public class SteamStore : IStore
{
    private IStoreCallback callback;

    public void Initialize(IStoreCallback callback)
    {
        Debug.Log("SteamIAP.Initialize(): initializing?");

        // The callback is only stored. No method shown here calls it.
        this.callback = callback;
    }


    public void RetrieveProducts(ReadOnlyCollection<ProductDefinition> products)
    {

    }

    public void Purchase(ProductDefinition product, string developerPayload)
    {

    }

    public void FinishTransaction(ProductDefinition product, string transactionId)
    {

    }

}
