/*
 * Builds the text the web service sends out and logs: default configuration XML, the response
 * envelope in XML or JSON, and two log formats. PrepareResponseContent picks a builder from the
 * content type. Each builder composes text only when neither a Buffer nor a non-empty DataStream
 * is already set. It keeps a ResponseMessage that is already set, encodes the message into Buffer
 * using the context's or the service's encoding, and then logs through wsService.LogContent.
 * GetLogContent and GetLogContentXml read request details from QueryMap and timing ticks from the
 * context. They return text and write nothing themselves.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace ZentaVio.WebService
{
    /// <summary>
    /// DJWebServiceTemplate.cs 用來組出不同格式的回應(預設格式已應用公司的定義而組立，其他格式依類型也可進行組立)。
    /// </summary>
    public class DJWebServiceTemplate
    {
        /// <summary>
        /// XML_HEADER takes the encoding name. XML_RESULT_BEGIN takes the state and a DateTime
        /// formatted as yyyyMMdd-HHmmss: eight date digits, a dash and six time digits. These
        /// fields are public and static but not readonly, so a reassignment changes every later
        /// response.
        /// </summary>
        public static string XML_HEADER = "<?xml version='1.0' encoding='{0}'?>";
        public static string XML_RESULT_BEGIN = "<Result Code='{0}' ServerTime='{1:yyyyMMdd-HHmmss}'>";
        public static string XML_RESULT_END = "</Result>";
        /// <summary>
        /// Takes the code, message and extra message in that order. PrepareResponseContent_Xml
        /// escapes the two message values with XmlEncode before filling them in.
        /// </summary>
        public static string XML_ERROR_STRING = "<Error Code='{0}' Msg='{1}' ExtraMsg='{2}'/>";
        public static string XML_SUCCUSS_BEGIN = "<Data>";
        public static string XML_SUCCUSS_END = "</Data>";
        /// <summary>
        /// The codes are strings. ERROR_EXCEPTION is parsed to an int for State, and
        /// ERROR_PARSE_CODE is passed as an error code.
        /// </summary>
        public static string ERROR_EXCEPTION = "9999";
        public static string ERROR_PARAMMISSING_CODE = "-4000";
        public static string ERROR_PARAM_CODE = "-4001";
        public static string ERROR_PARSE_CODE = "-4002";

        /// <summary>
        /// 回傳預設組態檔格式。
        /// </summary>
        public static string GetConfigString()
        {
            // The default 1 sets only bit 0, so the result has only the http prefix.
            return GetConfigString(1);
        }

        /// <summary>
        /// 回傳預設組態檔格式。
        /// <para>type = {0／1／2...}預設為1，(0:http / 1:https)目前在http支援http與https兩種格式。</para>
        /// </summary>
        public static string GetConfigString(int type)
        {
            // The document is built by joining fixed-width segments with no newlines, so the
            // result is a single line. The padding spaces fall between tags or attributes, so they
            // do not change the element content.
            string retrunString = string.Empty;

            //無此WebService表示應答訊息，是由程式內部產生的
            string content = "";
            content += "<WebService encoding=\"big5\" >                                                    ";
            content += "                                                                                   ";
            content += "  <ErrorMessages >                                                                 ";
            content += "    <ErrorMessage code=\"WS10000\" message=\"無此模組\"              extraMessage=\"\" /> ";
            content += "    <ErrorMessage code=\"WS10010\" message=\"無可使用資源\"           extraMessage=\"\" /> ";
            content += "    <ErrorMessage code=\"WS10020\" message=\"無回應資料\"             extraMessage=\"\" /> ";
            // {%IP%} and {%HTTPLISTENER%} are placeholders left in the text. Nothing in this class
            // replaces them.
            content += "    <ErrorMessage code=\"WS10030\" message=\"IP Filter({%IP%})\"    extraMessage=\"\" /> ";
            content += "    <ErrorMessage code=\"WS10040\" message=\"Timeout Error\"        extraMessage=\"\" /> ";
            content += "    <ErrorMessage code=\"WS10050\" message=\"系統維護中\"             extraMessage=\"\" /> ";
            content += "  </ErrorMessages>                                                                 ";
            content += "                                                                                   ";
            content += "  <HttpListener>                                                                   ";
            content += "    <Prefixes>                                                                     ";
            // type is a bit mask. Bit 0 (value 1) adds the http prefix and bit 1 (value 2) adds
            // the https prefix. For example, 3 gives both, 2 gives only https, and 0 or 4 leaves
            // Prefixes empty.
            if ((type & (int)Math.Pow(2, 0)) > 0)
                content += "      <Prefixe value=\"http://+/{%HTTPLISTENER%}/\" />                         ";
            if ((type & (int)Math.Pow(2, 1)) > 0)
                content += "      <Prefixe value=\"https://+/{%HTTPLISTENER%}/\" />                        ";
            content += "    </Prefixes>                                                                    ";
            content += "  </HttpListener>                                                                  ";
            content += "                                                                                   ";
            // Two processors, one holding module GETMESSAGE and one holding SETMESSAGE. The task
            // count and taskTimeout are fixed in the text.
            content += "  <Processors task=\"30\" taskTimeout=\"10000\" >                                  ";
            content += "    <Processor>                                                                    ";
            content += "      <Modules>                                                                    ";
            content += "        <Module id=\"GETMESSAGE\" />                                               ";
            content += "      </Modules>                                                                   ";
            content += "    </Processor>                                                                   ";
            content += "    <Processor>                                                                    ";
            content += "      <Modules>                                                                    ";
            content += "        <Module id=\"SETMESSAGE\" />                                               ";
            content += "      </Modules>                                                                   ";
            content += "    </Processor>                                                                   ";
            content += "  </Processors>                                                                    ";
            content += "                                                                                   ";
            content += "</WebService>                                                                      ";

            retrunString = content;


            return retrunString;
        }

        /// <summary>
        /// 回傳預設組態檔格式。
        /// </summary>
        public static string GetConfigString(string prefix)
        {
            // Produces the same document as GetConfigString(int), except that Prefixes holds
            // exactly the one given prefix.
            string retrunString = string.Empty;

            //無此WebService表示應答訊息，是由程式內部產生的
            string content = "";
            content += "<WebService encoding=\"big5\" >                                                    ";
            content += "                                                                                   ";
            content += "  <ErrorMessages >                                                                 ";
            content += "    <ErrorMessage code=\"WS10000\" message=\"無此模組\"              extraMessage=\"\" /> ";
            content += "    <ErrorMessage code=\"WS10010\" message=\"無可使用資源\"           extraMessage=\"\" /> ";
            content += "    <ErrorMessage code=\"WS10020\" message=\"無回應資料\"             extraMessage=\"\" /> ";
            content += "    <ErrorMessage code=\"WS10030\" message=\"IP Filter({%IP%})\"    extraMessage=\"\" /> ";
            content += "    <ErrorMessage code=\"WS10040\" message=\"Timeout Error\"        extraMessage=\"\" /> ";
            content += "    <ErrorMessage code=\"WS10050\" message=\"系統維護中\"             extraMessage=\"\" /> ";
            content += "  </ErrorMessages>                                                                 ";
            content += "                                                                                   ";
            content += "  <HttpListener>                                                                   ";
            content += "    <Prefixes>                                                                     ";
            // prefix is inserted into the attribute as it is, with no escaping. A quote or angle
            // bracket in it would change the XML structure, so the caller must pass an
            // attribute-safe value.
            content += "      <Prefixe value=\"" + prefix + "\" />                                         ";
            content += "    </Prefixes>                                                                    ";
            content += "  </HttpListener>                                                                  ";
            content += "                                                                                   ";
            content += "  <Processors task=\"30\" taskTimeout=\"10000\" >                                  ";
            content += "    <Processor>                                                                    ";
            content += "      <Modules>                                                                    ";
            content += "        <Module id=\"GETMESSAGE\" />                                               ";
            content += "      </Modules>                                                                   ";
            content += "    </Processor>                                                                   ";
            content += "    <Processor>                                                                    ";
            content += "      <Modules>                                                                    ";
            content += "        <Module id=\"SETMESSAGE\" />                                               ";
            content += "      </Modules>                                                                   ";
            content += "    </Processor>                                                                   ";
            content += "  </Processors>                                                                    ";
            content += "                                                                                   ";
            content += "</WebService>                                                                      ";

            retrunString = content;

            return retrunString;
        }

        /// <summary>
        /// 組合例外訊息
        /// </summary>
        public static void PrepareExceptionContent(DJWebService wsService, DJWebServiceContext wsContext, Exception ex, string extraMessage)
        {
            //Prepare Error message
            wsContext.State = FenroDex.GetDataValueInt(DJWebServiceTemplate.ERROR_EXCEPTION, "0");
            // State becomes the int parsed from ERROR_EXCEPTION. The formatted exception goes into
            // ResponseCDATA, which both response builders emit after the error element or body.
            wsContext.ResponseCDATA = FenroDex.FormatException(ex);
            // The error code is always ERROR_PARSE_CODE, whatever the exception type. extraMessage
            // is passed through.
            wsService.PrepareErrorMessage(wsContext, DJWebServiceTemplate.ERROR_PARSE_CODE, extraMessage);
            // Only sets fields and logs. No response bytes are produced here.
            wsService.LogContent(wsContext);
        }

        /// <summary>
        /// 組合回應物件(PrepareResponseContent_Xml)。
        /// </summary>
        public static void PrepareResponseContent(DJWebService wsService, DJWebServiceContext wsContext)
        {
            // ContentType is matched by substring, and xml is tested first, so a type containing
            // both words gets XML. Null, empty or any other type also falls back to XML.
            string type = FenroDex.GetDataValue(wsContext.ContentType, string.Empty, 0);

            if (type.Contains("xml"))
            {
                PrepareResponseContent_Xml(wsService, wsContext);
            }
            else if (type.Contains("json"))
            {
                PrepareResponseContent_Json(wsService, wsContext);
            }
            else
            {
                PrepareResponseContent_Xml(wsService, wsContext);
            }
        }

        /// <summary>
        /// 組合回應物件。
        /// </summary>
        public static void PrepareResponseContent_Xml(DJWebService wsService, DJWebServiceContext wsContext)
        {
            byte[] responseBuffer = new byte[] { };
            StringBuilder sb = new StringBuilder();
            // The name comes from the context and falls back to the service's XmlEncoding. The
            // same name is written into the XML header, so the declared encoding matches the bytes
            // produced below.
            string encodeName = FenroDex.GetDataValue(wsContext.XmlEncoding, wsService.XmlEncoding, 0);
            Encoding encode = Encoding.GetEncoding(encodeName);
            encode = ((encode == null) ? Encoding.GetEncoding(950) : encode);
            try
            {

                //有時Processor會直接指定Buffer物件回來不需要使用DataStream
                if (wsContext.Buffer == null && (wsContext.DataStream == null || wsContext.DataStream.IsEmpty()))
                {
                    // A ResponseMessage that is already set is kept as it is and only encoded.
                    // Otherwise the full envelope is assembled from the context's fields.
                    if (string.IsNullOrEmpty(wsContext.ResponseMessage))
                    {
                        sb.AppendFormat(XML_HEADER, encodeName);
                        // Result opens with State and the current server time.
                        sb.AppendFormat(XML_RESULT_BEGIN, wsContext.State.ToString(), DateTime.Now);

                        // ResponseComment is placed before the error or body without escaping.
                        if (!string.IsNullOrEmpty(wsContext.ResponseComment))
                        {
                            sb.Append(wsContext.ResponseComment);
                        }

                        // A non-empty ErrorCode replaces the body entirely, and ResponseBody is
                        // ignored. The two messages go through XmlEncode, but ErrorCode is
                        // inserted as it is. The extra DateTime argument has no placeholder in the
                        // format and does not appear.
                        if (!string.IsNullOrEmpty(wsContext.ErrorCode))
                        {
                            //Error
                            sb.AppendFormat(XML_ERROR_STRING, wsContext.ErrorCode, FenroDex.XmlEncode(wsContext.ErrorMessage), FenroDex.XmlEncode(wsContext.ExtraMessage), DateTime.Now);
                        }
                        else
                        {
                            //Body
                            sb.Append(wsContext.ResponseBody);
                        }

                        // The CDATA section is added in both the error case and the body case,
                        // after a newline inside the section.
                        if (!string.IsNullOrEmpty(wsContext.ResponseCDATA))
                        {
                            sb.Append("<![CDATA[\n");
                            sb.Append(wsContext.ResponseCDATA);
                            sb.Append("]]>\n");
                        }


                        sb.Append(XML_RESULT_END);

                        // Stored back on the context so that LogContent and later readers see the
                        // composed text.
                        wsContext.ResponseMessage = sb.ToString();
                    }

                    //Generate responseBuffer message
                    wsContext.Buffer = encode.GetBytes(wsContext.ResponseMessage);
                }

                // Logging runs on every successful path, including when a preset Buffer or
                // DataStream skipped composition.
                wsService.LogContent(wsContext);
            }
            catch (Exception x)
            {
                // Fallback: the text built so far plus the formatted exception becomes the
                // response, and State is set from ERROR_EXCEPTION. If that also throws, only an
                // error line is logged, and Buffer keeps whatever value it had.
                try
                {
                    sb.AppendFormat(FenroDex.FormatException(x));
                    wsContext.State = FenroDex.GetDataValueInt(DJWebServiceTemplate.ERROR_EXCEPTION, "0");
                    wsContext.ResponseMessage = sb.ToString();
                    wsContext.Buffer = encode.GetBytes(wsContext.ResponseMessage);
                    wsService.LogContent(wsContext);
                }
                catch (Exception y)
                {
                    // Cleared so that the logged text holds only the method label, not the partial
                    // response.
                    sb.Remove(0, sb.Length);
                    sb.AppendFormat("DJWebServiceTemplate::PrepareResponseContent Error");
                    FenroDex.LogException(sb.ToString(), y, 10, null);
                }
            }
        }

        /// <summary>
        /// 組合回應物件。
        /// </summary>
        public static void PrepareResponseContent_Json(DJWebService wsService, DJWebServiceContext wsContext)
        {
            StringBuilder sb = new StringBuilder();
            string encodeName = FenroDex.GetDataValue(wsContext.XmlEncoding, wsService.XmlEncoding, 0);
            Encoding encode = Encoding.GetEncoding(encodeName);
            encode = ((encode == null) ? Encoding.GetEncoding(950) : encode);

            // When Json_OutputPrefix is true, the keys Code, ServerTime, Msg and ExtraMsg get an @
            // in front, so Code becomes @Code. When it is false, the plain names are used.
            string prx = "@";
            if (!wsContext.Json_OutputPrefix)
                prx = "";

            try
            {
                //有時Processor會直接指定Buffer物件回來不需要使用DataStream
                if (wsContext.Buffer == null && (wsContext.DataStream == null || wsContext.DataStream.IsEmpty()))
                {

                    if (string.IsNullOrEmpty(wsContext.ResponseMessage))
                    {
                        sb.Append("{");
                        sb.Append("\"Result\":{");
                        // Example with the prefix on and State 0: {"Result":{"@Code":"0"
                        // ,"@ServerTime":"..." , followed by the Error object or the body.
                        sb.AppendFormat("\"{0}Code\":\"{1}\" ,", prx, wsContext.State.ToString());
                        sb.AppendFormat("\"{0}ServerTime\":\"{1:yyyyMMdd-HHmmss}\" ,", prx, DateTime.Now);

                        // On error, the messages go through JsonEscape, but ErrorCode and State
                        // are not escaped. Without an error, ResponseBody is inserted as it is,
                        // right after the comma that follows ServerTime, so it is expected to be
                        // member text rather than a whole object.
                        if (!string.IsNullOrEmpty(wsContext.ErrorCode))
                        {
                            //Error
                            sb.Append("\"Error\":{");
                            sb.AppendFormat("\"{0}Code\":\"{1}\" ,", prx, wsContext.ErrorCode);
                            sb.AppendFormat("\"{0}Msg\":\"{1}\" ,", prx, JsonEscape(wsContext.ErrorMessage));
                            sb.AppendFormat("\"{0}ExtraMsg\":\"{1}\" ", prx, JsonEscape(wsContext.ExtraMessage));
                            sb.Append("}");
                        }
                        else
                        {
                            //Body
                            sb.Append(wsContext.ResponseBody);
                        }

                        if (!string.IsNullOrEmpty(wsContext.ResponseCDATA))
                        {
                            // A comma is written before CDATA only when an Error object comes
                            // before it. After a body, no comma is added here.
                            sb.AppendFormat("{0}\"CDATA\":\"{1}\"", (!string.IsNullOrEmpty(wsContext.ErrorCode)) ? "," : "", JsonEscape(wsContext.ResponseCDATA));
                        }

                        // Closes Result and then the outer object.
                        sb.Append("}");
                        sb.Append("}");

                        wsContext.ResponseMessage = sb.ToString();
                    }

                    //Generate responseBuffer message
                    wsContext.Buffer = encode.GetBytes(wsContext.ResponseMessage);
                }

                // Logging runs on every successful path, as in the XML builder.
                wsService.LogContent(wsContext);
            }
            catch (Exception x)
            {
                // Same fallback as the XML builder. The response becomes the exception text
                // appended to the partial output, so it is not JSON.
                try
                {
                    sb.AppendFormat(FenroDex.FormatException(x));
                    wsContext.State = FenroDex.GetDataValueInt(DJWebServiceTemplate.ERROR_EXCEPTION, "0");
                    wsContext.ResponseMessage = sb.ToString();
                    wsContext.Buffer = encode.GetBytes(wsContext.ResponseMessage);
                    wsService.LogContent(wsContext);
                }
                catch (Exception y)
                {
                    sb.Remove(0, sb.Length);
                    sb.AppendFormat("DJWebServiceTemplate::PrepareResponseContent_Json Error");
                    FenroDex.LogException(sb.ToString(), y, 10, null);
                }
            }
        }

        internal static string JsonEscape(string s)
        {
            StringBuilder b = new StringBuilder();
            if (s == null) return string.Empty;
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': b.Append("\\\""); break;
                    case '\\': b.Append("\\\\"); break;
                    case '\n': b.Append("\\n"); break;
                    case '\r': b.Append("\\r"); break;
                    case '\t': b.Append("\\t"); break;
                    default:
                        if (c < ' ') b.AppendFormat("\\u{0:x4}", (int)c);
                        else b.Append(c);
                        break;
                }
            }
            return b.ToString();
        }





        /// <summary>
        /// Log訊息    
        /// </summary>
        public static StringBuilder GetLogContent(DJWebServiceContext wsContext)
        {
            // Builds a plain-text block of three header lines plus optional extras. The error
            // branch adds Err and Msg to the first line, logs ResponseMessage whenever it is set,
            // and logs ResponseBody only at LogLevel above 0. The success branch logs one combined
            // response field, only at LogLevel above 0.
            StringBuilder buffer = new StringBuilder();

            //寫Log
            string module = FenroDex.GetDataValue(wsContext.QueryMap, "_module", string.Empty, 0);
            string query_url = FenroDex.GetDataValue(wsContext.QueryMap, "query_url", string.Empty, 0);
            string query_aid = FenroDex.GetDataValue(wsContext.QueryMap, "query_aid", string.Empty, 0);
            string query_method = FenroDex.GetDataValue(wsContext.QueryMap, "query_method", string.Empty, 0);

            // The URL is cut to its first 50000 characters before logging.
            query_url = (query_url.Length > 50000) ? query_url.Substring(0, 50000) : query_url;

            string p_id = FenroDex.GetDataValue(wsContext.QueryMap, "processor_id", string.Empty, 0);
            string p_index = FenroDex.GetDataValue(wsContext.QueryMap, "processor_index", string.Empty, 0);
            string p_beginDateTime = FenroDex.GetDataValue(wsContext.QueryMap, "processor_beginTimeTick", string.Empty, 0);
            string p_enterDateTime = FenroDex.GetDataValue(wsContext.QueryMap, "processor_enterTimeTick", string.Empty, 0);
            string p_waitCount = FenroDex.GetDataValue(wsContext.QueryMap, "processor_waitCount", string.Empty, 0);

            // Processor times are stored as tick strings. Non-empty ones are parsed to long and
            // formatted, and empty ones stay empty. A string that does not parse uses the default
            // "0".
            p_beginDateTime = (!string.IsNullOrEmpty(p_beginDateTime)) ? DJDateInfo.GetTimeInfo(new DateTime(FenroDex.GetDataValueLong(p_beginDateTime, "0")), 1) : p_beginDateTime;
            p_enterDateTime = (!string.IsNullOrEmpty(p_enterDateTime)) ? DJDateInfo.GetTimeInfo(new DateTime(FenroDex.GetDataValueLong(p_enterDateTime, "0")), 1) : p_enterDateTime;

            string m_time = DJDateInfo.GetTimeInfo(new DateTime(wsContext.ModuleBeginTick), 1);
            string m_cost = wsContext.ModuleCost.ToString();
            string m_other = wsContext.ModuleOther.ToString();

            string clientIP = wsContext.ClientIP;
            string beginTime = DJDateInfo.GetTimeInfo(new DateTime(wsContext.BeginTick), 1);
            string expireTime = DJDateInfo.GetTimeInfo(new DateTime(wsContext.ExpireTimeTick), 1);
            long tmp_ticks = DateTime.Now.Ticks;
            // Ticks are 100 ns each, so dividing by 10000 gives milliseconds. For example,
            // 25,000,000 ticks since BeginTick logs as Cost=[2500]. The cost is measured at log
            // time, not at the moment the response finished.
            long costTime = (tmp_ticks - wsContext.BeginTick) / 10000;

            StringBuilder sb = new StringBuilder();
            if (string.IsNullOrEmpty(wsContext.ErrorCode))
            {
                sb.AppendFormat("\r\n");
                // Eleven fields in a fixed order. The format indices 0 to 10 must stay in step
                // with the argument list.
                sb.AppendFormat("Host=[{0}] P_ID=[{1}] P_Index[{2}] ExpireTime=[{3}] Remote=[{4}] AID=[{5}] Module=[{6}] PoolType=[{7}] Source=[{8}] Supplier=[{9}] Encoding=[{10}]\r\n"//基本格式
                    , Environment.MachineName, p_id, p_index, expireTime, clientIP, query_aid, module, wsContext.PoolType, wsContext.SourceId, wsContext.SupplierId, wsContext.XmlEncoding);
                sb.AppendFormat("P_Begin=[{0}] P_Enter=[{1}] P_WairCount=[{2}] M_Begin=[{3}] M_Cost=[{4}] M_Other=[{5}] \r\n"
                    , p_beginDateTime, p_enterDateTime, p_waitCount, m_time, m_cost, m_other);
                sb.AppendFormat("Begin=[{0}] Cost=[{1}] AID=[{2}] Action=[({3}){4}]\r\n", beginTime, costTime.ToString(), query_aid, query_method, query_url);
                if (!string.IsNullOrEmpty(wsContext.Log))
                {
                    // Free-text Log and the LogSB builder are both appended if present, each on
                    // its own line.
                    sb.AppendFormat("{0}\r\n", wsContext.Log);
                }
                //使用StringBUilder產生
                if (wsContext.LogSB != null && wsContext.LogSB.Length > 0)
                {
                    sb.AppendFormat("{0}\r\n", wsContext.LogSB.ToString());
                }
                //額外紀錄Response物件
                if (wsContext.LogLevel > 0)
                {
                    // Uses ResponseMessage, or ResponseBody when the message is empty.
                    string resPonse = FenroDex.GetDataValue(wsContext.ResponseMessage, wsContext.ResponseBody, 0);
                    sb.AppendFormat("ResponseMessage,Body=[{0}]\r\n", resPonse);
                }
            }
            else
            {
                sb.AppendFormat("\r\n");
                // Error variant of the first line: the same fields plus Err and Msg. The message
                // is logged unescaped.
                sb.AppendFormat("Host=[{0}] P_ID=[{1}] P_Index=[{2}] ExpireTime=[{3}] Remote=[{4}] AID=[{5}] Module=[{6}] PoolType=[{7}] Source=[{8}] Supplier=[{9}] Encoding=[{10}] Err=[{11}] Msg=[{12}]\r\n"//基本格式
                    , Environment.MachineName, p_id, p_index, expireTime, clientIP, query_aid, module, wsContext.PoolType, wsContext.SourceId, wsContext.SupplierId, wsContext.XmlEncoding, wsContext.ErrorCode, wsContext.ErrorMessage);
                sb.AppendFormat("P_Begin=[{0}] P_Enter=[{1}] P_WairCount=[{2}] M_Begin=[{3}] M_Cost=[{4}] M_Other=[{5}] \r\n"
                    , p_beginDateTime, p_enterDateTime, p_waitCount, m_time, m_cost, m_other);
                sb.AppendFormat("Begin=[{0}] Cost=[{1}] AID=[{2}] Action=[({3}){4}]\r\n", beginTime, costTime.ToString(), query_aid, query_method, query_url);
                if (!string.IsNullOrEmpty(wsContext.Log))
                {
                    sb.AppendFormat("{0}\r\n", wsContext.Log);
                }
                //使用StringBUilder產生
                if (wsContext.LogSB != null && wsContext.LogSB.Length > 0)
                {
                    sb.AppendFormat("{0}\r\n", wsContext.LogSB.ToString());
                }
                // On error, ResponseMessage is logged whenever it is set, regardless of LogLevel.
                if (!string.IsNullOrEmpty(wsContext.ResponseMessage))
                {
                    sb.AppendFormat("ResponseMessage=[{0}]\r\n", wsContext.ResponseMessage);
                }
                if (wsContext.LogLevel > 0)
                {
                    sb.AppendFormat("ResponseBody=[{0}]\r\n", wsContext.ResponseBody);
                }
            }

            buffer = sb;

            return buffer;
        }

        /// <summary>
        /// Xml格式Log訊息。
        /// </summary>
        public static StringBuilder GetLogContentXml(DJWebServiceContext wsContext)
        {
            // Gives the same kind of record as GetLogContent, but as XML: one Logs element with
            // request attributes, one Log child, then XmlLog text. The error branch drops host and
            // adds err and msg. Host, ssn, action and msg go through XmlEncode. The other
            // attribute values, such as aid, module, p_id and remote, are inserted as they are.
            StringBuilder buffer = new StringBuilder();

            //寫Log
            string module = FenroDex.GetDataValue(wsContext.QueryMap, "_module", string.Empty, 0);
            string query_url = FenroDex.GetDataValue(wsContext.QueryMap, "query_url", string.Empty, 0);
            string query_aid = FenroDex.GetDataValue(wsContext.QueryMap, "query_aid", string.Empty, 0);
            string query_ssn = FenroDex.GetDataValue(wsContext.QueryMap, "query_ssn", string.Empty, 0);
            string p_id = FenroDex.GetDataValue(wsContext.QueryMap, "processor_id", string.Empty, 0);
            string p_index = FenroDex.GetDataValue(wsContext.QueryMap, "processor_index", string.Empty, 0);

            // The URL is cut to 50000 characters here too, before it is escaped into the action
            // attribute.
            query_url = (query_url.Length > 50000) ? query_url.Substring(0, 50000) : query_url;

            string clientIP = wsContext.ClientIP;
            string beginTime = DJDateInfo.GetTimeInfo(new DateTime(wsContext.BeginTick), 1);
            string expireTime = DJDateInfo.GetTimeInfo(new DateTime(wsContext.ExpireTimeTick), 1);
            long tmp_ticks = DateTime.Now.Ticks;
            // Milliseconds since BeginTick, computed the same way as in GetLogContent.
            long costTime = (tmp_ticks - wsContext.BeginTick) / 10000;

            StringBuilder sb = new StringBuilder();
            if (string.IsNullOrEmpty(wsContext.ErrorCode))
            {
                sb.AppendFormat("<Logs ");
                sb.AppendFormat(" host='{0}'", FenroDex.XmlEncode(Environment.MachineName));
                sb.AppendFormat(" begin='{0}'", beginTime);
                sb.AppendFormat(" cost='{0}'", costTime.ToString());
                sb.AppendFormat(" p_id='{0}'", p_id);
                sb.AppendFormat(" p_index='{0}'", p_index);
                sb.AppendFormat(" expireTime='{0}'", expireTime);
                sb.AppendFormat(" remote='{0}'", clientIP);
                sb.AppendFormat(" ssn='{0}'", FenroDex.XmlEncode(query_ssn));
                sb.AppendFormat(" aid='{0}'", query_aid);
                sb.AppendFormat(" module='{0}'", module);
                sb.AppendFormat(" >\r\n");
                sb.AppendFormat("<Log ");
                sb.AppendFormat(" begin='{0}'", beginTime);
                sb.AppendFormat(" cost='{0}'", costTime.ToString());
                sb.AppendFormat(" aid='{0}'", query_aid);
                sb.AppendFormat(" action='{0}'", FenroDex.XmlEncode(query_url));
                sb.AppendFormat(" />\r\n");

                // XmlLog is inserted without escaping, so it must already be valid XML content for
                // the Logs element to stay well-formed.
                if (!string.IsNullOrEmpty(wsContext.XmlLog))
                {
                    sb.AppendFormat("{0}\r\n", wsContext.XmlLog);
                }

                sb.AppendFormat("</Logs>");
            }
            else
            {
                // The error branch has no host attribute. It adds err, unescaped, and msg, escaped
                // with XmlEncode.
                sb.AppendFormat("<Logs ");
                sb.AppendFormat(" begin='{0}'", beginTime);
                sb.AppendFormat(" cost='{0}'", costTime.ToString());
                sb.AppendFormat(" p_id='{0}'", p_id);
                sb.AppendFormat(" p_index='{0}'", p_index);
                sb.AppendFormat(" expireTime='{0}'", expireTime);
                sb.AppendFormat(" remote='{0}'", clientIP);
                sb.AppendFormat(" ssn='{0}'", FenroDex.XmlEncode(query_ssn));
                sb.AppendFormat(" aid='{0}'", query_aid);
                sb.AppendFormat(" module='{0}'", module);
                sb.AppendFormat(" err='{0}'", wsContext.ErrorCode);
                sb.AppendFormat(" msg='{0}'", FenroDex.XmlEncode(wsContext.ErrorMessage));
                sb.AppendFormat(" >\r\n");
                sb.AppendFormat("<Log ");
                sb.AppendFormat(" begin='{0}'", beginTime);
                sb.AppendFormat(" cost='{0}'", costTime.ToString());
                sb.AppendFormat(" aid='{0}'", query_aid);
                sb.AppendFormat(" action='{0}'", FenroDex.XmlEncode(query_url));
                sb.AppendFormat(" />\r\n");

                if (!string.IsNullOrEmpty(wsContext.XmlLog))
                {
                    sb.AppendFormat("{0}\r\n", wsContext.XmlLog);
                }

                sb.AppendFormat("</Logs>");
            }

            buffer = sb;

            return buffer;
        }
    }
}
