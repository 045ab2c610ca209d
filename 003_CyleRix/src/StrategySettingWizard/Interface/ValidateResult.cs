/*
 * A result is valid exactly when its error list is empty; AllPassValidator always returns a fresh,
 * error-free result.
 */
using System.Collections.Generic;
using System.Linq;

namespace CyleRix.StrategySettingWizard.Interface
{
    public class ValidateResult
    {
        public bool IsValid { get { return !Errors.Any(); } }
        public List<string> Errors { get; } = new List<string>();
    }

    public class AllPassValidator : IValidator
    {
        ValidateResult IValidator.Validate()
        {
            return new ValidateResult();
        }
    }
}
