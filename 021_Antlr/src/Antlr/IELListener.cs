using System;
using Antlr4.Runtime.Misc;
using IErrorNode = Antlr4.Runtime.Tree.IErrorNode;
using ITerminalNode = Antlr4.Runtime.Tree.ITerminalNode;
using IToken = Antlr4.Runtime.IToken;
using ParserRuleContext = Antlr4.Runtime.ParserRuleContext;

namespace Antlr {
using Antlr4.Runtime.Tree;

/// <summary>
/// This interface defines a complete listener for a parse tree produced by
/// <see cref="ELParser"/>.
/// </summary>
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.13.0")]
[System.CLSCompliant(false)]
public interface IELListener : IParseTreeListener {
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.program"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterProgram([NotNull] ELParser.ProgramContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.program"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitProgram([NotNull] ELParser.ProgramContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.statements"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterStatements([NotNull] ELParser.StatementsContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.statements"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitStatements([NotNull] ELParser.StatementsContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.statement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterStatement([NotNull] ELParser.StatementContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.statement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitStatement([NotNull] ELParser.StatementContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.inputDeclStmt"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterInputDeclStmt([NotNull] ELParser.InputDeclStmtContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.inputDeclStmt"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitInputDeclStmt([NotNull] ELParser.InputDeclStmtContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.inputDeclarationList"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterInputDeclarationList([NotNull] ELParser.InputDeclarationListContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.inputDeclarationList"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitInputDeclarationList([NotNull] ELParser.InputDeclarationListContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>INPUT_ARGUMENT</c>
	/// labeled alternative in <see cref="ELParser.inputDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterINPUT_ARGUMENT([NotNull] ELParser.INPUT_ARGUMENTContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>INPUT_ARGUMENT</c>
	/// labeled alternative in <see cref="ELParser.inputDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitINPUT_ARGUMENT([NotNull] ELParser.INPUT_ARGUMENTContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>INPUT_GROUP</c>
	/// labeled alternative in <see cref="ELParser.inputDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterINPUT_GROUP([NotNull] ELParser.INPUT_GROUPContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>INPUT_GROUP</c>
	/// labeled alternative in <see cref="ELParser.inputDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitINPUT_GROUP([NotNull] ELParser.INPUT_GROUPContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.inputArrayRankList"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterInputArrayRankList([NotNull] ELParser.InputArrayRankListContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.inputArrayRankList"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitInputArrayRankList([NotNull] ELParser.InputArrayRankListContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.varDeclStmt"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterVarDeclStmt([NotNull] ELParser.VarDeclStmtContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.varDeclStmt"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitVarDeclStmt([NotNull] ELParser.VarDeclStmtContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.varDeclarationList"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterVarDeclarationList([NotNull] ELParser.VarDeclarationListContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.varDeclarationList"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitVarDeclarationList([NotNull] ELParser.VarDeclarationListContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.varDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterVarDeclaration([NotNull] ELParser.VarDeclarationContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.varDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitVarDeclaration([NotNull] ELParser.VarDeclarationContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.groupDeclStmt"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterGroupDeclStmt([NotNull] ELParser.GroupDeclStmtContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.groupDeclStmt"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitGroupDeclStmt([NotNull] ELParser.GroupDeclStmtContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.groupDeclarationList"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterGroupDeclarationList([NotNull] ELParser.GroupDeclarationListContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.groupDeclarationList"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitGroupDeclarationList([NotNull] ELParser.GroupDeclarationListContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.groupDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterGroupDeclaration([NotNull] ELParser.GroupDeclarationContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.groupDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitGroupDeclaration([NotNull] ELParser.GroupDeclarationContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.rankDeclStmt"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterRankDeclStmt([NotNull] ELParser.RankDeclStmtContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.rankDeclStmt"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitRankDeclStmt([NotNull] ELParser.RankDeclStmtContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.arrayDeclStmt"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterArrayDeclStmt([NotNull] ELParser.ArrayDeclStmtContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.arrayDeclStmt"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitArrayDeclStmt([NotNull] ELParser.ArrayDeclStmtContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.arrayDeclarationList"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterArrayDeclarationList([NotNull] ELParser.ArrayDeclarationListContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.arrayDeclarationList"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitArrayDeclarationList([NotNull] ELParser.ArrayDeclarationListContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.arrayDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterArrayDeclaration([NotNull] ELParser.ArrayDeclarationContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.arrayDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitArrayDeclaration([NotNull] ELParser.ArrayDeclarationContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.arrayRankList"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterArrayRankList([NotNull] ELParser.ArrayRankListContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.arrayRankList"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitArrayRankList([NotNull] ELParser.ArrayRankListContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.declType"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterDeclType([NotNull] ELParser.DeclTypeContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.declType"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitDeclType([NotNull] ELParser.DeclTypeContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>EmptyStatement</c>
	/// labeled alternative in <see cref="ELParser.element"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterEmptyStatement([NotNull] ELParser.EmptyStatementContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>EmptyStatement</c>
	/// labeled alternative in <see cref="ELParser.element"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitEmptyStatement([NotNull] ELParser.EmptyStatementContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>ElementStatement</c>
	/// labeled alternative in <see cref="ELParser.element"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterElementStatement([NotNull] ELParser.ElementStatementContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>ElementStatement</c>
	/// labeled alternative in <see cref="ELParser.element"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitElementStatement([NotNull] ELParser.ElementStatementContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>elementLabel</c>
	/// labeled alternative in <see cref="ELParser.elementWithoutIfElse"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterElement([NotNull] ELParser.ElementContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>elementLabel</c>
	/// labeled alternative in <see cref="ELParser.elementWithoutIfElse"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitElement([NotNull] ELParser.ElementContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.elementWithoutIfElseElement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterElementWithoutIfElseElement([NotNull] ELParser.ElementWithoutIfElseElementContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.elementWithoutIfElseElement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitElementWithoutIfElseElement([NotNull] ELParser.ElementWithoutIfElseElementContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.onceElement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterOnceElement([NotNull] ELParser.OnceElementContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.onceElement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitOnceElement([NotNull] ELParser.OnceElementContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.switchElement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterSwitchElement([NotNull] ELParser.SwitchElementContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.switchElement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitSwitchElement([NotNull] ELParser.SwitchElementContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.caseStatements"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterCaseStatements([NotNull] ELParser.CaseStatementsContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.caseStatements"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitCaseStatements([NotNull] ELParser.CaseStatementsContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>CASESTATEMENT_CASE_COLON</c>
	/// labeled alternative in <see cref="ELParser.caseStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterCASESTATEMENT_CASE_COLON([NotNull] ELParser.CASESTATEMENT_CASE_COLONContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>CASESTATEMENT_CASE_COLON</c>
	/// labeled alternative in <see cref="ELParser.caseStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitCASESTATEMENT_CASE_COLON([NotNull] ELParser.CASESTATEMENT_CASE_COLONContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>CASESTATEMENT_DEFAULT_COLON</c>
	/// labeled alternative in <see cref="ELParser.caseStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterCASESTATEMENT_DEFAULT_COLON([NotNull] ELParser.CASESTATEMENT_DEFAULT_COLONContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>CASESTATEMENT_DEFAULT_COLON</c>
	/// labeled alternative in <see cref="ELParser.caseStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitCASESTATEMENT_DEFAULT_COLON([NotNull] ELParser.CASESTATEMENT_DEFAULT_COLONContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.whileElement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterWhileElement([NotNull] ELParser.WhileElementContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.whileElement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitWhileElement([NotNull] ELParser.WhileElementContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.repeatElement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterRepeatElement([NotNull] ELParser.RepeatElementContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.repeatElement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitRepeatElement([NotNull] ELParser.RepeatElementContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.forElement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterForElement([NotNull] ELParser.ForElementContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.forElement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitForElement([NotNull] ELParser.ForElementContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.breakElement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterBreakElement([NotNull] ELParser.BreakElementContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.breakElement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitBreakElement([NotNull] ELParser.BreakElementContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.returnElement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterReturnElement([NotNull] ELParser.ReturnElementContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.returnElement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitReturnElement([NotNull] ELParser.ReturnElementContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.blockElement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterBlockElement([NotNull] ELParser.BlockElementContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.blockElement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitBlockElement([NotNull] ELParser.BlockElementContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>ASSIGNMENT_IDENTIFIER</c>
	/// labeled alternative in <see cref="ELParser.assignment"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterASSIGNMENT_IDENTIFIER([NotNull] ELParser.ASSIGNMENT_IDENTIFIERContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>ASSIGNMENT_IDENTIFIER</c>
	/// labeled alternative in <see cref="ELParser.assignment"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitASSIGNMENT_IDENTIFIER([NotNull] ELParser.ASSIGNMENT_IDENTIFIERContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>ASSIGNMENT_IDENTIFIER_LBRACKET_RBRACKET</c>
	/// labeled alternative in <see cref="ELParser.assignment"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterASSIGNMENT_IDENTIFIER_LBRACKET_RBRACKET([NotNull] ELParser.ASSIGNMENT_IDENTIFIER_LBRACKET_RBRACKETContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>ASSIGNMENT_IDENTIFIER_LBRACKET_RBRACKET</c>
	/// labeled alternative in <see cref="ELParser.assignment"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitASSIGNMENT_IDENTIFIER_LBRACKET_RBRACKET([NotNull] ELParser.ASSIGNMENT_IDENTIFIER_LBRACKET_RBRACKETContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>FUNCTION_IDENTIFIER</c>
	/// labeled alternative in <see cref="ELParser.functionCall"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterFUNCTION_IDENTIFIER([NotNull] ELParser.FUNCTION_IDENTIFIERContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>FUNCTION_IDENTIFIER</c>
	/// labeled alternative in <see cref="ELParser.functionCall"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitFUNCTION_IDENTIFIER([NotNull] ELParser.FUNCTION_IDENTIFIERContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>FUNCTION_IDENTIFIER_LPAREN_RPAREN</c>
	/// labeled alternative in <see cref="ELParser.functionCall"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterFUNCTION_IDENTIFIER_LPAREN_RPAREN([NotNull] ELParser.FUNCTION_IDENTIFIER_LPAREN_RPARENContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>FUNCTION_IDENTIFIER_LPAREN_RPAREN</c>
	/// labeled alternative in <see cref="ELParser.functionCall"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitFUNCTION_IDENTIFIER_LPAREN_RPAREN([NotNull] ELParser.FUNCTION_IDENTIFIER_LPAREN_RPARENContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>FUNCTION_IDENTIFIER_LBRACKET_RBRACKET</c>
	/// labeled alternative in <see cref="ELParser.functionCall"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterFUNCTION_IDENTIFIER_LBRACKET_RBRACKET([NotNull] ELParser.FUNCTION_IDENTIFIER_LBRACKET_RBRACKETContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>FUNCTION_IDENTIFIER_LBRACKET_RBRACKET</c>
	/// labeled alternative in <see cref="ELParser.functionCall"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitFUNCTION_IDENTIFIER_LBRACKET_RBRACKET([NotNull] ELParser.FUNCTION_IDENTIFIER_LBRACKET_RBRACKETContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>FUNCTION_IDENTIFIER_LPAREN_RPAREN_LBRACKET_RBRACKET</c>
	/// labeled alternative in <see cref="ELParser.functionCall"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterFUNCTION_IDENTIFIER_LPAREN_RPAREN_LBRACKET_RBRACKET([NotNull] ELParser.FUNCTION_IDENTIFIER_LPAREN_RPAREN_LBRACKET_RBRACKETContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>FUNCTION_IDENTIFIER_LPAREN_RPAREN_LBRACKET_RBRACKET</c>
	/// labeled alternative in <see cref="ELParser.functionCall"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitFUNCTION_IDENTIFIER_LPAREN_RPAREN_LBRACKET_RBRACKET([NotNull] ELParser.FUNCTION_IDENTIFIER_LPAREN_RPAREN_LBRACKET_RBRACKETContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.ifElseElement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterIfElseElement([NotNull] ELParser.IfElseElementContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.ifElseElement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitIfElseElement([NotNull] ELParser.IfElseElementContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.thenElement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterThenElement([NotNull] ELParser.ThenElementContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.thenElement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitThenElement([NotNull] ELParser.ThenElementContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.ifElseThenElement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterIfElseThenElement([NotNull] ELParser.IfElseThenElementContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.ifElseThenElement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitIfElseThenElement([NotNull] ELParser.IfElseThenElementContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>EXP_OR</c>
	/// labeled alternative in <see cref="ELParser.exp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterEXP_OR([NotNull] ELParser.EXP_ORContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>EXP_OR</c>
	/// labeled alternative in <see cref="ELParser.exp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitEXP_OR([NotNull] ELParser.EXP_ORContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>EXP</c>
	/// labeled alternative in <see cref="ELParser.exp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterEXP([NotNull] ELParser.EXPContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>EXP</c>
	/// labeled alternative in <see cref="ELParser.exp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitEXP([NotNull] ELParser.EXPContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>XOREXP_XOR</c>
	/// labeled alternative in <see cref="ELParser.xorExp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterXOREXP_XOR([NotNull] ELParser.XOREXP_XORContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>XOREXP_XOR</c>
	/// labeled alternative in <see cref="ELParser.xorExp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitXOREXP_XOR([NotNull] ELParser.XOREXP_XORContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>XOREXP</c>
	/// labeled alternative in <see cref="ELParser.xorExp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterXOREXP([NotNull] ELParser.XOREXPContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>XOREXP</c>
	/// labeled alternative in <see cref="ELParser.xorExp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitXOREXP([NotNull] ELParser.XOREXPContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>ANDEXP</c>
	/// labeled alternative in <see cref="ELParser.andExp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterANDEXP([NotNull] ELParser.ANDEXPContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>ANDEXP</c>
	/// labeled alternative in <see cref="ELParser.andExp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitANDEXP([NotNull] ELParser.ANDEXPContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>ANDEXP_AND</c>
	/// labeled alternative in <see cref="ELParser.andExp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterANDEXP_AND([NotNull] ELParser.ANDEXP_ANDContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>ANDEXP_AND</c>
	/// labeled alternative in <see cref="ELParser.andExp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitANDEXP_AND([NotNull] ELParser.ANDEXP_ANDContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>EQUALITYEXP_EQUALITY</c>
	/// labeled alternative in <see cref="ELParser.equalityExp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterEQUALITYEXP_EQUALITY([NotNull] ELParser.EQUALITYEXP_EQUALITYContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>EQUALITYEXP_EQUALITY</c>
	/// labeled alternative in <see cref="ELParser.equalityExp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitEQUALITYEXP_EQUALITY([NotNull] ELParser.EQUALITYEXP_EQUALITYContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>EQUALITYEXP</c>
	/// labeled alternative in <see cref="ELParser.equalityExp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterEQUALITYEXP([NotNull] ELParser.EQUALITYEXPContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>EQUALITYEXP</c>
	/// labeled alternative in <see cref="ELParser.equalityExp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitEQUALITYEXP([NotNull] ELParser.EQUALITYEXPContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>COMPAREEXP_CROSSESABOVE</c>
	/// labeled alternative in <see cref="ELParser.compareCross"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterCOMPAREEXP_CROSSESABOVE([NotNull] ELParser.COMPAREEXP_CROSSESABOVEContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>COMPAREEXP_CROSSESABOVE</c>
	/// labeled alternative in <see cref="ELParser.compareCross"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitCOMPAREEXP_CROSSESABOVE([NotNull] ELParser.COMPAREEXP_CROSSESABOVEContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>COMPAREEXP_COMPARE</c>
	/// labeled alternative in <see cref="ELParser.compare"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterCOMPAREEXP_COMPARE([NotNull] ELParser.COMPAREEXP_COMPAREContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>COMPAREEXP_COMPARE</c>
	/// labeled alternative in <see cref="ELParser.compare"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitCOMPAREEXP_COMPARE([NotNull] ELParser.COMPAREEXP_COMPAREContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>COMPAREEXP</c>
	/// labeled alternative in <see cref="ELParser.compare"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterCOMPAREEXP([NotNull] ELParser.COMPAREEXPContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>COMPAREEXP</c>
	/// labeled alternative in <see cref="ELParser.compare"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitCOMPAREEXP([NotNull] ELParser.COMPAREEXPContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>COMPAREEXP_CROSSESBELOW</c>
	/// labeled alternative in <see cref="ELParser.compareCross"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterCOMPAREEXP_CROSSESBELOW([NotNull] ELParser.COMPAREEXP_CROSSESBELOWContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>COMPAREEXP_CROSSESBELOW</c>
	/// labeled alternative in <see cref="ELParser.compareCross"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitCOMPAREEXP_CROSSESBELOW([NotNull] ELParser.COMPAREEXP_CROSSESBELOWContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>ADDEXP_ADD</c>
	/// labeled alternative in <see cref="ELParser.addExp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterADDEXP_ADD([NotNull] ELParser.ADDEXP_ADDContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>ADDEXP_ADD</c>
	/// labeled alternative in <see cref="ELParser.addExp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitADDEXP_ADD([NotNull] ELParser.ADDEXP_ADDContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>ADDEXP</c>
	/// labeled alternative in <see cref="ELParser.addExp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterADDEXP([NotNull] ELParser.ADDEXPContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>ADDEXP</c>
	/// labeled alternative in <see cref="ELParser.addExp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitADDEXP([NotNull] ELParser.ADDEXPContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>MULTIEXP_MULTI</c>
	/// labeled alternative in <see cref="ELParser.multiExp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterMULTIEXP_MULTI([NotNull] ELParser.MULTIEXP_MULTIContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>MULTIEXP_MULTI</c>
	/// labeled alternative in <see cref="ELParser.multiExp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitMULTIEXP_MULTI([NotNull] ELParser.MULTIEXP_MULTIContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>MULTIEXP</c>
	/// labeled alternative in <see cref="ELParser.multiExp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterMULTIEXP([NotNull] ELParser.MULTIEXPContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>MULTIEXP</c>
	/// labeled alternative in <see cref="ELParser.multiExp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitMULTIEXP([NotNull] ELParser.MULTIEXPContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>UNARYEXP_UNARY</c>
	/// labeled alternative in <see cref="ELParser.unaryExp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterUNARYEXP_UNARY([NotNull] ELParser.UNARYEXP_UNARYContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>UNARYEXP_UNARY</c>
	/// labeled alternative in <see cref="ELParser.unaryExp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitUNARYEXP_UNARY([NotNull] ELParser.UNARYEXP_UNARYContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>UNARYEXP</c>
	/// labeled alternative in <see cref="ELParser.unaryExp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterUNARYEXP([NotNull] ELParser.UNARYEXPContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>UNARYEXP</c>
	/// labeled alternative in <see cref="ELParser.unaryExp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitUNARYEXP([NotNull] ELParser.UNARYEXPContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>VALUE_LBRACKET_RBRACKET</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterVALUE_LBRACKET_RBRACKET([NotNull] ELParser.VALUE_LBRACKET_RBRACKETContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>VALUE_LBRACKET_RBRACKET</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitVALUE_LBRACKET_RBRACKET([NotNull] ELParser.VALUE_LBRACKET_RBRACKETContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>VALUE_DEFAULT</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterVALUE_DEFAULT([NotNull] ELParser.VALUE_DEFAULTContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>VALUE_DEFAULT</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitVALUE_DEFAULT([NotNull] ELParser.VALUE_DEFAULTContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>VALUE_IDENTIFIER</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterVALUE_IDENTIFIER([NotNull] ELParser.VALUE_IDENTIFIERContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>VALUE_IDENTIFIER</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitVALUE_IDENTIFIER([NotNull] ELParser.VALUE_IDENTIFIERContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>VALUE_LITERAL</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterVALUE_LITERAL([NotNull] ELParser.VALUE_LITERALContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>VALUE_LITERAL</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitVALUE_LITERAL([NotNull] ELParser.VALUE_LITERALContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>VALUE_VALUE_LBRACKET_RBRACKET</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterVALUE_VALUE_LBRACKET_RBRACKET([NotNull] ELParser.VALUE_VALUE_LBRACKET_RBRACKETContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>VALUE_VALUE_LBRACKET_RBRACKET</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitVALUE_VALUE_LBRACKET_RBRACKET([NotNull] ELParser.VALUE_VALUE_LBRACKET_RBRACKETContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>VALUE_FUNCTIONEXP</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterVALUE_FUNCTIONEXP([NotNull] ELParser.VALUE_FUNCTIONEXPContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>VALUE_FUNCTIONEXP</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitVALUE_FUNCTIONEXP([NotNull] ELParser.VALUE_FUNCTIONEXPContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>VALUE_LPAREN_RPAREN</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterVALUE_LPAREN_RPAREN([NotNull] ELParser.VALUE_LPAREN_RPARENContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>VALUE_LPAREN_RPAREN</c>
	/// labeled alternative in <see cref="ELParser.value"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitVALUE_LPAREN_RPAREN([NotNull] ELParser.VALUE_LPAREN_RPARENContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.functionExp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterFunctionExp([NotNull] ELParser.FunctionExpContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.functionExp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitFunctionExp([NotNull] ELParser.FunctionExpContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.literal_bool"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterLITERAL_BOOL([NotNull] ELParser.LITERAL_BOOLContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.literal_bool"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitLITERAL_BOOL([NotNull] ELParser.LITERAL_BOOLContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.literal_num"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterLITERAL_NUM([NotNull] ELParser.LITERAL_NUMContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.literal_num"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitLITERAL_NUM([NotNull] ELParser.LITERAL_NUMContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.literal_string"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterLITERAL_STRINGLITERAL([NotNull] ELParser.LITERAL_STRINGLITERALContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.literal_string"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitLITERAL_STRINGLITERAL([NotNull] ELParser.LITERAL_STRINGLITERALContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.unaryExpCase"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterUnaryExpCase([NotNull] ELParser.UnaryExpCaseContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.unaryExpCase"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitUnaryExpCase([NotNull] ELParser.UnaryExpCaseContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.toDownToExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterToDownToExpression([NotNull] ELParser.ToDownToExpressionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.toDownToExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitToDownToExpression([NotNull] ELParser.ToDownToExpressionContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.arguments"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterARGUMENTS([NotNull] ELParser.ARGUMENTSContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.arguments"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitARGUMENTS([NotNull] ELParser.ARGUMENTSContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.arguments_comma"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterARGUMENTS_COMMA([NotNull] ELParser.ARGUMENTS_COMMAContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.arguments_comma"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitARGUMENTS_COMMA([NotNull] ELParser.ARGUMENTS_COMMAContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.namedParameter"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterNamedParameter([NotNull] ELParser.NamedParameterContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.namedParameter"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitNamedParameter([NotNull] ELParser.NamedParameterContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.initType"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterInitType([NotNull] ELParser.InitTypeContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.initType"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitInitType([NotNull] ELParser.InitTypeContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.case_arguments"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterCASE_ARGUMENTS([NotNull] ELParser.CASE_ARGUMENTSContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.case_arguments"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitCASE_ARGUMENTS([NotNull] ELParser.CASE_ARGUMENTSContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ELParser.case_arguments_comma"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterCASE_ARGUMENTS_COMMA([NotNull] ELParser.CASE_ARGUMENTS_COMMAContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ELParser.case_arguments_comma"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitCASE_ARGUMENTS_COMMA([NotNull] ELParser.CASE_ARGUMENTS_COMMAContext context);
}
} // namespace Antlr
