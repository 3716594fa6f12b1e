// Stand-in for Unity's UnityEngine.Random: Range (int: max exclusive; float: both ends inclusive) and value,
// drawn from one System.Random. The host's Player.Reset starts it again from a fixed seed, so that a test's run
// repeats.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        internal static void Reseed() => rng = new System.Random(0);

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            return minInclusive < maxExclusive ? rng.Next(minInclusive, maxExclusive) : rng.Next(maxExclusive + 1, minInclusive + 1);
        }

        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (maxInclusive - minInclusive) * value;

        public static float value => (float)(rng.Next(0, 16777217) / 16777216.0);
    }
}
