/*
 * Gives each type T one lazily created instance, built with its parameterless constructor the
 * first time instance is read.
 */
using UnityEngine;

public class Singleton<T> where T : class, new()
{
    static T _instance;
    static Singleton()
    {
    }

    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new T();
            }
            return _instance;
        }
    }

}
