/*
 * Recognizes and translates rank expressions in scripts. The constructor reads the embedded
 * Rank.xml into two namespaces: a group namespace with fields and a rank namespace with operators.
 * Each has its identifiers and a service object that says which script types may use it, and a
 * separate list holds standalone rank functions. Match accepts either an "Identifier.Method"
 * expression, checked against the namespaces in list order, or a function name. The return-type,
 * ID and TranslateToCpp methods then resolve the same expressions to types, IDs and C++ text.
 */
using System;
using System.Linq;

using System.Reflection;
using System.Text;
using System.Xml;

using BrideVo.Common;
using BrideVo.Script;
using BrideVo.Xml;

using XQScriptParser.Node;

namespace XQScriptParser.Object
{
    internal class RankNameParser:ListTemp<RankNamespace>
    {
        #region Static
        public static RankNameParser Global = new RankNameParser();
        #endregion

        #region Variable
        private RankGroup m_Group;
        private RankRank m_Rank;
        private RankFunctions m_Functions;
        #endregion

        #region Constructor
        public RankNameParser()
        {
            m_Group = new RankGroup();
            m_Rank = new RankRank();
            // List order matters: MatchByNamespace and the string indexer search the group
            // namespace before the rank namespace, so an identifier present in both resolves to
            // the group.
            Add(m_Group);
            Add(m_Rank);

            try
            {                            
                Assembly asm = Assembly.GetExecutingAssembly();
                string strConfig;
                using (System.IO.StreamReader sr = new System.IO.StreamReader(asm.GetManifestResourceStream("XQScriptParser.Config.Rank.xml"), Encoding.Default))
                {
                    strConfig = sr.ReadToEnd();
                }

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(strConfig);
                XmlElement xmlRoot = doc.SelectSingleNode("/RankSec") as XmlElement;
                {//Group
                    RankExtSvc svc = new RankExtSvc();
                    // Attributes of the Identifier.Group element fill the public fields of the
                    // service that decides which script types may use this namespace.
                    XmlHelper.MappingAttributesToFields<RankExtSvc>(xmlRoot.SelectSingleNode("Identifier.Group") as XmlElement, svc, BindingFlags.Public | BindingFlags.Instance);
                    m_Group.Svc = svc;
                    foreach (XmlElement eID in xmlRoot.SelectNodes("Identifier.Group/Identifier"))
                    {
                        m_Group.Add(eID);
                    }

                    // Group members come from Field elements, whereas the Rank block below takes
                    // Operator elements.
                    foreach (XmlElement eOp in xmlRoot.SelectNodes("Identifier.Group/Fields/Field"))
                    {
                        m_Group.Methods.Add(eOp);
                    }
                }
                {//Rank
                    RankExtSvc svc = new RankExtSvc();
                    XmlHelper.MappingAttributesToFields<RankExtSvc>(xmlRoot.SelectSingleNode("Identifier.Rank") as XmlElement, svc, BindingFlags.Public | BindingFlags.Instance);
                    m_Rank.Svc = svc;
                    foreach (XmlElement eID in xmlRoot.SelectNodes("Identifier.Rank/Identifier"))
                    {
                        m_Rank.Add(eID);
                    }

                    foreach (XmlElement eOp in xmlRoot.SelectNodes("Identifier.Rank/Operators/Operator"))
                    {
                        m_Rank.Methods.Add(eOp);
                    }
                }

                // Functions are read by their own path from the document root, apart from the two
                // namespace blocks.
                m_Functions = new RankFunctions();
                foreach (XmlElement eFun in doc.SelectNodes("/RankSec/Functions/Function"))
                {
                    RankFunction fun = new RankFunction();
                    XmlHelper.MappingAttributesToFields<RankFunction>(eFun, fun, BindingFlags.Public | BindingFlags.Instance);
                    m_Functions.Add(fun);
                }

            }
            catch (Exception ex)
            {
                throw new Exception("Parse Rank.xml with exception",ex);
            }


        }
        #endregion 
        private bool MatchByNamespace(string strExpression, ScriptType CurType, int nLine, int nPos)
        {



            // Only the first two dot-separated parts are used, so "A.B.C" is checked as identifier
            // A with method B. A name without a dot never matches here.
            string[] splitByNamespace = strExpression.Split('.');
            if (splitByNamespace.Length <= 1)
            {
                return false;
            }

            bool bMatch = false;
            foreach (RankNamespace RankNs in this)
            {
                if (RankNs.Contains(splitByNamespace[0]))
                {
                    // Finding the identifier in a namespace its script type may not use is an
                    // error, not a miss. E1030 is thrown with the identifier's name and the script
                    // type's ToCultureName text before the method is checked, and later namespaces
                    // are not tried.
                    if (!RankNs.Svc.IsSupport(CurType))
                    {
                        throw new ELException("E1030", nLine, nPos, RankNs[splitByNamespace[0]].Name, CurType.ToCultureName());
                    }


                    // When the identifier is known but the method is not, the search moves on to
                    // the next namespace. A miss in all of them falls through to the function
                    // check in Match.
                    if (RankNs.Methods.Contains(splitByNamespace[1]))
                    {
                        bMatch = true;
                        break;
                    }
                }
            }

            return bMatch;
        }

        private bool MatchByFunction(string strExpresssion, ScriptType CurType, int nLine, int nPos)
        {
            return m_Functions.Match(CurType, nLine, nPos, strExpresssion);
        }

        public bool Match(string strExpression, ScriptType CurType, Antlr.ELNodeInfo info)
        {
            return Match(strExpression, CurType, info?.LineNumber ?? 0, (info?.LinePosition ?? 1) - 1);
        }

        public bool Match(string strExpression, ScriptType CurType, int nLine, int nPos)
        {
            if (MatchByNamespace(strExpression, CurType, nLine, nPos))
            {
                return true;
            }
            else if (MatchByFunction(strExpression, CurType, nLine, nPos))
            {
                return true;
            }

            return false;
        }

        public RankNamespace this[string strIdentifier]
        {
            get
            {
                foreach (RankNamespace rn in this)
                {
                    if (rn.Contains(strIdentifier))
                    {
                        return rn;
                    }
                }
                return null;
            }
        }

        public ELType GetReturnELType(string strExpression)
        {
            string[] splitByNamespace = strExpression.Split('.');
            if (splitByNamespace.Length == 2)
            {
                // The first part must be an identifier known to some namespace, as Match
                // establishes. Any count of parts other than two yields the default ELType.
                return this[splitByNamespace[0]].Methods[splitByNamespace[1]].CommonType;
            }
            return default(ELType);
        }

        /// <summary>
        /// A local rank is read as "RankName.Method" with the methods of the Rank namespace;
        /// anything else has no operator.
        /// </summary>
        public string GetLocalRankOperatorString(string strExpression)
        {
            // Only the Rank namespace's methods are consulted and the part before the dot is not
            // checked, so "AnyName.Op" succeeds whenever Op is a rank operator.
            string[] split = strExpression.Split('.');
            if (split.Length == 2 && m_Rank.Methods[split[1]] != null)
                return m_Rank.Methods[split[1]].Name;
            return string.Empty;
        }

        public ELType GetLocalRankReturnELType(string strExpression)
        {
            string op = GetLocalRankOperatorString(strExpression);
            // The operator is looked up again by the name GetLocalRankOperatorString returned; an
            // empty result maps to ELType.None.
            return op == string.Empty ? ELType.None : m_Rank.Methods[op].CommonType;
        }

        /// <summary>ID of a method of the Rank namespace.</summary>
        public string GetID(string strOperator)
        {
            // Null when the operator is unknown.
            return m_Rank.Methods[strOperator]?.ID;
        }

        public string TranslateToCpp(string strExpression, string sSymbolID, string sFieldID, string sBackRef, string sFreq)
        {

            string[] splitByNamespace = strExpression.Split('.');
            if (splitByNamespace.Length == 2)
            {
                // The query carries the method name, the ID of the identifier as registered in its
                // own namespace, and the caller's symbol, field, back-reference and frequency
                // strings. The namespace composes the C++ text from these. Only two-part
                // expressions are handled; anything else gives null.
                return this[splitByNamespace[0]].Compose(new RankNamespace.Query(splitByNamespace[1], this[splitByNamespace[0]][splitByNamespace[0]].ID, sSymbolID, sFieldID, sBackRef, sFreq));
            }
            return null;

        }

        public string TranslateToCpp(string strExpression, string sBackRef, SENodeList nodes)
        {
            
            ListTemp<object> lstParamList = new ListTemp<object>();

            // Argument token texts are kept in node order.
            foreach (SENode node in nodes)
            {
                lstParamList.Add(node.TokenText);
            }

            foreach (RankFunction rf in m_Functions)
            {
                if (rf.Name.Equals(strExpression, StringComparison.OrdinalIgnoreCase))
                {
                    // The configured function name goes first, so for function F with nodes a and
                    // b the argument array is F, a, b, with F spelled as in Rank.xml.
                    lstParamList.Insert(0,rf.Name);
                    return rf.Compose(sBackRef, lstParamList.ToArray());
                }
            }
            // Null when no function name matches, compared ordinally ignoring case.
            return null;
        }

        


    }
}
