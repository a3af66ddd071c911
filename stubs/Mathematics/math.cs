// Stand-in for Unity.Mathematics: the math functions the game calls.
#pragma warning disable CS8981 // the library names its class in lower case
namespace Unity.Mathematics
{
    public static partial class math
    {
        // x limited to [a, b].
        public static float clamp(float x, float a, float b) => max(a, min(b, x));

        public static double min(double x, double y) => x < y ? x : y;

        private static float min(float x, float y) => x < y ? x : y;
        private static float max(float x, float y) => x > y ? x : y;
    }
}
