/// <summary>
/// Constants shared by the C# side, such as the platform codes that CGameUtil.GetPlatform returns.
/// </summary>
public class CGameConst
{
    public class RuntimePlatform
    {
        /// <summary>
        /// A Windows build, which keeps its pictures beside the player's data folder.
        /// </summary>
        public const int Windows = 2;
    }
}
