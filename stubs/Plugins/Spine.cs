// Stand-in for the Spine runtime's Unity types (Spine.Unity): the UI skeleton renderer and its data
// asset. Types only: the project just keeps references to them.
namespace Spine.Unity
{
    public class SkeletonDataAsset : UnityEngine.ScriptableObject { }

    public class SkeletonGraphic : UnityEngine.UI.MaskableGraphic { }
}
