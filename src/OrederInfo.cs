using LitJson;

/// <summary>
/// An order handed to the channel SDK's payment as JSON.
/// </summary>
public class OrederInfo
{
    public string cpOrderId;
    public string productId;
    public string roleLevel;
    public string customize;

    public string getStr()
    {
        return JsonMapper.ToJson(this);
    }
}
