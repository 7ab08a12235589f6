/*
 * Groups three public integer fields, minimum and maximum current and maximum voltage, with no
 * checks.
 */
namespace NORMEMEX.ViewModels.Controls.Models
{
    public class DriverBasicProperty
    {
        public int MinCurrent;
        public int MaxCurrent;
        public int MaxVoltage;
    }
}
