/*
 * Maps rows from a DbDataReader onto new objects by matching column names to public instance
 * fields and properties, and opens SQL Server connections with retries. ConvertData walks the
 * reader forward and returns one filled object per row, in row order. XML-typed columns are turned
 * back into objects with XmlSerializer or XmlHelper. ConnectToSql logs each failed attempt through
 * GlobalConfig.Logger.
 */
using System.Text;
using System.Data.SqlClient;
using BrideVo.Common;
using System.Xml.Serialization;
using System.Data.Common;
using System.Collections.Generic;
using System;
using System.IO;
using BrideVo.Xml;
using BrideVo.Script.Property.Arg;
using BrideVo.Script.Property.Extra;
using BrideVo.Script.Property.Plot;
using System.Reflection;
namespace BrideVo.Data
{
	
public class DbHelper
{
	/// <summary>
	/// DateTimeDefault is midnight 1 January 1970 shifted to local time. ToLocalTime treats an
	/// unspecified DateTime as UTC.
	/// </summary>
	public class SQLite
	{
		/// <summary>
		/// 從1970~1/1 開始
		/// </summary>
		static public DateTime DateTimeDefault { get; } = new DateTime( 1970, 1, 1 ).ToLocalTime();
		
		/// <summary>
		/// The round trip through text cuts the current local time to whole milliseconds, e.g.
		/// 12:00:00.1234567 becomes 12:00:00.123.
		/// </summary>
		static public DateTime Now
		{
			get
			{
				//依照此格式轉換，否則會有誤差
				return DateTime.Parse( DateTime.Now.ToString( "yyyy/MM/dd HH:mm:ss.fff" ) );
			}
		}
	}
	/// <summary>
	/// Reads rows until the reader ends, or only the first row when bGetOne is true; no rows gives
	/// an empty list. With the default flags only members declared on ObjType itself are filled.
	/// Conversion errors are not caught and reach the caller.
	/// </summary>
	public static List<ObjType> ConvertData<ObjType>( DbDataReader reader , bool bGetOne = false , BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public )
		where ObjType : new()
	{
		List<ObjType> tmp = new List<ObjType>();
		while ( reader.Read() )
		{
			ObjType one = new ObjType();
			foreach ( FieldInfo info in one.GetType().GetFields( flags ) )
			{
				object obj = null;
				try
				{
					// A member with no matching column makes the indexer throw and is skipped, as
					// is a DBNull value, so the member keeps its default.
					if ( DBNull.Value.Equals( reader[ info.Name ] ) )
						continue;
					else
						obj = reader[ info.Name ];
				}
				catch ( Exception ) { continue; }

				if ( DBNull.Value != obj )
				{
					// The branches are tried in order. Enums take the raw number and Nullable<T>
					// converts to T. Other generic types and Arg, Extra and Plots are read as XML
					// text. Everything else goes through Convert.ChangeType.
					if ( info.FieldType.IsEnum )
					{
						info.SetValue( one, Enum.ToObject( info.FieldType , obj ) );
					}
					else if ( null != Nullable.GetUnderlyingType( info.FieldType ) )
						info.SetValue( one, Convert.ChangeType( obj , Nullable.GetUnderlyingType( info.FieldType ) ) );
					else if ( true == info.FieldType.IsGenericType )
					{
						// Generic fields such as List<T> are XML-deserialized from the column text
						// as UTF-8, the encoding SqlHelper writes it in.
						MemoryStream ms = new MemoryStream( System.Text.Encoding.UTF8.GetBytes( obj as string ) );
						XmlSerializer xs = new XmlSerializer( info.FieldType );
						info.SetValue( one, xs.Deserialize( ms ) );
					}
					else if ( info.FieldType == typeof( System.Int32 ) )
						info.SetValue( one, Convert.ToInt32( obj ) );
					else if ( info.FieldType.IsEnum )
						info.SetValue( one, Convert.ToInt32( obj ) );
					else if ( info.FieldType == typeof( Arg ) )
						info.SetValue( one, XmlHelper.Deserialize<Arg>( obj.ToString() ) );
					else if ( info.FieldType == typeof( Extra ) )
						info.SetValue( one, XmlHelper.Deserialize<Extra>( obj.ToString() ) );
					else if ( info.FieldType == typeof( Plots ) )
						info.SetValue( one, XmlHelper.Deserialize<Plots>( obj.ToString() ) );
					else
						info.SetValue( one, Convert.ChangeType( obj , info.FieldType ) );
				}
			}

			foreach ( PropertyInfo prop in one.GetType().GetProperties( flags ) )
			{
				object obj = null;
				try
				{
					if ( DBNull.Value.Equals( reader[ prop.Name ] ) )
						continue;
					else
						obj = reader[ prop.Name ];
				}
				catch ( Exception ) { continue; }

				// Properties are filled after fields. For a plain type GetUnderlyingType returns
				// null, so the property type itself is used.
				if ( prop.PropertyType.IsEnum )
					prop.SetValue( one , Convert.ToInt32( obj ) , null );
				else
					prop.SetValue( one , Convert.ChangeType( obj , Nullable.GetUnderlyingType( prop.PropertyType ) ?? prop.PropertyType ) , null );
			}

			tmp.Add( one );
			if ( true == bGetOne )
				break;
		}
		return tmp;
	}
	/// <summary>
	/// Returns an opened connection that the caller must close. There is no wait between attempts.
	/// </summary>
	public static SqlConnection ConnectToSql( string conn_str )
	{
		int times_count = 0;
		while (true)
		{
			try
			{
				SqlConnection conn = new SqlConnection();
				conn.ConnectionString = conn_str;
				conn.Open();
				return conn;
			}
			catch ( Exception ex )
			{
				GlobalConfig.Logger.LogException( ex );
				// The counter is raised before the check, so SqlRetryTimes = 2 allows three
				// attempts and rethrows the third failure.
				if ( ++times_count > GlobalConfig.SqlRetryTimes )
					throw;
			}
		}
	}
}
}
