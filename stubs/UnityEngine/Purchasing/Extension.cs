// Stand-in for Unity IAP's store extension points (UnityEngine.Purchasing.Extension): the interfaces a custom store implements.
using System.Collections.ObjectModel;

namespace UnityEngine.Purchasing.Extension
{
    public interface IStoreCallback { }

    public interface IStore
    {
        void Initialize(IStoreCallback callback);
        void RetrieveProducts(ReadOnlyCollection<ProductDefinition> products);
        void Purchase(ProductDefinition product, string developerPayload);
        void FinishTransaction(ProductDefinition product, string transactionId);
    }
}
