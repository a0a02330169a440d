/*
 * Turns the angle between two points into one of ten direction codes. GetAngleBetween gives
 * degrees, GetDirection(double) sorts them into 30-degree sectors, and the Point overload chains
 * the two.
 */
using System;
using Xamarin.Forms;

namespace TransportMap.Model
{
    public class Direction
    {
        public const string NNE = "NNE";
        public const string NNW = "NNW";
        public const string NE = "NE";
        public const string EE = "EE";
        public const string SE = "SE";
        public const string SSE = "SSE";
        public const string SSW = "SSW";
        public const string SW = "SW";
        public const string WW = "WW";
        public const string NW = "NW";

        public static double GetAngleBetween(Point origin, Point target)
        {
            // Atan2 of the y and x differences, converted from radians to degrees in the range
            // -180 to 180. 0 points along +x, and positive angles turn toward +y.
            return Math.Atan2(target.Y - origin.Y, target.X - origin.X) * 180 / Math.PI;
        }

        public static string GetDirection(Point origin, Point target)
        {
            return GetDirection(GetAngleBetween(origin, target));
        }

        /// <summary>
        /// Branches are tested in order, so a boundary angle takes the first sector that includes
        /// it: 30 gives EE, 60 gives NE and 90 gives NNE. For example, 100 gives NNW, -100 gives
        /// SSW, and 170 or -170 gives WW. EE is the fallback for any value no branch takes, such as
        /// NaN.
        /// </summary>
        public static string GetDirection(double angle)
        {
            var direction = EE;

            if (angle <= 30 && angle >= -30)
            {
                direction = EE;
            }
            else if (angle <= 60 && angle >= 30)
            {
                direction = NE;
            }
            else if (angle <= 90 && angle >= 60)
            {
                direction = NNE;
            }
            else if (angle <= 120 && angle >= 90)
            {
                direction = NNW;
            }
            else if (angle <= 150 && angle >= 120)
            {
                direction = NW;
            }
            else if (angle <= -150 || angle >= 150)
            {
                direction = WW;
            }
            else if (angle <= -120 && angle >= -150)
            {
                direction = SW;
            }
            else if (angle <= -90 && angle >= -120)
            {
                direction = SSW;
            }
            else if (angle <= -60 && angle >= -90)
            {
                direction = SSE;
            }
            else if (angle <= -30 && angle >= -60)
            {
                direction = SE;
            }

            return direction;
        }
    }
}
