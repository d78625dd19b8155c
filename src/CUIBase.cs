/*
 * Hosts a Lua table as the logic of a UI object and routes Unity UI events to Lua functions.
 * luaTab, and args if wanted, must be set before Start, which calls the table's start and then
 * afterStart. The Add methods bind one Lua callback per GameObject and skip objects already bound,
 * so the first binding wins. RemoveClick unbinds a button so that AddClick can bind it again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using LuaInterface;

public class CUIBase:MonoBehaviour
{
    /// <summary>
    /// lua用表
    /// </summary>
    public LuaTable luaTab;
    /// <summary>
    /// Extra arguments pushed after the table into the Lua start call; set through SetOpenCallArgs.
    /// </summary>
    public object[] args;
    /* C#用表 */
    private Dictionary<GameObject, LuaFunction> buttons = new Dictionary<GameObject, LuaFunction>();
    /// <summary>
    /// Shared by slider, toggle and input field bindings, so an object already bound for one kind
    /// of value change is skipped by the other two.
    /// </summary>
    private Dictionary<GameObject, LuaFunction> onValueChangeds = new Dictionary<GameObject, LuaFunction>();

    /// <summary>
    /// Last button clicked through AddClick, across all instances; destroying any CUIBase clears
    /// it.
    /// </summary>
    public static GameObject lastClickObject = null;

    void Start()
    {
        LuaFunction func = luaTab.GetLuaFunction("start");
        if (func != null)
        {
            // Protected call that pushes the table first as self and then args, so Lua start
            // receives (self, ...).
            func.BeginPCall();
            func.Push(luaTab);
            func.PushArgs(args);
            func.PCall();
            func.EndPCall();
        }

        LuaFunction afterStart = luaTab.GetLuaFunction("afterStart");
        afterStart.Call<LuaTable>(luaTab);

    }

	void OnDestroy(){
		lastClickObject = null;
	}

    /// <summary>
    /// 设置打开的时候调用的方法
    /// </summary>
    /// <param name="args"></param>
    public void SetOpenCallArgs(params object[] args)
    {
        this.args = args;
    }

    public void AddSliderOnValueChanged(GameObject go, LuaFunction luafunc, LuaTable lt = null)
    {
        if (go == null)
        {
            return;
        }
        if (!onValueChangeds.ContainsKey(go))
        {
            onValueChangeds.Add(go, luafunc);
            // Calls back with (value, go), or with (lt, value, go) when lt is given.
            go.GetComponent<Slider>().onValueChanged.AddListener((f) => {
                if (lt != null)
                {
                    luafunc.Call(lt, f, go);
                }
                else
                {
                    luafunc.Call(f, go);
                }
            });
        }
    }

    public void AddToggleOnVlaueChanged(GameObject go, LuaFunction luafunc, LuaTable lt = null)
    {
        if (go == null)
        {
            return;
        }
        if (!onValueChangeds.ContainsKey(go))
        {
            onValueChangeds.Add(go, luafunc);
            // The order differs from sliders: (go, isOn), with lt first when it is given.
            go.GetComponent<Toggle>().onValueChanged.AddListener((b) => {
                if (lt != null)
                {
                    luafunc.Call(lt, go, b);
                }
                else
                {
                    luafunc.Call(go, b);
                }
            });
        }
    }

    public void AddInputFieldOnValueChanged(GameObject go, LuaFunction luafunc, LuaTable lt = null)
    {
        if (go == null)
        {
            return;
        }
        if (!onValueChangeds.ContainsKey(go))
        {
            onValueChangeds.Add(go, luafunc);
            // Passes only the new text, with lt first when it is given; the object itself is not
            // passed.
            go.GetComponent<InputField>().onValueChanged.AddListener(
                delegate(string v)
                {
                    if (lt != null)
                    {
                        luafunc.Call(lt, v);
                    }
                    else
                    {
                        luafunc.Call(v);
                    }
                }
            );
        }
    }

    public void AddClick(GameObject go, LuaFunction luafunc, LuaTable lt = null)
    {
        if (go == null)
        {
            return;
        }
        if (!buttons.ContainsKey(go))
        {
            buttons.Add(go, luafunc);
            Button b = go.GetComponent<Button>();
            // Objects without a Button get one, so any GameObject can be made clickable.
            if (b==null)
            {
                b = go.AddComponent<Button>();
            }
            b.onClick.AddListener(() =>
            {
                // Each click plays the "button" sound and records the object before the Lua
                // handler runs.
                CLuaManager.Inst.PlaySound("button",false);
                lastClickObject = go;
                if (lt != null)
                {
                    luafunc.Call(lt, go);
                }
                else
                {
                    luafunc.Call(go);
                }
            });
        }
    }

    public void RemoveClick(GameObject go)
    {
        Button button = go.GetComponent<Button>();
        // Removes every listener on the button, not only the Lua one, and freeing the key lets
        // AddClick bind it again.
        button.onClick.RemoveAllListeners();
        buttons.Remove(go);
    }
}
