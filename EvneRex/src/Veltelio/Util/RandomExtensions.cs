/*
 * Draws a random int spread evenly around a base value by a given percentage.
 */
using System;

namespace Veltelio.Util
{
    public static class RandomExtensions
    {
        public static int NextPercent(this Random random, int baseValue, uint percentVariance)
        {
            if (percentVariance > 100)
            {
                throw new ArgumentException($"Variance must be 0<=percentVariance<=100 ({percentVariance})");
            }

            if (percentVariance == 0)
            {
                return baseValue;
            }

            var variance = (baseValue * percentVariance) / 100;
            var min = baseValue - variance;
            // Next's upper bound is exclusive, so base 1000 at 20 percent gives min 800 and
            // results from 800 to 1199, never 1200.
            var i = random.Next((int)variance * 2);
            return (int)(min + i);
        }
    }

}
