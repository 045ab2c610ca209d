/*
 * Helpers that move data between SQLite and script objects: they read typed column values from a
 * reader, turn ScriptDoc and other objects into dynamic dictionaries, cut sequences into batches
 * and load query results into memory. ValueOrDefault finds a column by name, reads its text and
 * converts it, calling ParseDateTime for DateTime. Normalize turns each input into an
 * ExpandoObject and hands ScriptDoc to ToDynamic. ExecuteQuery copies every row of every result
 * set into a list before the reader is disposed.
 */
using BrideVo.Script;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Collections.Specialized;
using System.Data.SQLite;
using static BrideVo.Common.Script.ScriptDocExtensions;
using System.Globalization;


namespace CalteTor
{
  internal static class StorageSqliteExtension
  {
    #region class SqliteDataConverter
    /// <summary>
    /// Holds the reader that ValueOrDefault reads from, so the reader must already be on a row
    /// before that call.
    /// </summary>
    public class SqliteDataConverter
    {
      internal SQLiteDataReader Reader { get; set; }
      public SqliteDataConverter(SQLiteDataReader reader)
      {
        Reader = reader;
      }
    }
    #endregion
    #region ValueOrDefault<T>(this SqliteDataConverter) - ext
    /// <summary>
    /// <see cref="SQLiteDataReader"/> を拡張： 独自例外なし
    /// </summary>
    /// <typeparam name="T">取得変換する対象の型名<br/>
    /// <br/>
    /// ※　列名が取得できない（AS で書かれていない）場合は Exception 例外を捕捉して規定値を返します<br/>
    /// 　　SQLite：TableColumnMetadata からの取得では如何しても取得できなかった ordinal を
    /// 　　GetValues() で取得した NameValueCollection を 添字 で値取得する
    /// <br/>
    /// ex)<br/>
    /// string colorName = reader.ValueOrDefault&lt;string&gt;("AS color_name");<br/>
    /// decimal colorCode = reader.ValueOrDefault&lt;decimal&gt;("AS color_code");
    /// </typeparam>
    /// <param name="src"></param>
    /// <param name="name">列名</param>
    /// <returns>規定値</returns>
    public static T ValueOrDefault<T>(this SqliteDataConverter src, string name) {
      string value = null;
      NameValueCollection nameValues;
      int no;
      Type t;
      try
      {
        var reader = src.Reader;
        // Values come back as text in a NameValueCollection and are read by ordinal, so every
        // conversion below starts from a string.
        nameValues = reader.GetValues();
        // An unknown column name makes GetOrdinal throw, and the catch below then returns
        // default(T).
        no = reader.GetOrdinal(name);
        if (reader.IsDBNull(no)){ return default(T); }
        t = typeof(T);
        value = nameValues[no];
        if (value == null) { return default(T); }
        // For an enum the text is converted to the enum's underlying integral type (for example
        // "2" becomes int 2), and the boxed number is then cast to T.
        if (t.IsEnum) { return (T)Convert.ChangeType(value, Enum.GetUnderlyingType(t)); }
        if (t == typeof(DateTime)){ return (T)(object)ParseDateTime(value); }
        // Text that cannot be converted, such as "abc" for decimal, ends in the catch and gives
        // default(T) instead of an exception.
        return (T)Convert.ChangeType(value, typeof(T));
      }
      catch (Exception) { return default(T); }
    }
    #region private DateTime ParseDateTime(this string)
    /// <summary>
    /// <see cref="String"/> を拡張： <see cref="String"/> である value から <see cref="DateTime"/> を 生成
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    private static DateTime ParseDateTime(this string value)
    {
      // Each separator in turn is paired with the format letter for the digits in front of it, and
      // the trailing '\0' stands for the end of the string.
      char[] conv = new char[] { '-', '-', ' ', ':', ':', '.', '\0' };
      char[] corv = new char[] { 'y', 'M', 'd', 'H', 'm', 's', 'f' };
      int start = 0, pos = 0;
      string format = null;
      int index = 0;
      try
      {
        foreach (char chr in conv)
        {
          // The '\0' entry makes the last run reach the end of the value, which is where fraction
          // digits take the 'f' letter.
          if (chr == (char)0){ pos = value.Length; }
          else{ pos = value.IndexOf(chr, start); }

          if (pos == -1) { break; }
          // Repeats the letter once per digit in the run, so a value shaped 4 digits, '-', 2
          // digits, '-', 2 digits builds "yyyy-MM-" and then meets no space.
          format += new string(corv[index++], pos - start) + (chr == (char)0 ? null : chr.ToString());
          start = pos + 1;
        }
        // Completes the format from where the scan stopped; in the example above the last 2 digits
        // add "dd", giving "yyyy-MM-dd".
        if (start < value.Length) { format += new string(corv[index], value.Length - start); }
        // A value that does not match the built format lands in the catch and returns
        // default(DateTime).
        return DateTime.ParseExact(value, format, System.Globalization.CultureInfo.InvariantCulture);
      }
      catch { return default(DateTime); }
    }
    #endregion
    #endregion

    #region ToDynamic(this ScriptDoc) - ext
    /// <summary>
    /// <see cref="ScriptDoc"/> を拡張： <see cref="ScriptDoc"/> の値を Dynamic オブジェクトに格納して渡す
    /// </summary>
    /// <param name="script"></param>
    /// <returns></returns>
    public static dynamic ToDynamic(this ScriptDoc script)
    {
      dynamic dyn = new ExpandoObject();
      // With an AppID the UserID is stored as UserId; without one the same UserID is stored under
      // Preset.
      if (!string.IsNullOrEmpty(script.AppID)) {
        dyn.AppId = script.AppID;
        dyn.UserId = script.UserID;
      }
      else { dyn.Preset = script.UserID; }
      dyn.Type = script.Scripttype;
      dyn.Name = script.Name;
      dyn.Id = script.ID;
      // Enum members are stored as int so the expando holds plain numbers.
      dyn.RetType = (int)script.RetType;
      dyn.ExecType = (int)script.ExecType;

      // Optional members are added only when not null, so a reader of the dictionary finds the key
      // missing rather than a null value.
      if (script.Folder != null) {
        dyn.Folder = script.Folder.FullPath;
      }
      if (script.StatusMask != null) { dyn.StatusMask = script.StatusMask; }
      dyn.CreateTime = script.CreateTime;
      dyn.UpdateTime = script.UpdateTime;
      dyn.LastCompileTime = script.LastCompileTime;
      dyn.LastCompileOKTime = script.LastCompileOKTime;
      dyn.CompileStatus = (int)script.CompileStatus;
      if (script.XS != null) { dyn.XS = script.XS; }
      if (script.CompileMsg != null) { dyn.CompileMsg = script.CompileMsg; }
      if (script.Identify != null) { dyn.Identify = script.Identify; }
      if (script.Description != null) { dyn.Description = script.Description; }
      if (script.PresetFunctionList != null) { dyn.PresetFuncList = script.PresetFunctionList.Serialize(); }
      if (script.UserFunctionList != null) { dyn.UserFuncList = script.UserFunctionList.Serialize(); }
      if (script.ParamList != null) { dyn.ParamList = script.ParamList.ToString(); }
      if (script.PlotList != null) { dyn.PlotList = script.PlotList.ToString(); }
      if (script.Extra != null) { dyn.Extra = script.Extra.ToString(); }
      dyn.Version = script.Version;

      return dyn;
    }
    #endregion

    #region Normalize(this object) - ext
    public static IEnumerable<dynamic> Normalize(Object o)
    {
      // A value that is not an IEnumerable<object> is wrapped in a one-element array. Select is
      // deferred, so the conversion runs on each enumeration.
      return (o as IEnumerable<object>
        ?? new object[] { o }) // force IEnumerable<T>
        .Select(
          s => {
            // 希望の形式：　IDictionary<object, object>だが、
            // ExpandoObject はもとの型で返し、AKey がないために不明なため呼出し側責任で IDictionary<string,object> にキャストして利用する
            // 初めからDynamic オプジェクトで渡されてきた場合はそのまま返す
            if (s is ExpandoObject) { return s; }

            // BrideVo.ScriptDoc -> Dynamic
            if (s is ScriptDoc) { return (s as ScriptDoc).ToDynamic(); }

            var dic = new ExpandoObject() as IDictionary<string, object>;
            // Dynamic -> IDictionary
            if (s is IDictionary<string, object>)
            {
              // Copies the entries into a new expando, so adding or removing keys later does not
              // change the source dictionary.
              foreach (KeyValuePair<string, object> kayValue in
              (IDictionary<string, object>)s) { dic[kayValue.Key] = kayValue.Value; }
              return dic;
            }
            // Object -> IDictionary
            foreach (var info in s.GetType().GetProperties()) { dic[info.Name] = info.GetValue(s); }
            return dic;
          });
    }
    #endregion

    #region Split<T>(this IEnumerable<T>, int) - ext
    /// <summary>
    /// <see cref="IEnumerable{T}"/> を拡張
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="source"></param>
    /// <param name="size"></param>
    /// <returns></returns>
    public static IEnumerable<IEnumerable<T>> Split<T>(this IEnumerable<T> source, int size)
    {
      // Each pass yields the first size items of what is left and then skips them; 5 items with
      // size 2 give chunks of 2, 2 and 1.
      while (source.Any()) { yield return source.Take(size); source = source.Skip(size); }
    }
    #endregion

    #region ExecuteQuery(this SQLiteCommand) - ext
    /// <summary>
    /// <see cref="SQLiteCommand"/> を拡張： SQLiteDataReader を直接返すと、値取得する前にクローズされてしまうのか取得できない<br/>
    /// 受信配列は、key及び Value ：１次元クエリ配列
    /// </summary>
    /// <param name="cmd"></param>
    /// <returns>Dynamic（IDictionary&lt;string, object&gt;）オブジェクト</returns>
    public static IEnumerable<dynamic> ExecuteQuery(this SQLiteCommand cmd)
    {
      // Rows are copied into this list so they can still be read after the using block disposes
      // the reader.
      var ret = new List<dynamic>();
      using (var reader = cmd.ExecuteReader())
      {
        // NextResult moves to later result sets, so rows from all statements in the command end up
        // in one flat list.
        do
        {
          while (reader.Read()){
            #region key及び value の Dynamic オブジェクト化
            IDictionary<string, object> rowBuffer = new ExpandoObject();
            NameValueCollection values = reader.GetValues();
            // Each key is a column name and each value is the column's text as returned by
            // GetValues.
            foreach (string key in values.AllKeys){ rowBuffer[key] = values[key]; }
            ret.Add(rowBuffer);
            #endregion
          }
        } while (reader.NextResult());
      }
      return ret;
    }
    #endregion
  }
}
