/*
 * Holds one row of field-directory text values, with one slot per DescriptionColumnIndex member,
 * and exposes them both by enum and through named properties. The static Classes collection is
 * shared by all instances, and categoryid translates between the stored semicolon-separated
 * category names and their ids in it. FieldDirectoryCollection rejects an entry whose elname
 * matches an existing one.
 */
using BrideVo.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrideVo
{
    public class FieldDirectory
    {
        protected List<string> m_Fields;
        public FieldDirectory()
        {

            // The list starts filled with nulls so every slot can be assigned by index without
            // adding; type and categoryid expect their slot to be set before being read.
            m_Fields = new List<string>(Enumerable.Repeat<string>(null, Enum.GetValues(typeof(DescriptionColumnIndex)).Length));
        }
        public static FieldCategoryCollection Classes = new FieldCategoryCollection();
        [System.Xml.Serialization.XmlIgnore]
        public string this[DescriptionColumnIndex ci]
        {
            // The slot is the member's position in Enum.GetValues, which is ordered by underlying
            // value, so it equals the numeric value only when members run 0, 1, 2 without gaps.
            get => m_Fields[Array.IndexOf(Enum.GetValues(typeof(DescriptionColumnIndex)), ci)];
            set => m_Fields[Array.IndexOf(Enum.GetValues(typeof(DescriptionColumnIndex)), ci)] = value;
        }

        /// <summary>
        /// elname, description, type and categoryid use fixed slots 0 to 3, while unit goes through
        /// the enum lookup.
        /// </summary>
        public string elname { get => m_Fields[0]; set => m_Fields[0] = value; }
        public string description { get => m_Fields[1]; set => m_Fields[1] = value; }
        public int type
        {
            get
            {
                // "Double" or "Numeric" read as 1, "String" reads as 3, and any other text reads
                // as 0; the setter stores the name of the ELType member with the given value.
                string sVar = m_Fields[2];
                if (sVar.Equals("Double", StringComparison.Ordinal)
                    || sVar.Equals("Numeric", StringComparison.Ordinal))
                {
                    return 1;
                }
                else if (sVar.Equals("String", StringComparison.Ordinal))
                {
                    return 3;
                }
                return 0;
            }
            set => m_Fields[2] = ((ELType)value).ToString();
        }

        public string categoryid
        {
            get
            {
                List<string> categoryids = new List<string>();
                // Each stored name must already be in Classes; if Classes was filled by
                // AddField("A;B"), the stored "A;B" reads as "1;2".
                foreach (string cs in m_Fields[3].Split(';'))
                {
                    categoryids.Add(Classes[cs].Id.ToString());
                }
                return string.Join(";", categoryids);
            }
            set
            {
                List<string> categorynames = new List<string>();
                // Reverses the getter: each part must parse as an integer id present in Classes,
                // and the names are kept in the same order.
                foreach (string cs in value.Split(';'))
                {
                    categorynames.Add(Classes[int.Parse(cs)].Name);
                }

                m_Fields[3] = string.Join(";", categorynames);
            }
        }
        public string unit
        {
            get => m_Fields[Array.IndexOf(Enum.GetValues(typeof(DescriptionColumnIndex)), DescriptionColumnIndex.Unit)];
            set => m_Fields[Array.IndexOf(Enum.GetValues(typeof(DescriptionColumnIndex)), DescriptionColumnIndex.Unit)] = value;
        }
    }

    public class FieldDirectoryCollection : ListTemp<FieldDirectory>
    {
        public override void Add(FieldDirectory fd)
        {
            // FindByELName ignores case, so adding "ABC" after "Abc" throws InvalidDataException.
            if (FindByELName(fd.elname) != null) throw new System.IO.InvalidDataException(string.Format("欄位目錄已經存在相同名稱的項目 {0}", fd.elname));
            base.Add(fd);
        }
        public FieldDirectory FindByELName(string sELName)
        {
            foreach (FieldDirectory ff in this)
            {
                if (ff.elname.Equals(sELName, StringComparison.OrdinalIgnoreCase)) return ff;
            }
            return null;
        }
    }
}
