namespace Antlr {
using System;
using System.Diagnostics;
using TextWriter = System.IO.TextWriter;
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using IToken = Antlr4.Runtime.IToken;

/// <summary>
/// This class provides an empty implementation of <see cref="IELListener"/>,
/// which can be extended to create a listener which only needs to handle a subset
/// of the available methods.
/// </summary>
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.13.0")]
[System.Diagnostics.DebuggerNonUserCode]
[System.CLSCompliant(false)]
public class ELBaseListener : IELListener {
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.program"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterProgram([NotNull] ELParser.ProgramContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.program"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitProgram([NotNull] ELParser.ProgramContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.statements"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterStatements([NotNull] ELParser.StatementsContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.statements"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitStatements([NotNull] ELParser.StatementsContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterStatement([NotNull] ELParser.StatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitStatement([NotNull] ELParser.StatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.inputDeclStmt"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterInputDeclStmt([NotNull] ELParser.InputDeclStmtContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.inputDeclStmt"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitInputDeclStmt([NotNull] ELParser.InputDeclStmtContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.inputDeclarationList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterInputDeclarationList([NotNull] ELParser.InputDeclarationListContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.inputDeclarationList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitInputDeclarationList([NotNull] ELParser.InputDeclarationListContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>INPUT_ARGUMENT</c>
	/// labeled alternative in <see cref="ELParser.inputDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterINPUT_ARGUMENT([NotNull] ELParser.INPUT_ARGUMENTContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>INPUT_ARGUMENT</c>
	/// labeled alternative in <see cref="ELParser.inputDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitINPUT_ARGUMENT([NotNull] ELParser.INPUT_ARGUMENTContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>INPUT_GROUP</c>
	/// labeled alternative in <see cref="ELParser.inputDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterINPUT_GROUP([NotNull] ELParser.INPUT_GROUPContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>INPUT_GROUP</c>
	/// labeled alternative in <see cref="ELParser.inputDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitINPUT_GROUP([NotNull] ELParser.INPUT_GROUPContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.inputArrayRankList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterInputArrayRankList([NotNull] ELParser.InputArrayRankListContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.inputArrayRankList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitInputArrayRankList([NotNull] ELParser.InputArrayRankListContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.varDeclStmt"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterVarDeclStmt([NotNull] ELParser.VarDeclStmtContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.varDeclStmt"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitVarDeclStmt([NotNull] ELParser.VarDeclStmtContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.varDeclarationList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterVarDeclarationList([NotNull] ELParser.VarDeclarationListContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.varDeclarationList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitVarDeclarationList([NotNull] ELParser.VarDeclarationListContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.varDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterVarDeclaration([NotNull] ELParser.VarDeclarationContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.varDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitVarDeclaration([NotNull] ELParser.VarDeclarationContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.groupDeclStmt"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterGroupDeclStmt([NotNull] ELParser.GroupDeclStmtContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.groupDeclStmt"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitGroupDeclStmt([NotNull] ELParser.GroupDeclStmtContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.groupDeclarationList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterGroupDeclarationList([NotNull] ELParser.GroupDeclarationListContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.groupDeclarationList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitGroupDeclarationList([NotNull] ELParser.GroupDeclarationListContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.groupDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterGroupDeclaration([NotNull] ELParser.GroupDeclarationContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.groupDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitGroupDeclaration([NotNull] ELParser.GroupDeclarationContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.rankDeclStmt"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRankDeclStmt([NotNull] ELParser.RankDeclStmtContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.rankDeclStmt"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRankDeclStmt([NotNull] ELParser.RankDeclStmtContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.arrayDeclStmt"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterArrayDeclStmt([NotNull] ELParser.ArrayDeclStmtContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.arrayDeclStmt"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitArrayDeclStmt([NotNull] ELParser.ArrayDeclStmtContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.arrayDeclarationList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterArrayDeclarationList([NotNull] ELParser.ArrayDeclarationListContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.arrayDeclarationList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitArrayDeclarationList([NotNull] ELParser.ArrayDeclarationListContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.arrayDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterArrayDeclaration([NotNull] ELParser.ArrayDeclarationContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.arrayDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitArrayDeclaration([NotNull] ELParser.ArrayDeclarationContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.arrayRankList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterArrayRankList([NotNull] ELParser.ArrayRankListContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.arrayRankList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitArrayRankList([NotNull] ELParser.ArrayRankListContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.declType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDeclType([NotNull] ELParser.DeclTypeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.declType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDeclType([NotNull] ELParser.DeclTypeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>emptyStatement</c>
	/// labeled alternative in <see cref="ELParser.element"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterEmptyStatement([NotNull] ELParser.EmptyStatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>emptyStatement</c>
	/// labeled alternative in <see cref="ELParser.element"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitEmptyStatement([NotNull] ELParser.EmptyStatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>elementStatement</c>
	/// labeled alternative in <see cref="ELParser.element"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementStatement([NotNull] ELParser.ElementStatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>elementStatement</c>
	/// labeled alternative in <see cref="ELParser.element"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementStatement([NotNull] ELParser.ElementStatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.element"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElement([NotNull] ELParser.ElementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.element"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElement([NotNull] ELParser.ElementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.elementWithoutIfElseElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementWithoutIfElseElement([NotNull] ELParser.ElementWithoutIfElseElementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.elementWithoutIfElseElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementWithoutIfElseElement([NotNull] ELParser.ElementWithoutIfElseElementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>onceElement</c>
	/// labeled alternative in <see cref="ELParser.elementWithoutIfElseElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOnceElement([NotNull] ELParser.OnceElementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>onceElement</c>
	/// labeled alternative in <see cref="ELParser.elementWithoutIfElseElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOnceElement([NotNull] ELParser.OnceElementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>switchElement</c>
	/// labeled alternative in <see cref="ELParser.elementWithoutIfElseElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSwitchElement([NotNull] ELParser.SwitchElementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>switchElement</c>
	/// labeled alternative in <see cref="ELParser.elementWithoutIfElseElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSwitchElement([NotNull] ELParser.SwitchElementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.caseStatements"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCaseStatements([NotNull] ELParser.CaseStatementsContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.caseStatements"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCaseStatements([NotNull] ELParser.CaseStatementsContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>CASESTATEMENT_CASE_COLON</c>
	/// labeled alternative in <see cref="ELParser.casestatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCASESTATEMENT_CASE_COLON([NotNull] ELParser.CASESTATEMENT_CASE_COLONContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>CASESTATEMENT_CASE_COLON</c>
	/// labeled alternative in <see cref="ELParser.casestatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCASESTATEMENT_CASE_COLON([NotNull] ELParser.CASESTATEMENT_CASE_COLONContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>CASESTATEMENT_DEFAULT_COLON</c>
	/// labeled alternative in <see cref="ELParser.casestatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCASESTATEMENT_DEFAULT_COLON([NotNull] ELParser.CASESTATEMENT_DEFAULT_COLONContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>CASESTATEMENT_DEFAULT_COLON</c>
	/// labeled alternative in <see cref="ELParser.casestatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCASESTATEMENT_DEFAULT_COLON([NotNull] ELParser.CASESTATEMENT_DEFAULT_COLONContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>whileElement</c>
	/// labeled alternative in <see cref="ELParser.elementWithoutIfElseElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterWhileElement([NotNull] ELParser.WhileElementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>whileElement</c>
	/// labeled alternative in <see cref="ELParser.elementWithoutIfElseElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitWhileElement([NotNull] ELParser.WhileElementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>repeatElement</c>
	/// labeled alternative in <see cref="ELParser.elementWithoutIfElseElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRepeatElement([NotNull] ELParser.RepeatElementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>repeatElement</c>
	/// labeled alternative in <see cref="ELParser.elementWithoutIfElseElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRepeatElement([NotNull] ELParser.RepeatElementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>forElement</c>
	/// labeled alternative in <see cref="ELParser.elementWithoutIfElseElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterForElement([NotNull] ELParser.ForElementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>forElement</c>
	/// labeled alternative in <see cref="ELParser.elementWithoutIfElseElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitForElement([NotNull] ELParser.ForElementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>breakElement</c>
	/// labeled alternative in <see cref="ELParser.elementWithoutIfElseElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBreakElement([NotNull] ELParser.BreakElementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>breakElement</c>
	/// labeled alternative in <see cref="ELParser.elementWithoutIfElseElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBreakElement([NotNull] ELParser.BreakElementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>returnElement</c>
	/// labeled alternative in <see cref="ELParser.elementWithoutIfElseElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterReturnElement([NotNull] ELParser.ReturnElementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>returnElement</c>
	/// labeled alternative in <see cref="ELParser.elementWithoutIfElseElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitReturnElement([NotNull] ELParser.ReturnElementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>blockElement</c>
	/// labeled alternative in <see cref="ELParser.elementWithoutIfElseElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBlockElement([NotNull] ELParser.BlockElementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>blockElement</c>
	/// labeled alternative in <see cref="ELParser.elementWithoutIfElseElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBlockElement([NotNull] ELParser.BlockElementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>ASSIGNMENT_IDENTIFIER</c>
	/// labeled alternative in <see cref="ELParser.assignElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterASSIGNMENT_IDENTIFIER([NotNull] ELParser.ASSIGNMENT_IDENTIFIERContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>ASSIGNMENT_IDENTIFIER</c>
	/// labeled alternative in <see cref="ELParser.assignElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitASSIGNMENT_IDENTIFIER([NotNull] ELParser.ASSIGNMENT_IDENTIFIERContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>ASSIGNMENT_IDENTIFIER_LBRACKET_RBRACKET</c>
	/// labeled alternative in <see cref="ELParser.assignElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterASSIGNMENT_IDENTIFIER_LBRACKET_RBRACKET([NotNull] ELParser.ASSIGNMENT_IDENTIFIER_LBRACKET_RBRACKETContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>ASSIGNMENT_IDENTIFIER_LBRACKET_RBRACKET</c>
	/// labeled alternative in <see cref="ELParser.assignElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitASSIGNMENT_IDENTIFIER_LBRACKET_RBRACKET([NotNull] ELParser.ASSIGNMENT_IDENTIFIER_LBRACKET_RBRACKETContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>FUNCTION_IDENTIFIER</c>
	/// labeled alternative in <see cref="ELParser.functionElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFUNCTION_IDENTIFIER([NotNull] ELParser.FUNCTION_IDENTIFIERContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>FUNCTION_IDENTIFIER</c>
	/// labeled alternative in <see cref="ELParser.functionElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFUNCTION_IDENTIFIER([NotNull] ELParser.FUNCTION_IDENTIFIERContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>FUNCTION_IDENTIFIER_LPAREN_RPAREN</c>
	/// labeled alternative in <see cref="ELParser.functionElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFUNCTION_IDENTIFIER_LPAREN_RPAREN([NotNull] ELParser.FUNCTION_IDENTIFIER_LPAREN_RPARENContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>FUNCTION_IDENTIFIER_LPAREN_RPAREN</c>
	/// labeled alternative in <see cref="ELParser.functionElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFUNCTION_IDENTIFIER_LPAREN_RPAREN([NotNull] ELParser.FUNCTION_IDENTIFIER_LPAREN_RPARENContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>FUNCTION_IDENTIFIER_LBRACKET_RBRACKET</c>
	/// labeled alternative in <see cref="ELParser.functionElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFUNCTION_IDENTIFIER_LBRACKET_RBRACKET([NotNull] ELParser.FUNCTION_IDENTIFIER_LBRACKET_RBRACKETContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>FUNCTION_IDENTIFIER_LBRACKET_RBRACKET</c>
	/// labeled alternative in <see cref="ELParser.functionElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFUNCTION_IDENTIFIER_LBRACKET_RBRACKET([NotNull] ELParser.FUNCTION_IDENTIFIER_LBRACKET_RBRACKETContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>FUNCTION_IDENTIFIER_LPAREN_RPAREN_LBRACKET_RBRACKET</c>
	/// labeled alternative in <see cref="ELParser.functionElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFUNCTION_IDENTIFIER_LPAREN_RPAREN_LBRACKET_RBRACKET([NotNull] ELParser.FUNCTION_IDENTIFIER_LPAREN_RPAREN_LBRACKET_RBRACKETContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>FUNCTION_IDENTIFIER_LPAREN_RPAREN_LBRACKET_RBRACKET</c>
	/// labeled alternative in <see cref="ELParser.functionElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFUNCTION_IDENTIFIER_LPAREN_RPAREN_LBRACKET_RBRACKET([NotNull] ELParser.FUNCTION_IDENTIFIER_LPAREN_RPAREN_LBRACKET_RBRACKETContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.ifElseElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterIfElseElement([NotNull] ELParser.IfElseElementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.ifElseElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitIfElseElement([NotNull] ELParser.IfElseElementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.thenElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterThenElement([NotNull] ELParser.ThenElementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.thenElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitThenElement([NotNull] ELParser.ThenElementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.ifElseThenElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterIfElseThenElement([NotNull] ELParser.IfElseThenElementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.ifElseThenElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitIfElseThenElement([NotNull] ELParser.IfElseThenElementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>EXP_OR</c>
	/// labeled alternative in <see cref="ELParser.booleanExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterEXP_OR([NotNull] ELParser.EXP_ORContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>EXP_OR</c>
	/// labeled alternative in <see cref="ELParser.booleanExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitEXP_OR([NotNull] ELParser.EXP_ORContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>EXP</c>
	/// labeled alternative in <see cref="ELParser.booleanExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterEXP([NotNull] ELParser.EXPContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>EXP</c>
	/// labeled alternative in <see cref="ELParser.booleanExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitEXP([NotNull] ELParser.EXPContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>XOREXP_XOR</c>
	/// labeled alternative in <see cref="ELParser.orBoolExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterXOREXP_XOR([NotNull] ELParser.XOREXP_XORContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>XOREXP_XOR</c>
	/// labeled alternative in <see cref="ELParser.orBoolExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitXOREXP_XOR([NotNull] ELParser.XOREXP_XORContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>XOREXP</c>
	/// labeled alternative in <see cref="ELParser.orBoolExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterXOREXP([NotNull] ELParser.XOREXPContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>XOREXP</c>
	/// labeled alternative in <see cref="ELParser.orBoolExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitXOREXP([NotNull] ELParser.XOREXPContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>ANDEXP</c>
	/// labeled alternative in <see cref="ELParser.xorBoolExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterANDEXP([NotNull] ELParser.ANDEXPContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>ANDEXP</c>
	/// labeled alternative in <see cref="ELParser.xorBoolExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitANDEXP([NotNull] ELParser.ANDEXPContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>ANDEXP_AND</c>
	/// labeled alternative in <see cref="ELParser.andBoolExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterANDEXP_AND([NotNull] ELParser.ANDEXP_ANDContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>ANDEXP_AND</c>
	/// labeled alternative in <see cref="ELParser.andBoolExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitANDEXP_AND([NotNull] ELParser.ANDEXP_ANDContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>EQUALITYEXP_EQUALITY</c>
	/// labeled alternative in <see cref="ELParser.equalityBoolExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterEQUALITYEXP_EQUALITY([NotNull] ELParser.EQUALITYEXP_EQUALITYContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>EQUALITYEXP_EQUALITY</c>
	/// labeled alternative in <see cref="ELParser.equalityBoolExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitEQUALITYEXP_EQUALITY([NotNull] ELParser.EQUALITYEXP_EQUALITYContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>EQUALITYEXP</c>
	/// labeled alternative in <see cref="ELParser.equalityBoolExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterEQUALITYEXP([NotNull] ELParser.EQUALITYEXPContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>EQUALITYEXP</c>
	/// labeled alternative in <see cref="ELParser.equalityBoolExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitEQUALITYEXP([NotNull] ELParser.EQUALITYEXPContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>COMPAREEXP_CROSSESABOVE</c>
	/// labeled alternative in <see cref="ELParser.compareBoolExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCOMPAREEXP_CROSSESABOVE([NotNull] ELParser.COMPAREEXP_CROSSESABOVEContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>COMPAREEXP_CROSSESABOVE</c>
	/// labeled alternative in <see cref="ELParser.compareBoolExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCOMPAREEXP_CROSSESABOVE([NotNull] ELParser.COMPAREEXP_CROSSESABOVEContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>COMPAREEXP_COMPARE</c>
	/// labeled alternative in <see cref="ELParser.compareBoolExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCOMPAREEXP_COMPARE([NotNull] ELParser.COMPAREEXP_COMPAREContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>COMPAREEXP_COMPARE</c>
	/// labeled alternative in <see cref="ELParser.compareBoolExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCOMPAREEXP_COMPARE([NotNull] ELParser.COMPAREEXP_COMPAREContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>COMPAREEXP</c>
	/// labeled alternative in <see cref="ELParser.compareBoolExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCOMPAREEXP([NotNull] ELParser.COMPAREEXPContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>COMPAREEXP</c>
	/// labeled alternative in <see cref="ELParser.compareBoolExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCOMPAREEXP([NotNull] ELParser.COMPAREEXPContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>COMPAREEXP_CROSSESBELOW</c>
	/// labeled alternative in <see cref="ELParser.compareBoolExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCOMPAREEXP_CROSSESBELOW([NotNull] ELParser.COMPAREEXP_CROSSESBELOWContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>COMPAREEXP_CROSSESBELOW</c>
	/// labeled alternative in <see cref="ELParser.compareBoolExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCOMPAREEXP_CROSSESBELOW([NotNull] ELParser.COMPAREEXP_CROSSESBELOWContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>ADDEXP_ADD</c>
	/// labeled alternative in <see cref="ELParser.addExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterADDEXP_ADD([NotNull] ELParser.ADDEXP_ADDContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>ADDEXP_ADD</c>
	/// labeled alternative in <see cref="ELParser.addExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitADDEXP_ADD([NotNull] ELParser.ADDEXP_ADDContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>ADDEXP</c>
	/// labeled alternative in <see cref="ELParser.addExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterADDEXP([NotNull] ELParser.ADDEXPContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>ADDEXP</c>
	/// labeled alternative in <see cref="ELParser.addExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitADDEXP([NotNull] ELParser.ADDEXPContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>MULTIEXP_MULTI</c>
	/// labeled alternative in <see cref="ELParser.mulExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterMULTIEXP_MULTI([NotNull] ELParser.MULTIEXP_MULTIContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>MULTIEXP_MULTI</c>
	/// labeled alternative in <see cref="ELParser.mulExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitMULTIEXP_MULTI([NotNull] ELParser.MULTIEXP_MULTIContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>MULTIEXP</c>
	/// labeled alternative in <see cref="ELParser.mulExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterMULTIEXP([NotNull] ELParser.MULTIEXPContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>MULTIEXP</c>
	/// labeled alternative in <see cref="ELParser.mulExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitMULTIEXP([NotNull] ELParser.MULTIEXPContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>UNARYEXP_UNARY</c>
	/// labeled alternative in <see cref="ELParser.unaryExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUNARYEXP_UNARY([NotNull] ELParser.UNARYEXP_UNARYContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>UNARYEXP_UNARY</c>
	/// labeled alternative in <see cref="ELParser.unaryExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUNARYEXP_UNARY([NotNull] ELParser.UNARYEXP_UNARYContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>UNARYEXP</c>
	/// labeled alternative in <see cref="ELParser.unaryExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUNARYEXP([NotNull] ELParser.UNARYEXPContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>UNARYEXP</c>
	/// labeled alternative in <see cref="ELParser.unaryExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUNARYEXP([NotNull] ELParser.UNARYEXPContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>VALUE_LBRACKET_RBRACKET</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterVALUE_LBRACKET_RBRACKET([NotNull] ELParser.VALUE_LBRACKET_RBRACKETContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>VALUE_LBRACKET_RBRACKET</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitVALUE_LBRACKET_RBRACKET([NotNull] ELParser.VALUE_LBRACKET_RBRACKETContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>VALUE_DEFAULT</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterVALUE_DEFAULT([NotNull] ELParser.VALUE_DEFAULTContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>VALUE_DEFAULT</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitVALUE_DEFAULT([NotNull] ELParser.VALUE_DEFAULTContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>VALUE_IDENTIFIER</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterVALUE_IDENTIFIER([NotNull] ELParser.VALUE_IDENTIFIERContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>VALUE_IDENTIFIER</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitVALUE_IDENTIFIER([NotNull] ELParser.VALUE_IDENTIFIERContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>VALUE_LITERAL</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterVALUE_LITERAL([NotNull] ELParser.VALUE_LITERALContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>VALUE_LITERAL</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitVALUE_LITERAL([NotNull] ELParser.VALUE_LITERALContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>VALUE_VALUE_LBRACKET_RBRACKET</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterVALUE_VALUE_LBRACKET_RBRACKET([NotNull] ELParser.VALUE_VALUE_LBRACKET_RBRACKETContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>VALUE_VALUE_LBRACKET_RBRACKET</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitVALUE_VALUE_LBRACKET_RBRACKET([NotNull] ELParser.VALUE_VALUE_LBRACKET_RBRACKETContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>VALUE_FUNCTIONEXP</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterVALUE_FUNCTIONEXP([NotNull] ELParser.VALUE_FUNCTIONEXPContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>VALUE_FUNCTIONEXP</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitVALUE_FUNCTIONEXP([NotNull] ELParser.VALUE_FUNCTIONEXPContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>VALUE_LPAREN_RPAREN</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterVALUE_LPAREN_RPAREN([NotNull] ELParser.VALUE_LPAREN_RPARENContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>VALUE_LPAREN_RPAREN</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitVALUE_LPAREN_RPAREN([NotNull] ELParser.VALUE_LPAREN_RPARENContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.functionExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFunctionExp([NotNull] ELParser.FunctionExpContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.functionExp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFunctionExp([NotNull] ELParser.FunctionExpContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>LITERAL_BOOL</c>
	/// labeled alternative in <see cref="ELParser.literal"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLITERAL_BOOL([NotNull] ELParser.LITERAL_BOOLContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>LITERAL_BOOL</c>
	/// labeled alternative in <see cref="ELParser.literal"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLITERAL_BOOL([NotNull] ELParser.LITERAL_BOOLContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>LITERAL_NUM</c>
	/// labeled alternative in <see cref="ELParser.literal"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLITERAL_NUM([NotNull] ELParser.LITERAL_NUMContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>LITERAL_NUM</c>
	/// labeled alternative in <see cref="ELParser.literal"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLITERAL_NUM([NotNull] ELParser.LITERAL_NUMContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>LITERAL_STRINGLITERAL</c>
	/// labeled alternative in <see cref="ELParser.literal"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLITERAL_STRINGLITERAL([NotNull] ELParser.LITERAL_STRINGLITERALContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>LITERAL_STRINGLITERAL</c>
	/// labeled alternative in <see cref="ELParser.literal"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLITERAL_STRINGLITERAL([NotNull] ELParser.LITERAL_STRINGLITERALContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.unaryExpCase"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUnaryExpCase([NotNull] ELParser.UnaryExpCaseContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.unaryExpCase"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUnaryExpCase([NotNull] ELParser.UnaryExpCaseContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.toDownToExpression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterToDownToExpression([NotNull] ELParser.ToDownToExpressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.toDownToExpression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitToDownToExpression([NotNull] ELParser.ToDownToExpressionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>ARGUMENTS</c>
	/// labeled alternative in <see cref="ELParser.arguments"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterARGUMENTS([NotNull] ELParser.ARGUMENTSContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>ARGUMENTS</c>
	/// labeled alternative in <see cref="ELParser.arguments"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitARGUMENTS([NotNull] ELParser.ARGUMENTSContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>ARGUMENTS_COMMA</c>
	/// labeled alternative in <see cref="ELParser.arguments"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterARGUMENTS_COMMA([NotNull] ELParser.ARGUMENTS_COMMAContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>ARGUMENTS_COMMA</c>
	/// labeled alternative in <see cref="ELParser.arguments"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitARGUMENTS_COMMA([NotNull] ELParser.ARGUMENTS_COMMAContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.namedParameter"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterNamedParameter([NotNull] ELParser.NamedParameterContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.namedParameter"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitNamedParameter([NotNull] ELParser.NamedParameterContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.initType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterInitType([NotNull] ELParser.InitTypeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.initType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitInitType([NotNull] ELParser.InitTypeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>CASE_ARGUMENTS</c>
	/// labeled alternative in <see cref="ELParser.casearguments"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCASE_ARGUMENTS([NotNull] ELParser.CASE_ARGUMENTSContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>CASE_ARGUMENTS</c>
	/// labeled alternative in <see cref="ELParser.casearguments"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCASE_ARGUMENTS([NotNull] ELParser.CASE_ARGUMENTSContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>CASE_ARGUMENTS_COMMA</c>
	/// labeled alternative in <see cref="ELParser.casearguments"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCASE_ARGUMENTS_COMMA([NotNull] ELParser.CASE_ARGUMENTS_COMMAContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>CASE_ARGUMENTS_COMMA</c>
	/// labeled alternative in <see cref="ELParser.casearguments"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCASE_ARGUMENTS_COMMA([NotNull] ELParser.CASE_ARGUMENTS_COMMAContext context) { }

	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void EnterEveryRule([NotNull] ParserRuleContext context) { }
	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void ExitEveryRule([NotNull] ParserRuleContext context) { }
	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void VisitTerminal([NotNull] ITerminalNode node) { }
	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void VisitErrorNode([NotNull] IErrorNode node) { }
}
} // namespace Antlr
