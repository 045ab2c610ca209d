/*
 * Records which argument positions a plot call uses for its title and named options. -1 means the
 * option was not given. Also holds the cap on positional arguments.
 */
#nullable disable warnings

namespace XQScriptParser.Node
{
    public class ArgIndex
    {
        public int Title { get; set; }
        public int CheckBox { get; set; }
        public int Axis { get; set; }
        public int ScaleLabel { get; set; }
        public int ScaleDecimal { get; set; }
        public int Shift { get; set; }

        public int MaxPositionalCount = 3;

        public ArgIndex()
        {
            Title = -1;
            CheckBox = -1;
            Axis = -1;
            ScaleLabel = -1;
            ScaleDecimal = -1;
            Shift = -1;
        }
    }
}
