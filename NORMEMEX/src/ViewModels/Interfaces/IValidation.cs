namespace NORMEMEX.ViewModels.Interfaces;

/// <summary>
/// 校验接口
/// </summary>
public interface IValidation
{
    /// <summary>
    /// Returns the result of the check as a ValidationMessage.
    /// </summary>
    ValidationMessage Validate();
}
