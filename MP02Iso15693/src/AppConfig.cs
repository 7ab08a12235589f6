/*
 * Holds a static flag byte that frame builders place in requests.
 */
using Microsoft.Win32;

namespace MP02Iso15693
{
    public class AppConfig
    {

        public AppConfig() { }

        public static byte TopOrFrontFlag = 0x01;

    }
}
