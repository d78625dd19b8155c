// Stand-in for the UniClipboard plug-in (the device clipboard): keeps the text in memory.
public class UniClipboard
{
    static string text = string.Empty;
    public static void SetText(string str) { text = str ?? string.Empty; }
    public static string GetText() { return text; }
}
