using LuaInterface;
using Xunit;

public class SmokeTests
{
    [Fact]
    public void LuaStarts()
    {
        LuaState lua = TestEnv.StartLua();
        Assert.Contains("luaMain.start", TestEnv.Logs);
    }
}
