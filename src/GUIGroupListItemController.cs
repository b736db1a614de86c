/*
 * The base class for list rows. InitializeItem stores the data before calling the subclass hook,
 * so ListItem is already set inside OnInitializeItem. RefreshItem reruns the hook with the stored
 * data.
 */
using UI;
using UnityEngine;
public abstract class GUIGroupListItemController<T> : MonoBehaviour
{
    private T item;
    public T ListItem { get { return item; } }

    public void InitializeItem(T item)
    {
        this.item = item;
        OnInitializeItem(item);
    }

    public void RefreshItem()
    {
        OnRefreshItem(item);
    }

    protected abstract void OnInitializeItem(T item);
    protected abstract void OnRefreshItem(T item);
}
