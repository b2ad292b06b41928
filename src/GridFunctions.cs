/*
 * Converts between grid locator strings and latitude/longitude in degrees, using character codes
 * as offsets for the letter fields and digits for the squares. The edge converters accept grids of
 * 2, 4 or 6 characters and add up the square's edge value piece by piece. The center converters
 * accept only six characters and add half a subsquare. Longitudes come out with the sign flipped,
 * so west is positive, and DetermineGridsquareFromLongAndLat expects that same convention.
 * Failures return -999 or an empty string.
 */
using System;

namespace ZalleDor
{
    class GridFunctions
    {
        /// <summary>
        /// Trace for "FN31pr": 'N' (code 78) minus 74 is 4, and times 10 gives 40. The digit 1 adds
        /// 1. 'r' (code 114) minus 97 is 17, and 17/24 adds 0.708, for a total of 41.708. A string
        /// of one character or less, or one that fails to convert, returns -999.
        /// </summary>
        public static double ConvertGridToLatitude(string grid)
        {
            try
            {
                if (grid.Length > 1)
                {
                    grid = StringFunctions.Ensure6DigitGridHasProperCase(grid);
                    char cchar = Convert.ToChar(grid.Substring(1, 1));
                    double sLat1 = 0; //10th
                    double sLat2 = 0; //one
                    double sLat3 = 0; //100th
                    sLat1 = (Convert.ToInt32(cchar) - 74) * 10;
                    if (grid.Length > 3)
                    {
                        sLat2 = Convert.ToDouble(Convert.ToInt32(grid.Substring(3, 1)));
                    }
                    if (grid.Length > 5) sLat3 = (Convert.ToInt32(Convert.ToChar(grid.Substring(5, 1))) - 97) / 24.0;
                    return sLat1 + sLat2 + sLat3;
                }
                else return -999;
            }
            catch { return -999; }
        }

        /// <summary>
        /// Same trace for "FN31pr": 'F' (code 70) minus 74 is -4, and times -20 gives 80. The digit
        /// 3 times 2 subtracts 6. 'p' (code 112) minus 97 is 15, and 15 times 2 over 24 subtracts
        /// 1.25, giving 72.75. An empty string returns -999.
        /// </summary>
        public static double ConvertGridToLongitude(string grid)
        {
            if (grid.Length > 0)
            {
                grid = StringFunctions.Ensure6DigitGridHasProperCase(grid);
                char cchar = Convert.ToChar(grid.Substring(0, 1));
                double sLong1 = 0; //one
                double sLong2 = 0; //10th
                double sLong3 = (Convert.ToInt32(cchar) - 74) * 20 * -1;
                if (grid.Length > 2)
                {
                    sLong1 = Convert.ToDouble(Convert.ToInt32(grid.Substring(2, 1)));
                    sLong1 = sLong1 * 20 / 10;
                }
                if (grid.Length > 4) sLong2 = (Convert.ToInt32(Convert.ToChar(grid.Substring(4, 1))) - 97) * 2 / 24.0;
                return sLong3 - sLong1 - sLong2;
            }
            else return -999;
        }

        public static double ConvertSixDigitGridToLatCenter(string grid)
        {
            double lat = -999;
            try
            {
                grid = StringFunctions.Ensure6DigitGridHasProperCase(grid);
                if (grid.Length != 6) return lat;
                double latpos1 = (Convert.ToChar(grid.Substring(1, 1)) - 65) * 10;
                double latpos2 = Convert.ToDouble(Convert.ToInt32(grid.Substring(3, 1)));
                // Adding 1/48, half of a 1/24 subsquare, moves the result from the square's edge
                // to its middle. For "FN31pr" this gives 130 + 1 + 0.729 - 90 = 41.729.
                double latpos3 = (Convert.ToChar(grid.Substring(5, 1)) - 97) / 24.0 + 0.020833333333333333; //adjustment for more accuracy
                latpos3 = latpos3 - 90;
                lat = latpos1 + latpos2 + latpos3;
                return lat;
            }
            catch { return lat; }
        }

        public static double ConvertSixDigitGridToLongCenter(string grid)
        {
            double lon = -999;
            try
            {
                grid = StringFunctions.Ensure6DigitGridHasProperCase(grid);
                if (grid.Length != 6) return lon;
                double longArea = (Convert.ToChar(grid.Substring(0, 1)) - 65) * 20;
                double longSquare = Convert.ToDouble(Convert.ToInt32(grid.Substring(2, 1))) * 2;
                // Here the letter offset uses 65 and subtracts 180 afterwards. The added 1/24 is
                // half of a 1/12 subsquare, so "FN31pr" gives 100 + 6 + 1.292 - 180 = -72.708,
                // which is returned negated as 72.708.
                double longSubSquare = (Convert.ToChar(grid.Substring(4, 1)) - 97) / 12.0 + 0.041666666666666666; //adjustment for more accuracy
                longSubSquare = longSubSquare - 180;
                lon = longArea + longSquare + longSubSquare;
                return lon * -1;
            }
            catch { return lon; }
        }

        public static string DetermineGridsquareFromLongAndLat(double qLong, double qLat)
        {
            try
            {
                // A whole-number coordinate is moved 0.001 lower so that it lands in the square
                // below its boundary. For example, latitude 40 becomes 39.999 and yields 'M' and 9
                // rather than 'N' and 0.
                if (qLong % 1 == 0) qLong = qLong - 0.001;
                if (qLat % 1 == 0) qLat = qLat - 0.001;
                int sLat1 = 0, sLong2 = 0, sLat3 = 0;
                double gridPart = Math.Floor(qLong / 20.0 * -1);
                int sLong = Convert.ToInt32(gridPart) + 74;
                gridPart = Math.Floor(qLat / 10.00);
                sLat1 = Convert.ToInt32(gridPart) + 74;
                // Trace for longitude 72.75 and latitude 41.7: the letters are floor(-3.64) + 74 =
                // 70 'F' and 4 + 74 = 78 'N'. The digits are (80 - 72.75) / 2 = 3.625, truncated
                // to 3, and the latitude tenths 1.7, truncated to 1, returning "FN31". Only four
                // characters are ever produced.
                gridPart = (Math.Ceiling(qLong / 20) * 20 - qLong) / 2;
                sLong2 = (int)Math.Abs(gridPart);
                double latTens = (qLat / 10.00);
                gridPart = Math.Floor(qLat / 10.00);
                sLat3 = (int)((latTens - gridPart) * 10);
                return Char.ConvertFromUtf32(sLong) + Char.ConvertFromUtf32(sLat1) + sLong2.ToString() + sLat3.ToString();
            }
            catch { return "";}
        }
    }
}
