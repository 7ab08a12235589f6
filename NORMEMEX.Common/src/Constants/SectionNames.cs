/*
 * Holds three section-name strings: two channel labels and a lower-case default.
 */
#nullable enable

namespace NORMEMEX.Common.Constants
{
  public class SectionNames
  {
    public static readonly string SECTION_CHANNEL_02 = "Channel 02";
    public static readonly string SECTION_CHANNEL_01 = "Channel 01";
    public static readonly string SECTION_DEFAULT = "default";
  }
}
