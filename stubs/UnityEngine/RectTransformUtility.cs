// Stand-in for UnityEngine.RectTransformUtility (the Unity engine is not rebuilt here): the screen
// point of a UI position through a camera, or straight screen space when the camera is null (a
// screen-space-overlay canvas).
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }

    }
}
