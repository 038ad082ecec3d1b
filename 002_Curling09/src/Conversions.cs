/*
 * Converts meters to world units and formats integers, caching the strings for 0 through 100 so
 * repeated calls return the same instances.
 */
using System;

namespace Curling09
{
    public static class Conversions
    {
        private const float METERS_PER_UNIT = 0.0597f;
        private const int MAX_INT_VALUE = 100;
        private static String[] intValues;

        public static float MetersToUnits(float meters)
        {
            // At 0.0597 meters per unit, 1.8288 meters becomes about 30.63 units.
            return meters / METERS_PER_UNIT;
        }

        public static String ToString(int value)
        {
            if (value >= 0 && value <= MAX_INT_VALUE)
            {
                return intValues[value];
            }
            else
            {
                // Negative values and values above 100 are formatted anew on each call.
                return value.ToString();
            }
        }

        static Conversions()
        {
            intValues = new String[MAX_INT_VALUE + 1];

            for (int i = 0; i <= MAX_INT_VALUE; ++i)
            {
                intValues[i] = i.ToString();
            }
        }
    }
}
