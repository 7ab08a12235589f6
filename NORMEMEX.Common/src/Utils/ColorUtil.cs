/*
 * Holds hex color strings and converts between color temperature and mirek (one million divided by
 * the temperature), clamping each result.
 */
namespace NORMEMEX.Common.Utils
{
    public class ColorUtil
    {
        public static readonly string ERROR_COLOR_HEX = "#E84026";
        public static readonly string WARNING_COLOR_HEX = "#ED6F21";
        public static readonly string SUCCESS_BG_COLOR_HEX = "#64BB5C";
        public static readonly string PRIMARY_BG_COLOR_HEX = "#0A59F7";

        public static int ColorTemperatureToMirek(int colorTempValue)
        {
            // The result stays within 151..666: 4000 gives 250 and 6500 gives 154; 0 divides to
            // infinity and gives 666.
            double mirek = Math.Round((double)1000000 / colorTempValue);

            int value = 0;
            if (mirek <= 150) 
            {
                value = 151;
            }
            else if (mirek >= 667) 
            {
                value = 666;
            }
            else {
                value = (int)mirek;
            }
            return value;
        }

        public static int MirekToColorTemperature(int mirekValue)
        {
            // The result stays within 1500..6666: 250 gives 4000, and 0 gives 6666.
            double colorTemp = Math.Round((double)1000000 / mirekValue);
            int value = 0;
            if (colorTemp >= 6666)
            {
                value = 6666;
            }
            else if (colorTemp <= 1500)
            {
                value = 1500;
            }
            else
            {
                value = (int)colorTemp;
            }

            return value;
        }

    }
}
