using UnityEngine;

public class AppConst
{
    /// <summary>
    /// 是否拷贝更新资源到persistent
    /// </summary>
    public const bool shouldCopyToPersistent = true;
    /// <summary>
    /// If UpdateMode is enabled
    /// </summary>
    public const bool UpdateMode = true;
    /// <summary>
    /// Use lua file byte
    /// </summary>
    public const bool LuaByteMode = false;
    /// <summary>
    /// If Lua bundle enabled
    /// </summary>
    public const bool LuaBundleMode = false;
    /// <summary>
    /// GameFrameRate
    /// </summary>
    public const int GameFrameRate = 60;
    /// <summary>
    /// AppName
    /// </summary>
    public const string AppName = "xinshuihu";
}
