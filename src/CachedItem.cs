using System;

/// <summary>
/// A value with its age. Setting Item restarts the age; ShouldUpdate turns true once the value is
/// older than CacheTimeSeconds.
/// </summary>
public class CachedItem<T>
{
    public double CacheTimeSeconds = 60;

    private T item;
    private DateTime updated;

    public CachedItem(T item)
    {
        Item = item;
    }

    public T Item
    {
        get { return item; }
        set
        {
            item = value;
            updated = DateTime.UtcNow;
        }
    }

    public bool HasValue => item != null;

    public bool ShouldUpdate => (DateTime.UtcNow - updated).TotalSeconds >= CacheTimeSeconds;
}
