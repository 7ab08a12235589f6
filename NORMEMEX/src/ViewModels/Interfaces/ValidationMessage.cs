/*
 * Carries a validation outcome: a pass or fail flag plus a list of message strings.
 */
using System.Collections.Generic;

namespace NORMEMEX.ViewModels.Interfaces
{
    public class ValidationMessage
    {
        public List<string> Messages { get; set; }
        /// <summary>
        /// Признак успешной валидации
        /// </summary>
        public bool IsValid { get; set; }
    }
}
