/*
 * Turns one SDFrame into a fixed-width text report. GetFixReportFromSDReport and
 * GetFixReportFromSDReport_Code08 accept report type "03", "04" or "02", pick a body builder, and
 * put a header of codes, head fields, lengths and a key in front of its output. The first entry
 * point reads head field "8" to choose the EVTAVIK, GARVANEX or default family of builders. The
 * Code08 entry point always uses the default futures and recap builders and a shorter stock
 * builder. Each builder reads values from the frame's Data table by the decimal text of an index
 * constant, then pads and cuts each text value to a fixed width or prints numbers as zero-padded
 * whole numbers. Every builder except the EVTAVIK recap returns "" when its BID or AID check
 * fails, and both entry points turn an empty body or any exception into "", so callers get either
 * a full record or an empty string.
 */
namespace ZentaVio.MessageBasic
{
using System;
using System.Collections;
using System.Text;

/// <summary>
/// Index constants for the fields of an SDFrame. Data tables are keyed by the decimal text of these
/// numbers, so BID is read with key "2" and SEQNO with key "27". ErrorMsg and ERRORMSG share index
/// 60.
/// </summary>
public class DJReportDataIndex
{
    /// <summary>
    /// Indices 1 through 71 follow one another with no gap, written partly in hex: 0x10 is 16, 0x1b
    /// is 27 and 0x47 is 71. The only value used twice is 60.
    /// </summary>
    public static readonly int OPCODE = 1;
    public static readonly int BID = 2;
    public static readonly int AID = 3;
    public static readonly int ORDERNO = 4;
    public static readonly int TT = 5;
    public static readonly int OT = 6;
    public static readonly int PT = 7;
    public static readonly int BS = 8;
    public static readonly int STOCKID = 9;
    public static readonly int COMMID1 = 10;
    public static readonly int COMMID2 = 11;
    public static readonly int PRODTYPE = 12;
    public static readonly int ORDERKIND = 13;
    public static readonly int OPENCODE = 14;
    public static readonly int BS1 = 15;
    public static readonly int BS2 = 0x10;
    public static readonly int TRADETYPE = 0x11;
    public static readonly int PRICE = 0x12;
    public static readonly int PRICE1 = 0x13;
    public static readonly int PRICE2 = 20;
    public static readonly int MATCHAVG = 0x15;
    public static readonly int QTY = 0x16;
    public static readonly int QTYBEFORE = 0x17;
    public static readonly int QTYORG = 0x18;
    public static readonly int QTYMATCH = 0x19;
    public static readonly int QTYLEFT = 0x1a;
    public static readonly int SEQNO = 0x1b;
    public static readonly int MATCHNO = 0x1c;
    public static readonly int ROID = 0x1d;
    public static readonly int DATE = 30;
    public static readonly int TIME = 0x1f;
    public static readonly int DATASRC = 0x20;
    public static readonly int MATCHQTYFLAG = 0x21;
    public static readonly int PRGMINSQ = 0x22;
    public static readonly int PRGMTYPE = 0x23;
    public static readonly int SETTLETYPE = 0x24;
    public static readonly int RBROKERID = 0x25;
    public static readonly int SALES = 0x26;
    public static readonly int GMATCHNO = 0x27;
    public static readonly int SUBID = 40;
    public static readonly int UBID = 0x29;
    public static readonly int CURRENCY = 0x2a;
    public static readonly int ERRORCODE = 0x2b;
    public static readonly int MSGTIME = 0x2c;
    public static readonly int KGIRPSMSG1 = 0x2d;
    public static readonly int KGIRPSMSG2 = 0x2e;
    public static readonly int KGIRPSMSG3 = 0x2f;
    public static readonly int KGIRPSMSG4 = 0x30;
    public static readonly int PUSHMSGTYPE = 0x31;
    public static readonly int PUSHMSGDATA = 50;
    public static readonly int PUSHALLTITLE = 0x33;
    public static readonly int PUSHALLDATA = 0x34;
    public static readonly int PUSHALLLINK = 0x35;
    public static readonly int SESSION = 0x36;
    public static readonly int TDATE = 0x37;
    public static readonly int ACCOUNTID = 0x38;
    public static readonly int PRICESTOP = 0x39;
    public static readonly int STRATEGYTYPE = 0x3a;
    public static readonly int TIME2 = 0x3b;
    public static readonly int ErrorMsg = 60;
    public static readonly int ERRORMSG = 60;
    public static readonly int LASTSRC = 0x3d;
    public static readonly int FIXEDMONEY_AMOUNT = 0x3e;
    public static readonly int STRATEGY_BEGINTIME = 0x3f;
    public static readonly int STRATEGY_ENDTIME = 0x40;
    public static readonly int EXPIREDDATE = 0x41;
    public static readonly int QTY_EXT = 0x42;
    public static readonly int QTYBEFORE_EXT = 0x43;
    public static readonly int QTYORG_EXT = 0x44;
    public static readonly int QTYMATCH_EXT = 0x45;
    public static readonly int QTYLEFT_EXT = 70;
    public static readonly int QTYTYPE = 0x47;
    /// <summary>
    /// The values from here on sit in separate blocks: 0x3e9 to 0x3eb are 1001 to 1003, 0x44d to
    /// 0x44f are 1101 to 1103, 0x4b1 to 0x4b5 are 1201 to 1205, and 0x4ba, 0x4c4 and 0x4ce are
    /// 1210, 1220 and 1230.
    /// </summary>
    public static readonly int VALRIVIA_EMGTT = 0x3e9;
    public static readonly int VELVIBEX_TERACOLS = 0x3ea;
    public static readonly int VELVIBEX_RCMARK = 0x3eb;
    public static readonly int IB_CATE = 0x44d;
    public static readonly int IB_GroupType = 0x44e;
    public static readonly int IB_GroupId = 0x44f;
    public static readonly int SSN = 0x4b1;
    public static readonly int RATEFORECAST = 0x4b2;
    public static readonly int CURRENCYSETTLEMENT = 0x4b3;
    public static readonly int NETAMTBASE = 0x4b4;
    public static readonly int NETAMT = 0x4b5;
    public static readonly int SOLACE_EMGTT = 0x4ba;
    public static readonly int SOLNOBEX_WEBID = 0x4c4;
    public static readonly int DRATATRA_ORDERWITHMATCH = 0x4ce;
    /// <summary>
    /// 0x2710 is 10000.
    /// </summary>
    public static readonly int MAX_INDEX = 0x2710;

    /// <summary>
    /// Builds the full record for type "03", "04" or "02". After the chosen builder returns the
    /// body, the result is "04", then head field 3 and head field 2 at 8 characters each, then
    /// "0001", then the key length and body length as 4 digits each, then the key and the body.
    /// Example: with an 11-character key and a 300-character body, the lengths read "0011" and
    /// "0300". The header before the key is 2+8+8+4+4+4 = 30 characters.
    /// </summary>
    public static string GetFixReportFromSDReport(SDFrame sdframe, string type)
    {
        string str = "";
        // A null frame or any other type string yields "" before the try block, so nothing is
        // logged in these cases.
        if ((sdframe == null) || ((type != "03") && (type != "04") && (type != "02")))
        {
            return "";
        }
        try
        {
            // Head fields 2 and 3 come from the Head table, not Data, and go into the header in
            // the order 3 then 2.
            string headField2 = FenroDex.GetDataValue(sdframe.Head, "2", "", 0);
            string headField3 = FenroDex.GetDataValue(sdframe.Head, "3", "", 0);
            // The key is BID followed by AID. Both are strings, and a numeric format such as
            // 0000000 has no effect on a string, so AID is inserted as is and not zero-padded: BID
            // "12" and AID "345" give "12345".
            string key = string.Format("{0}{1:0000000}", FenroDex.GetDataValue(sdframe.Data, BID.ToString(), "", 0), FenroDex.GetDataValue(sdframe.Data, AID.ToString(), "", 0));
            string body = "";
            string layout = FenroDex.GetDataValue(sdframe.Head, "8", "", 0);
            // Head field "8" chooses the layout family. GARVANEX has its own stock and futures
            // layouts but shares the default recap layout. Any value other than the two named ones
            // uses the default layouts.
            if (layout == "EVTAVIK")
            {
                if (type == "03")
                {
                    body = GetFixReportTW_EVTAVIK(sdframe);
                }
                else if (type == "04")
                {
                    body = GetFixReportTFE_EVTAVIK(sdframe);
                }
                else if (type == "02")
                {
                    body = GetFixReportRC_EVTAVIK(sdframe);
                }
            }
            else if (layout == "GARVANEX")
            {
                if (type == "03")
                {
                    body = GetFixReportTW_GARVANEX(sdframe);
                }
                else if (type == "04")
                {
                    body = GetFixReportTFE_GARVANEX(sdframe);
                }
                else if (type == "02")
                {
                    body = GetFixReportRC(sdframe);
                }
            } else {
                if (type == "03")
                {
                    body = GetFixReportTW(sdframe);
                }
                else if (type == "04")
                {
                    body = GetFixReportTFE(sdframe);
                }
                else if (type == "02")
                {
                    body = GetFixReportRC(sdframe);
                }
            }
            // An empty body means the chosen builder turned the frame down, for instance because
            // BID or AID is empty or too long. No header is built then.
            if (body == "")
            {
                return "";
            }
            // The header is assembled only after the body exists, because the body's length goes
            // into it.
            StringBuilder builder = new StringBuilder();
            builder.Append("04");
            // PadRight(8) followed by Substring(0, 8) fixes the width at exactly 8. "AB" becomes
            // "AB" plus six blanks, and a 10-character value keeps only its first 8 characters.
            // Nearly every text field below uses this pattern.
            builder.Append(headField3.PadRight(8).Substring(0, 8));
            // Unlike the line above, the head value is passed to AppendFormat as the format
            // string. Any brace in it is therefore parsed as format syntax and can throw, and the
            // catch block then returns "".
            builder.AppendFormat(headField2.PadRight(8).Substring(0, 8));
            builder.Append("0001");
            // Both lengths count characters of the built strings. A length above 9999 would print
            // more than 4 digits, because this format pads but never cuts.
            builder.AppendFormat("{0:0000}", key.Length);
            builder.AppendFormat("{0:0000}", body.Length);
            builder.Append(key);
            builder.Append(body);
            str = builder.ToString();
        }
        catch (Exception exception)
        {
            // Any exception, from a builder or from formatting, is logged with the method name and
            // message. The method then returns "", just as it does for rejected input.
            str = "";
            StringBuilder builder2 = new StringBuilder();
            builder2.AppendFormat("DJReportDataIndex::GetFixReportFromSDReport Error ({0})", exception.Message);
            FenroDex.LogException(builder2, exception, 10, null);
        }
        return str;
    }

    /// <summary>
    /// Builds a header of the same shape as GetFixReportFromSDReport, but it starts with "08" and
    /// has "00000001" in place of "0001", so the header before the key is 34 characters. It ignores
    /// head field "8": stocks always use GetFixReportTW_128, futures the default GetFixReportTFE
    /// and recaps the default GetFixReportRC.
    /// </summary>
    public static string GetFixReportFromSDReport_Code08(SDFrame sdframe, string type)
    {
        string str = "";
        if ((sdframe == null) || ((type != "03") && (type != "04") && (type != "02")))
        {
            return "";
        }
        try
        {
            string headField2 = FenroDex.GetDataValue(sdframe.Head, "2", "", 0);
            string headField3 = FenroDex.GetDataValue(sdframe.Head, "3", "", 0);
            string key = string.Format("{0}{1:0000000}", FenroDex.GetDataValue(sdframe.Data, BID.ToString(), "", 0), FenroDex.GetDataValue(sdframe.Data, AID.ToString(), "", 0));
            string body = "";
            if (type == "03")
            {
                body = GetFixReportTW_128(sdframe);
            }
            else if (type == "04")
            {
                body = GetFixReportTFE(sdframe);
            }
            else if (type == "02")
            {
                body = GetFixReportRC(sdframe);
            }
            if (body == "")
            {
                return "";
            }
            StringBuilder builder = new StringBuilder();
            builder.Append("08");
            builder.Append(headField3.PadRight(8).Substring(0, 8));
            builder.AppendFormat(headField2.PadRight(8).Substring(0, 8));
            builder.Append("00000001");
            builder.AppendFormat("{0:0000}", key.Length);
            builder.AppendFormat("{0:0000}", body.Length);
            builder.Append(key);
            builder.Append(body);
            str = builder.ToString();
        }
        catch (Exception exception)
        {
            str = "";
            StringBuilder builder2 = new StringBuilder();
            builder2.AppendFormat("DJReportDataIndex::GetFixReportFromSDReport_Code08 Error ({0})", exception.Message);
            FenroDex.LogException(builder2, exception, 10, null);
        }
        return str;
    }

    /// <summary>
    /// Default stock body. It writes "03" and then the order fields in a fixed sequence of widths,
    /// and ends with ROID, ORDERKIND, TIME2, a four-decimal price and trailing blanks. BID must be
    /// 1 to 4 characters and AID 1 to 7, otherwise the method returns "" and the caller drops the
    /// report.
    /// </summary>
    private static string GetFixReportTW(SDFrame sdframe)
    {
        string matchNo;
        string seqNo;
        string time2;
        string str = "";
        Hashtable data = sdframe.Data;
        string bid = FenroDex.GetDataValue(data, BID.ToString(), "", 0);
        string aid = FenroDex.GetDataValue(data, AID.ToString(), "", 0);


        if (((bid == "") || (aid == "")) || ((bid.Length > 4) || (aid.Length > 7)))
        {
            return "";
        }

        StringBuilder builder = new StringBuilder();
        // The body opens with its own "03" type code, separate from the "04" or "08" that starts
        // the header.
        builder.Append("03");
        
        builder.Append(FenroDex.GetDataValue(data, OPCODE.ToString(), "", 0).PadRight(2).Substring(0, 2));
        builder.Append(bid.PadRight(4).Substring(0, 4));
        builder.Append(aid.PadRight(7).Substring(0, 7));
        builder.Append(FenroDex.GetDataValue(data, ORDERNO.ToString(), "", 0).PadRight(5).Substring(0, 5));
        builder.Append(FenroDex.GetDataValue(data, TT.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append(FenroDex.GetDataValue(data, OT.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append(FenroDex.GetDataValue(data, STOCKID.ToString(), "", 0).PadRight(6).Substring(0, 6));
        // The price is scaled to two decimals and printed as an 8-digit whole number: 12.35 gives
        // 1235, printed as 00001235. Any fraction left after scaling is rounded by the custom
        // format, not cut.
        double price = FenroDex.GetDataValueDouble(data, PRICE.ToString(), "0") * 100.0;
        builder.AppendFormat("{0:00000000}", price);
        builder.Append(FenroDex.GetDataValue(data, PT.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append(FenroDex.GetDataValue(data, BS.ToString(), "", 0).PadRight(1).Substring(0, 1));
        // Quantities are read as doubles and printed as 8-digit rounded whole numbers. A value
        // with more than 8 digits widens the field instead of being cut, which moves every later
        // field.
        double qty = FenroDex.GetDataValueDouble(data, QTY.ToString(), "0");
        double qtyBefore = FenroDex.GetDataValueDouble(data, QTYBEFORE.ToString(), "0");
        builder.AppendFormat("{0:00000000}", qty);
        builder.AppendFormat("{0:00000000}", qtyBefore);
        // DATE is cut to 8 characters and TIME to 6 here. The futures and recap builders instead
        // pass them through a numeric format, which leaves strings unchanged.
        builder.Append(FenroDex.GetDataValue(data, DATE.ToString(), "", 0).PadRight(8).Substring(0, 8));
        builder.Append(FenroDex.GetDataValue(data, TIME.ToString(), "", 0).PadRight(6).Substring(0, 6));
        builder.Append(FenroDex.GetDataValue(data, SALES.ToString(), "", 0).PadRight(3).Substring(0, 3));
        builder.Append(FenroDex.GetDataValue(data, DATASRC.ToString(), "", 0).PadRight(1).Substring(0, 1));
        // MATCHNO keeps its last 8 characters, so "1234567890" gives "34567890". A short value
        // such as "123" is padded on the right to "123" plus five blanks, so this rule only
        // changes values longer than 8.
        matchNo = FenroDex.GetDataValue(data, MATCHNO.ToString(), "", 0).PadRight(8);
        builder.Append(matchNo.Substring(matchNo.Length - 8, 8));
        // SEQNO is padded to 20 characters and split in two. Its first 8 characters go here, and
        // characters 8 to 19 go after MATCHQTYFLAG below. Anything past 20 characters is dropped.
        // For "ABCDEFGHIJ" the first part is "ABCDEFGH" and the second is "IJ" plus ten blanks.
        seqNo = FenroDex.GetDataValue(data, SEQNO.ToString(), "", 0).PadRight(20);
        builder.Append(seqNo.Substring(0, 8));
        builder.Append(FenroDex.GetDataValue(data, SETTLETYPE.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append(FenroDex.GetDataValue(data, RBROKERID.ToString(), "", 0).PadRight(4).Substring(0, 4));
        builder.Append(FenroDex.GetDataValue(data, PRGMTYPE.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append(FenroDex.GetDataValue(data, PRGMINSQ.ToString(), "", 0).PadRight(10).Substring(0, 10));
        builder.Append(FenroDex.GetDataValue(data, SUBID.ToString(), "", 0).PadRight(6).Substring(0, 6));
        builder.Append(FenroDex.GetDataValue(data, GMATCHNO.ToString(), "", 0).PadRight(2).Substring(0, 2));
        builder.Append(FenroDex.GetDataValue(data, MATCHQTYFLAG.ToString(), "", 0).PadRight(1).Substring(0, 1));
        // Second part of SEQNO. Substring(8, 12) cannot run past the end because seqNo was padded
        // to at least 20 characters.
        builder.Append(seqNo.Substring(8, 12));
        builder.Append(FenroDex.GetDataValue(data, ERRORCODE.ToString(), "", 0).PadRight(3).Substring(0, 3));
        builder.Append(FenroDex.GetDataValue(data, ROID.ToString(), "", 0).PadRight(16).Substring(0, 16));
        builder.Append(FenroDex.GetDataValue(data, ORDERKIND.ToString(), "", 0).PadRight(1).Substring(0, 1));
        // Dots are removed from TIME2 before it is fitted to 9 characters, so "093015.123" becomes
        // "093015123".
        time2 = FenroDex.GetDataValue(data, TIME2.ToString(), "", 0).Replace(".", "");
        builder.Append(time2.PadRight(9).Substring(0, 9));
        // The same PRICE again, at four decimals in 10 digits: 12.35 gives 123500, printed as
        // 0000123500.
        double fourDecimalPrice = FenroDex.GetDataValueDouble(data, PRICE.ToString(), "0") * 10000.0;
        builder.AppendFormat("{0:0000000000}", fourDecimalPrice);
        // 0x5B is 91 trailing blanks.
        builder.Append("".PadRight(0x5B, ' '));
        str = builder.ToString();

        return str;
    }

    /// <summary>
    /// Shorter stock body, used only by GetFixReportFromSDReport_Code08. It has the default stock
    /// fields and checks up to ERRORCODE and stops there. It has no ROID, ORDERKIND, TIME2,
    /// four-decimal price or trailing blanks. It returns "" when BID or AID is empty or too long.
    /// </summary>
    private static string GetFixReportTW_128(SDFrame sdframe)
    {
        string matchNo;
        string seqNo;
        string str = "";
        Hashtable data = sdframe.Data;
        string bid = FenroDex.GetDataValue(data, BID.ToString(), "", 0);
        string aid = FenroDex.GetDataValue(data, AID.ToString(), "", 0);
        if ((((bid != "") && (aid != "")) && (bid.Length <= 4)) && (aid.Length <= 7))
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("03");
            builder.Append(FenroDex.GetDataValue(data, OPCODE.ToString(), "", 0).PadRight(2).Substring(0, 2));
            builder.Append(bid.PadRight(4).Substring(0, 4));
            builder.Append(aid.PadRight(7).Substring(0, 7));
            builder.Append(FenroDex.GetDataValue(data, ORDERNO.ToString(), "", 0).PadRight(5).Substring(0, 5));
            builder.Append(FenroDex.GetDataValue(data, TT.ToString(), "", 0).PadRight(1).Substring(0, 1));
            builder.Append(FenroDex.GetDataValue(data, OT.ToString(), "", 0).PadRight(1).Substring(0, 1));
            builder.Append(FenroDex.GetDataValue(data, STOCKID.ToString(), "", 0).PadRight(6).Substring(0, 6));
            double price = FenroDex.GetDataValueDouble(data, PRICE.ToString(), "0") * 100.0;
            builder.AppendFormat("{0:00000000}", price);
            builder.Append(FenroDex.GetDataValue(data, PT.ToString(), "", 0).PadRight(1).Substring(0, 1));
            builder.Append(FenroDex.GetDataValue(data, BS.ToString(), "", 0).PadRight(1).Substring(0, 1));
            double qty = FenroDex.GetDataValueDouble(data, QTY.ToString(), "0");
            double qtyBefore = FenroDex.GetDataValueDouble(data, QTYBEFORE.ToString(), "0");
            builder.AppendFormat("{0:00000000}", qty);
            builder.AppendFormat("{0:00000000}", qtyBefore);
            // DATE and TIME are strings, so these numeric formats leave them unchanged. They are
            // neither padded nor cut, so a 7-character date moves every later field by one.
            builder.AppendFormat("{0:00000000}", FenroDex.GetDataValue(data, DATE.ToString(), "", 0));
            builder.AppendFormat("{0:000000}", FenroDex.GetDataValue(data, TIME.ToString(), "", 0));
            builder.Append(FenroDex.GetDataValue(data, SALES.ToString(), "", 0).PadRight(3).Substring(0, 3));
            builder.Append(FenroDex.GetDataValue(data, DATASRC.ToString(), "", 0).PadRight(1).Substring(0, 1));
            matchNo = FenroDex.GetDataValue(data, MATCHNO.ToString(), "", 0).PadRight(8);
            builder.Append(matchNo.Substring(matchNo.Length - 8, 8));
            seqNo = FenroDex.GetDataValue(data, SEQNO.ToString(), "", 0).PadRight(20);
            builder.Append(seqNo.Substring(0, 8));
            builder.Append(FenroDex.GetDataValue(data, SETTLETYPE.ToString(), "", 0).PadRight(1).Substring(0, 1));
            builder.Append(FenroDex.GetDataValue(data, RBROKERID.ToString(), "", 0).PadRight(4).Substring(0, 4));
            builder.Append(FenroDex.GetDataValue(data, PRGMTYPE.ToString(), "", 0).PadRight(1).Substring(0, 1));
            builder.Append(FenroDex.GetDataValue(data, PRGMINSQ.ToString(), "", 0).PadRight(10).Substring(0, 10));
            builder.Append(FenroDex.GetDataValue(data, SUBID.ToString(), "", 0).PadRight(6).Substring(0, 6));
            builder.Append(FenroDex.GetDataValue(data, GMATCHNO.ToString(), "", 0).PadRight(2).Substring(0, 2));
            builder.Append(FenroDex.GetDataValue(data, MATCHQTYFLAG.ToString(), "", 0).PadRight(1).Substring(0, 1));
            builder.Append(seqNo.Substring(8, 12));
            builder.Append(FenroDex.GetDataValue(data, ERRORCODE.ToString(), "", 0).PadRight(3).Substring(0, 3));
                       
            str = builder.ToString();
        }
        return str;
    }

    /// <summary>
    /// Default futures body. BID and AID may each be 1 to 7 characters. Each leg price is written
    /// twice: once as a sign and 9 digits at three decimals, and once as a sign and 11 digits at
    /// four decimals. The second leg (COMMID2, BS2, PRICE2) is filled only when TRADETYPE is "3".
    /// </summary>
    private static string GetFixReportTFE(SDFrame sdframe)
    {
        string matchNo;
        string seqNo;
        string str = "";
        Hashtable data = sdframe.Data;
        string bid = FenroDex.GetDataValue(data, BID.ToString(), "", 0);
        string aid = FenroDex.GetDataValue(data, AID.ToString(), "", 0);
        // TRADETYPE is cut to its first character before use, so "3X" counts as "3". The same
        // character is written again near the end of the record.
        string tradeType = FenroDex.GetDataValue(data, TRADETYPE.ToString(), "", 0).PadRight(1).Substring(0, 1);

        if (((bid == "") || (aid == "")) || ((bid.Length > 7) || (aid.Length > 7)))
        {
            return "";
        }
        
        StringBuilder builder = new StringBuilder();
        builder.Append("04");
        // The futures body opens with "04" and the one-character PRODTYPE before OPCODE, and
        // writes BID and AID at 7 characters each.
        builder.Append(FenroDex.GetDataValue(data, PRODTYPE.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append(FenroDex.GetDataValue(data, OPCODE.ToString(), "", 0).PadRight(2).Substring(0, 2));
        builder.Append(FenroDex.GetDataValue(data, BID.ToString(), "", 0).PadRight(7).Substring(0, 7));
        builder.Append(FenroDex.GetDataValue(data, AID.ToString(), "", 0).PadRight(7).Substring(0, 7));
        builder.Append(FenroDex.GetDataValue(data, ORDERNO.ToString(), "", 0).PadRight(5).Substring(0, 5));
        builder.Append(FenroDex.GetDataValue(data, BS.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append(FenroDex.GetDataValue(data, PT.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append(FenroDex.GetDataValue(data, ORDERKIND.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append(FenroDex.GetDataValue(data, OPENCODE.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append(FenroDex.GetDataValue(data, COMMID1.ToString(), "", 0).PadRight(10).Substring(0, 10));
        builder.Append(FenroDex.GetDataValue(data, BS1.ToString(), "", 0).PadRight(1).Substring(0, 1));
        // Three-decimal leg price. The sign takes its own character, a blank for zero or positive
        // and "-" for negative, and then the magnitude is printed. -2.5 gives -2500, written as
        // "-000002500", and 1.25 is written as " 000001250".
        double price = FenroDex.GetDataValueDouble(data, PRICE1.ToString(), "0") * 1000.0;
        string sign = (price >= 0.0) ? " " : "-";
        if (sign == "-")
        {
            price *= -1.0;
        }
        // The tiny offset before Math.Floor lifts products that land just under a whole number,
        // such as 1004.9999999999999, to 1005 instead of dropping them to 1004. Any true fraction
        // beyond three decimals is cut, not rounded.
        builder.AppendFormat("{0}{1:000000000}", sign, Math.Floor(price + 0.00000001));
        // Only a TRADETYPE of "3" writes the second leg. Any other value, including empty, writes
        // the same number of blanks instead.
        if (tradeType == "3")
        {
            builder.Append(FenroDex.GetDataValue(data, COMMID2.ToString(), "", 0).PadRight(10).Substring(0, 10));
            builder.Append(FenroDex.GetDataValue(data, BS2.ToString(), "", 0).PadRight(1).Substring(0, 1));
            price = FenroDex.GetDataValueDouble(data, PRICE2.ToString(), "0") * 1000.0;
            sign = (price >= 0.0) ? " " : "-";
            if (sign == "-")
            {
                price *= -1.0;
            }
            builder.AppendFormat("{0}{1:000000000}", sign, Math.Floor(price + 0.00000001));
        }
        else
        {
            // 0x15 is 21 blanks, the width of COMMID2 (10), BS2 (1) and a signed price (10), so
            // single-leg records keep the same length.
            builder.Append("".PadRight(0x15, ' '));
        }
        double qty = FenroDex.GetDataValueDouble(data, QTY.ToString(), "0");
        double qtyBefore = FenroDex.GetDataValueDouble(data, QTYBEFORE.ToString(), "0");
        // Futures quantities get 4 digits here, against 8 in the stock bodies. Larger values widen
        // the field.
        builder.AppendFormat("{0:0000}", qty);
        builder.AppendFormat("{0:0000}", qtyBefore);
        builder.AppendFormat("{0:00000000}", FenroDex.GetDataValue(data, DATE.ToString(), "", 0));
        builder.AppendFormat("{0:000000}", FenroDex.GetDataValue(data, TIME.ToString(), "", 0));
        builder.Append(FenroDex.GetDataValue(data, SALES.ToString(), "", 0).PadRight(3).Substring(0, 3));
        builder.Append(FenroDex.GetDataValue(data, DATASRC.ToString(), "", 0).PadRight(1).Substring(0, 1));
        matchNo = FenroDex.GetDataValue(data, MATCHNO.ToString(), "", 0).PadRight(8);
        builder.Append(matchNo.Substring(matchNo.Length - 8, 8));
        seqNo = FenroDex.GetDataValue(data, SEQNO.ToString(), "", 0).PadRight(20);
        builder.Append(seqNo.Substring(0, 8));
        builder.Append(FenroDex.GetDataValue(data, PRGMTYPE.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append(FenroDex.GetDataValue(data, PRGMINSQ.ToString(), "", 0).PadRight(10).Substring(0, 10));
        builder.Append(FenroDex.GetDataValue(data, SUBID.ToString(), "", 0).PadRight(6).Substring(0, 6));
        builder.Append(FenroDex.GetDataValue(data, GMATCHNO.ToString(), "", 0).PadRight(2).Substring(0, 2));
        builder.Append(tradeType);
        builder.Append(seqNo.Substring(8, 12));
        // ERRORCODE is 4 characters here, against 3 in the stock bodies.
        builder.Append(FenroDex.GetDataValue(data, ERRORCODE.ToString(), "", 0).PadRight(4).Substring(0, 4));
        builder.Append(FenroDex.GetDataValue(data, ROID.ToString(), "", 0).PadRight(16).Substring(0, 16));
        // Sixteen fixed blanks follow ROID.
        builder.Append("                ");
        // Four-decimal copy of PRICE1. Here the format rounds instead of flooring: 1.23456 gives
        // 12345.6, printed as 00000012346 after the sign.
        price = FenroDex.GetDataValueDouble(data, PRICE1.ToString(), "0") * 10000.0;
        sign = (price >= 0.0) ? " " : "-";
        if (sign == "-")
        {
            price *= -1.0;
        }
        builder.AppendFormat("{0}{1:00000000000}", sign, price);
        if (tradeType == "3")
        {
            price = FenroDex.GetDataValueDouble(data, PRICE2.ToString(), "0") * 10000.0;
            sign = (price >= 0.0) ? " " : "-";
            if (sign == "-")
            {
                price *= -1.0;
            }
            builder.AppendFormat("{0}{1:00000000000}", sign, price);
        }
        else
        {
            // Twelve blanks match a sign and 11 digits when there is no second leg.
            builder.Append("".PadRight(12, ' '));
        }
        // SESSION takes one character, and 50 blanks close the record.
        builder.Append(FenroDex.GetDataValue(data, SESSION.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append("".PadRight(50, ' '));
        str = builder.ToString();
        return str;
    }

    /// <summary>
    /// Default recap body, also used by the GARVANEX family. BID must be 1 to 4 characters and AID
    /// 1 to 8. Prices are scaled to six decimals in 14 digits, and quantities take 11 digits.
    /// </summary>
    private static string GetFixReportRC(SDFrame sdframe)
    {
        string opCode;
        string str = "";
        Hashtable data = sdframe.Data;
        string bid = FenroDex.GetDataValue(data, BID.ToString(), "", 0);
        string aid = FenroDex.GetDataValue(data, AID.ToString(), "", 0);
        // The AID limit here is 8, one more than in the stock bodies, and AID is written at 8
        // characters.
        if ((((bid != "") && (aid != "")) && (bid.Length <= 4)) && (aid.Length <= 8))
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("02");
            opCode = FenroDex.GetDataValue(data, OPCODE.ToString(), "", 0);
            // Opcodes 40, 41 and 42 lead with MATCHNO, and every other opcode leads with SEQNO.
            // Either way the first 8 characters are kept, whereas the stock bodies keep the last 8
            // of MATCHNO.
            if ((opCode != "40") && (opCode != "41") && (opCode != "42"))     
            {
                builder.Append(FenroDex.GetDataValue(data, SEQNO.ToString(), "", 0).PadRight(8).Substring(0, 8));
            }
            else
            {
                builder.Append(FenroDex.GetDataValue(data, MATCHNO.ToString(), "", 0).PadRight(8).Substring(0, 8));
            }
            // TIME is written here and again after DATE below. As a string, this format does not
            // pad it.
            builder.AppendFormat("{0:000000}", FenroDex.GetDataValue(data, TIME.ToString(), "", 0));
            builder.Append(FenroDex.GetDataValue(data, OPCODE.ToString(), "", 0).PadRight(2).Substring(0, 2));
            builder.Append(FenroDex.GetDataValue(data, BID.ToString(), "", 0).PadRight(4).Substring(0, 4));
            builder.Append(FenroDex.GetDataValue(data, AID.ToString(), "", 0).PadRight(8).Substring(0, 8));
            builder.Append(FenroDex.GetDataValue(data, ORDERNO.ToString(), "", 0).PadRight(8).Substring(0, 8));
            builder.AppendFormat("{0:00000000}", FenroDex.GetDataValue(data, DATE.ToString(), "", 0));
            builder.AppendFormat("{0:000000}", FenroDex.GetDataValue(data, TIME.ToString(), "", 0));
            double qty = FenroDex.GetDataValueDouble(data, QTY.ToString(), "0");
            builder.AppendFormat("{0:00000000000}", qty);
            // Six-decimal scaling: 12.35 gives 12350000, printed as 00000012350000.
            double price = FenroDex.GetDataValueDouble(data, PRICE.ToString(), "0") * 1000000.0;
            builder.AppendFormat("{0:00000000000000}", price);
            builder.Append(FenroDex.GetDataValue(data, PT.ToString(), "", 0).PadRight(1).Substring(0, 1));
            builder.Append(FenroDex.GetDataValue(data, BS.ToString(), "", 0).PadRight(1).Substring(0, 1));
            builder.Append(FenroDex.GetDataValue(data, STOCKID.ToString(), "", 0).PadRight(16).Substring(0, 16));
            builder.Append("      ");
            // QTYORG, QTYMATCH and QTYLEFT follow in that order, each as an 11-digit rounded whole
            // number.
            qty = FenroDex.GetDataValueDouble(data, QTYORG.ToString(), "0");
            builder.AppendFormat("{0:00000000000}", qty);
            qty = FenroDex.GetDataValueDouble(data, QTYMATCH.ToString(), "0");
            builder.AppendFormat("{0:00000000000}", qty);
            qty = FenroDex.GetDataValueDouble(data, QTYLEFT.ToString(), "0");
            builder.AppendFormat("{0:00000000000}", qty);
            // Fourteen blanks. The EVTAVIK recap puts MATCHAVG, also 14 digits, in this slot.
            builder.Append("              ");
            builder.Append(FenroDex.GetDataValue(data, CURRENCY.ToString(), "", 0).PadRight(3).Substring(0, 3));
            // DATE appears a second time, here cut to exactly 8 characters.
            builder.Append(FenroDex.GetDataValue(data, DATE.ToString(), "", 0).PadRight(8).Substring(0, 8));
            // ERRORCODE closes the recap in 9 characters.
            builder.Append(FenroDex.GetDataValue(data, ERRORCODE.ToString(), "", 0).PadRight(9).Substring(0, 9));
            str = builder.ToString();
        }
        return str;
    }

    /// <summary>
    /// Stock body for the EVTAVIK layout. It has the same BID and AID limits as the default layout,
    /// ends at MATCHQTYFLAG and the SEQNO tail, and puts 3 blanks where ERRORCODE would be.
    /// </summary>
    public static string GetFixReportTW_EVTAVIK(SDFrame sdframe)
    {
        string matchNo;
        string seqNo;
        string str = "";
        Hashtable data = sdframe.Data;
        string bid = FenroDex.GetDataValue(data, BID.ToString(), "", 0);
        string aid = FenroDex.GetDataValue(data, AID.ToString(), "", 0);
        string opCode; 

        if (((bid == "") || (aid == "")) || ((bid.Length > 4) || (aid.Length > 7)))
        {
            return "";
        }

        StringBuilder builder = new StringBuilder();
        builder.Append("03");
        // The opcode is kept in a variable because it also decides whether ORDERNO is written.
        opCode = FenroDex.GetDataValue(data, OPCODE.ToString(), "", 0);
        builder.Append(opCode.PadRight(2).Substring(0, 2));
        builder.Append(bid.PadRight(4).Substring(0, 4));
        builder.Append(aid.PadRight(7).Substring(0, 7));
        // For opcodes 12, 22, 32 and 62, the 5-character ORDERNO slot is left blank whatever
        // ORDERNO holds. Every other opcode writes ORDERNO as in the default layout.
        if ((opCode == "12") || (opCode == "22") || (opCode == "32") || (opCode == "62"))
        {
            builder.Append("     ");
        }
        else
        {
            builder.Append(FenroDex.GetDataValue(data, ORDERNO.ToString(), "", 0).PadRight(5).Substring(0, 5));
        }
        builder.Append(FenroDex.GetDataValue(data, TT.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append(FenroDex.GetDataValue(data, OT.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append(FenroDex.GetDataValue(data, STOCKID.ToString(), "", 0).PadRight(6).Substring(0, 6));
        double price = FenroDex.GetDataValueDouble(data, PRICE.ToString(), "0") * 100.0;
        builder.AppendFormat("{0:00000000}", price);
        builder.Append(FenroDex.GetDataValue(data, PT.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append(FenroDex.GetDataValue(data, BS.ToString(), "", 0).PadRight(1).Substring(0, 1));
        double qty = FenroDex.GetDataValueDouble(data, QTY.ToString(), "0");
        double qtyBefore = FenroDex.GetDataValueDouble(data, QTYBEFORE.ToString(), "0");
        builder.AppendFormat("{0:00000000}", qty);
        builder.AppendFormat("{0:00000000}", qtyBefore);
        builder.Append(FenroDex.GetDataValue(data, DATE.ToString(), "", 0).PadRight(8).Substring(0, 8));
        builder.Append(FenroDex.GetDataValue(data, TIME.ToString(), "", 0).PadRight(6).Substring(0, 6));
        builder.Append(FenroDex.GetDataValue(data, SALES.ToString(), "", 0).PadRight(3).Substring(0, 3));
        builder.Append(FenroDex.GetDataValue(data, DATASRC.ToString(), "", 0).PadRight(1).Substring(0, 1));
        matchNo = FenroDex.GetDataValue(data, MATCHNO.ToString(), "", 0).PadRight(8);  
        builder.Append(matchNo.Substring(matchNo.Length - 8, 8));
        seqNo = FenroDex.GetDataValue(data, SEQNO.ToString(), "", 0).PadRight(20);
        builder.Append(seqNo.Substring(0, 8));
        builder.Append(FenroDex.GetDataValue(data, SETTLETYPE.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append(FenroDex.GetDataValue(data, RBROKERID.ToString(), "", 0).PadRight(4).Substring(0, 4));
        builder.Append(FenroDex.GetDataValue(data, PRGMTYPE.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append(FenroDex.GetDataValue(data, PRGMINSQ.ToString(), "", 0).PadRight(10).Substring(0, 10));
        builder.Append(FenroDex.GetDataValue(data, SUBID.ToString(), "", 0).PadRight(6).Substring(0, 6));
        builder.Append(FenroDex.GetDataValue(data, GMATCHNO.ToString(), "", 0).PadRight(2).Substring(0, 2));
        builder.Append(FenroDex.GetDataValue(data, MATCHQTYFLAG.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append(seqNo.Substring(8, 12));
        builder.Append("".PadRight(3, ' '));
        str = builder.ToString();
        
        return str;
    }



    /// <summary>
    /// Futures body for the EVTAVIK layout. Prices use four decimals in 9 digits, and the second
    /// leg price is written only for opcode 40.
    /// </summary>
    public static string GetFixReportTFE_EVTAVIK(SDFrame sdframe)
    {
        string str5;
        string str6;
        string str = "";
        Hashtable data = sdframe.Data;
        string bid = FenroDex.GetDataValue(data, BID.ToString(), "", 0);
        string aid = FenroDex.GetDataValue(data, AID.ToString(), "", 0);
        string tradeType = FenroDex.GetDataValue(data, TRADETYPE.ToString(), "", 0).PadRight(1).Substring(0, 1);

        // The 1 to 7 character limit on BID and AID is the same as in the default futures body.
        if (((bid == "") || (aid == "")) || ((bid.Length > 7) || (aid.Length > 7)))
        {
            return "";
        }

        StringBuilder builder = new StringBuilder();
        builder.Append("04");
        builder.Append(FenroDex.GetDataValue(data, PRODTYPE.ToString(), "", 0).PadRight(1).Substring(0, 1));
        str5 = FenroDex.GetDataValue(data, OPCODE.ToString(), "", 0);
        builder.Append(str5.PadRight(2).Substring(0, 2));
        builder.Append(FenroDex.GetDataValue(data, BID.ToString(), "", 0).PadRight(7).Substring(0, 7));
        builder.Append(FenroDex.GetDataValue(data, AID.ToString(), "", 0).PadRight(7).Substring(0, 7));
        str6 = FenroDex.GetDataValue(data, ORDERNO.ToString(), "", 0).PadRight(5).Substring(0, 5);
        // Unlike the EVTAVIK stock body, ORDERNO is blanked only when the opcode is 12, 22, 32 or
        // 62 and characters 2 to 4 of the padded ORDERNO are "000". "AB000" is blanked and "AB123"
        // is written; a short value such as "1" pads to blanks there and is written.
        if ((((str5 == "12") || (str5 == "22")) || ((str5 == "32") || (str5 == "62"))) && (str6.Substring(2, 3) == "000"))
        {
            builder.Append("     ");
        }
        else
        {
            builder.Append(str6);
        }
        builder.Append(FenroDex.GetDataValue(data, BS.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append(FenroDex.GetDataValue(data, PT.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append(FenroDex.GetDataValue(data, ORDERKIND.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append(FenroDex.GetDataValue(data, OPENCODE.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append(FenroDex.GetDataValue(data, COMMID1.ToString(), "", 0).PadRight(10).Substring(0, 10));
        builder.Append(FenroDex.GetDataValue(data, BS1.ToString(), "", 0).PadRight(1).Substring(0, 1));
        // Both leg prices here are scaled by 10000, four decimals, but still fit a sign plus 9
        // digits: 12.3456 gives " 000123456".
        double price = FenroDex.GetDataValueDouble(data, PRICE1.ToString(), "0") * 10000.0;
        string sign = (price >= 0.0) ? " " : "-";
        if (sign == "-")
        {
            price *= -1.0;
        }
        builder.AppendFormat("{0}{1:000000000}", sign, Math.Floor(price + 0.00000001));
        if (tradeType == "3")
        {
            builder.Append(FenroDex.GetDataValue(data, COMMID2.ToString(), "", 0).PadRight(10).Substring(0, 10));
            builder.Append(FenroDex.GetDataValue(data, BS2.ToString(), "", 0).PadRight(1).Substring(0, 1));
            // The second leg's price is written only for opcode "40". Any other opcode gets 10
            // blanks, the width of a sign and 9 digits, so the leg stays 21 characters wide.
            if (str5 != "40")
            {
                builder.Append("          ");
            }
            else
            {
                price = FenroDex.GetDataValueDouble(data, PRICE2.ToString(), "0") * 10000.0;
                sign = (price >= 0.0) ? " " : "-";
                if (sign == "-")
                {
                    price *= -1.0;
                }
                builder.AppendFormat("{0}{1:000000000}", sign, Math.Floor(price + 0.00000001));
            }
        }
        else
        {
            builder.Append("".PadRight(0x15, ' '));
        }
        double qty = FenroDex.GetDataValueDouble(data, QTY.ToString(), "0");
        double qtyBefore = FenroDex.GetDataValueDouble(data, QTYBEFORE.ToString(), "0");
        // Quantities are 4 digits, as in the default futures body.
        builder.AppendFormat("{0:0000}", qty);
        builder.AppendFormat("{0:0000}", qtyBefore);
        builder.AppendFormat("{0:00000000}", FenroDex.GetDataValue(data, DATE.ToString(), "", 0));
        builder.AppendFormat("{0:000000}", FenroDex.GetDataValue(data, TIME.ToString(), "", 0));
        // SALES keeps its last 3 characters here, while the other layouts keep the first 3.
        // "A1234" gives "234", and "7" gives "7" plus two blanks because it is padded first.
        string extValue = FenroDex.GetDataValue(data, SALES.ToString(), "", 0).PadRight(3);
        extValue = extValue.Substring(extValue.Length - 3);
        builder.Append(extValue);

        builder.Append(FenroDex.GetDataValue(data, DATASRC.ToString(), "", 0).PadRight(1).Substring(0, 1));
        // str5 and str6 are reused here for MATCHNO and SEQNO after holding the opcode and order
        // number above. Every check on the opcode is done before this point.
        str5 = FenroDex.GetDataValue(data, MATCHNO.ToString(), "", 0).PadRight(8);
        builder.Append(str5.Substring(str5.Length - 8, 8));
        str6 = FenroDex.GetDataValue(data, SEQNO.ToString(), "", 0).PadRight(20);
        builder.Append(str6.Substring(0, 8));
        builder.Append(FenroDex.GetDataValue(data, PRGMTYPE.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append(FenroDex.GetDataValue(data, PRGMINSQ.ToString(), "", 0).PadRight(10).Substring(0, 10));
        builder.Append(FenroDex.GetDataValue(data, SUBID.ToString(), "", 0).PadRight(6).Substring(0, 6));
        builder.Append(FenroDex.GetDataValue(data, GMATCHNO.ToString(), "", 0).PadRight(2).Substring(0, 2));
        // A blank goes where the other futures bodies write TRADETYPE, and four blanks follow the
        // SEQNO tail where they write ERRORCODE. The record ends here, without ROID, the
        // four-decimal prices or SESSION.
        builder.Append(" ");
        builder.Append(str6.Substring(8, 12));
        builder.Append("    ");

        str = builder.ToString();
        return str;
    }

    /// <summary>
    /// Recap body for the EVTAVIK layout. It has no BID or AID check, so it never returns "", and
    /// it starts with "05" instead of "02". AID is 16 characters and ORDERNO 15.
    /// </summary>
    public static string GetFixReportRC_EVTAVIK(SDFrame sdframe)
    {
        string opCode;
        string str = "";
        Hashtable data = sdframe.Data;

        StringBuilder builder = new StringBuilder();
        // Because there is no BID or AID check, an empty or overlong value is padded or cut to
        // width instead of being rejected.
        builder.Append("05");
        opCode = FenroDex.GetDataValue(data, OPCODE.ToString(), "", 0);
        if ((opCode != "40") && (opCode != "41") && (opCode != "42")) 
        {
            builder.Append(FenroDex.GetDataValue(data, SEQNO.ToString(), "", 0).PadRight(8).Substring(0, 8));
        }
        else
        {
            builder.Append(FenroDex.GetDataValue(data, MATCHNO.ToString(), "", 0).PadRight(8).Substring(0, 8));
        }
        builder.AppendFormat("{0:000000}", FenroDex.GetDataValue(data, TIME.ToString(), "", 0));
        builder.Append(FenroDex.GetDataValue(data, OPCODE.ToString(), "", 0).PadRight(2).Substring(0, 2));
        builder.Append(FenroDex.GetDataValue(data, BID.ToString(), "", 0).PadRight(4).Substring(0, 4));
        builder.Append(FenroDex.GetDataValue(data, AID.ToString(), "", 0).PadRight(16).Substring(0, 16));
        builder.Append(FenroDex.GetDataValue(data, ORDERNO.ToString(), "", 0).PadRight(15).Substring(0, 15));
        builder.AppendFormat("{0:00000000}", FenroDex.GetDataValue(data, DATE.ToString(), "", 0));
        builder.AppendFormat("{0:000000}", FenroDex.GetDataValue(data, TIME.ToString(), "", 0));
        double qty = FenroDex.GetDataValueDouble(data, QTY.ToString(), "0");
        builder.AppendFormat("{0:00000000000}", qty);
        double price = FenroDex.GetDataValueDouble(data, PRICE.ToString(), "0") * 1000000.0;
        builder.AppendFormat("{0:00000000000000}", price);
        builder.Append(FenroDex.GetDataValue(data, PT.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append(FenroDex.GetDataValue(data, BS.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append(FenroDex.GetDataValue(data, STOCKID.ToString(), "", 0).PadRight(16).Substring(0, 16));
        builder.Append("      ");
        qty = FenroDex.GetDataValueDouble(data, QTYORG.ToString(), "0");
        builder.AppendFormat("{0:00000000000}", qty);
        qty = FenroDex.GetDataValueDouble(data, QTYMATCH.ToString(), "0");
        builder.AppendFormat("{0:00000000000}", qty);
        qty = FenroDex.GetDataValueDouble(data, QTYLEFT.ToString(), "0");
        builder.AppendFormat("{0:00000000000}", qty);
        // MATCHAVG fills the 14-character slot that the default recap leaves blank, scaled to six
        // decimals like PRICE.
        price = FenroDex.GetDataValueDouble(data, MATCHAVG.ToString(), "0") * 1000000.0;
        builder.AppendFormat("{0:00000000000000}", price);
        builder.Append(FenroDex.GetDataValue(data, CURRENCY.ToString(), "", 0).PadRight(3).Substring(0, 3));
        builder.Append(FenroDex.GetDataValue(data, DATE.ToString(), "", 0).PadRight(8).Substring(0, 8));
        // A fixed literal follows DATE in every EVTAVIK recap; it does not depend on the frame.
        builder.Append(" 0000000000000000000000000000 ");
        // ERRORCODE closes the record in 16 characters, against 9 in the default recap.
        builder.Append(FenroDex.GetDataValue(data, ERRORCODE.ToString(), "", 0).PadRight(16).Substring(0, 16));
        str = builder.ToString();

        return str;
    }

    /// <summary>
    /// Stock body for the GARVANEX layout. It is like the default layout, but without ROID and
    /// TIME2, and with 116 trailing blanks.
    /// </summary>
    private static string GetFixReportTW_GARVANEX(SDFrame sdframe)
    {
        string matchNo;
        string seqNo;
        string str = "";
        Hashtable data = sdframe.Data;
        string bid = FenroDex.GetDataValue(data, BID.ToString(), "", 0);
        string aid = FenroDex.GetDataValue(data, AID.ToString(), "", 0);
        if ((((bid != "") && (aid != "")) && (bid.Length <= 4)) && (aid.Length <= 7))
        {

            StringBuilder builder = new StringBuilder();
            builder.Append("03");
            builder.Append(FenroDex.GetDataValue(data, OPCODE.ToString(), "", 0).PadRight(2).Substring(0, 2));
            builder.Append(bid.PadRight(4).Substring(0, 4));
            builder.Append(aid.PadRight(7).Substring(0, 7));
            builder.Append(FenroDex.GetDataValue(data, ORDERNO.ToString(), "", 0).PadRight(5).Substring(0, 5));
            builder.Append(FenroDex.GetDataValue(data, TT.ToString(), "", 0).PadRight(1).Substring(0, 1));
            builder.Append(FenroDex.GetDataValue(data, OT.ToString(), "", 0).PadRight(1).Substring(0, 1));
            builder.Append(FenroDex.GetDataValue(data, STOCKID.ToString(), "", 0).PadRight(6).Substring(0, 6));
            double price = FenroDex.GetDataValueDouble(data, PRICE.ToString(), "0") * 100.0;
            builder.AppendFormat("{0:00000000}", price);
            builder.Append(FenroDex.GetDataValue(data, PT.ToString(), "", 0).PadRight(1).Substring(0, 1));
            builder.Append(FenroDex.GetDataValue(data, BS.ToString(), "", 0).PadRight(1).Substring(0, 1));
            double qty = FenroDex.GetDataValueDouble(data, QTY.ToString(), "0");
            double qtyBefore = FenroDex.GetDataValueDouble(data, QTYBEFORE.ToString(), "0");
            builder.AppendFormat("{0:00000000}", qty);
            builder.AppendFormat("{0:00000000}", qtyBefore);
            builder.Append(FenroDex.GetDataValue(data, DATE.ToString(), "", 0).PadRight(8).Substring(0, 8));
            builder.Append(FenroDex.GetDataValue(data, TIME.ToString(), "", 0).PadRight(6).Substring(0, 6));
            builder.Append(FenroDex.GetDataValue(data, SALES.ToString(), "", 0).PadRight(3).Substring(0, 3));
            builder.Append(FenroDex.GetDataValue(data, DATASRC.ToString(), "", 0).PadRight(1).Substring(0, 1));
            matchNo = FenroDex.GetDataValue(data, MATCHNO.ToString(), "", 0).PadRight(8);
            builder.Append(matchNo.Substring(matchNo.Length - 8, 8));
            seqNo = FenroDex.GetDataValue(data, SEQNO.ToString(), "", 0).PadRight(20);
            builder.Append(seqNo.Substring(0, 8));
            builder.Append(FenroDex.GetDataValue(data, SETTLETYPE.ToString(), "", 0).PadRight(1).Substring(0, 1));
            builder.Append(FenroDex.GetDataValue(data, RBROKERID.ToString(), "", 0).PadRight(4).Substring(0, 4));
            builder.Append(FenroDex.GetDataValue(data, PRGMTYPE.ToString(), "", 0).PadRight(1).Substring(0, 1));
            builder.Append(FenroDex.GetDataValue(data, PRGMINSQ.ToString(), "", 0).PadRight(10).Substring(0, 10));
            builder.Append(FenroDex.GetDataValue(data, SUBID.ToString(), "", 0).PadRight(6).Substring(0, 6));
            builder.Append(FenroDex.GetDataValue(data, GMATCHNO.ToString(), "", 0).PadRight(2).Substring(0, 2));
            builder.Append(FenroDex.GetDataValue(data, MATCHQTYFLAG.ToString(), "", 0).PadRight(1).Substring(0, 1));
            builder.Append(seqNo.Substring(8, 12));
            builder.Append(FenroDex.GetDataValue(data, ERRORCODE.ToString(), "", 0).PadRight(3).Substring(0, 3));
            builder.Append(FenroDex.GetDataValue(data, ORDERKIND.ToString(), "", 0).PadRight(1).Substring(0, 1));
            // The same four-decimal PRICE as in the default stock body: 12.35 prints as
            // 0000123500.
            double fourDecimalPrice = FenroDex.GetDataValueDouble(data, PRICE.ToString(), "0") * 10000.0;
            builder.AppendFormat("{0:0000000000}", fourDecimalPrice);
            builder.Append("".PadRight(0x74, ' '));
            str = builder.ToString();  
        }
        return str;
    }



    /// <summary>
    /// Futures body for the GARVANEX layout. It is the default futures layout up to the second
    /// leg's four-decimal price, then ERRORMSG (2), 49 blanks, the two VELVIBEX fields (4 each), and
    /// SESSION.
    /// </summary>
    private static string GetFixReportTFE_GARVANEX(SDFrame sdframe)
    {
        string matchNo;
        string seqNo;
        string str = "";
        Hashtable data = sdframe.Data;
        string bid = FenroDex.GetDataValue(data, BID.ToString(), "", 0);
        string aid = FenroDex.GetDataValue(data, AID.ToString(), "", 0);
        string tradeType = FenroDex.GetDataValue(data, TRADETYPE.ToString(), "", 0).PadRight(1).Substring(0, 1); 

        if (((bid == "") || (aid == "")) || ((bid.Length > 7) || (aid.Length > 7)))
        {
            return "";
        }
        

        StringBuilder builder = new StringBuilder();
        builder.Append("04");
        builder.Append(FenroDex.GetDataValue(data, PRODTYPE.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append(FenroDex.GetDataValue(data, OPCODE.ToString(), "", 0).PadRight(2).Substring(0, 2));
        builder.Append(FenroDex.GetDataValue(data, BID.ToString(), "", 0).PadRight(7).Substring(0, 7));
        builder.Append(FenroDex.GetDataValue(data, AID.ToString(), "", 0).PadRight(7).Substring(0, 7));
        builder.Append(FenroDex.GetDataValue(data, ORDERNO.ToString(), "", 0).PadRight(5).Substring(0, 5));
        builder.Append(FenroDex.GetDataValue(data, BS.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append(FenroDex.GetDataValue(data, PT.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append(FenroDex.GetDataValue(data, ORDERKIND.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append(FenroDex.GetDataValue(data, OPENCODE.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append(FenroDex.GetDataValue(data, COMMID1.ToString(), "", 0).PadRight(10).Substring(0, 10));
        builder.Append(FenroDex.GetDataValue(data, BS1.ToString(), "", 0).PadRight(1).Substring(0, 1));
        // As in the default futures body, the leg prices here use three decimals with the floor
        // offset, and the four-decimal copies below are rounded by the format.
        double price = FenroDex.GetDataValueDouble(data, PRICE1.ToString(), "0") * 1000.0;
        string sign = (price >= 0.0) ? " " : "-";
        if (sign == "-")
        {
            price *= -1.0;
        }
        builder.AppendFormat("{0}{1:000000000}", sign, Math.Floor(price + 0.00000001));
        if (tradeType == "3")
        {
            builder.Append(FenroDex.GetDataValue(data, COMMID2.ToString(), "", 0).PadRight(10).Substring(0, 10));
            builder.Append(FenroDex.GetDataValue(data, BS2.ToString(), "", 0).PadRight(1).Substring(0, 1));
            price = FenroDex.GetDataValueDouble(data, PRICE2.ToString(), "0") * 1000.0;
            sign = (price >= 0.0) ? " " : "-";
            if (sign == "-")
            {
                price *= -1.0;
            }
            builder.AppendFormat("{0}{1:000000000}", sign, Math.Floor(price + 0.00000001));
        }
        else
        {
            builder.Append("".PadRight(0x15, ' '));
        }
        double qty = FenroDex.GetDataValueDouble(data, QTY.ToString(), "0");
        double qtyBefore = FenroDex.GetDataValueDouble(data, QTYBEFORE.ToString(), "0");
        builder.AppendFormat("{0:0000}", qty);
        builder.AppendFormat("{0:0000}", qtyBefore);
        builder.AppendFormat("{0:00000000}", FenroDex.GetDataValue(data, DATE.ToString(), "", 0));
        builder.AppendFormat("{0:000000}", FenroDex.GetDataValue(data, TIME.ToString(), "", 0));
        builder.Append(FenroDex.GetDataValue(data, SALES.ToString(), "", 0).PadRight(3).Substring(0, 3));
        builder.Append(FenroDex.GetDataValue(data, DATASRC.ToString(), "", 0).PadRight(1).Substring(0, 1));
        matchNo = FenroDex.GetDataValue(data, MATCHNO.ToString(), "", 0).PadRight(8);
        builder.Append(matchNo.Substring(matchNo.Length - 8, 8));
        seqNo = FenroDex.GetDataValue(data, SEQNO.ToString(), "", 0).PadRight(20);
        builder.Append(seqNo.Substring(0, 8));
        builder.Append(FenroDex.GetDataValue(data, PRGMTYPE.ToString(), "", 0).PadRight(1).Substring(0, 1));
        builder.Append(FenroDex.GetDataValue(data, PRGMINSQ.ToString(), "", 0).PadRight(10).Substring(0, 10));
        builder.Append(FenroDex.GetDataValue(data, SUBID.ToString(), "", 0).PadRight(6).Substring(0, 6));
        builder.Append(FenroDex.GetDataValue(data, GMATCHNO.ToString(), "", 0).PadRight(2).Substring(0, 2));
        builder.Append(tradeType);
        builder.Append(seqNo.Substring(8, 12));
        builder.Append(FenroDex.GetDataValue(data, ERRORCODE.ToString(), "", 0).PadRight(4).Substring(0, 4));
        builder.Append(FenroDex.GetDataValue(data, ROID.ToString(), "", 0).PadRight(16).Substring(0, 16));
        builder.Append("                ");
        price = FenroDex.GetDataValueDouble(data, PRICE1.ToString(), "0") * 10000.0;
        sign = (price >= 0.0) ? " " : "-";
        if (sign == "-")
        {
            price *= -1.0;
        }
        builder.AppendFormat("{0}{1:00000000000}", sign, price);
        if (tradeType == "3")
        {
            price = FenroDex.GetDataValueDouble(data, PRICE2.ToString(), "0") * 10000.0;
            sign = (price >= 0.0) ? " " : "-";
            if (sign == "-")
            {
                price *= -1.0;
            }
            builder.AppendFormat("{0}{1:00000000000}", sign, price);
        }
        else
        {
            builder.Append("".PadRight(12, ' '));
        }
        // ERRORMSG is index 60, the same key as ErrorMsg, and is cut to 2 characters.
        builder.Append(FenroDex.GetDataValue(data, ERRORMSG.ToString(), "", 0).PadRight(2).Substring(0, 2));
        builder.Append("".PadRight(0x31, ' '));
        // VELVIBEX_TERACOLS and VELVIBEX_RCMARK are read with the keys "1002" and "1003".
        builder.Append(FenroDex.GetDataValue(data, VELVIBEX_TERACOLS.ToString(), "", 0).PadRight(4).Substring(0, 4));
        builder.Append(FenroDex.GetDataValue(data, VELVIBEX_RCMARK.ToString(), "", 0).PadRight(4).Substring(0, 4));
        builder.Append(FenroDex.GetDataValue(data, SESSION.ToString(), "", 0).PadRight(1).Substring(0, 1));


        str = builder.ToString();
        return str;
    }


}
}
