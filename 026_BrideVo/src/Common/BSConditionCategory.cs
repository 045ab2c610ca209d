/*
 * Holds only the category string of a condition, so conditions can be reduced to their category
 * and compared by it.
 */
using System;
using BrideVo.Data;


namespace BrideVo.Common
{
    public class BSConditionCategory : IEquatable<BSConditionCategory>
    {
        /// <summary>
        /// Builds a new category holding bc.Category; bc must not be null.
        /// </summary>
        public static BSConditionCategory Convert(BSCondition bc)
        {
            return new BSConditionCategory
            {
                Category = bc.Category
            };
        }

        #region > Constructor/Destructor
        public BSConditionCategory()
        {
        }

        ~BSConditionCategory() { }
        #endregion

        public String Category { get; set; }

        #region > IEquatable<BSConditionCategory>
        /// <summary>
        /// Compares categories with ordinal string ==; a null rhs throws.
        /// </summary>
        public Boolean Equals(BSConditionCategory rhs)
        {
            return Category == rhs.Category;
        }
        #endregion
    }
}
