using System;

namespace GameEngine.DesktopGL.Utils
{
    /// <summary>
    /// Sine easing curves: t is the elapsed time, begin the start value, change the distance to
    /// travel and duration the total time.
    /// </summary>
    public static class Easing
    {
        public static float InSine(float t, float begin, float change, float duration)
        {
            return -change * (float)Math.Cos(t / duration * (Math.PI / 2)) + change + begin;
        }

        public static float OutSine(float t, float begin, float change, float duration)
        {
            return change * (float)Math.Sin(t / duration * (Math.PI / 2)) + begin;
        }

        public static float InOutSine(float t, float begin, float change, float duration)
        {
            return -change / 2 * ((float)Math.Cos(Math.PI * t / duration) - 1) + begin;
        }
    }
}
