// Stand-in for Unity's UnityEngine.TextCore: the namespace only (src imports it).
namespace UnityEngine.TextCore
{
    public struct FaceInfo
    {
    }
}
