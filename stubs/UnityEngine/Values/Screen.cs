// Stand-in for Unity's UnityEngine.Screen, Resolution and QualitySettings: a fixed 1920x1080 display.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080 };
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
