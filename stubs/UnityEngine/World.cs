// Stand-in for the Unity engine: the camera, physics and cursor. The game's scene has no 3D
// colliders, so a ray hits nothing.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                    if (go.activeInHierarchy && go.GetComponent<Camera>() != null)
                        return go.GetComponent<Camera>();
                return null;
            }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            // Gives an empty ray, unlike Unity, which casts from the camera.
            return new Ray();
        }
    }

    public struct Ray
    {
    }

    public class Collider : Component
    {
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Transform transform { get; set; }
    }

    public static class Physics
    {
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
        {
            return new RaycastHit[0];
        }
    }

    public enum CursorMode
    {
        Auto = 0,
    }

    public static class Cursor
    {
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }
    }
}
