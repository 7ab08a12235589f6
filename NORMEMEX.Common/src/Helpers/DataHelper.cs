/*
 * Holds stateless conversions: copying a stream into a byte array, encoding text as a fixed-width
 * list of hex character codes and decoding it back, and mapping between raw readings and AOC
 * values for three device subtypes with piecewise linear curves. The read and write conversions
 * are near inverses. Write applies one segment's line and then scales by 13560/maxAOC. Read scales
 * by maxAOC/13560 and then inverts that segment's line.
 */
namespace NORMEMEX.Common.Helpers;

public class DataHelper
{
    public static byte[] ReadFromStream(Stream stream)
    {
        using (var ms = new MemoryStream())
        {
            // Copies from the stream's current position to its end, so earlier bytes are not
            // included.
            stream.CopyTo(ms);
            return ms.ToArray();
        }
    }

    public static string ConvertStringToCharCodesWithFixedSize(string text, int fixedSize)
    {
        List<string> charCodes = new List<string>();
        foreach (char c in text)
        {
            // X2 sets a minimum of two digits, so characters above 0xFF give longer codes such as
            // 0x3A9.
            charCodes.Add($"0x{(int)c:X2}");
        }

        // Pads or truncates to exactly fixedSize codes: "AB" with 4 gives "0x41,0x42,0x00,0x00",
        // and "AB" with 1 gives "0x41".
        if (charCodes.Count < fixedSize)
        {
            string[] fillCodes = new string[fixedSize - charCodes.Count];
            Array.Fill(fillCodes, "0x00");
            charCodes.AddRange(fillCodes);
        }
        else if (charCodes.Count > fixedSize)
        {
            return string.Join(",", charCodes.Take(fixedSize));
        }

        return string.Join(",", charCodes);
    }

    public static string ConvertCharCodesStringWithDelimiterToString(string text, string delimiter)
    {
        // Text without the delimiter is returned unchanged, so a lone code such as "0x41" is not
        // decoded.
        if (!text.Contains(delimiter))
        {
            return text;
        }

        string[] charCodes = text.Split(delimiter);
        string result = "";

        foreach (string code in charCodes)
        {
            // Base-16 parsing accepts the 0x prefix, so each code becomes its character.
            result += Convert.ToChar(Convert.ToInt32(code, 16));
        }

        // Strips the 0x00 padding added by the fixed-size encoder, which brings the example back
        // to "AB".
        return result.Trim('\0');
    }

    /// <summary>
    /// Maps a raw reading to an AOC value. It scales by maxAOC/13560, then inverts the subtype's
    /// segment line, which is chosen by the range of the raw value. Unknown subtypes get the
    /// scaling only. Convert.ToInt32 rounds to the nearest integer, with ties going to even.
    /// </summary>
    public static int ConvertToNLM001xReadValue(int deviceSubType, int readValue, int maxAOC)
    {
        double result = readValue;

        if (deviceSubType == 1)
        {
            if (readValue < 4482)
            {
                // Example: readValue 4000 with maxAOC 700 gives 4000*700/13560 = 206.49, then
                // (206.49+18.218)/0.9176 = 244.89, which is returned as 245.
                result = result * maxAOC / 13560;
                result = (result + 18.218) / 0.9176;
            }
            else if (readValue >= 4482 && readValue < 5011)
            {
                result = result * maxAOC / 13560;
                result = (result + 91.881) / 1.1884;
            }
            else
            {
                result = result * maxAOC / 13560;
                result = (result + 10.205) / 0.9115;
            }
            return Convert.ToInt32(result);
        }
        else if (deviceSubType == 2)
        {
            // From here on the range tests use result, which still equals readValue because no
            // scaling has happened yet.
            if (result < 3729)
            {
                result = result * maxAOC / 13560;
                result = (result + 16.88) / 0.976;
            }
            else if (result >= 3729 && result < 4244)
            {
                result = result * maxAOC / 13560;
                result = (result + 87.6) / 1.52;
            }
            else if (result >= 4244 && result < 4854)
            {
                result = result * maxAOC / 13560;
                result = result + 14.8;
            }
            else if (result >= 4854 && result < 6604)
            {
                result = result * maxAOC / 13560;
                result = (result - 21.516) / 0.7701;
            }
            else if (result >= 6604 && result < 7417)
            {
                result = result * maxAOC / 13560;
                result = (result + 12.892) / 0.9231;
            }
            else if (result >= 7417 && result < 7824)
            {
                result = result * maxAOC / 13560;
                result = (result + 534.2) / 3;
            }
            else
            {
                result = result * maxAOC / 13560;
                result = (result - 3.5862) / 0.891;
            }
            return Convert.ToInt32(result);
        }
        else if (deviceSubType == 3)
        {
            if (result < 6602)
            {
                result = result * maxAOC / 13560;
                result = (result + 5.357) / 0.9394;
            }
            else if (result >= 6602 && result <= 6824)
            {
                result = result * maxAOC / 13560;
                result = (result + 155.44) / 1.644;
            }
            else
            {
                result = result * maxAOC / 13560;
                result = (result - 8.3556) / 0.8892;
            }
            return Convert.ToInt32(result);
        }

        return Convert.ToInt32(result * maxAOC / 13560);
    }

    /// <summary>
    /// Maps an AOC value to a raw value. It picks the subtype's segment by the AOC range, applies
    /// that segment's line (slope times aocValue plus or minus an offset), then scales to raw
    /// units.
    /// </summary>
    public static int ConvertToNLM001xWriteValue(int deviceSubType, int aocValue, int maxAOC)
    {
        double result = 0;

        if (deviceSubType == 1)
        {
            if (aocValue < 272)
            {
                result = 0.9176 * aocValue - 18.218;
            }
            else if (aocValue >= 272 && aocValue < 295)
            {
                result = 1.1884 * aocValue - 91.881;
            }
            else
            {
                result = 0.9115 * aocValue - 10.205;
            }
            result = result * 13560 / 700;
            return Convert.ToInt32(result);
        }
        else if (deviceSubType == 2)
        {
            if (aocValue < 250)
            {
                result = 0.976 * aocValue - 16.88;
            }
            else if (aocValue >= 250 && aocValue < 279)
            {
                result = 1.52 * aocValue - 87.6;
            }
            else if (aocValue >= 279 && aocValue < 347)
            {
                result = aocValue - 14.8;
            }
            else if (aocValue >= 347 && aocValue < 450)
            {
                result = 0.7701 * aocValue + 21.516;
            }
            else if (aocValue >= 450 && aocValue < 507)
            {
                result = 0.9231 * aocValue - 12.892;
            }
            else if (aocValue >= 507 && aocValue < 535)
            {
                result = 3 * aocValue - 534.2;
            }
            else
            {
                result = 0.891 * aocValue + 3.5862;
            }
            result = result * 13560 / maxAOC;
            return Convert.ToInt32(result);
        }
        else if (deviceSubType == 3)
        {
            if (aocValue < 350)
            {
                // Example: aocValue 300 with maxAOC 700 gives 0.9394*300-5.357 = 276.46, times
                // 13560/700 = 5355.48, which is returned as 5355. Reading 5355 back gives 300.
                result = 0.9394 * aocValue - 5.357;
            }
            else if (aocValue >= 350 && aocValue < 400)
            {
                result = 1.644 * aocValue - 155.44;
            }
            else
            {
                result = 0.8892 * aocValue + 8.3556;
            }
            result = result * 13560 / maxAOC;
            return Convert.ToInt32(result);
        }

        // Unknown subtypes leave result at 0, so this returns 0 whenever maxAOC is nonzero.
        return Convert.ToInt32(result * 13560 / maxAOC);
    }
}
