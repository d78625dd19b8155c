/// <summary>
/// Why SocketClient dropped its connection: an error while connected, or a failed or lost connection.
/// </summary>
public enum DisType
{
    Exception,
    Disconnect,
}
