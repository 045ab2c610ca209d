/*
 * Runs named stored procedures for a web-service module, caching one command per name and
 * appending timing lines to the request context's text and XML logs. A name is either plain, using
 * the dbConnectionString connection id, or connection:procedure, where the prefix picks the
 * connection. PrepareDbResource registers names and builds their commands now or later; ExecuteSP
 * checks a connection out, gets or builds the command, runs it with rebuild-and-retry steps and
 * checks the connection back in. Output parameters of each run fill ErrorID, ErrorMsg and
 * ErrorToken. HTTP helpers fetch text or bytes, or read a simulation file, with the same timing
 * log.
 */
namespace ZentaVio.WebService{using System;using System.Xml;using System.Collections.Generic;using System.Collections;using System.Data;using System.Text;using System.Web;using System.Data.SqlClient;using System.Configuration;using System.Configuration.Install;using System.Management;using System.Messaging;using System.ServiceModel;using System.ServiceModel.Configuration;using System.ServiceModel.Web;using System.ServiceProcess;using System.Diagnostics;
using System.IO;
using System.Net;
using System.IO.Compression;

using ZentaVio.DB;
public class DJWebServiceDbModule:DJWebServiceModule
{
    /// <summary>
    /// Set by GenCommandResult after each procedure run; they hold only the last run's values and
    /// are shared by every call on this instance.
    /// </summary>
    private int m_errorId;
    private string m_errorMsg;
    private string m_errorToken;

    private string m_connectionConfigId=string.Empty;
    /// <summary>
    /// Cloned connection configuration nodes keyed by connection id, each carrying an added timeout
    /// attribute.
    /// </summary>
    private Dictionary<string,XmlNode> m_connectionConfigNodes=new Dictionary<string,XmlNode>();
    /// <summary>
    /// Commands keyed by the name as registered, connection prefix included; only commands whose
    /// Status is 1 are stored.
    /// </summary>
    private Dictionary<string, IDJDBCommand> m_sqlCommands = new Dictionary<string, IDJDBCommand>();
    /// <summary>
    /// Scratch buffer shared by ExecuteSP, the HTTP helpers and ExecuteFinsish; each clears it
    /// before writing.
    /// </summary>
    private StringBuilder m_spSB = new StringBuilder();
    /// <summary>
    /// Procedure names from PrepareDbResource, in call order and with duplicates kept.
    /// </summary>
    private List<string> m_spNames = new List<string>();
    private string m_comment = string.Empty;

    /// <summary>
    /// Error code handed to PrepareErrorMessage when a command is missing, cannot be built or fails
    /// to execute.
    /// </summary>
    public string ERROR_DB_CODE="-4030";
    public string XML_SUCCUSS_BEGIN="<Data>";
    public string XML_SUCCUSS_END = "</Data>";

    public string Comment
    {
        set
        {
            m_comment = value;
        }
        get
        {
            return m_comment;
        }
    }
    public int ErrorID
    {
        get
        {
            return m_errorId;
        }
    }
    public string ErrorMsg
    {
        get
        {
            return m_errorMsg;
        }
    }
    public string ErrorToken
    {
        get
        {
            return m_errorToken;
        }
    }
    public string ConnectionConfigId
    {
        get
        {
            return m_connectionConfigId;
        }
    }

    /// <summary>
    /// 启动初始化处理
    /// </summary>
    /// <returns>1-成功    else-失败</returns>
    public override int Init()
    {
        int res = 0;
        // A value of -1 becomes 1 before base initialisation; any other value is kept.
        CanResourceInit = (CanResourceInit == -1 ? 1 : CanResourceInit);
        res = base.Init();
        // Connection id used for procedure names without a prefix, with "1" passed as the
        // fallback.
        m_connectionConfigId = FenroDex.GetDataValue(Config.ConfNode, "dbConnectionString", "1", 0);
        return res;
    }
    /// <summary>
    /// GetConnectionConfigNode
    /// </summary>
    /// <param name="connectionConfigId"></param>
    /// <returns></returns>
    private XmlNode GetConnectionConfigNode(string connectionConfigId)
    {
        XmlNode node = null;
        // The server is asked only when the id is not cached; a null node is not cached, so the
        // lookup repeats on the next call and null is returned.
        if (!m_connectionConfigNodes.ContainsKey(connectionConfigId))
        {
            XmlNode newNode=Server.GetDbConnectionStringNode(connectionConfigId);
            if(newNode!=null)
            {
                // Cloning leaves the server's node untouched while the timeout attribute is added;
                // TaskTimeout is divided by 1000 with integer division, so 30000 gives "30" and
                // 999 gives "0".
                newNode = newNode.Clone();
                int timeout = TaskTimeout / 1000;
                FenroDex.SetAttribute(newNode, "timeout", timeout.ToString());
                m_connectionConfigNodes[connectionConfigId]= newNode;
            }
        }
        if (m_connectionConfigNodes.ContainsKey(connectionConfigId))
        {
            node = m_connectionConfigNodes[connectionConfigId];
        }
        return node;
    }

    /// <summary>
    /// 处理Content
    /// </summary>
    /// <param name="wsContent">webservice上下文</param>
    public override void ProcessContent(DJWebServiceContext wsContent)
    {
    }
    /// <summary>
    /// PrepareResource
    /// </summary>
    /// <param name="processor"></param>
    /// <returns></returns>
    public override int PrepareResource(DJWebServiceContentProcessor processor)
    {
        int res = 1;
        // Builds commands, opening connections where needed, for every name registered so far.
        GetSqlCommands(1);
        return res;
    }
    /// <summary>
    /// PrepareDbResource
    /// </summary>
    /// <param name="resources"></param>
    /// <returns></returns>
    public int PrepareDbResource(string[] resources)
    {
        int res = 1;
        // The names go to the base PrepareResource overload first and are then recorded here for
        // command building.
        PrepareResource(resources);
        foreach (string spName in resources)
        {
            m_spNames.Add(spName);
        }
        // Commands are built now only when CanResourceInit is 1; otherwise
        // PrepareResource(processor) builds them, or ExecuteSP creates each on first use.
        if (CanResourceInit == 1)
        {
            GetSqlCommands(1);
        }
        return res;
    }

    /// <summary>
    /// CreateSqlCommand
    /// </summary>
    /// <param name="spName"></param>
    /// <returns></returns>
    private IDJDBCommand CreateSqlCommand(IDJDBConnecttion connection, string spName)
    {
        IDJDBCommand sqlCommand = connection.CreateDbCommand();
        // "2:usp_a" splits into connection "2" and procedure "usp_a"; if the split gives fewer
        // than two parts, both become empty.
        if (spName.Contains(":"))
        {
            string[] items = FenroDex.GetStringSplitArray(spName, ':');
            string connectionId = (items.Length > 1 ? items[0] : string.Empty);
            spName = (items.Length > 1 ? items[1] : string.Empty);
            XmlNode connectionNode = GetConnectionConfigNode(connectionId);
            // The init result is not checked here; GetSqlCommand decides by the command's Status.
            int resInit = sqlCommand.Init(connection, connectionNode, spName);
        }
        else
        {
            string connectionId = m_connectionConfigId;
            XmlNode connectionNode = GetConnectionConfigNode(connectionId);
            int resInit = sqlCommand.Init(connection, connectionNode, spName);
        }
        return sqlCommand;
    }
    /// <summary>
    /// GetSqlCommand
    /// </summary>
    /// <param name="buildConnection"></param>
    /// <returns></returns>
    private Dictionary<string, IDJDBCommand> GetSqlCommands(int buildConnection)
    {
        // Returns the shared cache itself, not a copy.
        Dictionary<string, IDJDBCommand> sqlCommands = m_sqlCommands;
        foreach (string spName0 in m_spNames)
        {
            string spName = spName0;
            if (spName.Contains(":"))
            {
                string[] items = FenroDex.GetStringSplitArray(spName, ':');
                string connectionId = (items.Length > 1 ? items[0] : string.Empty);
                spName = (items.Length > 1 ? items[1] : string.Empty);
                IDJDBConnecttion connection0 = Server.CheckOutDBConnection(connectionId);
                // The full prefixed name spName0 is passed on, so the cache key matches the name
                // ExecuteSP looks up later; CreateSqlCommand parses the prefix again.
                GetSqlCommand(connection0, spName0, buildConnection);
                // Each connection is checked back in as soon as its command is prepared.
                Server.CheckInDBConnection(connection0);
            }
            else
            {
                string connectionId = m_connectionConfigId;
                IDJDBConnecttion connection = Server.CheckOutDBConnection(connectionId);
                GetSqlCommand(connection, spName, buildConnection);
                Server.CheckInDBConnection(connection);
            }
        }
        return sqlCommands;
    }
    /// <summary>
    /// GetSqlCommand
    /// </summary>
    /// <param name="spName"></param>
    /// <returns></returns>
    protected IDJDBCommand GetSqlCommand(IDJDBConnecttion connection, string spName, int buildConnection)
    {
        IDJDBCommand command = null;
        // A cached command is returned as it is even if its Status has since dropped; ExecuteSP
        // deals with that case.
        if (m_sqlCommands.ContainsKey(spName))
        {
            command = m_sqlCommands[spName];
        }
        else
        {
            IDJDBCommand sqlCommand = CreateSqlCommand(connection, spName);
            // With buildConnection 1 a not-ready command gets one rebuild of connection and
            // command; ExecuteSP passes 0 and runs its own rebuild.
            if (sqlCommand.Status == 0 && buildConnection == 1)
            {
                connection.BuildConnection();
                sqlCommand.BuildCommand(connection);
            }
            // Only ready commands are cached; otherwise null is returned and the next call creates
            // a fresh command.
            if (sqlCommand.Status == 1)
            {
                m_sqlCommands[spName] = sqlCommand;
                command = sqlCommand;
            }
        }
        return command;
    }

    /// <summary>
    /// 获得监视信息
    /// </summary>
    /// <param name="mesg"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public override int GetMonitorInfo(StringBuilder mesg, int type)
    {
        mesg.AppendFormat("<DJWebServiceDbModule ");
        base.GetMonitorInfo(mesg, type);
        mesg.AppendFormat(" >");
        mesg.AppendFormat("<DJDBCommands>");
        // Each cached command gives one DJDBCommand element whose attributes come from its name,
        // the performance measure kept under that name and the command itself.
        foreach(KeyValuePair<string, IDJDBCommand> kvp in m_sqlCommands)
        {
            string sp = kvp.Key;
            IDJDBCommand sqlCommand = kvp.Value;
            DJPerformanceMeasure pm = GetPerformanceMeasure(sp);
            mesg.AppendFormat("<DJDBCommand ");
            mesg.AppendFormat(" sp='{0}' ",sp);
            pm.GetMonitorInfo(mesg, type);
            sqlCommand.GetMonitorInfo(mesg, 0);
            mesg.AppendFormat(" />");
        }
        mesg.AppendFormat("</DJDBCommands>");
        mesg.AppendFormat("</DJWebServiceDbModule>");
        return 1;
    }

    /// <summary>
    /// ProcessSP
    /// </summary>
    /// <param name="wsContent"></param>
    /// <param name="message"></param>
    /// <returns></returns>
    public int ExecuteSP(DJWebServiceContext wsContent, string spName, Hashtable paraMap, DJDBSQLStoredProcedureHelpReaderCallback callback)
    {
        // Adapter for callbacks that expect a SqlDataReader: the reader is converted with as, so a
        // reader of any other type arrives as null.
        return ExecuteSP(wsContent, spName, paraMap, new DJDBStoredProcedureHelpReaderCallback((setID, reader) => { callback(setID, reader as SqlDataReader); }));
    }
    /// <summary>
    /// Returns 1 on success, -1 when execution did not succeed after the retries, and -2 when no
    /// command could be had or the procedure returned a negative value.
    /// </summary>
    public virtual int ExecuteSP(DJWebServiceContext wsContent, string spName, Hashtable paraMap, DJDBStoredProcedureHelpReaderCallback callback)
    {
        int i = 0,res = 0,code = 0;
        DJPerformanceMeasure pm = GetPerformanceMeasure(spName);
        pm.Start(0);
        string connectionId = m_connectionConfigId;
        // Only the connection id is taken from a prefixed name; the full name stays the cache key.
        if (spName.Contains(":"))
        {
            string[] items = FenroDex.GetStringSplitArray(spName, ':');
            connectionId = (items.Length > 1 ? items[0] : string.Empty);
        }
        IDJDBConnecttion connection=Server.CheckOutDBConnection(connectionId);
        IDJDBCommand sqlCommand = GetSqlCommand(connection, spName, 0);
        // No ready command: the connection is returned and an error prepared, without running
        // anything or writing a log line.
        if (sqlCommand == null)
        {
            Server.CheckInDBConnection(connection);
            Server.PrepareErrorMessage(wsContent, ERROR_DB_CODE, string.Empty);
            i = -2;
        }
        else
        {
            if (sqlCommand.Status == 0)
            {
                // Each ReTry:n marker in ModuleOther records which recovery step this request went
                // through.
                wsContent.ModuleOther.AppendFormat("ReTry:1,");
                connection.BuildConnection();
                sqlCommand.BuildCommand(connection);
            }
            // If the rebuild did not help, i becomes -2, but res is still 0, so the checks below
            // overwrite it with -1 and a log line is still written.
            if (sqlCommand.Status == 0)
            {
                Server.PrepareErrorMessage(wsContent, ERROR_DB_CODE, string.Empty);
                i = -2;
            }
            else
            {
                res = sqlCommand.ExecuteReader(connection, paraMap, false, callback);
                // A result of -100 triggers one rebuild and one more run.
                if (res==-100)
                {
                    wsContent.ModuleOther.AppendFormat("ReTry:2,");
                    connection.BuildConnection();
                    sqlCommand.BuildCommand(connection);
                    res = sqlCommand.ExecuteReader(connection, paraMap, false, callback);
                }
                // A result of 0, first or after the -100 retry, rebuilds again; a further run
                // happens only when the context allows error retries, and if that also fails the
                // connection is rebuilt once more.
                if (res == 0)
                {
                    wsContent.ModuleOther.AppendFormat("ReTry:3,");
                    connection.BuildConnection();
                    sqlCommand.BuildCommand(connection);
                    if (wsContent.ErrorRetry > 0)
                    {
                        res = sqlCommand.ExecuteReader(connection, paraMap, false, callback);
                        if (res <= 0)
                        {
                            wsContent.ModuleOther.AppendFormat("ReTry:4,");
                            connection.BuildConnection();
                        }
                    }
                }
            }
            
            pm.Stop(0);
            // The procedure's return value is read only after a positive result; otherwise -1 goes
            // into the log.
            code = res > 0 ? GetCommandReturnInt(sqlCommand):-1;
            m_spSB.Remove(0, m_spSB.Length);
            // Also loads ErrorID, ErrorMsg and ErrorToken from the output parameters, which the
            // branches below use.
            GenCommandResult(sqlCommand, m_spSB);
            string aid = FenroDex.GetDataValue(wsContent.QueryMap, "query_aid", string.Empty, 0);
            wsContent.Log = FenroDex.GetDataValue(wsContent.Log, string.Empty, 0);
            wsContent.Log += GetPerformanceMeasureLog(pm, aid, code.ToString(), m_spSB.ToString());
            wsContent.XmlLog = FenroDex.GetDataValue(wsContent.XmlLog, string.Empty, 0);
            wsContent.XmlLog += GetPerformanceMeasureLogXml(pm, aid, code.ToString(), m_spSB.ToString());
            // Execution failure is checked before the return value; the command is rebuilt for the
            // next call, and the procedure's own message, when present, replaces the prepared one.
            if (res <= 0)
            {
                Server.PrepareErrorMessage(wsContent, ERROR_DB_CODE, string.Empty);
                wsContent.ErrorMessage = !string.IsNullOrEmpty(m_errorMsg) ? m_errorMsg : wsContent.ErrorMessage;
                sqlCommand.BuildCommand(connection);
                i = -1;
            }
            else if (code < 0)
            {
                // A negative return value uses the procedure's @errorid as the error code, so a
                // return of -1 with @errorid 1203 gives code "1203".
                Server.PrepareErrorMessage(wsContent, m_errorId.ToString(), string.Empty);
                wsContent.ErrorMessage = !string.IsNullOrEmpty(m_errorMsg) ? m_errorMsg : wsContent.ErrorMessage;
                i = -2;
            }
            else
            {
                i = 1;
            }
            // The connection is checked in on every path that obtained a command.
            Server.CheckInDBConnection(connection);
        }
        return i;
    }
    /// <summary>
    /// GetCommandReturnInt
    /// </summary>
    /// <param name="sqlCommand"></param>
    /// <returns></returns>
    public virtual int GetCommandReturnInt(IDJDBCommand sqlCommand)
    {
        return sqlCommand.GetCommandReturnValue();
    }
    /// <summary>
    /// GenCommandResult
    /// </summary>
    /// <param name="sqlCommand"></param>
    /// <param name="sb"></param>
    public virtual void GenCommandResult(IDJDBCommand sqlCommand, StringBuilder sb)
    {
        // A missing @errorid gives 0 through the "0" fallback; the two string outputs fall back to
        // empty.
        m_errorId = FenroDex.GetDataValueInt(sqlCommand.GetCommandOutputValueString("@errorid"), "0");
        m_errorMsg = FenroDex.GetDataValue(sqlCommand.GetCommandOutputValueString("@errormesg"), string.Empty, 0);
        m_errorToken = FenroDex.GetDataValue(sqlCommand.GetCommandOutputValueString("@errortoken"), string.Empty, 0);
        // The rest writes a T-SQL batch that declares the output variables, adds the command's own
        // log text and prints the outputs, so the logged Action reads as a runnable call.
        sb.Append("\r\nBEGIN\r\n");
        sb.Append("DECLARE @oid_p         INT;\r\n");
        sb.Append("DECLARE @errorid_p     INT;\r\n");
        sb.Append("DECLARE @errormesg_p   VARCHAR(200)\r\n");
        sb.Append("DECLARE @errortoken_p  VARCHAR(500)\r\n");
        sqlCommand.GenerateLogMessage(sb);
        sb.Append("\r\n");
        sb.Append("PRINT @errorid_p;\r\n");
        sb.Append("PRINT @errormesg_p;\r\n");
        sb.Append("PRINT @errortoken_p;\r\n");
        sb.Append("END\r\n");
    }

    /// <summary>
    /// GetHttpResponseString
    /// </summary>
    /// <param name="wsContent"></param>
    /// <param name="simulate"></param>
    /// <param name="url"></param>
    /// <param name="method"></param>
    /// <param name="timeout"></param>
    /// <param name="cookieContainer"></param>
    /// <param name="contentType"></param>
    /// <param name="encoding"></param>
    /// <returns></returns>
    public string GetHttpResponseString(DJWebServiceContext wsContent, string simulate, string url, string method, int timeout, CookieContainer cookieContainer, string contentType, Encoding encoding)
    {
        string rspString = string.Empty;
        string rspString2 = string.Empty;
        // HTTP timing is kept under the module ID followed by "_q".
        string sp = ID + "_q";
        DJPerformanceMeasure pm = GetPerformanceMeasure(sp);
        m_spSB.Remove(0, m_spSB.Length);
        pm.Start(0);
        // A non-empty simulate value is used as a configuration file path: the file's root node is
        // returned as outer XML, and if no root is loaded the response is empty.
        if (!string.IsNullOrEmpty(simulate))
        {
            m_spSB.Append(simulate);
            DJXmlConfig xmlConfig = new DJXmlConfig();
            xmlConfig.SetConfigFile(simulate, null);
            rspString2 = xmlConfig.ConfNode != null ? xmlConfig.ConfNode.OuterXml : string.Empty;
        }
        else
        {
            m_spSB.Append(url);
            rspString2 = FenroDex.GetHttpResponseString(url, method, timeout, cookieContainer, contentType, encoding);
        }
        rspString2 = FenroDex.GetDataValue(rspString2, string.Empty, 0);
        // An empty response prepares an error on the context, but the empty string is still
        // returned, so callers must check it.
        if (string.IsNullOrEmpty(rspString2))
        {
            Server.PrepareErrorMessage(wsContent, DJWebService.ERROR_RESPONSE_NONE, string.Empty);
        }
        pm.Stop(0);
        string aid = FenroDex.GetDataValue(wsContent.QueryMap, "query_aid", string.Empty, 0);
        wsContent.Log = FenroDex.GetDataValue(wsContent.Log, string.Empty, 0);
        // rspString is still empty at this point, so the logged code is empty; it takes the
        // response only below.
        wsContent.Log += GetPerformanceMeasureLog(pm, aid, rspString.ToString(), m_spSB.ToString());
        wsContent.XmlLog = FenroDex.GetDataValue(wsContent.XmlLog, string.Empty, 0);
        wsContent.XmlLog += GetPerformanceMeasureLogXml(pm, aid, rspString.ToString(), m_spSB.ToString());
        rspString = rspString2;
        return rspString;
    }
    /// <summary>
    /// GetHttpResponseByte
    /// </summary>
    /// <param name="wsContent"></param>
    /// <param name="simulate"></param>
    /// <param name="url"></param>
    /// <param name="method"></param>
    /// <param name="timeout"></param>
    /// <param name="cookieContainer"></param>
    /// <param name="contentType"></param>
    /// <returns></returns>
    public byte[] GetHttpResponseByte(DJWebServiceContext wsContent, string simulate, string url, string method, int timeout, CookieContainer cookieContainer, string contentType)
    {
        byte[] rspByte2 = null;
        string sp = ID + "_q";
        DJPerformanceMeasure pm = GetPerformanceMeasure(sp);
        m_spSB.Remove(0, m_spSB.Length);
        pm.Start(0);
        if (!string.IsNullOrEmpty(simulate))
        {
            // A simulate path that does not exist leaves the result null, which is reported as an
            // empty response; the simulate path is not written into the log action.
            if (File.Exists(simulate))
            {
                rspByte2 = FenroDex.ReadFileStream(simulate);
            }
        }
        else
        {
            m_spSB.Append(url);
            rspByte2 = FenroDex.GetHttpResponseByte(url, method, timeout, cookieContainer, contentType);
        }
        if (rspByte2 == null)
        {
            Server.PrepareErrorMessage(wsContent, DJWebService.ERROR_RESPONSE_NONE, string.Empty);
        }
        pm.Stop(0);
        string aid = FenroDex.GetDataValue(wsContent.QueryMap, "query_aid", string.Empty, 0);
        // Unlike the string variant these assign instead of append, replacing any earlier log text
        // in the context.
        wsContent.Log = GetPerformanceMeasureLog(pm, aid, string.Empty, m_spSB.ToString());
        wsContent.XmlLog = GetPerformanceMeasureLogXml(pm, aid, string.Empty, m_spSB.ToString());
        return rspByte2;
    }
    /// <summary>
    /// GetPerformanceMeasureLog
    /// </summary>
    /// <param name="performanceMeasure"></param>
    /// <param name="aid"></param>
    /// <param name="code"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public virtual string GetPerformanceMeasureLog(DJPerformanceMeasure performanceMeasure, string aid, string code, string action)
    {
        DJPerformanceInfo performanceInfo = performanceMeasure.Item(0);
        // LastBegin is used as DateTime ticks; Last is divided by 10000 with integer division, so
        // 2,500,000 becomes 250.
        string begin = DJDateInfo.GetTimeInfo(new DateTime(performanceInfo.LastBegin), 1);
        StringBuilder mesg = new StringBuilder();
        mesg.AppendFormat("Begin=[{0}] Cost=[{1}] AID=[{2}] Code=[{3}] Action=[{4}]\r\n", begin, (performanceInfo.Last / 10000).ToString(), aid, code, action);
        return mesg.ToString();
    }
    /// <summary>
    /// GetPerformanceMeasureLogXml
    /// </summary>
    /// <param name="performanceMeasure"></param>
    /// <param name="aid"></param>
    /// <param name="code"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public virtual string GetPerformanceMeasureLogXml(DJPerformanceMeasure performanceMeasure, string aid, string code, string action)
    {
        DJPerformanceInfo performanceInfo = performanceMeasure.Item(0);
        string begin = DJDateInfo.GetTimeInfo(new DateTime(performanceInfo.LastBegin), 1);
        StringBuilder mesg = new StringBuilder();
        // Same values as the text line as one Log element, without the action.
        mesg.AppendFormat("<Log type='db'");
        mesg.AppendFormat(" begin='{0}'",begin);
        mesg.AppendFormat(" cost='{0}'", (performanceInfo.Last / 10000).ToString());
        mesg.AppendFormat(" aid='{0}'", aid);
        mesg.AppendFormat(" code='{0}'", code);
        mesg.AppendFormat(" />\r\n");
        return mesg.ToString();
    }

    /// <summary>
    /// ExecuteFinsish
    /// </summary>
    /// <param name="wsContent"></param>
    /// <param name="message"></param>
    public virtual void ExecuteFinsish(DJWebServiceContext wsContent, StringBuilder message)
    {
        ExecuteFinsish(wsContent,message.ToString());
    }
    /// <summary>
    /// ExecuteFinsish
    /// </summary>
    /// <param name="wsContent"></param>
    /// <param name="message"></param>
    public virtual void ExecuteFinsish(DJWebServiceContext wsContent, string message)
    {
        // A body is built only when no error code is set; otherwise the response body is not
        // touched.
        if (string.IsNullOrEmpty(wsContent.ErrorCode))
        {
            m_spSB.Remove(0,m_spSB.Length);
            m_spSB.Append(XML_SUCCUSS_BEGIN);
            m_spSB.Append(message);
            m_spSB.Append(XML_SUCCUSS_END);
            wsContent.ResponseBody = m_spSB.ToString();
            wsContent.ResponseComment = Comment;
        }
    }

    /// <summary>
    /// BuildSqlCommand
    /// </summary>
    /// <param name="connection"></param>
    /// <param name="spName"></param>
    public void BuildSqlCommand(DJDBSQLConnecttion connection, string spName)
    {
        // Unknown names are ignored; only a cached command is rebuilt on the given connection.
        if (m_sqlCommands.ContainsKey(spName))
        {
            m_sqlCommands[spName].BuildCommand(connection);
        }
    }
    /// <summary>
    /// HasColumn
    /// </summary>
    /// <param name="dr"></param>
    /// <param name="columnName"></param>
    /// <returns></returns>
    public bool HasColumn(IDataRecord dr, string columnName)
    {
        // Linear scan over the field names, compared ignoring case with the invariant culture.
        for (int i = 0; i < dr.FieldCount; i++)
        {
            if (dr.GetName(i).Equals(columnName, StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }
}
}
