/*
 * Builds SQL INSERT, UPDATE, DELETE and SELECT text for one table from Hashtable rows, using a
 * registered list of typed columns and a separate list of key columns, and runs it through
 * Db.Storage. AddField fills both column lists; every other method reads them to decide which
 * Hashtable entries become SQL and how each value is quoted or formatted. SetRecordKey joins a
 * row's key values into a "recordKey" string, and the SerRecords overloads match incoming rows to
 * stored rows by that string to choose between insert, update and delete. Each single write calls
 * Db.SetCheckCommit after it runs, and the SerRecords overloads call Db.IdleCheckCommit once their
 * batch ends.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Globalization;
using ZentaVio.Business;
using System.Collections;

namespace ZentaVio.DB
{
    /// <summary>
    /// Table gateway whose column lists must be filled through AddField before any SQL is built; T
    /// only appears as the type argument of the Db storage.
    /// </summary>
    public class DJDBRecord<T> where T : IDJDBHelp, new()
    {
        #region properties
        /// <summary>
        /// Table name, placed unquoted after INSERT INTO, UPDATE, DELETE FROM and FROM.
        /// </summary>
        private string m_name = string.Empty;
        /// <summary>
        /// Key columns: they form the UPDATE and DeleteRecordByKey WHERE clauses, the recordKey
        /// string and the result of GetKeyRecord.
        /// </summary>
        private Dictionary<string, DJDBField> m_keyFields = new Dictionary<string, DJDBField>();
        /// <summary>
        /// All value columns: they drive INSERT, SELECT column lists and the WHERE clauses of
        /// DeleteRecord, GetRecords and GetMaxFieldValue.
        /// </summary>
        private Dictionary<string, DJDBField> m_fields = new Dictionary<string, DJDBField>();
        public DJDBStorage<T> Db { get; set; }
        /// <summary>
        /// When set, it is given the stored row and the incoming row before an update, and the
        /// update runs only if it returns a positive number.
        /// </summary>
        public DJDBRecordUpdateCheckCallback UpdateCheckCallback { get; set; }
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        #endregion

        #region basic method
        public virtual void Init()
        {
        }

        /// <summary>
        /// Only columns present as keys in the Hashtable are written, so absent columns are left to
        /// the table's defaults; returns the count reported by ExecuteNonQuery.
        /// </summary>
        public int InsertRecord(Hashtable record)
        {
            int rtnValue = 0;

            StringBuilder valueStatment = new StringBuilder();
            StringBuilder commandText = new StringBuilder();

            commandText.AppendFormat(@"INSERT INTO {0}(", m_name);
            valueStatment.Remove(0, valueStatment.Length);
            foreach (DJDBField field in m_fields.Values)
            {
                if (record.ContainsKey(field.Name))
                {
                    valueStatment.AppendFormat(" {0},", field.Name);
                }
            }
            // Entries are appended as " name," and the final comma is trimmed, so {code, qty}
            // gives "INSERT INTO t( code, qty".
            commandText.AppendFormat(valueStatment.ToString().TrimEnd(','));
            commandText.AppendFormat(") VALUES (");
            valueStatment.Remove(0, valueStatment.Length);
            foreach (DJDBField field in m_fields.Values)
            {
                if (record.ContainsKey(field.Name))
                {
                    // Type 1 is quoted text with quotes doubled, types 2 and 5 are bare numbers,
                    // type 6 is a quoted date and time and type 7 a quoted date only; any other
                    // type gets no value here.
                    if (field.Type == 1)
                    {
                        string paramValue = FenroDex.GetDataValue(record, field.Name, string.Empty);
                        valueStatment.AppendFormat(" '{0}',", EscapeText(paramValue));
                    }
                    else if (field.Type == 2 || field.Type == 5)
                    {
                        string paramValue = FenroDex.GetDataValue(record, field.Name, "0");
                        valueStatment.AppendFormat(" {0},", CheckNumber(paramValue));
                    }
                    else if (field.Type == 6)
                    {
                        // Convert.ToDateTime parses with the current culture, while the output
                        // below is fixed to the invariant yyyy/MM/dd HH:mm:ss pattern.
                        DateTime dateValue = Convert.ToDateTime(FenroDex.GetDataValue(record, field.Name, string.Empty));
                        valueStatment.AppendFormat(" '{0}',", dateValue.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture));
                    }
                    else if (field.Type == 7)
                    {
                        DateTime dateValue = Convert.ToDateTime(FenroDex.GetDataValue(record, field.Name, string.Empty));
                        valueStatment.AppendFormat(" '{0}',", dateValue.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture));
                    }
                }
            }
            commandText.Append(valueStatment.ToString().TrimEnd(','));
            commandText.Append(@")");

            // The commit check follows the execute, so it is reached only when ExecuteNonQuery
            // returns rather than throws.
            rtnValue = Db.Storage.ExecuteNonQuery(commandText.ToString());

            Db.SetCheckCommit();

            return rtnValue;
        }

        /// <summary>
        /// Non-key columns go into SET and the key columns form the WHERE clause, so the record's
        /// key values pick the row to change.
        /// </summary>
        public int UpdateRecord(Hashtable record)
        {
            int rtnValue = 0;

            StringBuilder valueStatment = new StringBuilder();
            StringBuilder commandText = new StringBuilder();

            commandText.AppendFormat(@"UPDATE {0} SET ", m_name);
            valueStatment.Remove(0, valueStatment.Length);
            foreach (DJDBField field in m_fields.Values)
            {
                // A column registered both as value and as key is never put in SET, so key values
                // cannot be changed through this method.
                if (record.ContainsKey(field.Name) && !m_keyFields.ContainsKey(field.Name))
                {
                    if (field.Type == 1)
                    {
                        string paramValue = FenroDex.GetDataValue(record, field.Name, string.Empty);
                        valueStatment.AppendFormat(" {0}='{1}',", field.Name, EscapeText(paramValue));
                    }
                    else if (field.Type == 2 || field.Type == 5)
                    {
                        string paramValue = FenroDex.GetDataValue(record, field.Name, "0");
                        valueStatment.AppendFormat(" {0}={1},", field.Name, CheckNumber(paramValue));
                    }
                    else if (field.Type == 6)
                    {
                        DateTime dateValue = Convert.ToDateTime(FenroDex.GetDataValue(record, field.Name, string.Empty));
                        valueStatment.AppendFormat(" {0}='{1}',", field.Name, dateValue.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture));
                    }
                    else if (field.Type == 7)
                    {
                        DateTime dateValue = Convert.ToDateTime(FenroDex.GetDataValue(record, field.Name, string.Empty));
                        valueStatment.AppendFormat(" {0}='{1}',", field.Name, dateValue.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture));
                    }
                }
            }
            // With no non-key column to set, the first key column is assigned to itself (for key
            // id: "SET  id=id") so the statement still parses and can report a matched row count.
            if (valueStatment.Length == 0)
            {
                foreach (DJDBField field in m_keyFields.Values)
                {
                    valueStatment.AppendFormat(" {0}={0},", field.Name);
                    break;
                }
            }
            commandText.Append(valueStatment.ToString().TrimEnd(','));
            commandText.Append(GetWHEREStatment(record, m_keyFields.Values));

            rtnValue = Db.Storage.ExecuteNonQuery(commandText.ToString());

            Db.SetCheckCommit();

            return rtnValue;
        }

        /// <summary>
        /// Matches on every value column the record carries, not only on keys; an empty or null
        /// record yields no WHERE and the statement applies to all rows of the table.
        /// </summary>
        public int DeleteRecord(Hashtable record)
        {
            int rtnValue = 0;

            StringBuilder commandText = new StringBuilder();
            commandText.AppendFormat(@"DELETE FROM {0} ", m_name);
            // For a key-only record from GetKeyRecord, only those key names that are also
            // registered in m_fields make it into the WHERE clause.
            commandText.Append(GetWHEREStatment(record, m_fields.Values));

            rtnValue = Db.Storage.ExecuteNonQuery(commandText.ToString());

            Db.SetCheckCommit();

            return rtnValue;
        }

        /// <summary>
        /// Same as DeleteRecord but the WHERE clause considers key columns only, so extra non-key
        /// values in the record are ignored.
        /// </summary>
        public int DeleteRecordByKey(Hashtable record)
        {
            int rtnValue = 0;

            StringBuilder commandText = new StringBuilder();
            commandText.AppendFormat(@"DELETE FROM {0} ", m_name);
            commandText.Append(GetWHEREStatment(record, m_keyFields.Values));

            rtnValue = Db.Storage.ExecuteNonQuery(commandText.ToString());

            Db.SetCheckCommit();

            return rtnValue;
        }

        /// <summary>
        /// The key text must come out the same for incoming rows and for rows read back through
        /// ConvertRecord, since the SerRecords overloads match the two by this value.
        /// </summary>
        public void SetRecordKey(Hashtable record)
        {
            StringBuilder recordKey = new StringBuilder();
            // Values are joined in the key dictionary's enumeration order, each followed by '_';
            // keys code="A01" (type 1) and seq=3 (type 2) give "A01_3".
            foreach (DJDBField field in m_keyFields.Values)
            {
                if (record.ContainsKey(field.Name))
                {
                    if (field.Type == 1)
                    {
                        string paramValue = FenroDex.GetDataValue(record, field.Name, string.Empty);
                        recordKey.AppendFormat("{0}_", paramValue);
                    }
                    else if (field.Type == 2)
                    {
                        string paramValue = Convert.ToString(FenroDex.GetDataValueInt(record, field.Name, "0"));
                        recordKey.AppendFormat("{0}_", paramValue);
                    }
                    else if (field.Type == 5)
                    {
                        string paramValue = Convert.ToString(FenroDex.GetDataValueDouble(record, field.Name, "0"));
                        recordKey.AppendFormat("{0}_", paramValue);
                    }
                    else if (field.Type == 6)
                    {
                        DateTime dateValue = Convert.ToDateTime(FenroDex.GetDataValue(record, field.Name, string.Empty));
                        // Dates are written without separators, e.g. 2020-05-01 13:45:00 becomes
                        // 20200501134500, and type 7 keeps only 20200501.
                        recordKey.AppendFormat("{0}_", dateValue.ToString("yyyyMMddHHmmss"));
                    }
                    else if (field.Type == 7)
                    {
                        DateTime dateValue = Convert.ToDateTime(FenroDex.GetDataValue(record, field.Name, string.Empty));
                        recordKey.AppendFormat("{0}_", dateValue.ToString("yyyyMMdd"));
                    }
                }
            }
            // The trailing '_' is trimmed; with no key column present the key is an empty string,
            // so all such rows share one dictionary slot.
            record["recordKey"] = recordKey.ToString().TrimEnd('_');
        }

        /// <summary>
        /// Every requested column is copied as its ToString() text, so a DBNull becomes an empty
        /// string; the recordKey is then added so the row can be indexed.
        /// </summary>
        public Hashtable ConvertRecord(IDataReader reader, List<string> fieldNames)
        {
            Hashtable rtnValue = new Hashtable();
            foreach (string name in fieldNames)
            {
                rtnValue[name] = reader[name].ToString();
            }
            SetRecordKey(rtnValue);
            return rtnValue;
        }

        /// <summary>
        /// Copies just the key columns the record holds, keeping their original objects, to serve
        /// as the WHERE filter for a delete.
        /// </summary>
        public Hashtable GetKeyRecord(Hashtable record)
        {
            Hashtable rtnValue = new Hashtable();

            foreach (DJDBField field in m_keyFields.Values)
            {
                if (record.ContainsKey(field.Name))
                {
                    rtnValue[field.Name] = record[field.Name];
                }
            }

            return rtnValue;
        }
        #endregion
        #region private method

        /// <summary>
        /// Doubles single quotes so text stays inside its SQL literal, e.g. O'Neil becomes
        /// 'O''Neil'; null becomes an empty string.
        /// </summary>
        private static string EscapeText(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns the trimmed input when it parses as a double under the invariant culture,
        /// otherwise "0"; " 12.5 " gives "12.5", while "1,000" and "abc" give "0".
        /// </summary>
        private static string CheckNumber(string value)
        {
            double number;
            // NumberStyles.Float accepts surrounding spaces, a leading sign, a decimal point and
            // an exponent but no thousands separators.
            if (value != null && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return value.Trim();
            }
            return "0";
        }

        /// <summary>
        /// Builds " WHERE a=... AND b=..." from those listed columns the record contains, using the
        /// same type rules as INSERT; a null or empty record yields an empty string.
        /// </summary>
        private string GetWHEREStatment(Hashtable record, ICollection<DJDBField> fields)
        {
            string rtnValue = string.Empty;
            if (record != null && record.Count > 0)
            {
                StringBuilder commandText = new StringBuilder();
                commandText.AppendFormat(@" WHERE ");
                foreach (DJDBField field in fields)
                {
                    if (record.ContainsKey(field.Name))
                    {
                        if (field.Type == 1)
                        {
                            string paramValue = FenroDex.GetDataValue(record, field.Name, string.Empty);
                            commandText.AppendFormat(" {0}='{1}' AND", field.Name, EscapeText(paramValue));
                        }
                        else if (field.Type == 2 || field.Type == 5)
                        {
                            string paramValue = FenroDex.GetDataValue(record, field.Name, "0");
                            commandText.AppendFormat(" {0}={1} AND", field.Name, CheckNumber(paramValue));
                        }
                        else if (field.Type == 6)
                        {
                            DateTime paramValue = Convert.ToDateTime(FenroDex.GetDataValue(record, field.Name, string.Empty));
                            commandText.AppendFormat(" {0}='{1}' AND", field.Name, paramValue.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture));
                        }
                        else if (field.Type == 7)
                        {
                            DateTime paramValue = Convert.ToDateTime(FenroDex.GetDataValue(record, field.Name, string.Empty));
                            // Type 7 columns are compared as CONVERT style 111 text, which is
                            // yyyy/mm/dd, so any time part in the stored value does not affect the
                            // match.
                            commandText.AppendFormat(" CONVERT(VARCHAR, {0}, 111)='{1}' AND", field.Name, paramValue.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture));
                        }
                    }
                }
                // Trimming the characters D, N and A strips the trailing "AND", e.g. " WHERE  id=5
                // AND" becomes " WHERE  id=5 ", with the space left as harmless whitespace.
                rtnValue = commandText.ToString().TrimEnd(@"DNA".ToCharArray());
            }
            return rtnValue;
        }

        /// <summary>
        /// Used by GetRecords when the caller passes no column list, so a null list selects every
        /// value column.
        /// </summary>
        private List<string> GetFieldNames()
        {
            List<string> rtnValue = new List<string>();
            foreach (DJDBField field in m_fields.Values)
            {
                rtnValue.Add(field.Name);
            }
            return rtnValue;
        }
        #endregion

        #region public method
        /// <summary>
        /// kind is a bit mask: bit value 1 registers the column as a value field, bit value 2 as a
        /// key field; kind 3 does both, and re-adding a name replaces the earlier entry.
        /// </summary>
        public void AddField(string name, int type, int kind)
        {
            DJDBField field = new DJDBField();
            field.Name = name;
            field.Type = type;
            // Math.Pow(2, 0) and Math.Pow(2, 1) are just the masks 1 and 2.
            if ((kind & (int)Math.Pow(2.0, 0.0)) > 0)
            {
                m_fields[name] = field;
            }
            if ((kind & (int)Math.Pow(2.0, 1.0)) > 0)
            {
                m_keyFields[name] = field;
            }
        }

        /// <summary>
        /// Batch write against a caller-loaded oldRecords map keyed by recordKey; type 0 inserts or
        /// updates, type 10 also deletes unmatched old rows, types 1 to 3 delegate to the
        /// four-argument overload and ignore oldRecords, type 4 only updates, type 5 only inserts,
        /// and other types return an empty result.
        /// </summary>
        public virtual DJTranstionResult SerRecords(ICollection<Hashtable> records, Dictionary<string, Hashtable> oldRecords, int type)
        {
            DJTranstionResult result = new DJTranstionResult();

            if (type == 0 || type == 10)
            {
                int count = 0;
                foreach (Hashtable record in records)
                {
                    string recordKey = FenroDex.GetDataValue(record, "recordKey", string.Empty);

                    if (!oldRecords.ContainsKey(recordKey))
                    {
                        count = InsertRecord(record);
                        result.InsertOK += count > 0 ? 1 : 0;
                        result.InsertError += count > 0 ? 0 : 1;
                        // IsConnectError latches: once any write returns 0 it stays true for the
                        // rest of the batch.
                        result.IsConnectError = result.IsConnectError ? true : count == 0;
                    }
                    else
                    {
                        count = UpdateRecord(record);
                        // UpdateOK grows by the affected row count, while InsertOK grows by one
                        // per record, so the two totals are not on the same scale.
                        result.UpdateOK += count > 0 ? count : 0;
                        result.UpdateError += count > 0 ? 0 : 1;
                        result.IsConnectError = result.IsConnectError ? true : count == 0;
                    }
                    // The caller's dictionary is changed here; after the loop it holds only the
                    // old rows that no incoming record matched.
                    oldRecords.Remove(recordKey);
                }

                // Leftover old rows are deleted by their key values, making the table mirror the
                // incoming set.
                if (type == 10)
                {
                    foreach (KeyValuePair<string, Hashtable> item in oldRecords)
                    {
                        Hashtable record = item.Value;
                        string recordKey = FenroDex.GetDataValue(record, "recordKey", string.Empty);
                        Hashtable keyRecord = GetKeyRecord(record);
                        count = DeleteRecord(keyRecord);
                        result.DeleteOK += count > 0 ? 1 : 0;
                        result.DeleteError += count > 0 ? 0 : 1;
                        result.IsConnectError = result.IsConnectError ? true : count == 0;
                    }
                }

                Db.IdleCheckCommit();
            }
            else if (type == 1)
            {
                // Four-argument call with clearAll 0 and type 1, so each record is deleted by key
                // and then re-inserted.
                result = SerRecords(records, new Hashtable(), 0, 1);
            }
            else if (type == 2)
            {
                result = SerRecords(records, new Hashtable(), 0, 2);
            }
            else if (type == 3)
            {
                // Passing no records with clearAll 1 and an empty filter makes DeleteRecord run
                // without WHERE and remove every row; the next call then inserts or updates the
                // incoming set.
                DJTranstionResult result1 = SerRecords(new Dictionary<string, Hashtable>().Values, new Hashtable(), 1, -1);
                result = SerRecords(records, new Hashtable(), 0, 0);
                result.DeleteOK += result1.DeleteOK;
                result.DeleteError += result1.DeleteError;
            }
            else if (type == 4)
            {
                // Type 4 updates every record without checking whether it exists and without
                // consulting UpdateCheckCallback.
                int count = 0;
                foreach (Hashtable record in records)
                {
                    count = UpdateRecord(record);
                    result.UpdateOK += count > 0 ? 1 : 0;
                    result.UpdateError += count > 0 ? 0 : 1;
                    result.IsConnectError = result.IsConnectError ? true : count == 0;
                }
                Db.IdleCheckCommit();
            }
            else if (type == 5)
            {
                // Type 5 inserts every record without looking up existing rows.
                int count = 0;
                foreach (Hashtable record in records)
                {
                    count = InsertRecord(record);
                    result.InsertOK += count > 0 ? 1 : 0;
                    result.InsertError += count > 0 ? 0 : 1;
                    result.IsConnectError = result.IsConnectError ? true : count == 0;
                }
                Db.IdleCheckCommit();
            }
            return result;
        }

        /// <summary>
        /// Loads its own old rows from the oldRecord filter instead of taking a map; clearAll 1
        /// first deletes all rows matching that filter and counts affected rows, with DeleteError
        /// raised only for a negative count.
        /// </summary>
        public virtual DJTranstionResult SerRecords(ICollection<Hashtable> records, Hashtable oldRecord, int clearAll, int type)
        {
            DJTranstionResult result = new DJTranstionResult();
            int count = 0;
            oldRecord = oldRecord == null ? new Hashtable() : oldRecord;
            if (clearAll == 1)
            {
                count = DeleteRecord(oldRecord);
                result.DeleteOK += count > 0 ? count : 0;
                result.DeleteError += count >= 0 ? 0 : 1;
                result.IsConnectError = result.IsConnectError ? true : count == 0;
            }

            // For types 1 and 2 the map stays empty, so the Remove call below has nothing to
            // remove.
            Dictionary<string, Hashtable> oldRecords = new Dictionary<string, Hashtable>();
            if (type == 0 || type == 10)
            {
                // Existing rows come back keyed by recordKey through ConvertRecord, which is what
                // lets the loop below match them to incoming records.
                oldRecords = GetRecords(oldRecord, null);
            }

            foreach (Hashtable record in records)
            {
                string recordKey = FenroDex.GetDataValue(record, "recordKey", string.Empty);
                if (type == 0 || type == 10)
                {
                    if (!oldRecords.ContainsKey(recordKey))
                    {
                        count = InsertRecord(record);
                        result.InsertOK += count > 0 ? 1 : 0;
                        result.InsertError += count > 0 ? 0 : 1;
                        result.IsConnectError = result.IsConnectError ? true : count == 0;
                    }
                    else
                    {
                        bool isOK = true;
                        if (UpdateCheckCallback != null)
                        {
                            // The callback gets the stored row first and the incoming row second;
                            // a zero or negative answer skips the update and leaves no counter
                            // changed.
                            int ret = UpdateCheckCallback(oldRecords[recordKey], record);
                            isOK = ret > 0 ? true : false;
                        }
                        if (isOK)
                        {
                            count = UpdateRecord(record);
                            result.UpdateOK += count > 0 ? count : 0;
                            result.UpdateError += count > 0 ? 0 : 1;
                            result.IsConnectError = result.IsConnectError ? true : count == 0;
                        }
                    }
                }
                else if (type == 1)
                {
                    Hashtable keyRecord = GetKeyRecord(record);
                    count = DeleteRecord(keyRecord);
                    result.DeleteOK += count > 0 ? 1 : 0;
                    result.DeleteError += count > 0 ? 0 : 1;
                    result.IsConnectError = result.IsConnectError ? true : count == 0;

                    count = InsertRecord(record);
                    result.InsertOK += count > 0 ? 1 : 0;
                    result.InsertError += count > 0 ? 0 : 1;
                    result.IsConnectError = result.IsConnectError ? true : count == 0;
                }
                else if (type == 2)
                {
                    Hashtable keyRecord = GetKeyRecord(record);
                    count = DeleteRecord(keyRecord);
                    result.DeleteOK += count > 0 ? 1 : 0;
                    result.DeleteError += count > 0 ? 0 : 1;
                    result.IsConnectError = result.IsConnectError ? true : count == 0;
                }
                oldRecords.Remove(recordKey);
            }

            // Only type 10 removes stored rows that matched the filter but were absent from the
            // incoming records.
            if (type == 10)
            {
                foreach (KeyValuePair<string, Hashtable> item in oldRecords)
                {
                    Hashtable record = item.Value;
                    string recordKey = FenroDex.GetDataValue(record, "recordKey", string.Empty);
                    Hashtable keyRecord = GetKeyRecord(record);
                    count = DeleteRecord(keyRecord);
                    result.DeleteOK += count > 0 ? 1 : 0;
                    result.DeleteError += count > 0 ? 0 : 1;
                    result.IsConnectError = result.IsConnectError ? true : count == 0;
                }
            }

            // One IdleCheckCommit closes the batch, after the per-write SetCheckCommit calls.
            Db.IdleCheckCommit();
            return result;
        }

        /// <summary>
        /// Always mirrors the incoming records onto the rows matched by oldRecord: inserts new
        /// keys, updates matched ones through the callback check, then deletes the rest; type 1
        /// additionally clears those rows before the lookup.
        /// </summary>
        public virtual DJTranstionResult SerRecords(ICollection<Hashtable> records, Hashtable oldRecord, int type)
        {
            DJTranstionResult result = new DJTranstionResult();
            int count = 0;
            oldRecord = oldRecord == null ? new Hashtable() : oldRecord;
            if (type == 1)
            {
                count = DeleteRecord(oldRecord);
                result.DeleteOK += count > 0 ? count : 0;
                result.DeleteError += count >= 0 ? 0 : 1;
                result.IsConnectError = result.IsConnectError ? true : count == 0;
            }
            // The lookup runs after the optional clear, so what it returns depends on whether the
            // storage shows the earlier delete inside the same batch.
            Dictionary<string, Hashtable> oldRecords = GetRecords(oldRecord, null);

            foreach (Hashtable record in records)
            {
                string recordKey = FenroDex.GetDataValue(record, "recordKey", string.Empty);
                if (!oldRecords.ContainsKey(recordKey))
                {
                    count = InsertRecord(record);
                    result.InsertOK += count > 0 ? 1 : 0;
                    result.InsertError += count > 0 ? 0 : 1;
                    result.IsConnectError = result.IsConnectError ? true : count == 0;
                }
                else
                {
                    bool isOK = true;
                    if (UpdateCheckCallback != null)
                    {
                        int ret = UpdateCheckCallback(oldRecords[recordKey], record);
                        isOK = ret > 0 ? true : false;
                    }
                    if (isOK)
                    {
                        count = UpdateRecord(record);
                        result.UpdateOK += count > 0 ? count : 0;
                        result.UpdateError += count > 0 ? 0 : 1;
                        result.IsConnectError = result.IsConnectError ? true : count == 0;
                    }
                    // Removal sits inside the update branch, so a key is dropped from the
                    // leftovers even when the callback vetoed the update.
                    oldRecords.Remove(recordKey);
                }
            }

            // Each leftover row is deleted by its key values, and DeleteOK here adds affected rows
            // rather than one per row.
            foreach (KeyValuePair<string, Hashtable> item in oldRecords)
            {
                oldRecord = GetKeyRecord(item.Value);
                count = DeleteRecord(oldRecord);
                result.DeleteOK += count > 0 ? count : 0;
                result.DeleteError += count > 0 ? 0 : 1;
                result.IsConnectError = result.IsConnectError ? true : count == 0;
            }
            Db.IdleCheckCommit();
            return result;
        }

        /// <summary>
        /// Writes a single row: insert when no stored row matches its key values, otherwise a
        /// callback-gated update; unlike SerRecords it does not call IdleCheckCommit.
        /// </summary>
        public virtual DJTranstionResult SetRecord(Hashtable record)
        {
            DJTranstionResult result = new DJTranstionResult();
            int count = 0;
            // The lookup filters on the key fields the record carries. A row that differs only
            // in a non-key value is found and updated.
            Hashtable oldRecord = GetRecord(GetKeyRecord(record), null);
            if (oldRecord == null)
            {
                count = InsertRecord(record);
                result.InsertOK += count > 0 ? 1 : 0;
                // InsertError and UpdateError count only negative results here, while a zero
                // result still sets IsConnectError.
                result.InsertError += count >= 0 ? 0 : 1;
                result.IsConnectError = result.IsConnectError ? true : count == 0;
            }
            else
            {
                bool isOK = true;
                if (UpdateCheckCallback != null)
                {
                    int ret = UpdateCheckCallback(oldRecord, record);
                    isOK = ret > 0 ? true : false;
                }
                if (isOK)
                {
                    count = UpdateRecord(record);
                    result.UpdateOK += count > 0 ? 1 : 0;
                    result.UpdateError += count >= 0 ? 0 : 1;
                    result.IsConnectError = result.IsConnectError ? true : count == 0;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns matching rows keyed by recordKey, so stored rows that share a key collapse into
        /// the last one read.
        /// </summary>
        public virtual Dictionary<string, Hashtable> GetRecords(Hashtable record, List<string> fieldNames)
        {
            Dictionary<string, Hashtable> rtnValue = new Dictionary<string, Hashtable>();
            StringBuilder valueStatment = new StringBuilder();
            StringBuilder commandText = new StringBuilder();
            
            // A null column list means all value columns; note the reader must supply every listed
            // name or ConvertRecord fails on it.
            fieldNames = fieldNames == null ? GetFieldNames() : fieldNames;

            commandText.Append(@"SELECT ");
            valueStatment.Remove(0, valueStatment.Length);
            foreach (string name in fieldNames)
            {
                valueStatment.AppendFormat(" {0},", name);
            }
            commandText.Append(valueStatment.ToString().TrimEnd(','));
            commandText.AppendFormat(" FROM {0} ", m_name);
            // The filter uses value columns, so filter entries whose names are only key columns
            // are ignored.
            commandText.Append(GetWHEREStatment(record, m_fields.Values));

            // The delegate turns the reader's current row into a Hashtable; it reuses the record
            // variable, which is safe only because the WHERE text was already built.
            Db.Storage.ExecuteReader(commandText.ToString(), delegate(IDataReader reader)
            {
                record = ConvertRecord(reader, fieldNames);
                string recordKey = FenroDex.GetDataValue(record, "recordKey", string.Empty);
                rtnValue[recordKey] = record;
            }
            );

            return rtnValue;
        }

        /// <summary>
        /// Runs one query per filter record and merges the results, with later queries overwriting
        /// earlier rows that share a recordKey.
        /// </summary>
        public virtual Dictionary<string, Hashtable> GetRecords(ICollection<Hashtable> records, List<string> fieldNames)
        {
            Dictionary<string, Hashtable> rtnValue = new Dictionary<string, Hashtable>();
            foreach (Hashtable record in records)
            {
                Dictionary<string, Hashtable> value = GetRecords(record, fieldNames);
                foreach (string recordKey in value.Keys)
                {
                    rtnValue[recordKey] = value[recordKey];
                }
            }
            return rtnValue;
        }

        /// <summary>
        /// Returns the first row of the keyed result, or null when nothing matched; with several
        /// matches, which one comes first follows the dictionary's enumeration order.
        /// </summary>
        public virtual Hashtable GetRecord(Hashtable record, List<string> fieldNames)
        {
            Hashtable rtnValue = null;
            Dictionary<string, Hashtable> records = GetRecords(record, fieldNames);
            foreach (Hashtable value in records.Values)
            {
                rtnValue = value;
                break;
            }
            return rtnValue;
        }

        /// <summary>
        /// Returns the MAX of the column as text; with no matching rows MAX is NULL and the DBNull
        /// text is an empty string, as is the initial value if the reader callback never runs.
        /// </summary>
        public virtual string GetMaxFieldValue(Hashtable record, string field)
        {
            string rtnValue = string.Empty;

            StringBuilder commandText = new StringBuilder();
            commandText.AppendFormat("SELECT MAX({0}) FROM {1}", field, m_name);
            commandText.Append(GetWHEREStatment(record, m_fields.Values));

            // The delegate keeps reader[0] as text, so a later call would overwrite an earlier
            // one.
            Db.Storage.ExecuteReader(commandText.ToString(), delegate(IDataReader reader)
            {
                rtnValue = reader[0].ToString();
            }
            );

            return rtnValue;
        }
        #endregion
    }
}
