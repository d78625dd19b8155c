/*
 * Holds named callback slots that fire either a C# Action or a Lua function called with its table
 * as self. initProxy declares empty slots without replacing ones already set, setProxy fills a
 * slot, and invokeProxy fires it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LuaInterface;

public class Proxy : EventSender
{
    private class LuaProxy
    {
        public LuaTable table;
        public LuaFunction function;
        public Action action;
    }

    private Dictionary<string, LuaProxy> proxys = new Dictionary<string, LuaProxy>();

    public Proxy() { }

    public void initProxy(params string[] functionNames)
    {
        foreach (string s in functionNames)
        {
            if (!proxys.ContainsKey(s))
                proxys[s] = null;
        }
    }

    public void setProxy(LuaTable self, string name, LuaFunction function)
    {
        proxys[name] = new LuaProxy { table = self, function = function, action = null };
    }

    public void setProxy(string name, Action action)
    {
        proxys[name] = new LuaProxy { table = null, function = null, action = action };
    }

    public void invokeProxy(string name, object data, object[] args)
    {
        // A name that was never declared or set makes the dictionary indexer throw; a declared but
        // unset slot does nothing.
        LuaProxy proxy = proxys[name];
        if (proxy != null)
        {
            if (proxy.action != null)
                proxy.action();
            if (proxy.function != null)
            {
                // Makes a protected call with the self table, then data, then each element of
                // args, in that order.
                proxy.function.BeginPCall();
                proxy.function.Push(proxy.table);
                proxy.function.Push(data);
                proxy.function.PushArgs(args);
                proxy.function.PCall();
                proxy.function.EndPCall();
            }
        }
    }
}
