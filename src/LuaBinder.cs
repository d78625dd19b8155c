/// <summary>
/// Registers every C# class that Lua scripts use.
/// </summary>
public static class LuaBinder
{
	public static void Bind(LuaInterface.LuaState L)
	{
		UnityEngine_AnimationBlendModeWrap.Register(L);
		UniClipboardWrap.Register(L);
		ProxyWrap.Register(L);
		UIListWrap.Register(L);
		UITabWrap.Register(L);
		UITabsWrap.Register(L);
		JalnetoSDKWrap.Register(L);
		PlayerInfoWrap.Register(L);
		OrederInfoWrap.Register(L);
		ByteBufferWrap.Register(L);
		CNetworkManagerWrap.Register(L);
	}
}
