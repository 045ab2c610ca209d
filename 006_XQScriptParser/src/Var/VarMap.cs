/*
 * A case-insensitive table of variable descriptions, keyed by name, that serves as a scope's
 * symbol table. Parsing code creates and looks up variables here. The map can be written out as
 * XML, copied with Clone and asked for an input's 1-based position, and NodeTranslate finally
 * emits the constructor, header-member and evaluation statements for its predeclared variables
 * through the translator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using BrideVo.Common;
using XQScriptParser.Object;

namespace XQScriptParser.Var
{
    /// <summary>
    /// 變數表(ScopeSystem)
    /// </summary>
    public partial class VarMap : Dictionary<string, IVarBase>
    {
        /// <summary>
        /// 建構變數表
        /// </summary>
        public VarMap() : base(StringComparer.CurrentCultureIgnoreCase)
        {
        }

        /// <summary>
        /// 建立一個變數
        /// </summary>
        /// <param name="strName">變數名稱</param>
        /// <param name="elType">變數型態</param>
        /// <param name="IsSeries">是否為歷史變數</param>
        /// <param name="IsArray">是否為陣列變數</param>
        /// <param name="IsRef">是否為傳參考變數</param>
        /// <param name="IsInput">是否為輸入值變數</param>
        /// <param name="ArrayDim">陣列訂制長度</param>
        /// <param name="bIsIntrabarpersist">是否為當根 K 棒固定變數</param>
        /// <returns></returns>
        public IVarBase CreateVar(string strName, ELType elType, bool IsSeries, bool IsArray, bool IsRef, bool IsInput, int ArrayDim, bool bIsIntrabarpersist)
        {
            // Assigning through the indexer replaces any variable with the same name, ignoring
            // case, rather than throwing as Add would.
            IVarBase myVarBase = null;
            myVarBase = new VarBase(strName, elType, IsSeries, IsArray, IsRef, IsInput, ArrayDim, bIsIntrabarpersist);
            base[strName] = myVarBase;
            return myVarBase;
        }

        /// <summary>
        /// 取得變數表指定名稱的變數
        /// </summary>
        /// <param name="strName">變數名稱</param>
        /// <returns>傳回變數</returns>
        public IVarBase GetVar(string strName)
        {
            IVarBase varBase;

            // Returns null rather than throwing when the name is absent.
            if(this.TryGetValue(strName, out varBase))
            {
                return varBase;
            }
            return null;
        }

        /// <summary>
        /// Appends one Var element per variable. Its type attribute is the runtime class name of
        /// the stored object, such as VarBase, not its ELType, and the flags are written as True or
        /// False.
        /// </summary>
        public void VarMapXML(XmlNode VMapNode)
        {
            foreach (KeyValuePair<string, IVarBase> var in this)
            {
                XmlNode node = AddElement("Var", "", VMapNode);
                AddAttribute("name", var.Key, node);
                AddAttribute("type", var.Value.GetType().Name, node);
                AddAttribute("ref", var.Value.IsRef.ToString(), node);
                AddAttribute("serial", var.Value.IsSerial.ToString(), node);
                AddAttribute("array", var.Value.IsArray.ToString(), node);
            }
        }

        /// <summary>
        /// add xml node
        /// </summary>
        /// <param name="tagName">tag name</param>
        /// <param name="textContent">text content</param>
        /// <param name="parent">parent node</param>
        /// <returns>XmlNode</returns>
        private static XmlNode AddElement(string tagName, string textContent, XmlNode parent)
        {
            // The node is attached to the parent before its text is added; any non-null
            // textContent, even an empty one, adds a text node, while null adds none.
            XmlNode node = parent.OwnerDocument.CreateElement(tagName);
            parent.AppendChild(node);
            if (textContent != null)
            {
                XmlNode textNode = parent.OwnerDocument.CreateTextNode(textContent);
                node.AppendChild(textNode);
            }
            return node;
        }

        /// <summary>
        /// add xml attribute
        /// </summary>
        private static XmlNode AddAttribute(string attributeName, string textContent, XmlNode parent)
        {
            // Requires parent to be an element, because only elements have a non-null Attributes
            // collection.
            XmlAttribute attr = parent.OwnerDocument.CreateAttribute(attributeName);
            attr.Value = textContent;
            parent.Attributes.Append(attr);
            return attr;
        }

        /// <summary>
        /// Builds fresh VarBase objects through CreateVar, so each copy is independent of the
        /// source. Each copy is keyed by the variable's Name and gets the eight-argument
        /// constructor's defaults, which leave IsGroup and IsPreExecConst false.
        /// </summary>
        public VarMap Clone()
        {
            VarMap newVarMap = new VarMap();

            if (this != null)
            {
                foreach (KeyValuePair<string, IVarBase> var in this)
                {
                    IVarBase varBase = var.Value;
                    if (newVarMap.GetVar(var.Key) == null)
                    {
                        newVarMap.CreateVar(varBase.Name,
                            varBase.BaseType,
                            varBase.IsSerial,
                            varBase.IsArray,
                            varBase.IsRef,
                            varBase.IsInput,
                            varBase.ArrayDim,
                            varBase.IsIntrabarpersist);
                    }
                }
            }

            return newVarMap;
        }

        /// <summary>
        /// Returns the 1-based position of the named variable among input variables in enumeration
        /// order, or 0 if it is not an input. For example, with inputs A, B and C, B gives 2. Keys
        /// are compared with this map's comparer, which ignores case, like the lookups in this map.
        /// </summary>
        public int GetInputIndex(string strName)
        {
            // Hint: Input index start from 1
            int index = 1;

            if (this != null)
            {
                foreach (var var in this)
                {
                    if (var.Value.IsInput)
                    {
                        if (this.Comparer.Equals(var.Key, strName))
                        {
                            return index;
                        }

                        // Only inputs advance the counter, so non-input variables between them do
                        // not shift the positions.
                        ++index;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Only variables whose key passes isPreDeclNum or isPreDeclCond produce output. For each
        /// one, the statements go in a fixed order: constructor and intrabar-persist setup, debug
        /// registration when the translator is in debug mode, Reset at evaluation start, the
        /// per-bar evaluation followed by Restore before each bar, and a header member. Always
        /// returns null.
        /// </summary>
        public string NodeTranslate(IELTranslator translator)
        {
            if (this != null)
            {
                foreach (var var in this)
                {
                    //add global var cpp constructor & hpp member
                    if (UtilityTranslate.isPreDeclNum(var.Key) || UtilityTranslate.isPreDeclCond(var.Key))
                    {
                        translator.AddCPPConstructorStatement(UtilityTranslate.cppConstructor(var.Value, null));
                        translator.AddCPPConstructorStatement(UtilityTranslate.cppVarIntrabarpersist(var.Value));
                        
                        // Debug Mode -- add debug info input
                        if (translator.IsDebugMode)
                        {
                            // Debug registration gives each type a zero value: 0.0 for numeric,
                            // false for boolean and an empty string for string, and other types
                            // are not registered. The serial flag is passed as lowercase true or
                            // false.
                            if (var.Value.BaseType == ELType.NUMERIC)
                            {
                                translator.AddCPPArgInitStatement(UtilityTranslate.cppDebugAddVar(var.Value.Name, var.Value.IsSerial.ToString().ToLower(), "(double)0.0", ELType.NUMERIC));
                            }
                            else if (var.Value.BaseType == ELType.BOOLEAN)
                            {
                                translator.AddCPPArgInitStatement(UtilityTranslate.cppDebugAddVar(var.Value.Name, var.Value.IsSerial.ToString().ToLower(), "(bool)false", ELType.BOOLEAN));
                            }
                            else if (var.Value.BaseType == ELType.STRING)
                            {
                                translator.AddCPPArgInitStatement(UtilityTranslate.cppDebugAddVar(var.Value.Name, var.Value.IsSerial.ToString().ToLower(), "\"\"", ELType.STRING));
                            }
                        }

                        translator.AddCPPEvalInitStatement(string.Format("{0}.Reset();", UtilityTranslate.cppName(var.Value)));
                        // The per-bar evaluation statement is added before the Restore call, so it
                        // comes first among this variable's pre-bar statements.
                        translator.AddCPPPreEvalBarStatement(UtilityTranslate.cppEvalBar(var.Value, null, null));
                        translator.AddCPPPreEvalBarStatement(UtilityTranslate.cppName(var.Value) + ".Restore();");
                        translator.AddHMemberStatement(UtilityTranslate.hMember(var.Value));
                    }
                }
            }
            else
            {
                throw new Exception("VarMap.NodeTranslate: varmap is null");
            }

            return null;
        }
    }
}
