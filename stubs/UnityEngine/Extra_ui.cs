// Stand-in for Unity's Camera (UnityEngine): only the type, as Canvas.worldCamera needs it. Drop in favour of a fuller Camera if another part writes one.
namespace UnityEngine
{
    public class Camera : Behaviour { }
}
