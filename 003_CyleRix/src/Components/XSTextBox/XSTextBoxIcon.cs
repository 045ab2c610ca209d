/*
 * Names four text box icons with fixed values 0 through 3.
 */
namespace CyleRix.Components.XSTextBox
{
    public enum XSTextBoxIcon
    {
        Search = 0,
        Cancel = 1,
        Plus = 2,
        Minus = 3
    }
}
