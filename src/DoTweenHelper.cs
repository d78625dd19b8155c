/// <summary>
/// Placeholder helper for DOTween tweens; nothing uses it yet.
/// </summary>
public class DoTweenHelper
{
}
