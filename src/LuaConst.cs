/// <summary>
/// Where the Lua scripts are loaded from: the unpacked and hot-updated copy in the data folder.
/// </summary>
public class LuaConst
{
    public static string luaResDir
    {
        get { return CGameUtil.DataPath + "lua"; }
    }
}
