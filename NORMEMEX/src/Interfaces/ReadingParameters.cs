using NORMEMEX.Common.Products;
using NORMEMEX.Common.Reader;

namespace NORMEMEX.Interfaces;

/// <summary>
/// What a function unit needs to read its values from the tag (IFunction.Reading).
/// </summary>
public class ReadingParameters
{
    /// <summary>
    /// The tag on the reader; IntPtr.Zero in local mode.
    /// </summary>
    public nint Tag { get; set; }

    public ReaderModule Reader { get; set; }

    public MemoryLayoutMapping Mapping { get; set; }

    public ProductFeatures ProductFeatures { get; set; }
}
