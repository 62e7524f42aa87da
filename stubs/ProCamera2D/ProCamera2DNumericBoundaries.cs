// Stand-in for ProCamera2D's numeric boundaries (Com.LuisPedroFonseca.ProCamera2D): world x limits that the edges of the camera view may not cross.
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    /// <summary>Sits on the ProCamera2D object; the camera asks it to clamp its position after following its targets.</summary>
    public class ProCamera2DNumericBoundaries : MonoBehaviour
    {
        public bool UseLeftBoundary, UseRightBoundary;
        public float LeftBoundary, RightBoundary;

        /// <summary>The trigger whose boundaries are in force, if any.</summary>
        internal ProCamera2DTriggerBoundaries AppliedBy;

        /// <summary>Moves the camera so that its view stays inside the boundaries; centred between them when the view is wider.</summary>
        internal Vector3 Clamp(ProCamera2D camera, Vector3 position)
        {
            float half = camera.ScreenSizeInWorldCoordinates.x * 0.5f;
            bool left = false, right = false;
            if (UseLeftBoundary && position.x - half < LeftBoundary) { position.x = LeftBoundary + half; left = true; }
            if (UseRightBoundary && position.x + half > RightBoundary) { position.x = RightBoundary - half; right = true; }
            if (left && right) position.x = (LeftBoundary + RightBoundary) * 0.5f;
            camera.IsCameraPositionLeftBounded = left;
            camera.IsCameraPositionRightBounded = right;
            return position;
        }
    }
}
