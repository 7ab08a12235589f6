/*
 * Checks a set of 0-10 V dimming settings against fixed ranges and cross-field rules, and returns
 * only the first failure, as a message that starts with LabelPrefix. Callers fill a
 * Dim010VSettingValidationInput, call Validate, then read IsValid and ErrorMessage from the
 * returned Dim010VValidationResult. DimToZero picks the rule set: when true it also requires and
 * checks LampOnVol and LampOffVol and uses the wider MinDimVol range, and when false it skips the
 * lamp checks and uses the narrower range. The checks run in a fixed order: presence first, then
 * each field's range, then the ordering between fields.
 */
namespace NORMEMEX.Common.Config;

/// <summary>
/// 0-10 V detailed setting inputs, producer-neutral.
/// Each field is nullable to express "this key was not provided for this purpose" (e.g. off-board or device skips a key).
/// </summary>
public sealed class Dim010VSettingValidationInput
{
    // Prefix prepended to every error message to identify the offending purpose.
    public string LabelPrefix { get; init; } = "nfc_data_addr_func_dim_setting_010v";

    // Nullable inputs: null means the key is not part of this validation (e.g. off-board DimmingCurve) or missing (DIM/nMTP cases).
    public int? DimmingCurve { get; init; }

    /// <summary>
    /// MaxDimVol, MinDimVol and MinOutput are required whatever DimToZero is, so a null in any of
    /// them gives a "required" failure.
    /// </summary>
    public double? MaxDimVol { get; init; }

    public double? MinDimVol { get; init; }

    public double? MinOutput { get; init; }

    /// <summary>
    /// LampOnVol and LampOffVol are required and checked only when DimToZero is true, and are
    /// ignored otherwise.
    /// </summary>
    public double? LampOnVol { get; init; }

    public double? LampOffVol { get; init; }

    // true = on-board / CUT 1.1 full checks; false = off-board CUT 2.0 subset (no lamp on/off checks).
    public bool DimToZero { get; init; } = true;
}

public sealed class Dim010VValidationResult
{
    /// <summary>
    /// Defaults to success with an empty message, so Ok() needs no setters.
    /// </summary>
    public bool IsValid { get; init; } = true;

    public string ErrorMessage { get; init; } = string.Empty;

    public static Dim010VValidationResult Ok() => new Dim010VValidationResult();

    public static Dim010VValidationResult Fail(string message) => new Dim010VValidationResult { IsValid = false, ErrorMessage = message };
}

public static class Dim010VSettingValidator
{
    public static Dim010VValidationResult Validate(Dim010VSettingValidationInput input)
    {
        var p = input.LabelPrefix;

        // DimmingCurve is the only optional field: when it is null its check is skipped, and
        // otherwise it must be 0 or 1, so 2 or -1 fails.
        var dimApplicable = input.DimmingCurve.HasValue;

        if (dimApplicable && (input.DimmingCurve!.Value < 0 || input.DimmingCurve!.Value > 1))
        {
            return Dim010VValidationResult.Fail($"{p}: dimming_curve is {input.DimmingCurve!.Value}; allowed 0 (log) or 1 (linear).");
        }
        // Every presence check runs before any range check, so the .Value reads below always find
        // a value.
        if (!input.MaxDimVol.HasValue)
        {
            return Dim010VValidationResult.Fail(p + ": MaxDimVol is required.");
        }
        if (!input.MinDimVol.HasValue)
        {
            return Dim010VValidationResult.Fail(p + ": MinDimVol is required.");
        }
        if (!input.MinOutput.HasValue)
        {
            return Dim010VValidationResult.Fail(p + ": MinOutput is required.");
        }
        if (input.DimToZero)
        {
            if (!input.LampOnVol.HasValue)
            {
                return Dim010VValidationResult.Fail(p + ": LampOnVol is required.");
            }
            if (!input.LampOffVol.HasValue)
            {
                return Dim010VValidationResult.Fail(p + ": LampOffVol is required.");
            }
        }

        // These reads depend on the presence checks above having already returned for nulls.
        var maxDimVol = input.MaxDimVol.Value;
        var minDimVol = input.MinDimVol.Value;
        var minOutput = input.MinOutput.Value;

        const double maxDimVolLower = 7.5;
        const double maxDimVolUpper = 10.0;
        const double minOutputLower = 0.1;
        const double minOutputUpper = 10.0;

        const double minDimVolLowerV11 = 0.8;
        const double minDimVolUpperV11 = 1.7;
        const double minDimVolLowerV20 = 0.75;
        const double minDimVolUpperV20 = 1.25;

        const double lampOnVolLower = 0.8;
        const double lampOnVolUpper = 1.2;
        const double lampOffVolLower = 0.5;

        // MaxDimVol is validated independently.
        if (maxDimVol < maxDimVolLower || maxDimVol > maxDimVolUpper)
        {
            // Both bounds are inclusive: 7.5 and 10.0 pass, while 7.4 or 10.1 fail.
            return Dim010VValidationResult.Fail($"{p}: MaxDimVol is {maxDimVol} V; allowed range is [{maxDimVolLower}, {maxDimVolUpper}] V.");
        }

        // Pick thresholds based on DimToZero (CUT 1.1 vs CUT 2.0) to avoid repeated magic numbers inline.
        double minDimVolLower = input.DimToZero ? minDimVolLowerV11 : minDimVolLowerV20;
        // For example, MinDimVol 1.5 passes with DimToZero true (range [0.8, 1.7]) but fails with
        // false (range [0.75, 1.25]).
        double minDimVolUpper = input.DimToZero ? minDimVolUpperV11 : minDimVolUpperV20;

        if (minDimVol < minDimVolLower || minDimVol > minDimVolUpper)
        {
            return Dim010VValidationResult.Fail($"{p}: MinDimVol is {minDimVol} V; allowed range is [{minDimVolLower}, {minDimVolUpper}] V (DimToZero={(input.DimToZero ? 1 : 0)}).");
        }

        // MinOutput is a percentage, and its bounds 0.1 and 10.0 are inclusive.
        if (minOutput < minOutputLower || minOutput > minOutputUpper)
        {
            return Dim010VValidationResult.Fail($"{p}: MinOutput is {minOutput}%; allowed range is [{minOutputLower}, {minOutputUpper}] %.");
        }
        if (minDimVol > maxDimVol)
        {
            return Dim010VValidationResult.Fail(p + ": Min Dim Vol should be less than Max Dim Vol.");
        }

        if (input.DimToZero)
        {
            // The null-forgiving reads depend on the earlier DimToZero presence checks.
            var lampOnV = input.LampOnVol!.Value;
            var lampOffV = input.LampOffVol!.Value;
            if (lampOnV < lampOnVolLower || lampOnV > lampOnVolUpper)
            {
                return Dim010VValidationResult.Fail($"{p}: LampOnVol is {lampOnV} V; allowed range is [{lampOnVolLower}, {lampOnVolUpper}] V.");
            }
            // LampOff upper bound is the actual LampOn voltage.
            if (lampOffV < lampOffVolLower || lampOffV > lampOnV)
            {
                return Dim010VValidationResult.Fail($"{p}: LampOffVol is {lampOffV} V; allowed range is [{lampOffVolLower}, {lampOnV}] V.");
            }
            // The range check above already caps LampOffVol at LampOnVol, so this rejects only
            // equal values, such as 1.0 and 1.0.
            if (lampOnV <= lampOffV)
            {
                return Dim010VValidationResult.Fail(p + ": LampOnVol should be higger than LampOffVol");
            }
            // Equal values pass: MinDimVol 1.0 with LampOnVol 1.0 is accepted, but 0.9 with 1.0
            // fails.
            if (minDimVol < lampOnV)
            {
                return Dim010VValidationResult.Fail(p + ": MinDimVol should be higger than LampOnVol");
            }
        }

        // Reached only when every check that applies has passed.
        return Dim010VValidationResult.Ok();
    }
}
