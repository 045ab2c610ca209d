using System;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using System.Data.Common;
using System.Data;

namespace SQLDBLib.DB
{
    /// <summary>
    /// Helper functions to perform commmon tasks w/ SQLite databases.
    /// </summary>
    public class SQLiteDBHelper
    {

        public static DataSet ExecuteDataSet(string strDBName, string strCmd, params object[] cmdParams)
        {

            //
            //      Create the connection to the db
            //
            if (strDBName == null || strDBName.Length == 0) throw new ArgumentNullException("DBName");

            // Any failure, including opening the connection, is wrapped so the caller sees the
            // database, command and parameters together.
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(GetDSN(strDBName)))
                {
                    conn.Open();
                    // The DataSet is filled before the using block ends, so it stays usable after
                    // the connection is closed.
                    return ExecuteDataSet(conn, strCmd, cmdParams);
                }
            }
            catch (Exception ex)
            {
                throw new SQLiteDBException(ex,strDBName,strCmd,cmdParams);
            }

            
        }


        // 
        //      Dataset
        //
        public static DataSet ExecuteDataSet(SQLiteConnection conn, string strCmd, params object[] cmdParams)
        {

            //
            //      Create the command and dataadapter and fill the dataset
            //
          
            SQLiteCommand SQLiteCmd = GetCommand(conn, strCmd, cmdParams);
            using (SQLiteDataAdapter da = new SQLiteDataAdapter(SQLiteCmd))
            {
                DataSet ds = new DataSet();
                da.Fill(ds);
                // Parameters are cleared after execution; the command is left for the garbage
                // collector and is never disposed here.
                SQLiteCmd.Parameters.Clear();
                return ds;
            }
        }

        //
        //      DataReader 
        //
        public static DbDataReader ExecuteReader(string strDBName, string strCmd, params object[] cmdParams)
        {

            //
            //      Create the connection to the db
            //
            if (strDBName == null || strDBName.Length == 0) throw new ArgumentNullException("DBName");
            // The reader owns this connection through CloseConnection, so disposing the reader is
            // what releases the file.
            SQLiteConnection conn = null;   //  we want to leave the connection open as long as the user is using the reader
                                            //  so we can't put it inside a using{}

            try
            {
                conn = new SQLiteConnection(GetDSN(strDBName));
                conn.Open();

                // On success the connection is left open on purpose; only the catch path closes
                // it.
                return ExecuteReader(conn, CommandBehavior.CloseConnection, strCmd, cmdParams);

            }
            catch (Exception ex)
            {
                
                // conn is null if the constructor itself threw, and may still be closed if Open
                // failed.
                if (conn != null)
                    if (conn.State == ConnectionState.Open) 
                        conn.Close();

                throw new SQLiteDBException(ex,strDBName,strCmd,cmdParams);
            }

            
        }
        /// <summary>
        /// Overloads taking a connection do not wrap errors; engine exceptions reach the caller
        /// unchanged.
        /// </summary>
        public static DbDataReader ExecuteReader(SQLiteConnection conn, CommandBehavior behavior,string strCmd, params object[] cmdParams)
        {
            //
            //      Create the command and execute the reader
            //
            SQLiteCommand cmd = GetCommand(conn, strCmd, cmdParams);
            // Parameters are cleared once the reader exists; the values were already bound when
            // execution began.
            DbDataReader reader = cmd.ExecuteReader(behavior);
            cmd.Parameters.Clear();
            return reader;
        }
        public static DbDataReader ExecuteReader(SQLiteConnection conn, string strCmd, params object[] cmdParams)
        {
            //
            //      Execute the reader with the default behavior
            //
            return ExecuteReader(conn, CommandBehavior.Default, strCmd, cmdParams);
        }

 


        //
        //      Nonquery
        //
        public static int ExecuteNonQuery(string strDBName, string strCmd, params object[] cmdParams)
        {

            //
            //      Create the connection to the db
            //
            if (strDBName == null || strDBName.Length == 0) throw new ArgumentNullException("DBName");

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(GetDSN(strDBName)))
                {
                    conn.Open();
                    return ExecuteNonQuery(conn, strCmd, cmdParams);
                }
            }
            catch (Exception ex)
            {
                throw new SQLiteDBException(ex,strDBName,strCmd,cmdParams);
            }
        }

        /// <summary>
        /// Returns the count of rows the engine reports as affected.
        /// </summary>
        public static int ExecuteNonQuery(SQLiteConnection conn, string strCmd, params object[] cmdParams)
        {

            //
            //      Create the command and execute it
            //
            SQLiteCommand SQLiteCmd = GetCommand(conn, strCmd, cmdParams);
            int n = SQLiteCmd.ExecuteNonQuery();
            SQLiteCmd.Parameters.Clear();
            return n;
            
        }

        //
        //      Scalar
        //
        public static object ExecuteScalar(string strDBName, string strCmd, params object[] cmdParams)
        {

            //
            //      Create the connection to the db
            //
            if (strDBName == null || strDBName.Length == 0) throw new ArgumentNullException("DBName");

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(GetDSN(strDBName)))
                {
                    conn.Open();
                    return ExecuteScalar(conn, strCmd, cmdParams);
                }
            }
            catch (Exception ex)
            {
                throw new SQLiteDBException(ex,strDBName,strCmd,cmdParams);
            }
   
        }

        public static object ExecuteScalar(SQLiteConnection conn, string strCmd, params object[] cmdParams)
        {
            //
            //      Create the command and execute it
            //
            SQLiteCommand SQLiteCmd = GetCommand(conn, strCmd, cmdParams);
            // Returns the first column of the first row; what an empty result or a SQL NULL gives
            // depends on the provider.
            object o = SQLiteCmd.ExecuteScalar();
            SQLiteCmd.Parameters.Clear();
            return o;
            
        }

        //
        //      Helpers
        //

        public static string GetDSN(string strDBName)
        {
            // Only the data source is set, so every other connection option keeps the provider
            // default.
            SQLiteConnectionStringBuilder csb = new SQLiteConnectionStringBuilder();
            csb.DataSource = strDBName;
            return csb.ConnectionString;
       }

        private static SQLiteCommand GetCommand(SQLiteConnection conn, string strCmd, object[] cmdParams)
        {
            SQLiteCommand cmd = conn.CreateCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strCmd;
            // Parameters are added without names, so they bind by position to '?' placeholders in
            // the order given.
            if (cmdParams != null && cmdParams.Length > 0)
            {
                foreach (object o in cmdParams)
                {
                    SQLiteParameter param = new SQLiteParameter();
                    param.Value = o;
                    cmd.Parameters.Add(param);
                    
                }
            }


            return cmd;

        }
   
    }


    /// <summary>
    /// Special exception object used by the helper functions 
    /// to wrap exceptions coming from the SQLite data engine. 
    /// 
    /// No functionality is provided in an effort to keep the size of this lib as
    /// small as possible.
    /// </summary>
    public class SQLiteDBException : Exception
    {
        //
        //      properties
        //

        public String DBName
        {
            get { return m_strDBName; }
        }

        public String Command
        {
            get { return m_strCmd; }
        }

        public String Param
        {
            get { return m_strParam; }
        }

        //
        //      data
        //
        protected String m_strDBName = "";
        protected String m_strCmd = "";
        protected String m_strParam = "";

        //
        // constructors
        //
        public SQLiteDBException(Exception InnerException,string strDBName,string strCmd,params object[] cmdParams) :
            base(InnerException.Message,InnerException)
        {
            //
            // Save all the data we just got so that the receiver of the exception
            // can handle it correctly if neccessary.
            // 
            m_strDBName = strDBName;
            m_strCmd = strCmd;

            // With no parameters, Param stays the empty string rather than null.
            if ( cmdParams != null && cmdParams.Length > 0 )
            {
                StringBuilder sb = new StringBuilder();
                int i = 0;
                foreach (object o in cmdParams)
                {
                    // Values are joined with ',' using their string form; a null appends nothing,
                    // so the list can show empty slots, e.g. {1, null, "a"} gives "1,,a".
                    sb.Append(o);
                    if (i < cmdParams.Length - 1) sb.Append(",");
                    i++;
                }

                m_strParam = sb.ToString();
            }
        }

    }

}
