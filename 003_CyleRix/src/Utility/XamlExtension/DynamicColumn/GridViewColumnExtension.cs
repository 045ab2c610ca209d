/*
 * Empty internal class whose only member is a do-nothing parameterless constructor.
 */
namespace CyleRix.Utility.XamlExtension.DynamicColumn
{
    internal class GridViewColumnExtension
    {
        public GridViewColumnExtension()
        {

        }
    }
}
