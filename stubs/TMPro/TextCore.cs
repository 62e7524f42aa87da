// Stand-in for Unity's UnityEngine.TextCore: a font's face metrics (TMP_FontAsset.faceInfo); src only names the namespace.
namespace UnityEngine.TextCore
{
    public struct FaceInfo
    {
    }
}
