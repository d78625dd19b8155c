using System;
using System.Collections.Generic;
using System.IO;
using Protocol;

/// <summary>
/// Compiles every .prot file of a folder to a .lua file of the same name in the output folder.
/// Usage: ProtocolGen &lt;prot folder&gt; &lt;output folder&gt;
/// </summary>
public static class ProtocolGen
{
    public static int Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.Error.WriteLine("usage: ProtocolGen <prot folder> <output folder>");
            return 2;
        }
        foreach (string lua in Compile(args[0], args[1]))
            Console.WriteLine(lua);
        return 0;
    }

    public static List<string> Compile(string protDir, string outDir)
    {
        string path = Path.GetFullPath(protDir) + Path.DirectorySeparatorChar;
        Directory.CreateDirectory(outDir);
        List<string> written = new List<string>();
        foreach (string file in Directory.GetFiles(path, "*.prot"))
        {
            ProtocolParser parser = new ProtocolParser();
            parser.parse(new List<string>(), path, Path.GetFileName(file));
            string lua = Path.Combine(outDir, Path.GetFileNameWithoutExtension(file) + ".lua");
            File.WriteAllText(lua, parser.toLua());
            written.Add(lua);
        }
        return written;
    }
}
