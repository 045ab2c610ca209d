/*
 * IndexedItem counts as equal to the raw value it wraps, and Index is ignored.
 */
namespace CyleRix.Utility
{
    public class IndexedItem
    {
        public int Index { get; set; }
        public object Value { get; set; }

        public override bool Equals(object obj)
        {
            return this.Value.Equals(obj);
        }
    }
}
