using System;
using Antlr4.Runtime.Misc;
using IErrorNode = Antlr4.Runtime.Tree.IErrorNode;
using ITerminalNode = Antlr4.Runtime.Tree.ITerminalNode;
using IToken = Antlr4.Runtime.IToken;
using ParserRuleContext = Antlr4.Runtime.ParserRuleContext;

/// <summary>
/// This class provides an empty implementation of <see cref="IFormatterListener"/>,
/// which can be extended to create a listener which only needs to handle a subset
/// of the available methods.
/// </summary>
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.13.0")]
[System.Diagnostics.DebuggerNonUserCode]
[System.CLSCompliant(false)]
public class FormatterBaseListener : IFormatterListener {
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormatterParser.program"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterProgram([NotNull] FormatterParser.ProgramContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormatterParser.program"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitProgram([NotNull] FormatterParser.ProgramContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormatterParser.statements"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterStatements([NotNull] FormatterParser.StatementsContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormatterParser.statements"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitStatements([NotNull] FormatterParser.StatementsContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormatterParser.statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterStatement([NotNull] FormatterParser.StatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormatterParser.statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitStatement([NotNull] FormatterParser.StatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormatterParser.elementStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementStatement([NotNull] FormatterParser.ElementStatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormatterParser.elementStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementStatement([NotNull] FormatterParser.ElementStatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormatterParser.elementWithoutBlockStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementWithoutBlockStatement([NotNull] FormatterParser.ElementWithoutBlockStatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormatterParser.elementWithoutBlockStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementWithoutBlockStatement([NotNull] FormatterParser.ElementWithoutBlockStatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormatterParser.blockStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBlockStatement([NotNull] FormatterParser.BlockStatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormatterParser.blockStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBlockStatement([NotNull] FormatterParser.BlockStatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>RankDeclStmt</c>
	/// labeled alternative in <see cref="FormatterParser.blockWithoutElseElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRankDeclStmt([NotNull] FormatterParser.RankDeclStmtContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>RankDeclStmt</c>
	/// labeled alternative in <see cref="FormatterParser.blockWithoutElseElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRankDeclStmt([NotNull] FormatterParser.RankDeclStmtContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>ElementWithoutBlockElement</c>
	/// labeled alternative in <see cref="FormatterParser.blockWithoutElseElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementWithoutBlockElement([NotNull] FormatterParser.ElementWithoutBlockElementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>ElementWithoutBlockElement</c>
	/// labeled alternative in <see cref="FormatterParser.blockWithoutElseElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementWithoutBlockElement([NotNull] FormatterParser.ElementWithoutBlockElementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>ElementWithoutIfElseElement</c>
	/// labeled alternative in <see cref="FormatterParser.elementSimple"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementWithoutIfElseElement([NotNull] FormatterParser.ElementWithoutIfElseElementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>ElementWithoutIfElseElement</c>
	/// labeled alternative in <see cref="FormatterParser.elementSimple"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementWithoutIfElseElement([NotNull] FormatterParser.ElementWithoutIfElseElementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>ControlFlowElement</c>
	/// labeled alternative in <see cref="FormatterParser.elementSimple"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterControlFlowElement([NotNull] FormatterParser.ControlFlowElementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>ControlFlowElement</c>
	/// labeled alternative in <see cref="FormatterParser.elementSimple"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitControlFlowElement([NotNull] FormatterParser.ControlFlowElementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>ONCE</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterONCE([NotNull] FormatterParser.ONCEContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>ONCE</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitONCE([NotNull] FormatterParser.ONCEContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>ONCE_BLOCK</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterONCE_BLOCK([NotNull] FormatterParser.ONCE_BLOCKContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>ONCE_BLOCK</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitONCE_BLOCK([NotNull] FormatterParser.ONCE_BLOCKContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>ONCE_EXPRESSION_SPECIAL_CASE</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterONCE_EXPRESSION_SPECIAL_CASE([NotNull] FormatterParser.ONCE_EXPRESSION_SPECIAL_CASEContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>ONCE_EXPRESSION_SPECIAL_CASE</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitONCE_EXPRESSION_SPECIAL_CASE([NotNull] FormatterParser.ONCE_EXPRESSION_SPECIAL_CASEContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormatterParser.switchElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSwitchElement([NotNull] FormatterParser.SwitchElementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormatterParser.switchElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSwitchElement([NotNull] FormatterParser.SwitchElementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormatterParser.caseStatements"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCaseStatements([NotNull] FormatterParser.CaseStatementsContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormatterParser.caseStatements"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCaseStatements([NotNull] FormatterParser.CaseStatementsContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormatterParser.caseStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCaseStatement([NotNull] FormatterParser.CaseStatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormatterParser.caseStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCaseStatement([NotNull] FormatterParser.CaseStatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>WHILE</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterWHILE([NotNull] FormatterParser.WHILEContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>WHILE</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitWHILE([NotNull] FormatterParser.WHILEContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>WHILE_BLOCK</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterWHILE_BLOCK([NotNull] FormatterParser.WHILE_BLOCKContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>WHILE_BLOCK</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitWHILE_BLOCK([NotNull] FormatterParser.WHILE_BLOCKContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>REPEAT</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterREPEAT([NotNull] FormatterParser.REPEATContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>REPEAT</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitREPEAT([NotNull] FormatterParser.REPEATContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>REPEAT_BLOCK</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterREPEAT_BLOCK([NotNull] FormatterParser.REPEAT_BLOCKContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>REPEAT_BLOCK</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitREPEAT_BLOCK([NotNull] FormatterParser.REPEAT_BLOCKContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>FOR</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFOR([NotNull] FormatterParser.FORContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>FOR</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFOR([NotNull] FormatterParser.FORContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>FOR_BLOCK</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFOR_BLOCK([NotNull] FormatterParser.FOR_BLOCKContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>FOR_BLOCK</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFOR_BLOCK([NotNull] FormatterParser.FOR_BLOCKContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>IF</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterIF([NotNull] FormatterParser.IFContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>IF</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitIF([NotNull] FormatterParser.IFContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>IF_BLOCK</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterIF_BLOCK([NotNull] FormatterParser.IF_BLOCKContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>IF_BLOCK</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitIF_BLOCK([NotNull] FormatterParser.IF_BLOCKContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>IF_ELSE</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterIF_ELSE([NotNull] FormatterParser.IF_ELSEContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>IF_ELSE</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitIF_ELSE([NotNull] FormatterParser.IF_ELSEContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>IF_ELSEIF</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterIF_ELSEIF([NotNull] FormatterParser.IF_ELSEIFContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>IF_ELSEIF</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitIF_ELSEIF([NotNull] FormatterParser.IF_ELSEIFContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>IF_ELSE_BLOCK</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterIF_ELSE_BLOCK([NotNull] FormatterParser.IF_ELSE_BLOCKContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>IF_ELSE_BLOCK</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitIF_ELSE_BLOCK([NotNull] FormatterParser.IF_ELSE_BLOCKContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>IF_BLOCK_ELSE</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterIF_BLOCK_ELSE([NotNull] FormatterParser.IF_BLOCK_ELSEContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>IF_BLOCK_ELSE</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitIF_BLOCK_ELSE([NotNull] FormatterParser.IF_BLOCK_ELSEContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>IF_BLOCK_ELSEIF</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterIF_BLOCK_ELSEIF([NotNull] FormatterParser.IF_BLOCK_ELSEIFContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>IF_BLOCK_ELSEIF</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitIF_BLOCK_ELSEIF([NotNull] FormatterParser.IF_BLOCK_ELSEIFContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>IF_BLOCK_ELSE_BLOCK</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterIF_BLOCK_ELSE_BLOCK([NotNull] FormatterParser.IF_BLOCK_ELSE_BLOCKContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>IF_BLOCK_ELSE_BLOCK</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitIF_BLOCK_ELSE_BLOCK([NotNull] FormatterParser.IF_BLOCK_ELSE_BLOCKContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormatterParser.thenElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterThenElement([NotNull] FormatterParser.ThenElementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormatterParser.thenElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitThenElement([NotNull] FormatterParser.ThenElementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>THEN_IF_ELSE</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTHEN_IF_ELSE([NotNull] FormatterParser.THEN_IF_ELSEContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>THEN_IF_ELSE</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTHEN_IF_ELSE([NotNull] FormatterParser.THEN_IF_ELSEContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>THEN_IF_ELSEIF</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTHEN_IF_ELSEIF([NotNull] FormatterParser.THEN_IF_ELSEIFContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>THEN_IF_ELSEIF</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTHEN_IF_ELSEIF([NotNull] FormatterParser.THEN_IF_ELSEIFContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>THEN_IF_ELSE_BLOCK</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTHEN_IF_ELSE_BLOCK([NotNull] FormatterParser.THEN_IF_ELSE_BLOCKContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>THEN_IF_ELSE_BLOCK</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTHEN_IF_ELSE_BLOCK([NotNull] FormatterParser.THEN_IF_ELSE_BLOCKContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>THEN_IF_BLOCK_ELSE</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTHEN_IF_BLOCK_ELSE([NotNull] FormatterParser.THEN_IF_BLOCK_ELSEContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>THEN_IF_BLOCK_ELSE</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTHEN_IF_BLOCK_ELSE([NotNull] FormatterParser.THEN_IF_BLOCK_ELSEContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>THEN_IF_BLOCK_ELSEIF</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTHEN_IF_BLOCK_ELSEIF([NotNull] FormatterParser.THEN_IF_BLOCK_ELSEIFContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>THEN_IF_BLOCK_ELSEIF</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTHEN_IF_BLOCK_ELSEIF([NotNull] FormatterParser.THEN_IF_BLOCK_ELSEIFContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>THEN_IF_BLOCK_ELSE_BLOCK</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTHEN_IF_BLOCK_ELSE_BLOCK([NotNull] FormatterParser.THEN_IF_BLOCK_ELSE_BLOCKContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>THEN_IF_BLOCK_ELSE_BLOCK</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTHEN_IF_BLOCK_ELSE_BLOCK([NotNull] FormatterParser.THEN_IF_BLOCK_ELSE_BLOCKContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormatterParser.blockElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBlockElement([NotNull] FormatterParser.BlockElementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormatterParser.blockElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBlockElement([NotNull] FormatterParser.BlockElementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>EXP</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterEXP([NotNull] FormatterParser.EXPContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>EXP</c>
	/// labeled alternative.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitEXP([NotNull] FormatterParser.EXPContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>EXP_OP</c>
	/// labeled alternative in <see cref="FormatterParser.expression2"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterEXP_OP([NotNull] FormatterParser.EXP_OPContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>EXP_OP</c>
	/// labeled alternative in <see cref="FormatterParser.expression2"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitEXP_OP([NotNull] FormatterParser.EXP_OPContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>UNARYEXP_UNARY</c>
	/// labeled alternative in <see cref="FormatterParser.expression2"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUNARYEXP_UNARY([NotNull] FormatterParser.UNARYEXP_UNARYContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>UNARYEXP_UNARY</c>
	/// labeled alternative in <see cref="FormatterParser.expression2"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUNARYEXP_UNARY([NotNull] FormatterParser.UNARYEXP_UNARYContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>UNARYEXP_NOT</c>
	/// labeled alternative in <see cref="FormatterParser.expression2"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUNARYEXP_NOT([NotNull] FormatterParser.UNARYEXP_NOTContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>UNARYEXP_NOT</c>
	/// labeled alternative in <see cref="FormatterParser.expression2"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUNARYEXP_NOT([NotNull] FormatterParser.UNARYEXP_NOTContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>UNARYEXP</c>
	/// labeled alternative in <see cref="FormatterParser.expression2"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUNARYEXP([NotNull] FormatterParser.UNARYEXPContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>UNARYEXP</c>
	/// labeled alternative in <see cref="FormatterParser.expression2"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUNARYEXP([NotNull] FormatterParser.UNARYEXPContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormatterParser.value"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterValue([NotNull] FormatterParser.ValueContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormatterParser.value"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitValue([NotNull] FormatterParser.ValueContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormatterParser.nonBracketingValue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterNonBracketingValue([NotNull] FormatterParser.NonBracketingValueContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormatterParser.nonBracketingValue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitNonBracketingValue([NotNull] FormatterParser.NonBracketingValueContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormatterParser.bracketingValue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBracketingValue([NotNull] FormatterParser.BracketingValueContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormatterParser.bracketingValue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBracketingValue([NotNull] FormatterParser.BracketingValueContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormatterParser.literal"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLiteral([NotNull] FormatterParser.LiteralContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormatterParser.literal"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLiteral([NotNull] FormatterParser.LiteralContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>UNAMBIGUOUSEXP_OP</c>
	/// labeled alternative in <see cref="FormatterParser.expression3"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUNAMBIGUOUSEXP_OP([NotNull] FormatterParser.UNAMBIGUOUSEXP_OPContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>UNAMBIGUOUSEXP_OP</c>
	/// labeled alternative in <see cref="FormatterParser.expression3"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUNAMBIGUOUSEXP_OP([NotNull] FormatterParser.UNAMBIGUOUSEXP_OPContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>UNAMBIGUOUSEXP_NOT</c>
	/// labeled alternative in <see cref="FormatterParser.expression3"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUNAMBIGUOUSEXP_NOT([NotNull] FormatterParser.UNAMBIGUOUSEXP_NOTContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>UNAMBIGUOUSEXP_NOT</c>
	/// labeled alternative in <see cref="FormatterParser.expression3"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUNAMBIGUOUSEXP_NOT([NotNull] FormatterParser.UNAMBIGUOUSEXP_NOTContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>UNAMBIGUOUSEXP</c>
	/// labeled alternative in <see cref="FormatterParser.expression3"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUNAMBIGUOUSEXP([NotNull] FormatterParser.UNAMBIGUOUSEXPContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>UNAMBIGUOUSEXP</c>
	/// labeled alternative in <see cref="FormatterParser.expression3"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUNAMBIGUOUSEXP([NotNull] FormatterParser.UNAMBIGUOUSEXPContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormatterParser.arguments"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterArguments([NotNull] FormatterParser.ArgumentsContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormatterParser.arguments"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitArguments([NotNull] FormatterParser.ArgumentsContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormatterParser.namedParameter"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterNamedParameter([NotNull] FormatterParser.NamedParameterContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormatterParser.namedParameter"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitNamedParameter([NotNull] FormatterParser.NamedParameterContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormatterParser.generalElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterGeneralElement([NotNull] FormatterParser.GeneralElementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormatterParser.generalElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitGeneralElement([NotNull] FormatterParser.GeneralElementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormatterParser.expSequence"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterExpSequence([NotNull] FormatterParser.ExpSequenceContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormatterParser.expSequence"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitExpSequence([NotNull] FormatterParser.ExpSequenceContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormatterParser.operator"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOperator([NotNull] FormatterParser.OperatorContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormatterParser.operator"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOperator([NotNull] FormatterParser.OperatorContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormatterParser.crossOp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCrossOp([NotNull] FormatterParser.CrossOpContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormatterParser.crossOp"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCrossOp([NotNull] FormatterParser.CrossOpContext context) { }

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
