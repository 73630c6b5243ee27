/*
 * Static helpers for degree-to-radian conversion and clamping. Rad reduces modulo 360 first, so
 * 370 gives 10 degrees, about 0.1745 rad; negative angles keep their sign.
 */
using System;

using LazyWaveStreams;


namespace NBSCLib
{
    public class Util
    {
        
        public static double Rad(double deg)
        {
            return Math.PI * (deg % 360) / 180.0; 
        }

        public static double Limit(double min, double max, double val)
        {
            if (val < min)
                return min;
            if (val > max)
                return max;
            return val;
        }

        public static int LimitI(int min, int max, int val)
        {
            if (val < min)
                return min;
            if (val > max)
                return max;
            return val;
        }


    }



}
