/// <summary>
/// Registers the delegate types that bound members hand to Lua; no bound member takes a delegate,
/// so there is nothing to register.
/// </summary>
public class DelegateFactory
{
    public static void Init()
    {
    }
}
