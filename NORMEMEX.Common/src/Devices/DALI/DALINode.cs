/*
 * Data for one DALI node; ShortAddress starts at -1 and GroupIDs starts empty.
 */
namespace NORMEMEX.Common.Devices.DALI;

public class DALINode
{
    public int ShortAddress { get; set; } = -1;
    public List<int> GroupIDs { get; set; } = new();
    public DaliDevType DevType { get; set; }
    public string DeviceName { get; set; } = string.Empty;
}
