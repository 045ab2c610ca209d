/*
 * Pairs a pass/fail flag with a message string.
 */
namespace BrideMex.Common.StrategyTreeView
{
    public class VerificationMessage
    {
        public bool IsPass { get; set; }

        public string Message { get; set; }
    }
}
