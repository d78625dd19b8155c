/*
 * Keeps reusable objects of type T, made and released through optional callbacks. The dictionary
 * maps each pooled object to whether it is in use. create fills it with size objects, fetch hands
 * out the first free one or makes an extra, and drop returns it. Extras are never added to the
 * dictionary, so dropping one destroys it; for example with size 2 and both objects out, a third
 * fetch makes a new object, and dropping that object calls destroyObject.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Pool<T> where T : class
{
    public int size;
    public Dictionary<T, bool> pool;

    public delegate T CreateObjectDelegate();
    public CreateObjectDelegate onCreateObject;

    public delegate void DestroyObjectDelegate(T t);
    public DestroyObjectDelegate onDestroyObject;

    public delegate void LoadObjectDelegate(T t);
    public LoadObjectDelegate onLoadObject;

    public delegate void UnloadObjectDelegate(T t);
    public UnloadObjectDelegate onUnloadObject;

    public Pool(int initSize = 5, CreateObjectDelegate createObjectDelegate = null, DestroyObjectDelegate destroyObjectDelegate = null, LoadObjectDelegate loadObjectDelegate = null, UnloadObjectDelegate unloadObjectDelegate = null)
    {
        // A negative initial size becomes 0.
        this.size = Math.Max(0, initSize);
        pool = new Dictionary<T, bool>();
        this.onCreateObject = createObjectDelegate;
        this.onDestroyObject = destroyObjectDelegate;
        this.onLoadObject = loadObjectDelegate;
        this.onUnloadObject = unloadObjectDelegate;
    }

    public virtual T createObject()
    {
        // With no creation callback, null is returned.
        return onCreateObject != null ? onCreateObject() : null;
    }
    public virtual void destroyObject(T t)
    {
        if (onDestroyObject != null) onDestroyObject(t);
    }
    public virtual void loadObject(T t)
    {
        if (onLoadObject != null) onLoadObject(t);
    }
    public virtual void unloadObject(T t)
    {
        if (onUnloadObject != null) onUnloadObject(t);
    }

    public void create()
    {
        // Each call adds size new objects marked free; a repeated or null object makes
        // Dictionary.Add throw.
        for (int i = 0; i != size; ++i)
        {
            pool.Add(createObject(), false);
        }
    }
    public void destroy()
    {
        foreach (T t in pool.Keys)
        {
            destroyObject(t);
        }
        pool.Clear();
    }
    public T fetch()
    {
        foreach (var i in pool)
        {
            if (i.Value == false)
            {
                pool[i.Key] = true;
                loadObject(i.Key);
                return i.Key;
            }
        }

        T t = createObject();
        loadObject(t);
        return t;
    }
    public void drop(T t)
    {
        // Unloading happens before the object is either freed or destroyed.
        unloadObject(t);
        if (pool.ContainsKey(t))
        {
            pool[t] = false;
        }
        else
        {
            destroyObject(t);
        }
    }
}
