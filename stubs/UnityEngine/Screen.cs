// Stand-in for Unity 4's Screen: 480x800 at 160 dpi.
namespace UnityEngine
{
    public sealed class Screen
    {
        static int s_Width = 480, s_Height = 800;
        static float s_Dpi = 160f;

        /// <summary>
        /// Fixed at 480 unless the host calls Set, unlike Unity, which reports the actual screen
        /// width.
        /// </summary>
        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        public static float dpi { get { return s_Dpi; } }

        internal static void Set(int width, int height, float dpi) { s_Width = width; s_Height = height; s_Dpi = dpi; }
    }
}
