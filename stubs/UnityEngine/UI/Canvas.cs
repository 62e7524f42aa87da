// Stand-in for Unity's Canvas (UnityEngine): the root of a UI hierarchy, with render mode, camera and sorting order as plain state.
namespace UnityEngine
{

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera;
        public int sortingOrder;
    }
}
