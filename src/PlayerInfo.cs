using System;
using LitJson;

/// <summary>
/// The player's role, handed to the channel SDK as JSON, or as a query string for the
/// customer-service page.
/// </summary>
public class PlayerInfo
{
    public string roleId;
    public string roleName;
    public string roleLevel;
    public string serverCode;
    public string serverName;
    public string vipLevel;

    public string getStr()
    {
        return JsonMapper.ToJson(this);
    }

    public string csStr()
    {
        return "roleId=" + Escape(roleId) + "&roleName=" + Escape(roleName) + "&roleLevel=" + Escape(roleLevel)
            + "&serverCode=" + Escape(serverCode) + "&serverName=" + Escape(serverName) + "&vipLevel=" + Escape(vipLevel);
    }

    static string Escape(string value)
    {
        return Uri.EscapeDataString(value ?? string.Empty);
    }
}
