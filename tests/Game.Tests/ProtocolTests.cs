/*
 * Compiles protocol definition files to Lua and checks the result end to end, along with the
 * tokenizer under the compiler. The first test writes two .prot files, compiles them, and loads
 * the generated scripts into the started Main scene. Lua then sends a filled Login through the
 * server and decodes what comes back. dump turns tables into sorted text, so sent and received
 * values compare as strings. The other tests check the compile error position and the words, types
 * and positions the tokenizer yields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LuaInterface;
using UnityEngine;
using Xunit;
using W = SyntaxParser.Word.Type;

public class ProtocolTests
{
    /// <summary>
    /// Item's defaults also fill every nested Item field, as in Login.best and Row.item.
    /// </summary>
    const string Common = "// shared\nstruct Item {\n\tint id = 7;\n\tstring name = \"sword\";\n}\n";
    const string Game = @"include common;
/* a row
   of cells */
struct Row { short[] cells; Item item; }
message request response Login 1001 {
	int hp = -1; // negative default
	byte lv = 3;
	long gold = 5000000000;
	float rate = 1.5;
	double ratio = 0.25;
	string who = ""hero"";
	bool on = true;
	bool off;
	Item best;
	int[] ids;
	Row[] rows;
}
";

    [Fact]
    public void CompiledLuaGivesDefaultsSendsAndReadsBackThroughTheServer()
    {
        string prot = TestEnv.NewDir();
        File.WriteAllText(Path.Combine(prot, "common.prot"), Common);
        File.WriteAllText(Path.Combine(prot, "game.prot"), Game);
        List<string> files = ProtocolGen.Compile(prot, TestEnv.NewDir());
        LuaState lua = NetworkTests.StartMain();
        foreach (string f in files) lua.DoFile(f);
        var server = new GameServer(0);
        server.Start();
        try
        {
            // Sent values go past smaller types: -70000 is beyond 16 bits, 250 is above a signed
            // byte, and -6000000000 is beyond 32 bits. They also include a non-ASCII string, an
            // empty name and a default Row inside the array. dump skips functions and sorts keys,
            // so field order does not matter.
            lua.DoString(@"function dump(v)
  if type(v) ~= 'table' then return tostring(v) end
  local out = {}
  for k, x in pairs(v) do if type(x) ~= 'function' then out[#out + 1] = tostring(k) .. '=' .. dump(x) end end
  table.sort(out)
  return '{' .. table.concat(out, ',') .. '}'
end
defaults = dump(protocol.Login()) .. ' ' .. dump(protocol.Row())
sent = protocol.Login()
sent.hp, sent.lv, sent.gold, sent.rate, sent.ratio, sent.who = -70000, 250, -6000000000, 2.5, -0.125, 'héros'
sent.best.id, sent.best.name = 9, ''
sent.on, sent.off = false, true
sent.ids = {1, -2, 3}
sent.rows = {{cells = {4, -5}, item = {id = 1, name = 'a'}}, protocol.Row()}
function luaMain:onConnectServer() sent:send() end
function ProtocolManager.recieve(b) got = protocol.Login() got:read(b) got = dump(got) end");
            // An unset bool is false, arrays start empty, id holds the message number, and nested
            // structs take their own defaults.
            Assert.Equal("{best={id=7,name=sword},gold=5000000000,hp=-1,id=1001,ids={},lv=3,off=false,on=true,rate=1.5,ratio=0.25,rows={},who=hero}"
                + " {cells={},item={id=7,name=sword}}", lua["defaults"]);
            // The generated reflections table maps the message number back to its name.
            Assert.Equal("Login", lua["protocol.reflections.1001"]);
            NetworkTests.Connect(lua, server.Port);
            Assert.True(Host.RunUntil(() => lua["got"] != null, 5));
            string want = "{best={id=9,name=},gold=-6000000000,hp=-70000,id=1001,ids={1=1,2=-2,3=3},lv=250,off=true,on=false,rate=2.5,ratio=-0.125,"
                + "rows={1={cells={1=4,2=-5},item={id=1,name=a}},2={cells={},item={id=7,name=sword}}},who=héros}";
            lua.DoString("sent = dump(sent)");
            Assert.Equal(want, lua["sent"]);
            // Sent and decoded records match field by field, and the server counted exactly one
            // frame.
            Assert.Equal(want, lua["got"]);
            Assert.Equal(1, server.FramesReceived);
        }
        finally { CNetworkManager.Inst.CloseConnect(); server.Stop(); }
    }

    [Fact]
    public void UndefinedStructFailsNamingFileRowAndColumn()
    {
        string prot = TestEnv.NewDir();
        File.WriteAllText(Path.Combine(prot, "bad.prot"), "message request Bad 2 {\n\tint a;\n\tMissing m;\n}\n");
        var e = Assert.Throws<Exception>(() => ProtocolGen.Compile(prot, TestEnv.NewDir()));
        Assert.StartsWith("bad.prot =>(3,11)", e.Message);
        Assert.Contains("Missing", e.Message);
    }

    [Fact]
    public void TokenizerWordsWithRowsAndColumns()
    {
        string src = "name_1 \"a b\" -12 +5 3.5 >= /= * (;\n// line\n/* block\n*/ x\n";
        List<SyntaxParser.Word> words = new SyntaxParser().parse(src, true);
        // A leading minus stays part of the number while a plus is dropped, the string loses its
        // quotes, and comments yield no words.
        Assert.Equal(new[] { "name_1", "a b", "-12", "5", "3.5", ">=", "/=", "*", "(", ";", "x" }, words.Select(w => w.value));
        Assert.Equal(new[] { W.Name, W.String, W.Number, W.Number, W.Number, W.Operator, W.Operator, W.Operator },
            words.Take(8).Select(w => w.type));
        // x, after the block comment, is still a name, at row 4.
        Assert.Equal(W.Name, words[10].type);
        // A word's position is where the tokenizer stands when it ends it.
        Assert.Equal("1:7 1:12 1:17 1:20 1:24 1:27 1:30 1:32 1:33 1:34 4:5", string.Join(" ", words.Select(w => w.row + ":" + w.col)));
        // A sign without digits is an operator; the last word ends with the text; an open string does not reach the next parse.
        var sp = new SyntaxParser();
        Assert.Equal(new[] { "a:Name", "-:Operator", "b:Name", "x:Name", "-=:Operator", "1:Number" },
            sp.parse("a - b x -= 1").Select(w => w.value + ":" + w.type));
        Assert.Empty(sp.parse("\"open"));
        Assert.Equal(new[] { "y" }, sp.parse("y").Select(w => w.value));
    }
}
