/*
 * Checks how NFCUtils.getNFCTagManufactureType maps one 14-character and two 16-character UID hex
 * strings to a maker, with UNKNOWN as the fallback.
 */
using NORMEMEX.Common.Utils;
using Xunit;

public class NfcTagTests
{
    [Fact]
    public void An_nxp_14443_uid_is_an_ntag_and_iso15693_ids_keep_their_maker()
    {
        Assert.Equal(NFCManufactureType.NTAG, NFCUtils.getNFCTagManufactureType("04A1B2C3D4E5F6"));
        Assert.Equal(NFCManufactureType.STM, NFCUtils.getNFCTagManufactureType("e0022400ab12cd34"));
        Assert.Equal(NFCManufactureType.UNKNOWN, NFCUtils.getNFCTagManufactureType("E004010012345678"));
    }
}
