using System.Collections.Generic;

namespace BrideMex.Utilities.DataVirtualization
{
    /// <summary>
    /// A source that serves its items a page at a time: how many there are, and a range of them.
    /// </summary>
    public interface IPagedSourceProvider<T>
    {
        int FetchCount();

        IList<T> FetchRange(int startIndex, int count);
    }
}
