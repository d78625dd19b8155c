/*
 * Owns the single Lua VM and forwards game and network events into the Lua table luaMain.
 * InitStart must run first: it builds the state, makes cjson loadable, binds the C# wrappers,
 * starts the VM, ensures a persistent LuaLooper object exists, runs framework/luaMain.lua and
 * calls luaMain.start. The other methods call into luaMainTable or luaAudioMgr, so they depend on
 * InitStart having found the table.
 */
using System;
using UnityEngine;
using LuaInterface;
public class CLuaManager
{
    private static CLuaManager _instance = null;

    public static CLuaManager Inst
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CLuaManager();
            }
            return _instance;
        }
    }

    public LuaState GetLuaState
    {
        get { return lua; }
    }
    private LuaState lua;
    private LuaTable luaMainTable;//luaMain

    private LuaTable luaAudioMgr;

    public void InitStart()
    {
        lua = new LuaState();
        // Pushes the registry's _LOADED table and stores the opened cjson module in it under
        // "cjson", which is where Lua's require looks for loaded modules.
        lua.LuaGetField(LuaIndexes.LUA_REGISTRYINDEX, "_LOADED");
        lua.OpenLibs(LuaDLL.luaopen_cjson);
        lua.LuaSetField(-2, "cjson");
        InitLuaPath();
        LuaBinder.Bind(lua);
        DelegateFactory.Init();
        lua.Start();
        // The looper is created only when no object of that name exists, and it is kept across
        // scene loads.
        GameObject go = GameObject.Find("~LuaLooper");
        if (go == null)
        {
            go = new GameObject();
            go.name = "~LuaLooper";
            LuaLooper looper = go.AddComponent<LuaLooper>();
            looper.luaState = lua;
            UnityEngine.Object.DontDestroyOnLoad(go);
        }
        lua.DoFile("framework/luaMain.lua");
        luaMainTable = lua.GetTable("luaMain");
        if (luaMainTable == null)
        {
            Debug.LogError("luaMainTable is nil");
        }
        else
        {
            // The table is passed as the first argument, so Lua receives it as self in colon-style
            // functions; every call into luaMain here does the same.
            luaMainTable.Call<LuaTable>("start",luaMainTable);

            // getAudioManager gets no arguments; the table it returns is kept for PlaySound, which
            // passes it back as self.
            luaAudioMgr = luaMainTable.Invoke<LuaTable>("getAudioManager");
        }

    }

    public void Update()
    {
        luaMainTable.Call<LuaTable>("update", luaMainTable);
    }

    //设置lua代码搜索路径
    private void InitLuaPath()
    {
        lua.AddSearchPath(CGameUtil.LuaPath);
    }


    /// <summary>
    /// 连接服务器
    /// </summary>
    public void OnConnectServer(int netState)
    {
        luaMainTable.Call<LuaTable, int>("onConnectServer", luaMainTable, netState);
    }

    /// <summary>
    /// 断开服务器连接
    /// </summary>
    public void OnDisconnectServer(int netState)
    {
        luaMainTable.Call<LuaTable, int>("onDisconnectServer", luaMainTable, netState);
    }

    public void OnUserDisconnectServer(int netState)
    {
        luaMainTable.Call<LuaTable, int>("onUserDisconnectServer", luaMainTable, netState);
    }

    public void OnReconnectServer(int netState)
    {

        luaMainTable.Call<LuaTable, int>("OnReconnectServer", luaMainTable, netState);
    }

    public void OnConnectException(string reason)
    {

        luaMainTable.Call<LuaTable, string>("OnConnectException", luaMainTable, reason);
    }

    /// <summary>
    /// 执行lua方法
    /// </summary>
    public object[] CallLuaFunction(string name, params object[] args)
    {
        // Looks up a global function by name; when it is missing, the result is null instead of an
        // array.
        LuaFunction _func = lua.GetFunction(name);
        if (_func != null)
        {
            return _func.Invoke<object[], object[]>(args);
        }
        return null;
    }

    /// <summary>
    /// 播放音效
    /// </summary>
    public void PlaySound(string name, bool force = false)
    {
        luaAudioMgr.Call<LuaTable, string, bool>("playSound", luaAudioMgr, name, force);
    }

    /// <summary>
    /// 关闭游戏
    /// </summary>
    public void GameQuit()
    {
        luaMainTable.Call<LuaTable>("onApplicationQuit", luaMainTable);
    }
}
