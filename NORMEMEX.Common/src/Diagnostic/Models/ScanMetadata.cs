using System.Collections.Generic;
namespace NORMEMEX.Common.Diagnostic.Models;

/// <summary>
/// AddressChecker both reads ResponseValuesPerAddress and appends to CollisionAddresses, so a
/// second run on the same metadata adds duplicate entries.
/// </summary>
public class ScanMetadata
{
    /// <summary>
    /// Number of response frames received per short address.
    /// </summary>
    public Dictionary<int, int> ResponseCountPerAddress { get; set; } = new();

    /// <summary>
    /// Short addresses with collision.
    /// </summary>
    public List<int> CollisionAddresses { get; set; } = new();

    /// <summary>
    /// All response values received per short address. Useful for detecting address collisions
    /// where multiple <see cref="DaliDeviceSnapshot"/> devices share the same short address.
    /// </summary>
    public Dictionary<int, List<byte>> ResponseValuesPerAddress { get; set; } = new();
}
