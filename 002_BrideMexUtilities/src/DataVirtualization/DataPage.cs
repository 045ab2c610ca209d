/*
 * Keeps one page of a virtualized list as placeholder wrappers that are created empty up front and
 * filled in place later, so bound views keep the same objects. IsInUse reports whether any wrapper
 * still has a listener.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrideMex.Utilities.DataVirtualization
{
    public class DataPage<T> where T : class
    {
        public DataPage(int firstIndex, int pageLength)
        {
            this.Items = new List<DataWrapper<T>>(pageLength);
            for (int i = 0; i < pageLength; i++)
            {
                this.Items.Add(new DataWrapper<T>());
            }
            this.TouchTime = DateTime.Now;
        }

        public IList<DataWrapper<T>> Items
        {
            get; set;
        }

        public DateTime TouchTime
        {
            get; set;
        }

        public bool IsInUse
        {
            get
            {
                return this.Items.Any(wrapper => wrapper.IsInUse);
            }
        }

        public void Populate(IList<T> newItems)
        {
            if (newItems == null)
                return;

            // Example: a page of three wrappers given two items fills wrappers 0 and 1 and
            // disables wrapper 2. Given five items, it fills all three and appends two more. A
            // null batch leaves the page unchanged.
            int index = 0;
            for (; index < newItems.Count; index++)
            {
                if (index < this.Items.Count)
                {
                    this.Items[index].Data = newItems[index];
                    this.Items[index].IsEnable = true;
                }
                else
                {
                    break;
                }
            }

            for (; index < newItems.Count; index++)
            {
                this.Items.Add(new DataWrapper<T> { Data = newItems[index] });
            }

            for (; index < this.Items.Count; index++)
            {
                this.Items[index].IsEnable = false;
            }
        }
    }
}
