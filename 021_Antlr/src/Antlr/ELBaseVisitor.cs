namespace Antlr {
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using IToken = Antlr4.Runtime.IToken;

/// <remarks>
/// This class provides an empty implementation of <see cref="IELVisitor{Result}"/>,
/// which can be extended to create a visitor which only needs to handle a subset
/// of the available methods.
/// </remarks>
/// <typeparam name="Result">
/// The return type of the visit operation. Use <see cref="object"/> for
/// operations with no return type.
/// </typeparam>
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.13.0")]
[System.Diagnostics.DebuggerNonUserCode]
[System.CLSCompliant(false)]
public class ELBaseVisitor<Result> : AbstractParseTreeVisitor<Result>, IELVisitor<Result> {
	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.program"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitProgram([NotNull] ELParser.ProgramContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.statements"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitStatements([NotNull] ELParser.StatementsContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.statement"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitStatement([NotNull] ELParser.StatementContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.inputDeclStmt"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitInputDeclStmt([NotNull] ELParser.InputDeclStmtContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.inputDeclarationList"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitInputDeclarationList([NotNull] ELParser.InputDeclarationListContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>INPUT_ARGUMENT</c>
	/// labeled alternative in <see cref="ELParser.declaration"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitINPUT_ARGUMENT([NotNull] ELParser.INPUT_ARGUMENTContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>INPUT_GROUP</c>
	/// labeled alternative in <see cref="ELParser.declaration"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitINPUT_GROUP([NotNull] ELParser.INPUT_GROUPContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.inputArrayRankList"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitInputArrayRankList([NotNull] ELParser.InputArrayRankListContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.varDeclStmt"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitVarDeclStmt([NotNull] ELParser.VarDeclStmtContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.varDeclarationList"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitVarDeclarationList([NotNull] ELParser.VarDeclarationListContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.varDeclaration"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitVarDeclaration([NotNull] ELParser.VarDeclarationContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.groupDeclStmt"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitGroupDeclStmt([NotNull] ELParser.GroupDeclStmtContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.groupDeclarationList"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitGroupDeclarationList([NotNull] ELParser.GroupDeclarationListContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.groupDeclaration"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitGroupDeclaration([NotNull] ELParser.GroupDeclarationContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.rankDeclStmt"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitRankDeclStmt([NotNull] ELParser.RankDeclStmtContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.arrayDeclStmt"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitArrayDeclStmt([NotNull] ELParser.ArrayDeclStmtContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.arrayDeclarationList"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitArrayDeclarationList([NotNull] ELParser.ArrayDeclarationListContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.arrayDeclaration"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitArrayDeclaration([NotNull] ELParser.ArrayDeclarationContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.arrayRankList"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitArrayRankList([NotNull] ELParser.ArrayRankListContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.declType"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitDeclType([NotNull] ELParser.DeclTypeContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.emptyStatement"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitEmptyStatement([NotNull] ELParser.EmptyStatementContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.elementStatement"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitElementStatement([NotNull] ELParser.ElementStatementContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.element"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitElement([NotNull] ELParser.ElementContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.elementWithoutIfElseElement"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitElementWithoutIfElseElement([NotNull] ELParser.ElementWithoutIfElseElementContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.onceElement"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitOnceElement([NotNull] ELParser.OnceElementContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.switchElement"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitSwitchElement([NotNull] ELParser.SwitchElementContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.caseStatements"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitCaseStatements([NotNull] ELParser.CaseStatementsContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>CASESTATEMENT_CASE_COLON</c>
	/// labeled alternative in <see cref="ELParser.caseStatement"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitCASESTATEMENT_CASE_COLON([NotNull] ELParser.CASESTATEMENT_CASE_COLONContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>CASESTATEMENT_DEFAULT_COLON</c>
	/// labeled alternative in <see cref="ELParser.caseStatement"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitCASESTATEMENT_DEFAULT_COLON([NotNull] ELParser.CASESTATEMENT_DEFAULT_COLONContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.whileElement"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitWhileElement([NotNull] ELParser.WhileElementContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.repeatElement"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitRepeatElement([NotNull] ELParser.RepeatElementContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.forElement"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitForElement([NotNull] ELParser.ForElementContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.breakElement"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitBreakElement([NotNull] ELParser.BreakElementContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.returnElement"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitReturnElement([NotNull] ELParser.ReturnElementContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.blockElement"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitBlockElement([NotNull] ELParser.BlockElementContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>ASSIGNMENT_IDENTIFIER</c>
	/// labeled alternative in <see cref="ELParser.assignmentExp"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitASSIGNMENT_IDENTIFIER([NotNull] ELParser.ASSIGNMENT_IDENTIFIERContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>ASSIGNMENT_IDENTIFIER_LBRACKET_RBRACKET</c>
	/// labeled alternative in <see cref="ELParser.assignmentExp"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitASSIGNMENT_IDENTIFIER_LBRACKET_RBRACKET([NotNull] ELParser.ASSIGNMENT_IDENTIFIER_LBRACKET_RBRACKETContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>FUNCTION_IDENTIFIER</c>
	/// labeled alternative in <see cref="ELParser.assignmentExp"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitFUNCTION_IDENTIFIER([NotNull] ELParser.FUNCTION_IDENTIFIERContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>FUNCTION_IDENTIFIER_LPAREN_RPAREN</c>
	/// labeled alternative in <see cref="ELParser.assignmentExp"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitFUNCTION_IDENTIFIER_LPAREN_RPAREN([NotNull] ELParser.FUNCTION_IDENTIFIER_LPAREN_RPARENContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>FUNCTION_IDENTIFIER_LBRACKET_RBRACKET</c>
	/// labeled alternative in <see cref="ELParser.assignmentExp"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitFUNCTION_IDENTIFIER_LBRACKET_RBRACKET([NotNull] ELParser.FUNCTION_IDENTIFIER_LBRACKET_RBRACKETContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>FUNCTION_IDENTIFIER_LPAREN_RPAREN_LBRACKET_RBRACKET</c>
	/// labeled alternative in <see cref="ELParser.assignmentExp"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitFUNCTION_IDENTIFIER_LPAREN_RPAREN_LBRACKET_RBRACKET([NotNull] ELParser.FUNCTION_IDENTIFIER_LPAREN_RPAREN_LBRACKET_RBRACKETContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.ifElseElement"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitIfElseElement([NotNull] ELParser.IfElseElementContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.thenElement"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitThenElement([NotNull] ELParser.ThenElementContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.ifElseThenElement"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitIfElseThenElement([NotNull] ELParser.IfElseThenElementContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>EXP_OR</c>
	/// labeled alternative in <see cref="ELParser.expression"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitEXP_OR([NotNull] ELParser.EXP_ORContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>EXP</c>
	/// labeled alternative in <see cref="ELParser.expression"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitEXP([NotNull] ELParser.EXPContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>XOREXP_XOR</c>
	/// labeled alternative in <see cref="ELParser.xorExp"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitXOREXP_XOR([NotNull] ELParser.XOREXP_XORContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>XOREXP</c>
	/// labeled alternative in <see cref="ELParser.xorExp"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitXOREXP([NotNull] ELParser.XOREXPContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>ANDEXP</c>
	/// labeled alternative in <see cref="ELParser.andExp"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitANDEXP([NotNull] ELParser.ANDEXPContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>ANDEXP_AND</c>
	/// labeled alternative in <see cref="ELParser.andExp"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitANDEXP_AND([NotNull] ELParser.ANDEXP_ANDContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>EQUALITYEXP_EQUALITY</c>
	/// labeled alternative in <see cref="ELParser.equalityExp"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitEQUALITYEXP_EQUALITY([NotNull] ELParser.EQUALITYEXP_EQUALITYContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>EQUALITYEXP</c>
	/// labeled alternative in <see cref="ELParser.equalityExp"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitEQUALITYEXP([NotNull] ELParser.EQUALITYEXPContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>COMPAREEXP_CROSSESABOVE</c>
	/// labeled alternative in <see cref="ELParser.compareExp"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitCOMPAREEXP_CROSSESABOVE([NotNull] ELParser.COMPAREEXP_CROSSESABOVEContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>COMPAREEXP_COMPARE</c>
	/// labeled alternative in <see cref="ELParser.compareExp"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitCOMPAREEXP_COMPARE([NotNull] ELParser.COMPAREEXP_COMPAREContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>COMPAREEXP</c>
	/// labeled alternative in <see cref="ELParser.compareExp"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitCOMPAREEXP([NotNull] ELParser.COMPAREEXPContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>COMPAREEXP_CROSSESBELOW</c>
	/// labeled alternative in <see cref="ELParser.compareExp"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitCOMPAREEXP_CROSSESBELOW([NotNull] ELParser.COMPAREEXP_CROSSESBELOWContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>ADDEXP_ADD</c>
	/// labeled alternative in <see cref="ELParser.addExp"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitADDEXP_ADD([NotNull] ELParser.ADDEXP_ADDContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>ADDEXP</c>
	/// labeled alternative in <see cref="ELParser.addExp"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitADDEXP([NotNull] ELParser.ADDEXPContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>MULTIEXP_MULTI</c>
	/// labeled alternative in <see cref="ELParser.multiExp"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitMULTIEXP_MULTI([NotNull] ELParser.MULTIEXP_MULTIContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>MULTIEXP</c>
	/// labeled alternative in <see cref="ELParser.multiExp"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitMULTIEXP([NotNull] ELParser.MULTIEXPContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>UNARYEXP_UNARY</c>
	/// labeled alternative in <see cref="ELParser.unaryExp"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitUNARYEXP_UNARY([NotNull] ELParser.UNARYEXP_UNARYContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>UNARYEXP</c>
	/// labeled alternative in <see cref="ELParser.unaryExp"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitUNARYEXP([NotNull] ELParser.UNARYEXPContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>VALUE_LBRACKET_RBRACKET</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitVALUE_LBRACKET_RBRACKET([NotNull] ELParser.VALUE_LBRACKET_RBRACKETContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>VALUE_DEFAULT</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitVALUE_DEFAULT([NotNull] ELParser.VALUE_DEFAULTContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>VALUE_IDENTIFIER</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitVALUE_IDENTIFIER([NotNull] ELParser.VALUE_IDENTIFIERContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>VALUE_LITERAL</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitVALUE_LITERAL([NotNull] ELParser.VALUE_LITERALContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>VALUE_VALUE_LBRACKET_RBRACKET</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitVALUE_VALUE_LBRACKET_RBRACKET([NotNull] ELParser.VALUE_VALUE_LBRACKET_RBRACKETContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>VALUE_FUNCTIONEXP</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitVALUE_FUNCTIONEXP([NotNull] ELParser.VALUE_FUNCTIONEXPContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>VALUE_LPAREN_RPAREN</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitVALUE_LPAREN_RPAREN([NotNull] ELParser.VALUE_LPAREN_RPARENContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.functionExp"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitFunctionExp([NotNull] ELParser.FunctionExpContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>LITERAL_BOOL</c>
	/// labeled alternative in <see cref="ELParser.constantLiteral"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitLITERAL_BOOL([NotNull] ELParser.LITERAL_BOOLContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>LITERAL_NUM</c>
	/// labeled alternative in <see cref="ELParser.constantLiteral"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitLITERAL_NUM([NotNull] ELParser.LITERAL_NUMContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by the <c>LITERAL_STRINGLITERAL</c>
	/// labeled alternative in <see cref="ELParser.constantLiteral"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitLITERAL_STRINGLITERAL([NotNull] ELParser.LITERAL_STRINGLITERALContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.unaryExpCase"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitUnaryExpCase([NotNull] ELParser.UnaryExpCaseContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.toDownToExpression"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitToDownToExpression([NotNull] ELParser.ToDownToExpressionContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.arguments"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitARGUMENTS([NotNull] ELParser.ARGUMENTSContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.arguments_comma"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitARGUMENTS_COMMA([NotNull] ELParser.ARGUMENTS_COMMAContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.namedParameter"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitNamedParameter([NotNull] ELParser.NamedParameterContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.initType"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitInitType([NotNull] ELParser.InitTypeContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.case_arguments"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitCASE_ARGUMENTS([NotNull] ELParser.CASE_ARGUMENTSContext context) {
		return VisitChildren(context);
	}

	/// <summary>
	/// Visit a parse tree produced by <see cref="ELParser.case_arguments_comma"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitCASE_ARGUMENTS_COMMA([NotNull] ELParser.CASE_ARGUMENTS_COMMAContext context) {
		return VisitChildren(context);
	}
}
} // namespace Antlr
