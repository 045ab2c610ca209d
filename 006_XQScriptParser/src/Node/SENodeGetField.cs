/*
 * Defines the parse-tree nodes that read data fields, report the field name or frequency, write
 * output fields, and mark a default value. Each node validates its arguments when it is
 * constructed and produces target text later in NodeTranslate. SEGetFieldBase holds the shared
 * steps. It maps positional and named arguments to slot indices, looks up the field, records
 * frequencies in the parser, checks the symbol, frequency and parameter nodes, and formats the
 * parameter text. SEGetSymbolField runs these steps in a fixed order in its constructor. Shared
 * state is written to Parser.UsedFreqs, Parser.FieldUsedFreqs and
 * Parser.CurrentScript.AnalysisField, and field registrations go to the translator.
 */
using BrideVo.Common;
using BrideVo.Script;
using System;
using System.Collections;
using System.Collections.Generic;
using XQScriptParser.Object;
using System.Linq;
using System.ComponentModel.Design;

namespace XQScriptParser.Node
{
    // GetField("FieldName"[, Freq][, Param][, Adjusted])
    // OR
    // GetField(Symbol [, Field][, Freq][, Param] [, Adjusted])
    internal class SEGetFieldBase : SENode
    {
        /// <summary>
        /// Argument nodes of the call. The CalcNameParamIdx methods overwrite each named-parameter
        /// entry with its value node in place, so after they run every slot index points at a plain
        /// value node.
        /// </summary>
        public SENodeList Arguments { get; protected set; }
        public string FieldLiteral { get; protected set; }  // FieldName string
        public string FunctionLiteral { get; protected set; }  // FieldName string
        /// <summary>
        /// Set only by InitField. Later code reads its Type, Freqs, Param, FieldType, XQTAId and
        /// XQField from here.
        /// </summary>
        public XSField FieldID { get; protected set; } // Enum XSFiled instance

        /// <summary>
        /// Offset built up by NodeToBackRef. When it is null, SEGetSymbolField translates the
        /// offset as "0".
        /// </summary>
        public SENode BackReference { get; protected set; }

        /// <summary>
        /// Stays null unless ComputeUsedFreqs finds a field whose Freqs is non-null and has no
        /// Custom entry.
        /// </summary>
        public IEnumerable<XSFreq> UsedFreqs { get; protected set; } = null;

        public ELParserImp Parser { get; protected set; }

        protected ScriptType ScriptType { get; set; }

        public Dictionary<string, Tuple<string, int>> SpecialField = new Dictionary<string, Tuple<string, int>>
        {
            { "FiscalYear", Tuple.Create("$XSF_FiscalYear", 3678) },
            { "FiscalQuarter", Tuple.Create("$XSF_FiscalQuarter", 3679) },
            { "EPSEstimatedFiscalYear", Tuple.Create("$XSF_EPSEstimatedFiscalYear", 3680) },
            { "EPSEstimatedFiscalQuarter", Tuple.Create("$XSF_EPSEstimatedFiscalQuarter", 3681) },
            { "EPSReportedYear", Tuple.Create("$XSF_EPSReportedYear", 3682) },
            { "EPSReportedQuarter", Tuple.Create("$XSF_EPSReportedQuarter", 3683) }
        };

        /// <summary>
        /// Chosen by InitParam. It is either the caller's argument node, a literal built from the
        /// field's default value, or null.
        /// </summary>
        public SENode Param { get; protected set; } // Option parameter
        /// <summary>
        /// Slot indices into Arguments. In each one, -1 means the caller did not supply that
        /// argument.
        /// </summary>
        public int FieldIdx { get; protected set; }
        public int SymbolIdx { get; protected set; }
        public int FreqIdx { get; protected set; }
        public int ParamIdx { get; protected set; }
        public int AdjustedIdx { get; protected set; }
        /// <summary>
        /// The constructor sets these to "FREQ::None" and 0. CheckFreq replaces them when a
        /// frequency argument is present, and SEGetSymbolField replaces them for custom-frequency
        /// fields.
        /// </summary>
        public string sFreq { get; protected set; }
        public int nFreq { get; protected set; }

        /// <summary>
        /// Maps input variable names to the index used to build "_N" names in the translated text.
        /// </summary>
        public XQScriptParser.Var.VarMap varmap { get; protected set; }

        /// <summary>
        /// Positional slots without a symbol are field and frequency (2). With a symbol they are
        /// symbol, field and frequency (3).
        /// </summary>
        public int MaxNonNamedParamCount { get { return 2; } }
        public int MaxNonNamedParamCountStartWithSymbol { get { return 3; } }

        /// <summary>Field types given one by one, in priority order.</summary>
        protected void InitField(string fname, ScriptType stype, int nFreqIdx, params FieldType[] ftype)
        {
            // The cast makes the call bind to the IEnumerable overload. Passing the array as it is
            // would bind back to this params overload and recurse forever.
            InitField(fname, stype, nFreqIdx, (IEnumerable<FieldType>)ftype);
        }

        /// <summary>
        /// Does two lookups. QueryIsFieldExist rejects unknown names with E1082. QueryExact then
        /// rejects a field that is not available for the script type and field types with E1030. A
        /// null or empty type list is replaced by the priority list for the script type and engine
        /// mode. On success it sets FieldLiteral, FieldID, Type and ScriptType, then records
        /// frequencies.
        /// </summary>
        protected virtual void InitField(string fname, ScriptType stype, int nFreqIdx, IEnumerable<FieldType> ftype = null)
        {
            var tmpfield = XSFieldManager.QueryIsFieldExist(fname);
            if (tmpfield == null)
            {
                // fname is raw token text, so the surrounding quotes are trimmed before it goes
                // into the message.
                throw new ELException("E1082", LineNumber, LinePosition, "GetField", fname.Trim(new[] { '"' }));
            }

            if (ftype == null || !ftype.Any())
            {
                ftype = XSFieldExtension.GetFieldPriority(stype, Parser.engineMode);
            }

            FieldLiteral = fname;
      
            tmpfield = XSFieldManager.QueryExact(fname, stype, ftype);
            if (tmpfield == null)
            {
                throw new ELException("E1030", LineNumber, LinePosition, fname, stype.ToCultureName());
            }
            
            FieldID = tmpfield;
            Type = tmpfield.Type;
            ScriptType = stype;

            // This must run after FieldID is assigned, because ComputeUsedFreqs reads
            // FieldID.Freqs.
            ComputeUsedFreqs(nFreqIdx);
        }

        /// <summary>
        /// The "?. == false" test skips fields whose Freqs is null as well as those that contain
        /// Custom. When Arguments exists and nFreqIdx is greater than 0, only the caller's
        /// frequency is added to FieldUsedFreqs. Otherwise the field's own frequencies are merged
        /// into Parser.UsedFreqs.
        /// </summary>
        protected virtual void ComputeUsedFreqs(int nFreqIdx)
        {
            // just compute freq for non-custom field
            if (FieldID.Freqs?.Contains(XSFreq.Custom) == false)
            {
                UsedFreqs = FieldID.Freqs;
                if (Arguments != null && nFreqIdx > 0)
                {
                    // The frequency token text is parsed to an int by ConstantNameParser and cast
                    // to XSFreq. This happens before CheckFreq has validated that argument.
                    Parser.FieldUsedFreqs.Add((XSFreq)ConstantNameParser.ParseToObject<int>(Arguments[nFreqIdx].TokenText));
                }
                else
                {
                    AddUsedFreqToParser();
                }
            }
        }

        /// <summary>
        /// The first field with frequencies seeds Parser.UsedFreqs, and each later field narrows it
        /// to the common set. For example, {1,2,3} followed by {2,3,5} leaves {2,3}, and 2 is
        /// inserted at the front of FieldUsedFreqs. An empty intersection inserts nothing. Every
        /// later call with a non-empty result inserts another entry.
        /// </summary>
        protected virtual void AddUsedFreqToParser()
        {
            if (!Parser.UsedFreqs.Any())
                Parser.UsedFreqs.AddRange(UsedFreqs);
            else
            {
                Parser.UsedFreqs = Parser.UsedFreqs.Intersect(UsedFreqs).ToList();
                // Parser.UsedFreqs中存在freq-code的值放到 Parser.FieldUsedFreqs的最前面（先进行calc操作）
                if (Parser.UsedFreqs.Any())
                {
                    Parser.FieldUsedFreqs.Insert(0, Parser.UsedFreqs.Min());
                }
            }
        }

        /// <summary>
        /// Splits on ';' and returns the first entry whose integer value is not a defined XSFreq
        /// member. It returns an empty string when every entry is defined. A non-numeric entry
        /// makes int.Parse throw.
        /// </summary>
        protected string ParseAperiodicFreq(string strFreqs) 
        {
            string aperiodicfreq = string.Empty;
            foreach (string strFreq in strFreqs.Split(';'))
            {
                if (!Enum.IsDefined(typeof(XSFreq), int.Parse(strFreq)))
                {
                    aperiodicfreq = strFreq;
                    break;
                }
            }

            return aperiodicfreq;
        }

        /// <summary>
        /// Returns the index of the first named argument, or -1 if there is none. A positional
        /// argument after a named one throws E1061 while its index is below the limit. Any
        /// positional argument at or beyond the limit throws E1052. With limit 2: (f, q, param:=x)
        /// gives 2, (f, param:=x, q) throws E1061, and (f, q, x) throws E1052 at the third
        /// argument. Because of this, every entry from the returned index onward is an
        /// SENamedParam.
        /// </summary>
        public int GetNamedParamStartIndex(SENodeList args, int maxNonNamedParamIdx)
        {
            var tmpIdx = -1;
            var getnameflag = false;
            for (int i = 0; i < args.Count; i++)
            {
                if (args[i] is SENamedParam)
                {
                    if (!getnameflag)
                    {
                        tmpIdx = i;
                        getnameflag = true;
                    }
                }
                else if (i < maxNonNamedParamIdx)
                {
                    if (getnameflag)
                    {
                        throw new ELException("E1061", LineNumber, LinePosition);
                    }
                }
                else
                {
                    throw new ELException("E1052", this.LineNumber, this.LinePosition, this.NodeName, i + 1, args[i].Type);
                }
            }
            return tmpIdx;
        }

        /// <summary>
        /// Accepts 1 to 3 arguments in total: one more than the two positional slots, so with two
        /// positional arguments one named argument still fits.
        /// </summary>
        public void CheckPraramCount()
        {
            int maxcnt = 1 + MaxNonNamedParamCount;
            int maxOpTionalcnt = 1;
            if (Arguments.Count < maxOpTionalcnt || Arguments.Count > maxcnt)
            {
                throw new ELException("E1035", LineNumber, LinePosition, NodeName, string.Format("{0} ~ {1}", maxOpTionalcnt, maxcnt));
            }
        }

        /// <summary>
        /// Accepts 2 to 4 arguments in total, because the symbol form needs at least symbol and
        /// field.
        /// </summary>
        public void CheckPraramCountStartWithSymbol()
        {
            int maxcnt = 1 + MaxNonNamedParamCountStartWithSymbol;
            int maxOpTionalcnt = 2;
            if (Arguments.Count < maxOpTionalcnt || Arguments.Count > maxcnt)
            {
                throw new ELException("E1035", LineNumber, LinePosition, NodeName, string.Format("{0} ~ {1}", maxOpTionalcnt, maxcnt));
            }
        }

        /// <summary>
        /// The parameter is translated first, and is null when there is none. A Quote field only
        /// subscribes its XQTAId, a Filter field goes to AddFilterField, and every other type goes
        /// to AddTAField with the symbol and frequency.
        /// </summary>
        public void AddTranslatorField(IELTranslator translator, int freq, SENode param_node = null, string symbol_id = null)
        {
            var param =  TranslateParam(translator, param_node);
            Action<XSField, string> act = (fid, param_) => {
                switch (fid.FieldType)
                {
                    case FieldType.Quote:
                        translator.AddSubcribeQuoteSymbol(fid.XQTAId);
                        break;
                    default:
                        translator.AddTAField(symbol_id, fid.XQTAId, freq, param_);
                        break;
                    case FieldType.Filter:
                        translator.AddFilterField(symbol_id, fid.XQTAId, freq, param_);
                        break;
                };

            };
            act(FieldID, param ); 
        }

        /// <summary>
        /// A parameter whose EL code is "CALL" or "PUT" in any letter case becomes "C" or "P". Any
        /// other value uses the node's own translation.
        /// </summary>
        public string TranslateOption(SENode Param, IELTranslator translator, bool bBreak, int nTab)
        {
            string option;
            switch (Param.GetELCode().ToUpper())
            {
                case "CALL":
                    option = "C";
                    break;
                case "PUT":
                    option = "P";
                    break;
                default:
                    option = Param.NodeTranslate(translator, bBreak, nTab);
                    break;
            }
            return option;
        }

        /// <summary>
        /// Builds the trailing ", value, typeCode" text that NodeTranslate appends to the
        /// F_Symbol_* call, and returns an empty string when there is no parameter. An input
        /// variable becomes a quoted "_N" name. A number is cast to int and wrapped in ToString, a
        /// string is unquoted and requoted, and a boolean is wrapped in ToString. Example: a string
        /// "Call" gives `, "C", ` followed by the int value of ELString.
        /// </summary>
        public string SetParam(SENode Param, IELTranslator translator, bool bBreak, int nTab)
        {
            string p = string.Empty;
            if(Param!=null && Param.GetELCode() != "")
            {
                if (Param is SEVarRefNode)
                    p = string.Format(", \"{0}\", {1}", "_" + varmap.GetInputIndex(Param.TokenText.Replace(@"""", "")).ToString(), (int)Param.Type);
                else
                {
                    switch (Param.Type)
                    {
                        case ELType.ELNumeric:
                            p = string.Format(", ToString((int){0}), {1}", Param.NodeTranslate(translator, bBreak, nTab), (int)Param.Type);
                            break;

                        case ELType.ELString:
                            var tmpstr = TranslateOption(Param, translator, bBreak, nTab);
                            p = string.Format(", \"{0}\", {1}", tmpstr.Trim(new [] { '"' }), (int)Param.Type);
                            break;

                        case ELType.ELBoolean:
                            p = string.Format(", ToString({0}), {1}", Param.NodeTranslate(translator, bBreak, nTab), (int)Param.Type);
                            break;

                        default:
                            p = string.Empty;
                            break;
                    }
                }
            }
            return p;
        }

        /// <summary>
        /// An explicit argument must be a number, string or boolean literal, or an input, else
        /// E1072. Its type must match fparam.ELType, else E1037. Its unquoted text must be one of
        /// fparam's allowed values, else E1052. When there is no explicit argument, a literal of
        /// the declared type is built from fparam.DefaultValue. The method returns null when the
        /// field has no parameter definition or the type is not numeric, string or boolean.
        /// </summary>
        public SENode InitParam(XSFieldParam fparam, int ParamIdx, int FieldIdx)
        {
            if (ParamIdx != -1) // dynamic param
            {
                if (!(Arguments[ParamIdx] is SENumber || Arguments[ParamIdx] is SEString || Arguments[ParamIdx] is SEBoolean || Arguments[ParamIdx].IsInput))
                {
                    throw new ELException("E1072", Arguments[ParamIdx].LineNumber, Arguments[ParamIdx].LinePosition);
                }
                else if (!Arguments[ParamIdx].Type.Is(fparam.ELType))
                {
                    throw new ELException("E1037", Arguments[ParamIdx].LineNumber, Arguments[ParamIdx].LinePosition, NodeName, ParamIdx + 1, fparam.ELType);
                }
                else if (!fparam.Contains(Arguments[ParamIdx].TokenText.Trim(new[] { '"' })))
                {
                    // An input variable reference passes even when its name is not among the
                    // allowed values.
                    if (!(Arguments[ParamIdx].IsInput && Arguments[ParamIdx] is SEVarRefNode))
                    {
                        throw new ELException("E1052", Arguments[ParamIdx].LineNumber, Arguments[ParamIdx].LinePosition, NodeName, ParamIdx + 1, Arguments[ParamIdx].TokenText);
                    }
                }
                return Arguments[ParamIdx];
            }
            else if (fparam != null) // static param - default value.
            {
                switch (fparam.ELType)
                {
                    case ELType.ELNumeric:
                        return new SENumber(Parser, fparam.DefaultValue);

                    case ELType.ELString:
                        return new SEString(Parser, fparam.DefaultValue);

                    case ELType.ELBoolean:
                        return new SEBoolean(Parser, fparam.DefaultValue);

                    default:
                        return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gives the bare parameter value used when a field is registered with the translator: "_N"
        /// for an input variable, otherwise the option text with every double quote removed. It
        /// returns null when there is no parameter.
        /// </summary>
        public string TranslateParam(IELTranslator translator, SENode param_node)
        {
            if (param_node != null && param_node.GetELCode() != "")
            {
                if (param_node is SEVarRefNode)
                    return string.Format("_{0}", varmap.GetInputIndex(param_node.TokenText.Replace(@"""", "")));
                else
                    return TranslateOption(param_node, translator, false, 0).Replace("\"", "");
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Records FieldID.XQTAId in the script's analysis maps under the current nFreq. The maps
        /// are keyed by frequency alone when symbol is empty, and by symbol then frequency
        /// otherwise. The ids are kept in HashSets, so repeating the same field and frequency adds
        /// nothing new.
        /// </summary>
        public void HandleUsedField(string symbol, SENode param_node)
        {
            string p = string.Empty; ;
            string tmpstr = string.Empty;
            if (param_node != null && param_node.GetELCode() != "")
            {
                if (param_node is SEVarRefNode)
                    p = string.Format("_{0}", varmap.GetInputIndex(param_node.TokenText.Replace(@"""", "")));
                else
                {
                    switch (Param.GetELCode().ToUpper())
                    {
                        case "CALL":
                            break;

                        case "PUT":
                            break;

                        default:
                            tmpstr = Param.GetELCode();
                            break;
                    }
                }
            }
            // An empty symbol means the field is read for the script's own series, so it goes in
            // the per-frequency map.
            if (symbol.Equals(""))
            {
                if (Parser.CurrentScript.AnalysisField.freq_field.ContainsKey(nFreq))
                {
                    Parser.CurrentScript.AnalysisField.freq_field[nFreq].Add(FieldID.XQTAId);
                }
                else
                {
                    Parser.CurrentScript.AnalysisField.freq_field.Add(nFreq, new HashSet<int> { FieldID.XQTAId });
                }
            }
            else
            {
                if (Parser.CurrentScript.AnalysisField.symbol_freq_field.ContainsKey(symbol))
                {
                    if (Parser.CurrentScript.AnalysisField.symbol_freq_field[symbol].ContainsKey(nFreq))
                    {
                        Parser.CurrentScript.AnalysisField.symbol_freq_field[symbol][nFreq].Add(FieldID.XQTAId);
                    }
                    else
                    {
                        // When this symbol has no entry for nFreq yet, an entry for nFreq is
                        // added to the symbol's existing frequency map.
                        Parser.CurrentScript.AnalysisField.symbol_freq_field[symbol].Add(nFreq, new HashSet<int> { FieldID.XQTAId });
                    }
                }
                else
                {
                    // The first use of a symbol creates its inner frequency map with this field as
                    // the only entry.
                    var tmpdict = new Dictionary<int, HashSet<int>>();
                    tmpdict.Add(nFreq, new HashSet<int> { FieldID.XQTAId });
                    Parser.CurrentScript.AnalysisField.symbol_freq_field.Add(symbol, tmpdict);
                }
            }
        }

        /// <summary>
        /// A symbol argument is required (E1062). It must be a string literal or a string-typed
        /// variable reference (E1037). A literal must be a legal symbol ID or a defined exception
        /// SID (E1058). A variable reference must be an input (E1037 with "/input").
        /// </summary>
        public void CheckSymbol()
        {
            if (SymbolIdx == -1)
            {
                throw new ELException("E1062", LineNumber, LinePosition, NodeName, "Symbol");
            }
            if (!(Arguments[SymbolIdx] is SEString)
                && !(Arguments[SymbolIdx] is SEVarRefNode
                && Arguments[SymbolIdx].Type == ELType.ELString))
            {
                throw new ELException("E1037", Arguments[SymbolIdx].LineNumber, Arguments[SymbolIdx].LinePosition, NodeName, SymbolIdx + 1, ELType.ELString);
            }

            if (!(Arguments[SymbolIdx] is SEVarRefNode))
            {
                if (!ExchangeParser.IsLegalSymbolID(Arguments[SymbolIdx].GetELCode())
                    && !XQScriptParser.Object.ExceptionSIDParser.Global.IsDefined(Arguments[SymbolIdx].GetELCode()))
                {
                    throw new ELException("E1058", Arguments[SymbolIdx].LineNumber, Arguments[SymbolIdx].LinePosition, Arguments[SymbolIdx].GetELCode());
                }
            }
            else
            { 
                if (!Arguments[SymbolIdx].IsInput)
                {
                    throw new ELException("E1037", Arguments[SymbolIdx].LineNumber, Arguments[SymbolIdx].LinePosition, FieldLiteral, SymbolIdx + 1, ELType.ELString + "/input");
                }
               
            }
        }

        /// <summary>
        /// "adjusted" without a frequency throws E1083. The frequency must be a string literal
        /// (E1037) and a known constant name (E0003). When adjusted is true, the name is remapped
        /// by its code: 2–7 and 17–40 get a "MinAdj" suffix, 8 becomes "AD", 9 and any code below 2
        /// become "AW", and 10 becomes "AM". Codes 11–16 and above 40 stay unchanged. nFreq and
        /// sFreq are then parsed from the name, whether or not it was changed.
        /// </summary>
        public void CheckFreq()
        {
            if (AdjustedIdx != -1 && FreqIdx == -1)
            {
                throw new ELException("E1083", LineNumber, LinePosition, "adjusted");
            }
            if (FreqIdx != -1)
            {
                if (!(Arguments[FreqIdx] is SEString))
                {
                    throw new ELException("E1037", Arguments[FreqIdx].LineNumber, Arguments[FreqIdx].LinePosition, NodeName, FreqIdx + 1, ELType.ELString);
                }
                else if (!ConstantNameParser.IsDefined(Arguments[FreqIdx].TokenText))
                {
                    throw new ELException("E0003", Arguments[FreqIdx].LineNumber, Arguments[FreqIdx].LinePosition, Arguments[FreqIdx].TokenText.Trim(new[] { '"' }));
                }
                else
                {
                    string strFreq = Arguments[FreqIdx].TokenText;
                    nFreq = ConstantNameParser.ParseToObject<int>(strFreq);

                    if (IsUseAdjusted())
                    {
                        if (nFreq >= 2 && nFreq < 8 || (nFreq >= 17 && nFreq <= 40))
                        {
                            // The token keeps its quotes, so a token `"N"` is trimmed to N and
                            // rebuilt as `"NMinAdj"`.
                            strFreq = "\"" + strFreq.Trim('\"') + "MinAdj\"";
                        }
                        else if (nFreq == 8)
                        {
                            strFreq = "\"AD\"";
                        }
                        else if (nFreq <= 9)
                        {
                            strFreq = "\"AW\"";
                        }
                        else if (nFreq <= 10)
                        {
                            strFreq = "\"AM\"";
                        }
                    }
                    nFreq = ConstantNameParser.ParseToObject<int>(strFreq);
                    sFreq = ConstantNameParser.ParseToValue(strFreq);
                }
            }
        }

        /// <summary>
        /// Returns false when no adjusted argument is given. A non-boolean-literal argument throws
        /// E1037. bool.TryParse on the EL code leaves false when the text does not parse.
        /// </summary>
        public bool IsUseAdjusted()
        {
            bool adjusted = false;
            if (AdjustedIdx != -1)
            {
                if (!(Arguments[AdjustedIdx] is SEBoolean))
                {
                    throw new ELException("E1037", Arguments[AdjustedIdx].LineNumber, Arguments[AdjustedIdx].LinePosition, NodeName, AdjustedIdx + 1, ELType.ELBoolean);
                }
                else
                {
                    bool.TryParse(Arguments[AdjustedIdx].GetELCode(), out adjusted);
                }
            }
            return adjusted;
        }

        /// <summary>
        /// Positional slots are symbol 0, field 1 and frequency 2. Each slot is filled only if at
        /// least that many positional arguments come before the first named one. Named arguments
        /// then set slots by name, ignoring letter case, and an unknown name throws E1059. Example:
        /// ("S", "F", adjusted:=true) gives SymbolIdx 0, FieldIdx 1, FreqIdx -1, AdjustedIdx 2,
        /// ParamIdx -1.
        /// </summary>
        public void CalcNameParamIdxStartWithSymbol()
        {
            var tmpIdx = GetNamedParamStartIndex(Arguments, MaxNonNamedParamCountStartWithSymbol);
            var namedparamIdx = tmpIdx == -1 ? Arguments.Count : tmpIdx;
            SymbolIdx = namedparamIdx >= 1 ? 0 : -1;
            FieldIdx = namedparamIdx >= 2 ? 1 : -1;
            FreqIdx = namedparamIdx >= 3 ? 2 : -1;
            ParamIdx = -1;
            AdjustedIdx = -1;
            if (tmpIdx != -1)
            {
                for (int idx = tmpIdx; idx < Arguments.Count; idx++)
                {
                    // The as-cast cannot yield null here, because GetNamedParamStartIndex throws
                    // for any positional argument after the first named one.
                    var narg = Arguments[idx] as SENamedParam;
                    switch (narg.Name.ToLower())
                    {
                        case "symbol":
                            SymbolIdx = idx;
                            break;

                        case "field":
                            FieldIdx = idx;
                            break;

                        case "freq":
                            FreqIdx = idx;
                            break;

                        case "param":
                            ParamIdx = idx;
                            break;

                        case "adjusted":
                            AdjustedIdx = idx;
                            break;
                        default:
                            throw new ELException("E1059", narg.LineNumber, narg.LinePosition, "GetField", idx + 1, narg.Name);
                    }
                    // The named wrapper is replaced by its value, so the later checks and
                    // translation see the value node at this index.
                    Arguments[idx] = narg.Value;
                }
            }
        }

        /// <summary>
        /// Same mapping without a symbol: field is slot 0 and frequency is slot 1, then named
        /// arguments override them and are unwrapped in place.
        /// </summary>
        public void CalcNameParamIdx()
        {
            var tmpIdx = GetNamedParamStartIndex(Arguments, MaxNonNamedParamCount);
            var namedparamIdx = tmpIdx == -1 ? Arguments.Count : tmpIdx;
            FieldIdx = namedparamIdx >= 1 ? 0 : -1;
            FreqIdx = namedparamIdx >= 2 ? 1 : -1;
            ParamIdx = -1;
            AdjustedIdx = -1;
            if (tmpIdx != -1)
            {
                for (int idx = tmpIdx; idx < Arguments.Count; idx++)
                {
                    var narg = Arguments[idx] as SENamedParam;
                    switch (narg.Name.ToLower())
                    {
                        case "field":
                            FieldIdx = idx;
                            break;

                        case "freq":
                            FreqIdx = idx;
                            break;

                        case "param":
                            ParamIdx = idx;
                            break;

                        case "adjusted":
                            AdjustedIdx = idx;
                            break;
                        default:
                            throw new ELException("E1059", narg.LineNumber, narg.LinePosition, "GetField", idx + 1, narg.Name);
                    }
                    Arguments[idx] = narg.Value;
                }
            }
        }

        /// <summary>
        /// Frequency defaults to "FREQ::None" and 0 until CheckFreq or a custom-frequency field
        /// changes them.
        /// </summary>
        protected SEGetFieldBase(ELParserImp parser, SENodeList args = null) : base(parser)
        {
            Arguments = args;
            Parser = parser;
            this.sFreq = "FREQ::None";
            this.nFreq = 0;
            this.varmap = parser.m_varmap;
        }

        /// <summary>
        /// Copies only FieldID, BackReference, Parser and the Arguments list, and the copy shares
        /// the same list instance as the source.
        /// </summary>
        protected SEGetFieldBase(SEGetFieldBase node) : base(node)
        {
            FieldID = node.FieldID;
            Arguments = node.Arguments;
            BackReference = node.BackReference;
            Parser = node.Parser;
        }

        public override SENode Clone()
        {
            return new SEGetFieldBase(this);
        }
    }

    /// <summary>
    /// Accepts exactly one argument and yields a string. The argument's raw token text is placed
    /// after an underscore to name the variable in the translated call.
    /// </summary>
    internal class SEGetFieldName : SEGetFieldBase
    {
        private string InputVar { get { return Arguments[0].TokenText; } }
        public SEGetFieldName(ELParserImp Parser, SENodeList args) : base(Parser, args)
        {
            if (this.Arguments.Count != 1)
            {
                throw new ELException("E1035", this.LineNumber, this.LinePosition, this.NodeName, "1");
            }
            this.Type = ELType.ELString;
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            return string.Format("F_NAME(_{0}.GetFieldEnum())", InputVar);
        }

        /// <summary>
        /// A back-reference offset is ignored, and the node is returned unchanged.
        /// </summary>
        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            return this;
        }

        public override string GetELCode()
        {
            return string.Format("GetFieldName({0})", InputVar);
        }
    }

    /// <summary>
    /// Accepts no arguments (E1035 otherwise), yields a string, translates to F_FREQSTR(), and
    /// ignores back-reference offsets.
    /// </summary>
    internal class SEGetFreq : SENode
    {
        public SEGetFreq(ELParserImp Parser, SENodeList args) : base(Parser)
        {
            if (args.Count != 0)
            {
                throw new ELException("E1035", LineNumber, LinePosition, "GetFreq", "0");
            }
            Type = ELType.ELString;
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            return string.Format("F_FREQSTR()");
        }

        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            return this;
        }

        public override string GetELCode()
        {
            return string.Format("GetFreq()");
        }
    }

    internal class SEOutputField : SEStatement
    {
        private int nOutputFieldNum;
        private SENode nodeValue;
        private bool bIsOutputFieldPrecisionOK;
        private bool bIsOutputFieldNameOK;
        private SENode nodeOrder;
        private bool bIsOutputFieldOrderOK;
        private SENode nodeName;

        /// <summary>
        /// Unlike the base-class version, this has no positional limit. It only rejects a
        /// positional argument after a named one (E1061), and returns the first named index or -1.
        /// </summary>
        public int GetNamedParamStartIndex(SENodeList args)
        {
            var tmpIdx = -1;
            var getnameflag = false;
            for (int i = 0; i < args.Count; i++)
            {
                if (args[i] is SENamedParam)
                {
                    if (!getnameflag)
                    {
                        tmpIdx = i;
                        getnameflag = true;
                    }
                }
                else if (getnameflag)
                {
                    throw new ELException("E1061", LineNumber, LinePosition);
                }
            }
            return tmpIdx;
        }

        /// <summary>
        /// -1 means no precision was given, and -1 is also what the translator receives in that
        /// case.
        /// </summary>
        private int nOutputFieldPrecision = -1;

        /// <summary>
        /// OutputField(n, value [, precision] [, "name"] [, order:=...]) or OutputFieldN(value, ...):
        /// the field's number is the first argument or follows the name, as for plot. After the
        /// value, a number literal is the precision and a string the field's name.
        /// </summary>
        public SEOutputField(ELParserImp Parser, string strFuncName, SENodeList args) : base(Parser, args)
        {
            // For "OutputField" the field number is the integer text of argument 0 and the value
            // is argument 1. For "OutputFieldN" the number is parsed from the name's suffix and
            // the value is argument 0. Example: OutputField3(x) gives number 3 and value x. E1004
            // is thrown when no positional value exists or the number is not an integer.
            strFuncName = strFuncName.Trim();
            int nValueIdx = strFuncName.Equals("OutputField", StringComparison.OrdinalIgnoreCase) ? 1 : 0;
            int nNamedParamStart = GetNamedParamStartIndex(args);
            int nPositionArgCount = nNamedParamStart != -1 ? nNamedParamStart : args.Count;
            if (nPositionArgCount <= nValueIdx
                || !int.TryParse(nValueIdx == 1 ? args[0].GetELCode() : strFuncName.Substring("OutputField".Length), out nOutputFieldNum))
                throw new ELException("E1004", LineNumber, LinePosition, strFuncName, string.Join(", ", args.Select(a => a.GetELCode())));
            nodeValue = args[nValueIdx];

            // The precision is accepted only as the first extra number, before any name. A string
            // sets the name once. Anything else throws E1004, including a second number, a number
            // after the name, or a second string. So (n, v, 2, "A") is accepted and (n, v, "A", 2)
            // throws.
            for (int i = nValueIdx + 1; i < nPositionArgCount; i++)
            {
                if (args[i] is SENumber && !bIsOutputFieldPrecisionOK && !bIsOutputFieldNameOK)
                {
                    nOutputFieldPrecision = (args[i] as SENumber).GetValRoundOff;
                    bIsOutputFieldPrecisionOK = true;
                }
                else if (args[i].Type == ELType.String && !bIsOutputFieldNameOK)
                {
                    nodeName = args[i];
                    bIsOutputFieldNameOK = true;
                }
                else
                    throw new ELException("E1004", args[i].LineNumber, args[i].LinePosition, strFuncName, args[i].GetELCode());
            }

            // Only a named argument called "order" is accepted, in any letter case (E1059
            // otherwise). If "order" is repeated, the last one is kept. The loop does not run when
            // there are no named arguments.
            for (int i = nNamedParamStart; nNamedParamStart != -1 && i < args.Count; i++)
            {
                SENamedParam p = args[i] as SENamedParam;
                if (!p.Name.Equals("order", StringComparison.OrdinalIgnoreCase))
                    throw new ELException("E1059", LineNumber, LinePosition, p.Name);
                nodeOrder = p.Value;
                bIsOutputFieldOrderOK = true;
            }
        }

        /// <summary>
        /// Copies only the field number and the value node.
        /// </summary>
        public SEOutputField(SEOutputField node) : base(node)
        {
            nOutputFieldNum = node.nOutputFieldNum;
            nodeValue = node.nodeValue;
        }

        public override SENode Clone()
        {
            return new SEOutputField(this);
        }

        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            return this;
        }

        /// <summary>
        /// Builds a prefix of nTab tab characters and gets the replacement name for the field
        /// number. It passes the translated value, the precision or -1, and the translated name and
        /// order or empty strings to SetOutputField, then adds an eval-bar statement for that name.
        /// It returns null because all output goes through the translator.
        /// </summary>
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            string sTab = string.Empty;
            for (int i = 0; i < nTab; i++)
            {
                sTab += "\t";
            }
            // C++ code
            string fieldName = translator.GenerateReplacement_OutputField(nOutputFieldNum);
            translator.SetOutputField(nOutputFieldNum, nodeValue.NodeTranslate(translator, bBreak, nTab),
                    bIsOutputFieldPrecisionOK ? nOutputFieldPrecision : -1,
                    bIsOutputFieldNameOK ? nodeName.NodeTranslate(translator, bBreak, nTab) : string.Empty,
                    bIsOutputFieldOrderOK ? nodeOrder.NodeTranslate(translator, bBreak, nTab) : string.Empty,
                    fieldName, sTab, nodeValue.NodeInfo);
            translator.AddCPPEvalBarStatement(fieldName);
            return null;
        }
    }

    // GetSymbolField("Symbol", “FieldName” [, Freq][, Param] [, Adjusted])
    internal class SEGetSymbolField : SEGetFieldBase
    {
        /// <summary>
        /// The checks run in a fixed order. Count, then slot indices (which unwrap named
        /// arguments), then symbol, field literal, InitField with Parser.FieldPriority, frequency,
        /// parameter, custom-frequency override, score, and finally recording the used field. The
        /// symbol and field checks need the indices first, and HandleUsedField needs the final
        /// nFreq.
        /// </summary>
        public SEGetSymbolField(ELParserImp Parser, SENodeList args) : base(Parser, args)
        {
            varmap = Parser.m_varmap;

            // get field and use
            CheckPraramCountStartWithSymbol();
            CalcNameParamIdxStartWithSymbol();
            CheckSymbol();

            if (this.FieldIdx != -1)
            {
                if (!(Arguments[this.FieldIdx] is SEString))
                {
                    throw new ELException("E1037", Arguments[this.FieldIdx].LineNumber, Arguments[this.FieldIdx].LinePosition, NodeName, this.FieldIdx + 1, ELType.ELString);
                }
                InitField(Arguments[this.FieldIdx].TokenText, (ScriptType)Parser.CurrentScript.Scripttype, this.FreqIdx, Parser.FieldPriority);
            }
            else
            {
                throw new ELException("E1062", LineNumber, LinePosition, NodeName, "Field");
            }

            CheckFreq();

            var fparam = FieldID.Param;
            // A parameter given for a field that has no parameter definition throws E1071.
            if (ParamIdx != -1 && fparam == null)// dynamic param for not param.  
            {
                throw new ELException("E1071", Arguments[ParamIdx].LineNumber, Arguments[ParamIdx].LinePosition, Arguments[FieldIdx].TokenText);
            }

            Param = InitParam(fparam, ParamIdx, FieldIdx);

            var used_freqs = FieldID.Freqs;
            // Custom-frequency fields replace any frequency that CheckFreq parsed with
            // XSFreq.Custom and the value ConstantNameParser gives for "O".
            if (used_freqs?.Contains(XSFreq.Custom) == true)
            {
                this.sFreq = ConstantNameParser.ParseToValue("\"O\"");
                this.nFreq = (int)XSFreq.Custom;
            }
            // handle used freq and field
            Parser.CurrentScript.ScriptScore += BIFNameParser.Global.GetScore("GetSymbolField");
            // The translated symbol ("_N", an exception SID attribute, or the uppercased literal)
            // is the key, so the analysis entries use the same form as NodeTranslate.
            this.HandleUsedField(TranslateSymbol(), Param);
        }

        /// <summary>
        /// Registers the field with the translator, then builds the call. The arguments are the
        /// back-reference offset (or "0"), the frequency text and the optional parameter suffix.
        /// F_Symbol_DBL, F_Symbol_STR or F_Symbol_BOOL is chosen by Type, and any other type gives
        /// null.
        /// </summary>
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {

            string symbol = string.Empty;
            symbol = TranslateSymbol();
                
            AddTranslatorField(translator, nFreq, Param, symbol);


            var freq = this.BackReference == null ? "0" : this.BackReference.NodeTranslate(translator, bBreak, nTab);

            var param = this.SetParam(Param, translator, bBreak, nTab);


            if (Type == ELType.ELNumeric)
                return string.Format("F_Symbol_DBL(\"{0}\", {1}, {2}, {3}{4})", symbol, FieldID.XQField, freq, this.sFreq, param);
            else if (Type == ELType.ELString)
                return string.Format("F_Symbol_STR(\"{0}\", {1}, {2}, {3}{4})", symbol, FieldID.XQField, freq, this.sFreq, param);
            else if (Type == ELType.ELBoolean)
                return string.Format("F_Symbol_BOOL(\"{0}\", {1}, {2}, {3}{4})", symbol, FieldID.XQField, freq, this.sFreq, param);

            return null;
        }

        /// <summary>
        /// An input variable becomes "_N". A defined exception SID is replaced by its attribute,
        /// and an empty attribute throws E1058. Any other literal is uppercased.
        /// </summary>
        private string TranslateSymbol()
        {
            string symbol = string.Empty;
            if (Arguments[SymbolIdx] is SEVarRefNode)
                symbol = "_" + varmap.GetInputIndex(Arguments[SymbolIdx].TokenText.Replace(@"""", "")).ToString();
            else if (ExceptionSIDParser.Global.IsDefined(Arguments[SymbolIdx].GetELCode()))
            {
                symbol = ExceptionSIDParser.Global.GetAttr(Arguments[SymbolIdx].GetELCode());
                if (symbol == "")
                {
                    throw new ELException("E1058", Arguments[SymbolIdx].LineNumber, Arguments[SymbolIdx].LinePosition, Arguments[SymbolIdx].GetELCode());
                }
            }
            else
            {
                symbol = Arguments[SymbolIdx].GetELCode().ToUpper();
            }

            return symbol;
        }

        /// <summary>
        /// Offsets accumulate. The first is stored as given, two number literals are folded into
        /// one sum (1 then 2 gives SENumber "3"), and anything else is joined with a "+"
        /// expression. The node returns itself so it stays in the tree with the offset attached.
        /// </summary>
        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            if (BackReference == null)
            {
                BackReference = nodeBB;
            }
            else if (BackReference is SENumber && nodeBB is SENumber)
            {
                var d1 = BackReference as SENumber;
                var d2 = nodeBB as SENumber;
                BackReference = new SENumber(Parser, (d1.Value + d2.Value).ToString());
            }
            else
            {
                BackReference = new SEBinaryExpression(Parser, BackReference, "+", nodeBB);
            }
            return this;
        }

        /// <summary>
        /// Returns null instead of EL source text.
        /// </summary>
        public override string GetELCode()
        {
            return null;
        }
    }

    /// <summary>
    /// Takes exactly two arguments, symbol then field, and the field is looked up with only the
    /// Quote type. The function name only chooses which expected count appears in the E1035
    /// message.
    /// </summary>
    internal class SEGetSymbolQuote : SEGetFieldBase
    {
        public SENode SESymbolNode { get { return this.Arguments[0]; } }

        public SEGetSymbolQuote(ELParserImp Parser, SENodeList args, string strFncName, ScriptType scriptType) : base(Parser, args)
        {
            if (Arguments.Count != 2)
            {
                if (strFncName.Equals("GetQuote", StringComparison.OrdinalIgnoreCase))
                {
                    throw new ELException("E1035", LineNumber, LinePosition, "GetSymbolQuote", "1");
                }
                else if (strFncName.Equals("GetSymbolQuote", StringComparison.OrdinalIgnoreCase))
                {
                    throw new ELException("E1035", LineNumber, LinePosition, "GetSymbolQuote", "2");
                }
            }
            // -1 means no explicit frequency, so a field with non-custom frequencies is merged
            // through AddUsedFreqToParser.
            InitField(Arguments[1].TokenText, scriptType, -1, new[] { FieldType.Quote });
        }

        /// <summary>
        /// The first translation on a given translator declares the extension-service member and
        /// its init and null-check statements. The IsGetExtSvcField flag keeps later nodes from
        /// emitting them again. A Quote field then subscribes the symbol's EL code with the field
        /// id, and the method returns the GetSymbolQuote call text.
        /// </summary>
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            string symbol = Arguments[0].NodeTranslate(translator, bBreak, nTab);
            if (!translator.IsGetExtSvcField)
            {
                translator.AddHMemberStatement("IScriptRuntimeExtSvcField* m_extSvcField;");
                translator.AddCPPEvalInitStatement("m_extSvcField = (IScriptRuntimeExtSvcField*)GetCtx()->GetExtService(EXTSVCTYPE::$Field);");
                translator.AddCPPEvalInitStatement("if(NULL == m_extSvcField)");
                translator.AddCPPEvalInitStatement("\tthrow std::exception(); // m_extSvcField is null");
                translator.IsGetExtSvcField = true;
            }

            var symbol_name = this.Arguments[0].GetELCode();
            if (FieldID.FieldType == FieldType.Quote)
                translator.AddSubcribeQuoteSymbol(symbol_name, this.FieldID.XQTAId);

            return string.Format("m_extSvcField->GetSymbolQuote({0}, {1})", symbol, FieldID.XQField);
        }

        /// <summary>
        /// Back-references are not allowed for this node and always throw E1024.
        /// </summary>
        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            throw new ELException("E1024", nodeBB.LineNumber, nodeBB.LinePosition);
        }

        public override string GetELCode()
        {
            return "GetSymbolQuote(" + Arguments[0].TokenText + ")";
        }
    }

    /// <summary>
    /// Yields a numeric type so it passes type checks during parsing. It records the parser
    /// position at construction, because translating it always throws E1040 at that position.
    /// </summary>
    internal class SEDefault : SENode
    {
        private int m_nLine;
        private int m_nPos;

        public SEDefault(ELParserImp Parser) : base(Parser)
        {
            // The position is read from the underlying parser at construction, because it is
            // reported only later when NodeTranslate throws.
            m_nLine = Parser.m_parser.LineNumber;
            m_nPos = Parser.m_parser.LinePosition;
            Type = ELType.ELNumeric;
        }

        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            return this;
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            throw new ELException("E1040", m_nLine, m_nPos, "default");
        }
    }
}
