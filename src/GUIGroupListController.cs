/*
 * A generic pooled list. It clones a hidden template item for each data entry, reuses the clones
 * across calls and deactivates extra clones instead of destroying them. InitializeList grows the
 * pool as needed, initializes and shows the needed controllers, hides the rest and records the
 * last valid index, which backs Count and the indexer. Disabling the component destroys every
 * clone and resets the list to empty.
 */
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;

public abstract class GUIGroupListController<TItemType, TListItemController> : MonoBehaviour where TListItemController : GUIGroupListItemController<TItemType>
{
    [SerializeField]
    private TListItemController listItemObject;

    private List<TListItemController> listItemControllers = new List<TListItemController>();
    /// <summary>
    /// -1 means empty, so Count is 0. After a list of 3 items it holds 2.
    /// </summary>
    private int endIndexOffset = -1;

    public int Count { get { return endIndexOffset + 1; } }

    private void Awake()
    {
        // The template stays inactive. Clones copy that state and are switched on in
        // InitializeList.
        listItemObject.gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        for (int i = 0; i < listItemControllers.Count; i++)
        {
            // Clones are destroyed here rather than kept, so the next InitializeList after
            // re-enabling builds them again.
            Destroy(listItemControllers[i].gameObject);
        }

        listItemControllers.Clear();
        endIndexOffset = -1;
    }

    /// <summary>
    /// Only hides the controllers. Count and the pool stay as they are, so the indexer still
    /// returns hidden controllers.
    /// </summary>
    public void Clean()
    {
        for (int i = 0; i < listItemControllers.Count; i++)
        {
            listItemControllers[i].gameObject.SetActive(false);
        }
    }

    public TListItemController this[int index]
    {
        get
        {
            // The bound is the last initialized index, not the pool size. Pooled controllers left
            // hidden by a shorter list are out of range.
            if (index < 0 || index > endIndexOffset)
            {
                throw new IndexOutOfRangeException();
            }

            return listItemControllers[index];
        }
    }

    public void InitializeList(TItemType[] items)
    {
        #region Expand list of item controllers
        if (listItemControllers.Count < items.Length)
        {
            for (int i = listItemControllers.Count; i < items.Length; i++)
            {
                TListItemController newListItem = Instantiate(listItemObject);
                // Passing false keeps the template's local layout values, and the clone becomes a
                // sibling of the template.
                newListItem.transform.SetParent(listItemObject.transform.parent, false);

                listItemControllers.Add(newListItem);
            }
        }
        #endregion

        #region Initialize item controllers
        for (int i = 0; i < items.Length; i++)
        {
            listItemControllers[i].InitializeItem(items[i]);
            listItemControllers[i].gameObject.SetActive(true);
        }
        #endregion

        #region Disable old item controllers
        for (int i = items.Length; i < listItemControllers.Count; i++)
        {
            listItemControllers[i].gameObject.SetActive(false);
        }
        #endregion

        this.endIndexOffset = items.Length - 1;
    }

    public void InitializeList(List<TItemType> items)
    {
        InitializeList(items, 0, items.Count);
    }

    public void InitializeList(List<TItemType> items, int start, int count)
    {
        // Clamping example: 5 items, start 2, count 10 gives count 5 and initializes indexes 2 to
        // 4. With start 7, start becomes 5 and nothing is initialized.
        if (count > items.Count)
            count = items.Count;

        if (start > count)
            start = count;

        #region Expand list of item controllers
        if (listItemControllers.Count < count)
        {
            for (int i = listItemControllers.Count; i < count; i++)
            {
                TListItemController newListItem = Instantiate(listItemObject);
                newListItem.transform.SetParent(listItemObject.transform.parent, false);

                listItemControllers.Add(newListItem);
            }
        }
        #endregion

        #region Initialize item controllers
        // Controllers below start keep their previous data and active state, yet Count still
        // includes them.
        for (int i = start; i < count; i++)
        {
            listItemControllers[i].InitializeItem(items[i]);
            listItemControllers[i].gameObject.SetActive(true);
        }
        #endregion

        #region Disable old item controllers
        for (int i = count; i < listItemControllers.Count; i++)
        {
            listItemControllers[i].gameObject.SetActive(false);
        }
        #endregion

        this.endIndexOffset = count - 1;
    }

    public void RefreshList()
    {
        for (int i = 0; i < listItemControllers.Count; i++)
        {
            // Refreshes every pooled controller, including hidden ones beyond Count.
            listItemControllers[i].RefreshItem();
        }
    }
}
