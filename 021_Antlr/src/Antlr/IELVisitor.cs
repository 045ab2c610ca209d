using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;

namespace Antlr {
using IToken = Antlr4.Runtime.IToken;


/**
 * This interface defines a complete generic visitor for a parse tree produced
 * by {@link ELParser}.
 *
 * @param <Result> The return type of the visit operation. Use {@link Void} for
 * operations with no return type.
 */
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.13.0")]
[System.CLSCompliant(false)]
public interface IELVisitor<Result> : IParseTreeVisitor<Result> {
	/**
	 * Visit a parse tree produced by {@link ELParser#program}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitProgram([NotNull] ELParser.ProgramContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#statements}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitStatements([NotNull] ELParser.StatementsContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#statement}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitStatement([NotNull] ELParser.StatementContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#inputDeclStmt}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitInputDeclStmt([NotNull] ELParser.InputDeclStmtContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#inputDeclarationList}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitInputDeclarationList([NotNull] ELParser.InputDeclarationListContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#INPUT_ARGUMENT}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitINPUT_ARGUMENT([NotNull] ELParser.INPUT_ARGUMENTContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#INPUT_GROUP}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitINPUT_GROUP([NotNull] ELParser.INPUT_GROUPContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#inputArrayRankList}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitInputArrayRankList([NotNull] ELParser.InputArrayRankListContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#varDeclStmt}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitVarDeclStmt([NotNull] ELParser.VarDeclStmtContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#varDeclarationList}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitVarDeclarationList([NotNull] ELParser.VarDeclarationListContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#varDeclaration}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitVarDeclaration([NotNull] ELParser.VarDeclarationContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#groupDeclStmt}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitGroupDeclStmt([NotNull] ELParser.GroupDeclStmtContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#groupDeclarationList}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitGroupDeclarationList([NotNull] ELParser.GroupDeclarationListContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#groupDeclaration}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitGroupDeclaration([NotNull] ELParser.GroupDeclarationContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#rankDeclStmt}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitRankDeclStmt([NotNull] ELParser.RankDeclStmtContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#arrayDeclStmt}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitArrayDeclStmt([NotNull] ELParser.ArrayDeclStmtContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#arrayDeclarationList}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitArrayDeclarationList([NotNull] ELParser.ArrayDeclarationListContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#arrayDeclaration}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitArrayDeclaration([NotNull] ELParser.ArrayDeclarationContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#arrayRankList}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitArrayRankList([NotNull] ELParser.ArrayRankListContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#declType}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitDeclType([NotNull] ELParser.DeclTypeContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#emptyStatement}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitEmptyStatement([NotNull] ELParser.EmptyStatementContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#elementStatement}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitElementStatement([NotNull] ELParser.ElementStatementContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#element}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitElement([NotNull] ELParser.ElementContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#elementWithoutIfElseElement}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitElementWithoutIfElseElement([NotNull] ELParser.ElementWithoutIfElseElementContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#onceElement}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitOnceElement([NotNull] ELParser.OnceElementContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#switchElement}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitSwitchElement([NotNull] ELParser.SwitchElementContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#caseStatements}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitCaseStatements([NotNull] ELParser.CaseStatementsContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#CASESTATEMENT_CASE_COLON}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitCASESTATEMENT_CASE_COLON([NotNull] ELParser.CASESTATEMENT_CASE_COLONContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#CASESTATEMENT_DEFAULT_COLON}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitCASESTATEMENT_DEFAULT_COLON([NotNull] ELParser.CASESTATEMENT_DEFAULT_COLONContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#whileElement}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitWhileElement([NotNull] ELParser.WhileElementContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#repeatElement}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitRepeatElement([NotNull] ELParser.RepeatElementContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#forElement}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitForElement([NotNull] ELParser.ForElementContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#breakElement}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitBreakElement([NotNull] ELParser.BreakElementContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#returnElement}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitReturnElement([NotNull] ELParser.ReturnElementContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#blockElement}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitBlockElement([NotNull] ELParser.BlockElementContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#ASSIGNMENT_IDENTIFIER}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitASSIGNMENT_IDENTIFIER([NotNull] ELParser.ASSIGNMENT_IDENTIFIERContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#ASSIGNMENT_IDENTIFIER_LBRACKET_RBRACKET}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitASSIGNMENT_IDENTIFIER_LBRACKET_RBRACKET([NotNull] ELParser.ASSIGNMENT_IDENTIFIER_LBRACKET_RBRACKETContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#FUNCTION_IDENTIFIER}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitFUNCTION_IDENTIFIER([NotNull] ELParser.FUNCTION_IDENTIFIERContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#FUNCTION_IDENTIFIER_LPAREN_RPAREN}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitFUNCTION_IDENTIFIER_LPAREN_RPAREN([NotNull] ELParser.FUNCTION_IDENTIFIER_LPAREN_RPARENContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#FUNCTION_IDENTIFIER_LBRACKET_RBRACKET}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitFUNCTION_IDENTIFIER_LBRACKET_RBRACKET([NotNull] ELParser.FUNCTION_IDENTIFIER_LBRACKET_RBRACKETContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#FUNCTION_IDENTIFIER_LPAREN_RPAREN_LBRACKET_RBRACKET}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitFUNCTION_IDENTIFIER_LPAREN_RPAREN_LBRACKET_RBRACKET([NotNull] ELParser.FUNCTION_IDENTIFIER_LPAREN_RPAREN_LBRACKET_RBRACKETContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#ifElseElement}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitIfElseElement([NotNull] ELParser.IfElseElementContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#thenElement}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitThenElement([NotNull] ELParser.ThenElementContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#ifElseThenElement}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitIfElseThenElement([NotNull] ELParser.IfElseThenElementContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#EXP_OR}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitEXP_OR([NotNull] ELParser.EXP_ORContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#EXP}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitEXP([NotNull] ELParser.EXPContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#XOREXP_XOR}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitXOREXP_XOR([NotNull] ELParser.XOREXP_XORContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#XOREXP}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitXOREXP([NotNull] ELParser.XOREXPContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#ANDEXP}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitANDEXP([NotNull] ELParser.ANDEXPContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#ANDEXP_AND}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitANDEXP_AND([NotNull] ELParser.ANDEXP_ANDContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#EQUALITYEXP_EQUALITY}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitEQUALITYEXP_EQUALITY([NotNull] ELParser.EQUALITYEXP_EQUALITYContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#EQUALITYEXP}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitEQUALITYEXP([NotNull] ELParser.EQUALITYEXPContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#COMPAREEXP_CROSSESABOVE}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitCOMPAREEXP_CROSSESABOVE([NotNull] ELParser.COMPAREEXP_CROSSESABOVEContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#COMPAREEXP_COMPARE}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitCOMPAREEXP_COMPARE([NotNull] ELParser.COMPAREEXP_COMPAREContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#COMPAREEXP}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitCOMPAREEXP([NotNull] ELParser.COMPAREEXPContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#COMPAREEXP_CROSSESBELOW}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitCOMPAREEXP_CROSSESBELOW([NotNull] ELParser.COMPAREEXP_CROSSESBELOWContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#ADDEXP_ADD}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitADDEXP_ADD([NotNull] ELParser.ADDEXP_ADDContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#ADDEXP}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitADDEXP([NotNull] ELParser.ADDEXPContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#MULTIEXP_MULTI}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitMULTIEXP_MULTI([NotNull] ELParser.MULTIEXP_MULTIContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#MULTIEXP}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitMULTIEXP([NotNull] ELParser.MULTIEXPContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#UNARYEXP_UNARY}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitUNARYEXP_UNARY([NotNull] ELParser.UNARYEXP_UNARYContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#UNARYEXP}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitUNARYEXP([NotNull] ELParser.UNARYEXPContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#VALUE_LBRACKET_RBRACKET}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitVALUE_LBRACKET_RBRACKET([NotNull] ELParser.VALUE_LBRACKET_RBRACKETContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#VALUE_DEFAULT}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitVALUE_DEFAULT([NotNull] ELParser.VALUE_DEFAULTContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#VALUE_IDENTIFIER}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitVALUE_IDENTIFIER([NotNull] ELParser.VALUE_IDENTIFIERContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#VALUE_LITERAL}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitVALUE_LITERAL([NotNull] ELParser.VALUE_LITERALContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#VALUE_VALUE_LBRACKET_RBRACKET}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitVALUE_VALUE_LBRACKET_RBRACKET([NotNull] ELParser.VALUE_VALUE_LBRACKET_RBRACKETContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#VALUE_FUNCTIONEXP}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitVALUE_FUNCTIONEXP([NotNull] ELParser.VALUE_FUNCTIONEXPContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#VALUE_LPAREN_RPAREN}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitVALUE_LPAREN_RPAREN([NotNull] ELParser.VALUE_LPAREN_RPARENContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#functionExp}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitFunctionExp([NotNull] ELParser.FunctionExpContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#LITERAL_BOOL}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitLITERAL_BOOL([NotNull] ELParser.LITERAL_BOOLContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#LITERAL_NUM}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitLITERAL_NUM([NotNull] ELParser.LITERAL_NUMContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#LITERAL_STRINGLITERAL}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitLITERAL_STRINGLITERAL([NotNull] ELParser.LITERAL_STRINGLITERALContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#unaryExpCase}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitUnaryExpCase([NotNull] ELParser.UnaryExpCaseContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#toDownToExpression}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitToDownToExpression([NotNull] ELParser.ToDownToExpressionContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#ARGUMENTS}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitARGUMENTS([NotNull] ELParser.ARGUMENTSContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#ARGUMENTS_COMMA}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitARGUMENTS_COMMA([NotNull] ELParser.ARGUMENTS_COMMAContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#namedParameter}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitNamedParameter([NotNull] ELParser.NamedParameterContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#initType}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitInitType([NotNull] ELParser.InitTypeContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#CASE_ARGUMENTS}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitCASE_ARGUMENTS([NotNull] ELParser.CASE_ARGUMENTSContext context);
	/**
	 * Visit a parse tree produced by {@link ELParser#CASE_ARGUMENTS_COMMA}.
	 * @param context The parse tree.
	 * @return The visitor result.
	 */
	Result VisitCASE_ARGUMENTS_COMMA([NotNull] ELParser.CASE_ARGUMENTS_COMMAContext context);
}
} // namespace Antlr
