/*
 * Creates one T through its parameterless constructor on first Instance access, then returns that
 * same object on every later access.
 */
using System;

public class Singleton<T>
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (T)Activator.CreateInstance(typeof(T));
            }
            return _instance;
        }
    }
}
