/*
 * A plain data record of six string values, with a constant table name, a copying constructor and
 * value equality over all six values.
 */
using System;
using System.Data.Common;
using BrideVo.Data;


namespace BrideVo.Common
{
    public class BSCondition : IEquatable<BSCondition>
    {
        #region > Properties
        public static string TableName_TW { get { return "BSCondition_TW"; } }
        #endregion

        #region > Constructor/Destructor
        public BSCondition() { }

        /// <summary>
        /// Copies each of the six properties from rhs, and rhs must not be null. Strings are
        /// immutable, so the copy shares no changeable state with rhs.
        /// </summary>
        public BSCondition(BSCondition rhs)
        {
            ID = rhs.ID;
            Category = rhs.Category;
            Name = rhs.Name;
            SubConditionList = rhs.SubConditionList;
            ParamList = rhs.ParamList;
            Extra = rhs.Extra;
        }

        ~BSCondition() { }
        #endregion

        #region > Method
        public String ID { get; set; }
        public String Category { get; set; }
        public String Name { get; set; }
        public String SubConditionList { get; set; }
        public String ParamList { get; set; }
        public String Extra { get; set; }
        #endregion

        #region > IEquatable<BSCondition>
        /// <summary>
        /// True only when all six properties match under string ==, which is ordinal and
        /// case-sensitive; two nulls count as equal. A null rhs throws NullReferenceException.
        /// </summary>
        public Boolean Equals(BSCondition rhs)
        {
            return (ID == rhs.ID) &&
                   (Category == rhs.Category) &&
                   (Name == rhs.Name) &&
                   (SubConditionList == rhs.SubConditionList) &&
                   (ParamList == rhs.ParamList) &&
                   (Extra == rhs.Extra);
        }
        #endregion
    }
}
