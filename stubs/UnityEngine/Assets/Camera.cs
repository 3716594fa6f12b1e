// Stand-in for Unity's Camera: an orthographic mapping between screen pixels and world units, over Screen.width/height
// or the target texture's size.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float _orthographicSize = 5f, _nearClipPlane = 0.3f;
        RenderTexture _targetTexture;

        // The first enabled camera tagged "MainCamera", else any camera.
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                // Unity's Camera.main gives null when no enabled camera is tagged MainCamera; this
                // stub falls back to any camera.
                return FindObjectOfType<Camera>();
            }
        }

        public float orthographicSize { get => _orthographicSize; set => _orthographicSize = value; }
        public float nearClipPlane { get => _nearClipPlane; set => _nearClipPlane = value; }
        public RenderTexture targetTexture { get => _targetTexture; set => _targetTexture = value; }

        float PixelW => _targetTexture != null ? _targetTexture.width : Screen.width;
        float PixelH => _targetTexture != null ? _targetTexture.height : Screen.height;
        float UnitsPerPixel => 2f * _orthographicSize / PixelH;

        /// <summary>
        /// Ignores the camera's rotation and is always orthographic, unlike Unity's, which uses
        /// both.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var p = transform.position; float u = UnitsPerPixel;
            return new Vector3(p.x + (position.x - PixelW * 0.5f) * u, p.y + (position.y - PixelH * 0.5f) * u, p.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = transform.position; float u = UnitsPerPixel;
            return new Vector3((position.x - p.x) / u + PixelW * 0.5f, (position.y - p.y) / u + PixelH * 0.5f, position.z - p.z);
        }
    }
}
