/*
 * Converts between BlindsModusType and integer codes: Open is 0, Close is 1, and any other case
 * falls back to Unknown or -1. GetRawValue exposes the current type's code through IModusType.
 */
using System;

namespace Veltelio
{
    public class BlindsModus : IModusType
    {
        public BlindsModus(BlindsModusType type)
        {
            BlindsModusType = type;
        }
        public BlindsModusType BlindsModusType { get; set; }
        public int GetRawValue()
        {
            return GetRawValueFromBlindsModusType(BlindsModusType);
        }

        internal static BlindsModusType GetBlindsModusTypeFromRawValue(Double rawValue)
        {
            // The double is truncated toward zero, so 1.7 gives Close and 0.9 gives Open, while 2
            // or -1 gives Unknown.
            switch ((int)rawValue)
            {
                case 0:
                    return BlindsModusType.Open;
                case 1:
                    return BlindsModusType.Close;
                default:
                    return BlindsModusType.Unknown;
            }
        }

        internal static int GetRawValueFromBlindsModusType(BlindsModusType type)
        {
            switch (type)
            {
                case BlindsModusType.Open:
                    return 0;
                case BlindsModusType.Close:
                    return 1;
                default:
                    return -1;
            }
        }

    }
}
