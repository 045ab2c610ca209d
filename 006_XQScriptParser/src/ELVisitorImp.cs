/*
 * Builds the script's node tree from an ANTLR parse tree by overriding the generated visitor: each
 * rule context becomes an SENode such as a statement, declaration list, control-flow statement,
 * assignment or function call. Every visit first checks the parser's node map for an existing node
 * for that tree and returns it if found. Any exception during a visit is recorded in the parser's
 * exception list and turned into a null result, so parsing continues and collects several errors.
 * Variable lookup and scope depend on the script tree's current variable map, which rank
 * declarations and control-flow counters change while their children are visited. Local rank
 * blocks are also copied as source text into separate scripts attached to the current script.
 */
using Antlr; using Antlr4.Runtime; using System; using BrideVo; using XQScriptParser; using System.Collections.Generic; using System.Collections; using System.Linq; using BrideVo.Common; using BrideVo.Script; using BrideVo.Xml;using static Antlr.ELParser;                using XQScriptParser.Var;using System.Threading.Tasks;using System.Threading; using BrideVo.Script.Property.Extra;using XQScriptParser.Node; using Antlr4.Runtime.Misc; using Antlr4.Runtime.Atn; using Antlr4.Runtime.Tree; using BrideVo.Script.Property;namespace XQScriptParser {
    internal class ELVisitorImp : ELBaseVisitor<SENode> {
        private ELTreeImp m_scriptTree { get; set; }
        private ELParserImp m_parser { get; set; }
        private BufferedTokenStream m_tokens { get; set; }
        /// <summary>
        /// Builds one statement from the body of a case or block. Each statement must wrap exactly
        /// one child, or E0002 is raised, and Rank declarations are rejected with E1096, so local
        /// ranks cannot be nested inside control flow. Null or empty input returns null, which
        /// callers use to detect an empty body. The node's position comes from the first statement.
        /// </summary>
        private SEStatement GetStatementInControlFlow(StatementContext[] statements) {
            if (statements != null && statements.Length > 0) {
                var stateList = new List<SEStatement>();
                foreach (var state in statements) {
                    if (state.ChildCount != 1) throw new ELException("E0002", new ELNodeInfo(state));
                    if (state.GetChild(0) is RankDeclStmtContext) throw new ELException("E1096", new ELNodeInfo(state), "Rank", "Begin/End");
                    var stateNode = (SEStatement)Visit(state);
                    stateList.Add(stateNode);
                }
                return new SEStatement(new ELNodeInfo(statements[0]), stateList.ToArray());
            }
            return null;
        }
        /// <summary>
        /// Returns the original source text covered by the context's tokens, taken from the token
        /// stream rather than rebuilt from the tree.
        /// </summary>
        private string GetLocalRankCode(RuleContext context) {
            return m_tokens.GetText(context);
        }
        /// <summary>
        /// Creates a new local rank script that copies the application, user and execution type of
        /// the script being parsed. The ID is a new GUID in "N" format, 32 hex digits with no
        /// hyphens, so each local rank gets its own ID.
        /// </summary>
        private ScriptDoc GetInitedLocalRankScript() {
            return new ScriptDoc { AppID = m_parser.CurrentScript.AppID, UserID = m_parser.CurrentScript.UserID,
                Scripttype = (int)ScriptType.LocalRank, ID = Guid.NewGuid().ToString("N"), RetType = ELType.LocalTmpRank, ExecType = m_parser.CurrentScript.ExecType };
        }

        public ELVisitorImp(ref ELTreeImp scriptTree, BufferedTokenStream tokens, ELParserImp parser) {
            m_scriptTree = scriptTree;
            m_parser = parser;
            m_tokens = tokens;
        }
        /// <summary>
        /// The node map is checked before visiting, so a tree that already has a node is never
        /// built twice. Exceptions are swallowed here and stored in ParseExceptions. Because this
        /// runs for nested visits too, an error deep in the tree makes only that child null, and
        /// the parent goes on with a null child.
        /// </summary>
        public override SENode Visit(IParseTree tree)
        {
            var node = m_parser.NodeMap.Get(tree);
            if (node != null) return node;
            try
            {
                return base.Visit(tree);
            }
            catch (Exception newex)
            {
                m_parser.ParseExceptions.Add(newex);
                return null;
            }
        }
        /// <summary>
        /// Applies the same node-map check to the default child visit, which the base-visit
        /// fallbacks in the list methods below go through.
        /// </summary>
        public override SENode VisitChildren(IRuleNode node)
        {
            var savedNode = m_parser.NodeMap.Get(node);
            if (savedNode != null) return savedNode;
            return base.VisitChildren(node);
        }
        public override SENode VisitProgram([NotNull] ELParser.ProgramContext context) {

            // A program with no statements gives a null root.
            if (context.statements() == null) return null;
            return Visit(context.statements());
        }
        public override SENode VisitStatements([NotNull] ELParser.StatementsContext context) {
            // With no statement children, the default child visit is used. Otherwise every
            // statement is visited in order and gathered into one statement node. A child whose
            // visit failed adds null to the list. A child that is not an SEStatement throws on the
            // cast, and the outer Visit records that error.
            if (context.statement() == null || context.statement().Length <= 0) return base.VisitStatements(context);
            var stateList = new List<SEStatement>();
            foreach (var state in context.statement()) {
                var stateNode = (SEStatement)Visit(state);
                stateList.Add(stateNode);
            }
            return new SEStatement(new ELNodeInfo(context), stateList.ToArray());
        }
        public override SENode VisitVarDeclStmt([NotNull] ELParser.VarDeclStmtContext context) {            
            // Declaration lists are left-recursive: "a, b, c" becomes SENodeList(SENodeList(a, b),
            // c). The single-item case falls through to the default visit, which returns that one
            // declaration's node.
            return new SEVarStatement(new ELNodeInfo(context), Visit(context.varDeclarationList()));            
        }
        public override SENode VisitVarDeclarationList([NotNull] ELParser.VarDeclarationListContext context) {
            // A list with no inner list has one declaration, and the base visit returns that
            // declaration's node directly.
            if (context.varDeclarationList() == null) return base.VisitVarDeclarationList(context);
            return new SENodeList(new ELNodeInfo(context), Visit(context.varDeclarationList()), Visit(context.varDeclaration()));
        }
        public override SENode VisitGroupDeclStmt([NotNull] ELParser.GroupDeclStmtContext context) {            
            return new SEVarStatement(new ELNodeInfo(context), Visit(context.groupDeclarationList()));
        }
        public override SENode VisitGroupDeclarationList([NotNull] ELParser.GroupDeclarationListContext context) {
            if (context.groupDeclarationList() == null) return base.VisitGroupDeclarationList(context);
            return new SENodeList(new ELNodeInfo(context), Visit(context.groupDeclarationList()), Visit(context.groupDeclaration()));
        }
        /// <summary>
        /// Declares a named local rank. A scope named after the rank is entered first, so the
        /// declarations inside belong to it. The scope is left on both the normal and the exception
        /// path; without this, later code would resolve names in the wrong scope.
        /// </summary>
        public override SENode VisitRankDeclStmt([NotNull] ELParser.RankDeclStmtContext context) {
            var node = new ELNodeInfo(context);
            string name = context.Identifier().GetText();
            VarMap varMap = m_scriptTree.GetCurrentVarMap();
            varMap.EnterExistScope(name);
            try
            {
                // Local ranks are allowed only in Rank scripts. Any other script type raises E1030
                // with that type's display name.
                if (m_parser.CurrentScript.Scripttype != (int)ScriptType.Rank)
                    throw new ELException("E1030", node, "Rank", ((ScriptType)(m_parser.CurrentScript.Scripttype)).ToCultureName());

                var localRank = GetInitedLocalRankScript();
                localRank.Name = name;
                // The local rank's script text is the parent input context text followed by the
                // raw source of the rank's statements, so the separate script also sees the
                // parent's inputs.
                localRank.XS = m_parser.ParentInputContext.ToString() + GetLocalRankCode(context.statements());
                // The ordering keyword selects ascending; without it the rank is registered as
                // descending.
                if (context.OrderByAsc() != null) m_parser.CurrentScript.LocalRanks.Add(localRank, OrderBy.OrderByAsc);
                else m_parser.CurrentScript.LocalRanks.Add(localRank, OrderBy.OrderByDesc);

                m_parser.CurrentScript.Extra.Add(new LocalRnak() { val = "1" });

                // The statements are visited only to register declarations and errors under the
                // rank's scope. Their nodes are discarded, and the declaration itself adds no
                // node, so the method returns null.
                Visit(context.statements());

            }
            catch
            {
                varMap.ExitCurrentScope();
                throw;
            }
            varMap.ExitCurrentScope();
            return null;
        }
        public override SENode VisitArrayDeclStmt([NotNull] ELParser.ArrayDeclStmtContext context) {            
            return new SEVarStatement(new ELNodeInfo(context), Visit(context.arrayDeclarationList()));
            
        }
        public override SENode VisitArrayDeclarationList([NotNull] ELParser.ArrayDeclarationListContext context) {
            if (context.arrayDeclarationList() == null) return base.VisitArrayDeclarationList(context);
            return new SENodeList(new ELNodeInfo(context), Visit(context.arrayDeclarationList()), Visit(context.arrayDeclaration()));
        }
        public override SENode VisitInputDeclStmt([NotNull] ELParser.InputDeclStmtContext context) {
            var node = new ELNodeInfo(context);
            // Inputs can only be declared at scope index 0, so an Input inside a Rank body fails
            // with E1096.
            if (m_scriptTree.GetCurrentVarMap().GetCurrentScopeIndex() != 0) throw new ELException("E1096", node, "Input", "Rank");            

            return new SEVarStatement(new ELNodeInfo(context), Visit(context.inputDeclarationList())); ;
        }
        public override SENode VisitInputDeclarationList([NotNull] ELParser.InputDeclarationListContext context) {
            if (context.inputDeclarationList() == null) return base.VisitInputDeclarationList(context);
            return new SENodeList(new ELNodeInfo(context), Visit(context.inputDeclarationList()), Visit(context.inputDeclaration()));
        }
        public override SENode VisitElementStatement([NotNull] ELParser.ElementStatementContext context) {
            // An element statement has a single child, and the node built for that child is
            // returned unchanged.
            return Visit(context.GetChild(0));
        }
        public override SENode VisitEmptyStatement([NotNull] ELParser.EmptyStatementContext context) {
            return new SEEmptyStatement(new ELNodeInfo(context));
        }
        public override SENode VisitIfElseThenElement([NotNull] ELParser.IfElseThenElementContext context) {
            // The counter is created before the condition and branches are visited and disposed
            // after the node is built, so it is in effect for every child visit. The same pattern
            // wraps each loop, switch and once statement below.
            using (new SmartControlFlowCounter(m_scriptTree.GetCurrentVarMap()))
            {
                // Uses the labelled ifElement and elseElement subtrees. A missing else subtree is
                // passed to Visit as is.
                return new SEIfStatement(new ELNodeInfo(context), Visit(context.expression()), Visit(context.ifElement), Visit(context.elseElement));
            }
        }
        public override SENode VisitIfElseElement([NotNull] ELParser.IfElseElementContext context) {
            using (new SmartControlFlowCounter(m_scriptTree.GetCurrentVarMap()))
            {
                // With no then element, the single element is the then branch and there is no else
                // branch. When a then element exists, it is the then branch and the trailing
                // element becomes the else branch.
                if (context.thenElement() == null) return new SEIfStatement(new ELNodeInfo(context), Visit(context.expression()), Visit(context.element()), null);

                return new SEIfStatement(new ELNodeInfo(context), Visit(context.expression()), Visit(context.thenElement()), Visit(context.element()));
            }
        }
        public override SENode VisitSwitchElement([NotNull] ELParser.SwitchElementContext context) {
            using (new SmartControlFlowCounter(m_scriptTree.GetCurrentVarMap()))
            {
                return new SESwitchStatement(new ELNodeInfo(context), Visit(context.expression()), (SEStatement)Visit(context.caseStatements()));
            }
        }
        public override SENode VisitCaseStatements([NotNull] ELParser.CaseStatementsContext context) {
            // Case lists nest like declaration lists: three cases become
            // SEStatementList(SEStatementList(c1, c2), c3). The single-case form falls back to the
            // default visit.
            if (context.caseStatements() == null) return base.VisitCaseStatements(context);
            return new SEStatementList(new ELNodeInfo(context), (SEStatement)Visit(context.caseStatements()), (SEStatement)Visit(context.caseStatement()));
        }
        public override SENode VisitCASESTATEMENT_CASE_COLON([NotNull] ELParser.CASESTATEMENT_CASE_COLONContext context) {
            var node = new ELNodeInfo(context);
            var statement = GetStatementInControlFlow(context.statement());
            // A case label with no statements after it is rejected with E1046.
            if (statement == null) throw new ELException("E1046", new ELNodeInfo(context));
            // The case values are wrapped in a node list. With the comma rule below, "1, 2" gives
            // a list holding the node for 1 and the node for 2.
            return new SECaseStatement(node, SECaseStatement.CASETYPE.argu, new SENodeList(node, Visit(context.caseArguments())), statement);
        }
        public override SENode VisitCASESTATEMENT_DEFAULT_COLON([NotNull] ELParser.CASESTATEMENT_DEFAULT_COLONContext context) {
            var statement = GetStatementInControlFlow(context.statement());
            // The default branch carries no arguments, but it still needs at least one statement.
            if (statement == null) throw new ELException("E1046", new ELNodeInfo(context));
            return new SECaseStatement(new ELNodeInfo(context), SECaseStatement.CASETYPE.isDefault, null, statement);
        }
        public override SENode VisitCASE_ARGUMENTS_COMMA([NotNull] ELParser.CASE_ARGUMENTS_COMMAContext context) {
            // Child 1 is the comma token, so only children 0 and 2, the values on either side, are
            // visited.
            return new SENodeList(new ELNodeInfo(context), Visit(context.GetChild(0)), Visit(context.GetChild(2)));
        }
        public override SENode VisitUnaryExpCase([NotNull] ELParser.UnaryExpCaseContext context) {
            // Keeps the operator's text together with the value node, for use in a case label.
            return new SEUnaryExpression_Case(new ELNodeInfo(context), context.op.Text, Visit(context.value()));
        }
        public override SENode VisitToDownToExpression([NotNull] ELParser.ToDownToExpressionContext context) {
            // Holds a range as left bound, the operator text and right bound. The for loop casts
            // this result to SEBinaryExpression_Case_For.
            return new SEBinaryExpression_Case_For(new ELNodeInfo(context), Visit(context.left), context.op.Text, Visit(context.right));
        }
        public override SENode VisitWhileElement([NotNull] ELParser.WhileElementContext context) {
            using (new SmartControlFlowCounter(m_scriptTree.GetCurrentVarMap()))
            {
                // A body that is not an SEStatement, or whose visit failed, becomes null through
                // the "as" cast instead of throwing.
                var element = this.Visit(context.element()) as SEStatement;
                return new SEWhileStatement(new ELNodeInfo(context), this.Visit(context.expression()), element);
            }
        }
        public override SENode VisitRepeatElement([NotNull] ELParser.RepeatElementContext context) {
            using (new SmartControlFlowCounter(m_scriptTree.GetCurrentVarMap()))
            {
                var element = this.Visit(context.elementStatement()) as SEStatement;
            return new SERepeatStatement(new ELNodeInfo(context), this.Visit(context.expression()), element);
            }
        }
        public override SENode VisitForElement([NotNull] ELParser.ForElementContext context) {
            using (new SmartControlFlowCounter(m_scriptTree.GetCurrentVarMap()))
            {
                var node = new ELNodeInfo(context);
                string identifier = context.Identifier().GetText();
                // The loop variable must already be declared in a scope reachable from the current
                // index. An undeclared name fails with E1008 before the body is visited.
                var _for = ELUtils.HandleAlreadyDeclaredVar(m_scriptTree.GetCurrentVarMap().GetCurrentScopeIndex(), identifier, m_scriptTree.GetCurrentVarMap());
                if (_for == null) throw new ELException("E1008", node, identifier);
                var element = this.Visit(context.element()) as SEStatement;
                return new SEForStatement(node, _for, (SEBinaryExpression_Case_For)this.Visit(context.toDownToExpression()), element);
            }
        }
        public override SENode VisitASSIGNMENT_IDENTIFIER([NotNull] ELParser.ASSIGNMENT_IDENTIFIERContext context) {
            var varMap = m_scriptTree.GetCurrentVarMap();
            string identifier = context.Identifier().GetText();
            var node = new ELNodeInfo(context);
            // A "retmsg" target, matched without regard to case, becomes a message-return call
            // rather than an assignment. Inside a Function script whose own name is retmsg, this
            // case is skipped and the name goes through normal variable lookup.
            if (identifier.ToLower() == "retmsg")
            {
                if (!(m_parser.CurrentScript.Scripttype == (int)ScriptType.Function && m_parser.CurrentScript.Name.ToLower() == "retmsg"))
                {
                    var retmsg = new SERetMsg(node, Visit(context.expression()), (ScriptType)m_parser.CurrentScript.Scripttype);
                    return new SEFuncExpStatement(node, retmsg);
                }
            }
            // Same rule for "retsound": it becomes a sound-return call, except inside a Function
            // script named retsound.
            if (identifier.ToLower() == "retsound")
            {
                if (!(m_parser.CurrentScript.Scripttype == (int)ScriptType.Function && m_parser.CurrentScript.Name.ToLower() == "retsound"))
                {
                    var retsound = new SERetSound(node, Visit(context.expression()), m_parser.CurrentScript);
                    return new SEFuncExpStatement(node, retsound);
                }
            }
            // Declared variables are checked first. If none matches, the name is tried as the
            // script's return value, passing the current scope's local rank name, or an empty
            // string when that scope has no local rank.
            var _left = ELUtils.HandleAlreadyDeclaredVar(varMap.GetCurrentScopeIndex(), identifier, varMap);
            if (_left == null)
                _left = ELUtils.HandleReturnValue(varMap.GetCurrentScopeIndex(), identifier, varMap, m_parser.CurrentScript, varMap.GetLocalRank(varMap.GetCurrentScopeIndex())?.LocalRankName ?? "", node);
            if (_left == null) throw new ELException("E1008", node, identifier);
            // A plain assignment has no index arguments, so the argument list is null.
            return new SEAssignmentStatement(node, _left, new SEAssignMethod(node, context.op.Text), Visit(context.expression()), null, (ScriptType)m_parser.CurrentScript.Scripttype, m_scriptTree);
        }
        public override SENode VisitASSIGNMENT_IDENTIFIER_LBRACKET_RBRACKET([NotNull] ELParser.ASSIGNMENT_IDENTIFIER_LBRACKET_RBRACKETContext context) {
            var varMap = m_scriptTree.GetCurrentVarMap();
            string name = context.Identifier().GetText();
            var node = new ELNodeInfo(context);
            var _left = ELUtils.HandleAlreadyDeclaredVar(varMap.GetCurrentScopeIndex(), name, varMap);
            if (_left == null) throw new ELException("E1008", node, name);
            // This check runs before the array check, so a serial variable that is not an array
            // gets E1032 and not the general E1033 message.
            if (_left.IsSerial && !_left.IsArray) throw new ELException("E1032", node);
            if (!_left.IsArray) throw new ELException("E1033", node, name);
            // The index expressions are wrapped in a node list and passed as the assignment's
            // arguments.
            var arguments = new SENodeList(node, Visit(context.arguments()));
            return new SEAssignmentStatement(node, _left, new SEAssignMethod(node, context.op.Text), Visit(context.expression()), arguments, (ScriptType)m_parser.CurrentScript.Scripttype, m_scriptTree);
        }
        public override SENode VisitFUNCTION_IDENTIFIER([NotNull] ELParser.FUNCTION_IDENTIFIERContext context) {
            var node = new ELNodeInfo(context);
            // The async resolver is awaited synchronously. GetAwaiter().GetResult() rethrows the
            // original exception, not an AggregateException, and the outer Visit then records it.
            return new SEFuncExpStatement(node, ELUtils.HandleFuncReferenceAsync(context.Identifier().GetText(), m_parser, null, m_scriptTree.GetCurrentVarMap(),node).GetAwaiter().GetResult());
        }
        public override SENode VisitFUNCTION_IDENTIFIER_LPAREN_RPAREN([NotNull] ELParser.FUNCTION_IDENTIFIER_LPAREN_RPARENContext context) {
            var node = new ELNodeInfo(context);
            SENodeList funcArgs = null;
            // Arguments are optional; an empty parenthesised call passes null to the resolver.
            if (context.arguments() != null) funcArgs = new SENodeList(node, Visit(context.arguments()));
            var funcNode = ELUtils.HandleFuncParenSemiAsync(context.Identifier().GetText(), m_parser, funcArgs, m_scriptTree.GetCurrentVarMap(),node).GetAwaiter().GetResult();
            return new SEFuncExpStatement(node, funcNode);
        }
        public override SENode VisitFUNCTION_IDENTIFIER_LBRACKET_RBRACKET([NotNull] ELParser.FUNCTION_IDENTIFIER_LBRACKET_RBRACKETContext context) {
            var node = new ELNodeInfo(context);                        
            var funcArgs = new SENodeList(node, Visit(context.arguments()));
            // A bracket lookback on a function accepts exactly one value: "f[1]" passes, and "f[1,
            // 2]" gives a list of two and fails with E1034.
            if (funcArgs.Count != 1) throw new ELException("E1034", node);
            var funcNode = ELUtils.HandleFuncReferenceAsync(context.Identifier().GetText(), m_parser, null, m_scriptTree.GetCurrentVarMap(),node).GetAwaiter().GetResult();            
            // The resolved function node is turned into a back reference indexed by the single
            // bracket value.
            return new SEFuncExpStatement(node, funcNode.NodeToBackRef(funcArgs[0]));
        }
        public override SENode VisitFUNCTION_IDENTIFIER_LPAREN_RPAREN_LBRACKET_RBRACKET([NotNull] ELParser.FUNCTION_IDENTIFIER_LPAREN_RPAREN_LBRACKET_RBRACKETContext context) {
            var node = new ELNodeInfo(context);
            var bb = new SENodeList(node, Visit(context.bb));

            // The bracket count is checked before the call arguments are visited or the function
            // is resolved, so a bad index stops the work early.
            if (bb.Count != 1) throw new ELException("E1034", node);
            SENodeList args = null;            
            if (context.args != null) args = new SENodeList(node, Visit(context.args));
            var funcNode = ELUtils.HandleFuncParenSemiAsync(context.Identifier().GetText(), m_parser, args, m_scriptTree.GetCurrentVarMap(),node).GetAwaiter().GetResult();
            return new SEFuncExpStatement(node, funcNode.NodeToBackRef(bb[0]));
        }
        public override SENode VisitOnceElement([NotNull] ELParser.OnceElementContext context) {
            using (new SmartControlFlowCounter(m_scriptTree.GetCurrentVarMap()))
            {
                SENode exp = null;
                // The condition is optional; without it the once statement gets a null expression.
                if (context.expression() != null) exp = Visit(context.expression());
                var element = this.Visit(context.element()) as SEStatement;
                return new SEOnceStatement(new ELNodeInfo(context), exp, element);
            }
        }
        public override SENode VisitBreakElement([NotNull] ELParser.BreakElementContext context) {            
            return new SEBreakStatement(new ELNodeInfo(context));
        }
        public override SENode VisitReturnElement([NotNull] ELParser.ReturnElementContext context) {            
            return new SEReturnStatement(new ELNodeInfo(context));
        }
        public override SENode VisitBlockElement([NotNull] ELParser.BlockElementContext context)
        {            
            // An empty block gives a null inner statement, which is passed on as is rather than
            // rejected as it is in case branches.
            var state = GetStatementInControlFlow(context.statement());
            return new SEBlockStatement(new ELNodeInfo(context), state);
        }
    }
}
