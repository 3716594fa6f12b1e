// Stand-in for URP 2D's UnityEngine.Experimental.Rendering.Universal.PixelPerfectCamera: holds the reference
// resolution that the game reads and sets; nothing is rendered.
namespace UnityEngine.Experimental.Rendering.Universal
{
    public class PixelPerfectCamera : MonoBehaviour
    {
        [SerializeField] private int m_RefResolutionX = 320;
        [SerializeField] private int m_RefResolutionY = 180;

        public int refResolutionX { get => m_RefResolutionX; set => m_RefResolutionX = value; }
        public int refResolutionY { get => m_RefResolutionY; set => m_RefResolutionY = value; }
    }
}
