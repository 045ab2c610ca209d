/*
 * Keeps a list of named categories, each given a sequential integer id, and finds them by id or by
 * exact, case-sensitive name. The constructor registers the empty name first, so it gets id 0.
 * AddField splits a semicolon-separated string, so one call can add several names, and it skips
 * names already present.
 */
using BrideVo.Common;
using System;

namespace BrideVo
{
    public class FieldCategory
    {
        public int Id { get; set; }
        public string Name { get; set; }

    }

    public class FieldCategoryCollection : ListTemp<FieldCategory>
    {

        protected int m_nNextId;
        public FieldCategoryCollection()
        {
            AddField("");
        }
        /// <summary>
        /// Looks up by Id, not by list position; an unknown id gives null.
        /// </summary>
        public override FieldCategory this[int nId]
        {
            get
            {
                foreach (FieldCategory ff in this)
                {
                    if (ff.Id == nId) return ff;
                }
                return null;
            }
        }
        public FieldCategory this[string sName]
        {
            get
            {
                foreach (FieldCategory ff in this)
                {
                    if (ff.Name.Equals(sName, StringComparison.Ordinal)) return ff;
                }
                return null;
            }
        }

        public bool Contains(int nId)
        {
            return (this[nId] != null);
        }

        public bool Contains(string sName)
        {
            return (this[sName] != null);
        }

        /// <summary>
        /// For example, "a;b;a" on a new collection adds a with id 1 and b with id 2, and the
        /// second a is skipped by Contains.
        /// </summary>
        public void AddField(string sName)
        {
            foreach (string sSubName in sName.Split(';')) {
                if (Contains(sSubName)) continue;
                FieldCategory ff = new FieldCategory();
                ff.Id = m_nNextId++;
                ff.Name = sSubName;
                Add(ff);
            }
        }
    }
}
