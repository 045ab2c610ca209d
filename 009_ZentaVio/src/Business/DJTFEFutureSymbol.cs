/*
 * Converts futures order descriptions between a compact code string and separate fields, filling a
 * DJTFEFutures result. The fields are the product, the expiry, the side, and an optional second
 * leg for spreads. The public DJSetFuture entry picks a path by kind: kind 1 parses a code with a
 * regex, kind 2 builds from separate fields, and kind 3 builds a spread from two legs.
 * Customer-style codes go to simpler handlers that work with fixed substrings. Non-customer paths
 * build their code strings through DJParseAgsy, which appends a month letter and a year digit to
 * each product name. Month letters and numbers are translated through two static lookup tables
 * built from strings.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace ZentaVio.Business
{
    /// <summary>
    /// 期貨代號Parse組件
    /// </summary>
    public class DJTFEFutureSymbol
    {
        /// <summary>
        /// 期貨資料格式引數
        /// </summary>
        public static DJTFEFutures DJSetFuture(int kind, string symb, int exdt, int losh, int seed, int sesp)
        {
            // Forwards an empty second symbol, so kind 3 called through this overload takes the
            // single-leg path whenever seed is 0.
            return DJSetFuture(kind, symb, exdt, losh, string.Empty, seed, sesp);
        }


        /// <summary>
        /// 期貨資料格式引數
        /// </summary>
        public static DJTFEFutures DJSetFuture(int kind, string symb, int exdt, int losh, string sesy, int seed, int sesp)
        {
            DJTFEFutures result = new DJTFEFutures();
            // Any kind other than 1, 2 or 3 falls to default and returns the new object with no
            // fields set here.
            switch (kind)
            {
                case 1:	// 有價差
                    // Kind 1 tests the whole code with IsCust, which looks for an X at index 4
                    // followed by six digits. Kind 2 instead asks IsCustByTradeSymbol, which
                    // consults the tool service.
                    if (IsCust(symb))
                        DJSetFuture1Cust(result, symb, losh);
                    else
                        DJSetFuture1(result, symb, losh);

                    break;
                case 2: // 無價差
                    if (IsCustByTradeSymbol(symb))
                        DJSetFuture2Cust(result, symb, exdt, losh);
                    else
                        DJSetFuture2(result, symb, exdt, losh);
                    
                    break;
                case 3: // 原有費率格式
                    // With no second symbol and no second expiry, kind 3 treats the input as a
                    // single leg and reuses the kind-2 handlers. Otherwise it builds a spread,
                    // passing sesp on as the second leg's side.
                    if (string.IsNullOrEmpty(sesy) && seed == 0)
                    {
                        if (IsCust(symb))
                            DJSetFuture2Cust(result, symb, exdt, losh);
                        else
                            DJSetFuture2(result, symb, exdt, losh);
                    }
                    else
                    {
                        DJSetFuture3(result, symb, exdt, losh, sesy, seed, sesp);
                    }
                    
                    break;
                default:
                    break;
            }

            return result;
        }


        /// <summary>
        /// 期貨資料格式引數 1:裸單 變 2:非裸單
        /// </summary>
        private static void DJSetFuture1(DJTFEFutures data, string symb, int losh)
        {
            // | 商品名稱(base) | 年度(base) | 月分(base) | 分隔(option) | 名稱(times) | 年度(times) | 月份(times) |

            data.Agsy = symb;
            data.Agls = losh;

            // Group 1 is the product, groups 2 and 3 are the month letter and year digit, group 4
            // is the optional slash, group 5 is an optional second product, and groups 6 and 7 are
            // the second month and year.
            Match match = m_regex.Match(symb);
            // A slash with no second month letter is rejected, leaving Kind as error with only
            // Agsy and Agls set.
            if (!match.Success || match.Groups.Count < 8 || (match.Groups[4].Success && !match.Groups[6].Success))
            {
                data.Kind = DJFUTURES_ERROR;		// 商品代號不正確
                return;
            }

            // Without a slash the input is handled as one leg, using only groups 1 to 3.
            if (!match.Groups[4].Success)				// 裸單
            {
                Hashtable expireTime = DJParseExpire(match.Groups[2].Captures[0].Value, match.Groups[3].Captures[0].Value);
                data.Kind = DJFUTURES_NAKED;
                data.Symb = match.Groups[1].Captures[0].Value;
                data.Exdt = Convert.ToInt32(FenroDex.GetDataValue(expireTime, "exdt", "0", 0));
                data.Losh = losh;
            }
            else if (match.Groups[4].Captures[0].Value == "/")		// 價差
            {
                Hashtable expireTime = DJParseExpire(match.Groups[2].Captures[0].Value, match.Groups[3].Captures[0].Value);
                Hashtable secondExpireTime = DJParseExpire(match.Groups[6].Captures[0].Value, match.Groups[7].Captures[0].Value);
                data.Kind = DJFUTURES_SPREAD;
                data.Symb = match.Groups[1].Captures[0].Value;
                data.Exdt = Convert.ToInt32(FenroDex.GetDataValue(expireTime, "exdt", "0", 0));
                // The first leg takes the opposite of losh: a sell becomes buy and anything else
                // becomes sell. The second leg keeps losh in Sels.
                data.Losh = (losh == DJFUTURES_SELL) ? DJFUTURES_BUY : DJFUTURES_SELL;
                // When the second leg omits its product, it reuses the first leg's product.
                data.Sesy = (match.Groups[5].Success) ? match.Groups[5].Captures[0].Value : data.Symb;
                data.Seed = Convert.ToInt32(FenroDex.GetDataValue(secondExpireTime, "exdt", "0", 0));
                data.Sels = losh;
            }

            // Symbol codes are rebuilt from the parsed parts through DJGetSymbol rather than
            // copied from the input, so Symbol1 and Symbol2 hold the composed form of each leg.
            if (data.Kind == DJFUTURES_NAKED)		// 裸單
            {
                data.Symbol1 = DJGetSymbol(data.Symb, data.Exdt);
            }
            else if (data.Kind != DJFUTURES_ERROR)		// 價差
            {
                data.Symbol1 = DJGetSymbol(data.Symb, data.Exdt);
                data.Symbol2 = DJGetSymbol(data.Sesy, data.Seed);
            }
        }


        /// <summary>
        /// 期貨資料格式引數 1:裸單 變 2:新客戶端
        /// </summary>
        private static void DJSetFuture1Cust(DJTFEFutures data, string symb, int losh)
        {
            // Requires an F at index 3 and at least 11 characters, so the six-digit expiry at
            // index 5 can be cut out. The first five characters become Symb, characters 5 to 10
            // become Exdt, and Symbol1 keeps the full input.
            if (symb.Length <= 3 || symb.Substring(3, 1) != "F" || symb.Length <= 10)
            {
                data.Kind = DJFUTURES_ERROR;		// 商品代號不正確
                return;
            }

            data.Agsy = symb;
            data.Agls = losh;
            data.Kind = DJFUTURES_NAKED;
            data.Symb = symb.Substring(0, 5);
            data.Exdt = FenroDex.GetDataValueInt(symb.Substring(5, 6), "0");
            data.Losh = losh;
            data.Symbol1 = symb;
        }


        /// <summary>
        /// 期貨資料格式引數 1:有 變 2:無
        /// </summary>
        private static void DJSetFuture2(DJTFEFutures data, string symb, int exdt, int losh)
        {
            Hashtable table;
            // Kind is set to naked first because DJParseAgsy only composes naked or spread data.
            // Its result then overwrites Agsy, Agls and Kind.
            data.Kind = DJFUTURES_NAKED;
            data.Agsy = null;
            data.Agls = losh;
            data.Symb = symb;
            data.Exdt = exdt;
            data.Losh = losh;
            data.Symbol1 = DJGetSymbol(symb, exdt);
            table = DJParseAgsy(data);
            data.Agsy = FenroDex.GetDataValue(table, "agsy", null, 0);
            data.Agls = Convert.ToInt32(FenroDex.GetDataValue(table, "agls", "0", 0));
            data.Kind = Convert.ToInt32(FenroDex.GetDataValue(table, "kind", "0", 0));
        }


        /// <summary>
        /// 期貨資料格式引數 1:有 變 2:無 客戶端
        /// </summary>
        private static void DJSetFuture2Cust(DJTFEFutures data, string symb, int exdt, int losh)
        {
            // Checks only the F at index 3. The code is formed by appending exdt's decimal digits
            // to symb, with no month-letter composition.
            if (symb.Length <= 3 || symb.Substring(3, 1) != "F")
            {
                data.Kind = DJFUTURES_ERROR;		// 商品代號不正確
                return;
            }

            data.Kind = DJFUTURES_NAKED;
            data.Agsy = string.Format("{0}{1}", symb, exdt);
            data.Agls = losh;
            data.Symb = symb;
            data.Exdt = exdt;
            data.Losh = losh;
            data.Symbol1 = string.Format("{0}{1}", symb, exdt);
        }


        /// <summary>
        /// 期貨資料格式引數 3:原有費率格式
        /// </summary>
        private static void DJSetFuture3(DJTFEFutures data, string symb, int exdt, int losh, string sesy, int seed, int sels)
        {
            Hashtable table;

            // Kind must be spread before DJParseAgsy runs. That method returns the error kind when
            // Seed is earlier than Exdt, so Kind can end as error here, while Agls ends as sels.
            data.Kind = DJFUTURES_SPREAD;
            data.Agsy = null;
            data.Agls = 0;
            data.Symb = symb;
            data.Exdt = exdt;
            data.Losh = losh;
            data.Sesy = sesy;
            data.Seed = seed;
            data.Sels = sels;
            data.Symbol1 = DJGetSymbol(symb, exdt);
            data.Symbol2 = DJGetSymbol(sesy, seed);
            table = DJParseAgsy(data);
            data.Agsy = FenroDex.GetDataValue(table, "agsy", null, 0);
            data.Agls = Convert.ToInt32(FenroDex.GetDataValue(table, "agls", "0", 0));
            data.Kind = Convert.ToInt32(FenroDex.GetDataValue(table, "kind", "0", 0));
        }


        /// <summary>
        /// 期貨資料格式引數
        /// </summary>
        private static string DJGetSymbol(string symb, int exdt)
        {
            // A throwaway naked record used only to reuse DJParseAgsy's composition. The result is
            // symb plus a month letter and a year digit, or empty if no agsy comes back.
            DJTFEFutures data = new DJTFEFutures();
            Hashtable table;

            data.Kind = DJFUTURES_NAKED;
            data.Symb = symb;
            data.Exdt = exdt;
            table = DJParseAgsy(data);
            return FenroDex.GetDataValue(table, "agsy", string.Empty, 0);
        }


        /// <summary>
        /// 期貨資料格式引數
        /// </summary>
        private static void DJParseSymbol()
        {
        }


        /// <summary>
        /// 解析交割月份與年份
        /// </summary>
        private static Hashtable DJParseExpire(string month, string year)
        {
            Hashtable result = null;
            int exdt = 0;
            int iyear = Convert.ToInt32(year);
            DateTime t = DateTime.Now;
            // The first three digits of the current year times ten give the start of the current
            // decade. Adding the one-digit year code picks a year within it, and codes below the
            // current year's last digit move ten years ahead. Example: with a current last digit
            // of 4, code 3 gives decade start + 13, while code 5 gives decade start + 5.
            int current_year = FenroDex.GetDataValueInt(t.Year.ToString().Substring(0, 3), "0") * 10;
            int current_year_7th = FenroDex.GetDataValueInt(t.Year.ToString().Substring(3, 1), "0");

            current_year = current_year + iyear;
            if (iyear < current_year_7th)
                current_year = current_year + 10;

            // The month letter becomes its alphabet position, minus A's position plus one, so C
            // gives 3, which is padded to "03". Exdt is the four-digit year followed by that
            // two-digit month.
            int imonth = Convert.ToInt32(FenroDex.GetDataValue(m_charMap, month, "0", 0));
            int ichar = Convert.ToInt32(FenroDex.GetDataValue(m_charMap, "A", "0", 0));
            int chara = Convert.ToInt32(FenroDex.GetDataValue(m_charMap, "L", "0", 0));
            int charm = Convert.ToInt32(FenroDex.GetDataValue(m_charMap, "M", "0", 0));
            int charx = Convert.ToInt32(FenroDex.GetDataValue(m_charMap, "X", "0", 0));

            month = Convert.ToString(imonth - ichar + 1);
            month = ((month.Length == 1) ? "0" : "") + month;
            result = new Hashtable();
            exdt = FenroDex.GetDataValueInt(current_year + month, "0");
            result["exdt"] = Convert.ToString(exdt);

            return result;
        }


        /// <summary>
        /// 交割日
        /// </summary>
        private static string DJComposeExpire(string exdt)
        {
            // Reverses DJParseExpire: character 3 of exdt is the year's last digit and characters
            // 4 and 5 are the month, mapped back to a letter. An exdt with year digit 5 and month
            // 03 yields "C5", and a month outside 01 to 12 yields no letter.
            string a = FenroDex.GetSubstring(exdt, 3, 1);
            string b = FenroDex.GetSubstring(exdt, 4, 2);
            string t = FenroDex.GetDataValue(m_ptionMonthMap, b, string.Empty, 0);
            return t + a;
        }


        /// <summary>
        /// 解析期貨資料格式引數
        /// </summary>
        private static Hashtable DJParseAgsy(DJTFEFutures data)
        {
            Hashtable result = new Hashtable();
            // Defaults to error, so null data, any other kind, or a spread whose second expiry is
            // earlier returns no agsy key.
            result["kind"] = DJFUTURES_ERROR;		// 商品代號不正確

            if (data != null && data.Kind == DJFUTURES_NAKED)
            {
                // A naked leg composes as product plus month letter plus year digit and carries
                // Losh as its side.
                result["agsy"] = data.Symb + DJComposeExpire(data.Exdt.ToString());
                result["kind"] = data.Kind;
                result["agls"] = data.Losh;
            }
            else if (data != null && data.Kind == DJFUTURES_SPREAD && data.Seed >= data.Exdt)
            {
                // The second product is written only when it differs and is non-empty. Otherwise
                // the second leg is just a slash plus its month letter and year digit, as in
                // product + "C5/F5". For a spread, agls comes from Sels.
                if (data.Symb != data.Sesy && !string.IsNullOrEmpty(data.Sesy))
                {
                    result["agsy"] = data.Symb + DJComposeExpire(data.Exdt.ToString()) + "/" + data.Sesy + DJComposeExpire(data.Seed.ToString());
                }
                else
                {
                    result["agsy"] = data.Symb + DJComposeExpire(data.Exdt.ToString()) + "/"
                        + DJComposeExpire(data.Seed.ToString());
                }
                result["kind"] = data.Kind;
                result["agls"] = data.Sels;
            }
            else
            {
                result["kind"] = DJFUTURES_ERROR;	// 商品代號不正確
            }

            return result;
        }


        /// <summary>
        /// 客戶端期貨商品代號
        /// </summary>
        public static bool IsCust(string tradeId)
        {
            bool result = false;

            // Requires at least 11 characters, an X at index 4, and characters 5 to 10 that parse
            // as an Int32.
            if (tradeId.Length >= 11)
            {
                string isX = tradeId.Substring(4, 1);
                string gggg = tradeId.Substring(5, 6);

                int out_i;
                result = Int32.TryParse(gggg, out out_i) && (isX == "X");
            }
            return result;
        }


        /// <summary>
        /// 客戶端期貨商品代號
        /// </summary>
        public static bool IsCustByTradeSymbol(string tradeSymbol)
        {
            bool result = false;
            // Only symbols with an X at index 4 reach the tool service, which makes the final
            // decision.
            if (tradeSymbol.Length >= 5)
            {
                string isX = tradeSymbol.Substring(4, 1);
                result = (isX == "X") ? DJSingleton<DJFutureToolService>.Instance().IsCustByTradeSymbol(tradeSymbol) : false;
            }
            return result;
        }


        #region 變數定義
        /// <summary>
        /// The pattern is not anchored, so Match finds the first fitting substring. Product names
        /// allow 2 to 8 letters, digits or spaces, plus one optional digit.
        /// </summary>
        private static Regex m_regex = new Regex(@"([0-9A-Z\s]{2,8}[0-9]{0,1}){1}([A-Z]{1}){1}([0-9]{1}){1}([/]{1})?(?:([0-9A-Z\s]{2,8}[0-9]{0,1})?(?:([A-Z]{1}){1}([0-9]{1}){1}){1})?", (RegexOptions.IgnoreCase | RegexOptions.Compiled));

        /// <summary>
        /// NAKED and BUY share the value 1 but fill different fields. The first three values go
        /// into Kind, while BUY and SELL go into the side fields Losh and Sels.
        /// </summary>
        public static int DJFUTURES_ERROR = 0;// 商品代號不正確
        public static int DJFUTURES_NAKED = 1;// 裸單
        public static int DJFUTURES_SPREAD = 10;// 價差
        public static int DJFUTURES_BUY = 1; // 買入
        public static int DJFUTURES_SELL = 2; // 賣出

        /// <summary>
        /// Maps letters to positions, A=1 through Z=26, and DJParseExpire reads it for month
        /// letters. The table below maps months 01 to 12 back to A to L for DJComposeExpire.
        /// </summary>
        private static string m_charStr = "A:1,B:2,C:3,D:4,E:5,F:6,G:7,H:8,I:9,J:10,K:11,L:12,M:13,N:14,O:15,P:16,Q:17,R:18,S:19,T:20,U:21,V:22,W:23,X:24,Y:25,Z:26";
        private static string m_ptionMonthStr = "01:A,02:B,03:C,04:D,05:E,06:F,07:G,08:H,09:I,10:J,11:K,12:L";
        private static Hashtable m_charMap = FenroDex.CreateHashTableFormString(m_charStr);
        private static Hashtable m_ptionMonthMap = FenroDex.CreateHashTableFormString(m_ptionMonthStr);
        #endregion
    }


    /// <summary>
    /// 期貨資料格式引數
    /// </summary>
    public class DJTFEOptions
    {
        /// <summary>
        /// A plain field holder with no behaviour here. Numeric fields default to zero, and the
        /// string fields start empty rather than null.
        /// </summary>
        public int Kind;
        public int Agls;
        public int Exdt;
        public int Stpr;
        public float StprValue;
        public int Capu;
        public int Losh;
        public int Seed;
        public int Sesp;
        public float SespValue;
        public int Secp;
        public int Sels;
        public int Prec;
        public int Prec2;
        public string Agsy = string.Empty;
        public string Symbol1 = string.Empty;
        public string Symbol2 = string.Empty;
        public string Symb = string.Empty;
        public string Sesy = string.Empty;
    }
}
