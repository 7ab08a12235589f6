/*
 * Contract for reporting current product parameters as a string, plus BasicInfo.
 */
#nullable enable
using NORMEMEX.Common.Product;

namespace NORMEMEX.Interfaces;

public interface IFirmwareBurning
{
    string GetCurrentProductParams();

    BasicInfo GetBasicInfo();
}
