/*
 * Shared delegate and enum types for slider checks, value conversion, select-all notification and
 * access permission levels.
 */
namespace NORMEMEX.ViewModels.Common;

public delegate void CheckValueDelegate(SliderViewModel item);
/// <summary>
/// Takes a nullable int but must return a plain int, so every implementation has to map null to
/// some value.
/// </summary>
public delegate int ValueConvertor(int? value);
public enum AccessPermissionOptions
{
    EVERYONE,
    USER,
    MASTER
}
public delegate bool SelectedAllDelegate(bool isSelectedAll, int selectedItemsCount);
