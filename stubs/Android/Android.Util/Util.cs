// Stand-in for Android.Util (Mono.Android): display metrics of the stand-in screen, dimension
// conversion and the log (written to the console's error stream).
using System;

namespace Android.Util
{
    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 1;
        public float ScaledDensity { get; set; } = 1;
        public DisplayMetricsDensity DensityDpi { get; set; } = DisplayMetricsDensity.Medium;
        public int WidthPixels { get; set; } = 1280;
        public int HeightPixels { get; set; } = 800;
        public float Xdpi { get; set; } = 160;
        public float Ydpi { get; set; } = 160;
        internal void CopyFrom(DisplayMetrics m)
        {
            Density = m.Density; ScaledDensity = m.ScaledDensity; DensityDpi = m.DensityDpi;
            WidthPixels = m.WidthPixels; HeightPixels = m.HeightPixels; Xdpi = m.Xdpi; Ydpi = m.Ydpi;
        }
    }

    public enum DisplayMetricsDensity { Low = 120, Medium = 160, Tv = 213, High = 240, Xhigh = 320, Xxhigh = 480, Xxxhigh = 640 }

    public class TypedValue : Java.Lang.Object
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => unit switch
        {
            ComplexUnitType.Dip => value * metrics.Density,
            ComplexUnitType.Sp => value * metrics.ScaledDensity,
            ComplexUnitType.Pt => value * metrics.Xdpi / 72,
            ComplexUnitType.In => value * metrics.Xdpi,
            ComplexUnitType.Mm => value * metrics.Xdpi / 25.4f,
            _ => value,
        };
    }

    public static class Log
    {
        public static bool Enabled { get; set; }
        static int Write(string level, string tag, string msg)
        {
            if (Enabled) Console.Error.WriteLine($"{level}/{tag}: {msg}");
            return 0;
        }
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);
        public static int Verbose(string tag, string msg) => Write("V", tag, msg);
        public static int Debug(string tag, string format, params object[] args) => Write("D", tag, string.Format(format, args));
        public static int Error(string tag, string format, params object[] args) => Write("E", tag, string.Format(format, args));
    }
}
