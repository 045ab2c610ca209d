/*
 * Describes a database field by its name and an integer type code, with two type-code values kept
 * as static fields.
 */
using System;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace ZentaVio.DB
{
    public class DJDBField
    {
		public static int STRING = 1;
		public static int INT = 2;

        public string Name {get;set;} 
        public int Type {get;set;} 
    }
}
