using System;
using System.Diagnostics;

using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Atn;
using Antlr4.Runtime.Tree;
using DFA = Antlr4.Runtime.Dfa.DFA;

[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.13.0")]
[System.Diagnostics.DebuggerNonUserCode]
[System.CLSCompliant(false)]
public class FormatterBaseVisitor<Result> : AbstractParseTreeVisitor<Result>, IFormatterVisitor<Result> {
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.program"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitProgram([NotNull] FormatterParser.ProgramContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.statements"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitStatements([NotNull] FormatterParser.StatementsContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.statement"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitStatement([NotNull] FormatterParser.StatementContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.elementStatement"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitElementStatement([NotNull] FormatterParser.ElementStatementContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.elementWithoutBlockStatement"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitElementWithoutBlockStatement([NotNull] FormatterParser.ElementWithoutBlockStatementContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.blockStatement"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitBlockStatement([NotNull] FormatterParser.BlockStatementContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.rankDeclStmt"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitRankDeclStmt([NotNull] FormatterParser.RankDeclStmtContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.elementWithoutBlockElement"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitElementWithoutBlockElement([NotNull] FormatterParser.ElementWithoutBlockElementContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.elementWithoutIfElseElement"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitElementWithoutIfElseElement([NotNull] FormatterParser.ElementWithoutIfElseElementContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.controlFlowElement"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitControlFlowElement([NotNull] FormatterParser.ControlFlowElementContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.oNCE"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitONCE([NotNull] FormatterParser.ONCEContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.oNCE_BLOCK"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitONCE_BLOCK([NotNull] FormatterParser.ONCE_BLOCKContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.oNCE_EXPRESSION_SPECIAL_CASE"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitONCE_EXPRESSION_SPECIAL_CASE([NotNull] FormatterParser.ONCE_EXPRESSION_SPECIAL_CASEContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.switchElement"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitSwitchElement([NotNull] FormatterParser.SwitchElementContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.caseStatements"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitCaseStatements([NotNull] FormatterParser.CaseStatementsContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.caseStatement"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitCaseStatement([NotNull] FormatterParser.CaseStatementContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.wHILE"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitWHILE([NotNull] FormatterParser.WHILEContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.wHILE_BLOCK"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitWHILE_BLOCK([NotNull] FormatterParser.WHILE_BLOCKContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.rEPEAT"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitREPEAT([NotNull] FormatterParser.REPEATContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.rEPEAT_BLOCK"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitREPEAT_BLOCK([NotNull] FormatterParser.REPEAT_BLOCKContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.fOR"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitFOR([NotNull] FormatterParser.FORContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.fOR_BLOCK"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitFOR_BLOCK([NotNull] FormatterParser.FOR_BLOCKContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.iF"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitIF([NotNull] FormatterParser.IFContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.iF_BLOCK"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitIF_BLOCK([NotNull] FormatterParser.IF_BLOCKContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.iF_ELSE"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitIF_ELSE([NotNull] FormatterParser.IF_ELSEContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.iF_ELSEIF"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitIF_ELSEIF([NotNull] FormatterParser.IF_ELSEIFContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.iF_ELSE_BLOCK"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitIF_ELSE_BLOCK([NotNull] FormatterParser.IF_ELSE_BLOCKContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.iF_BLOCK_ELSE"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitIF_BLOCK_ELSE([NotNull] FormatterParser.IF_BLOCK_ELSEContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.iF_BLOCK_ELSEIF"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitIF_BLOCK_ELSEIF([NotNull] FormatterParser.IF_BLOCK_ELSEIFContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.iF_BLOCK_ELSE_BLOCK"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitIF_BLOCK_ELSE_BLOCK([NotNull] FormatterParser.IF_BLOCK_ELSE_BLOCKContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.thenElement"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitThenElement([NotNull] FormatterParser.ThenElementContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.tHEN_IF_ELSE"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitTHEN_IF_ELSE([NotNull] FormatterParser.THEN_IF_ELSEContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.tHEN_IF_ELSEIF"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitTHEN_IF_ELSEIF([NotNull] FormatterParser.THEN_IF_ELSEIFContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.tHEN_IF_ELSE_BLOCK"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitTHEN_IF_ELSE_BLOCK([NotNull] FormatterParser.THEN_IF_ELSE_BLOCKContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.tHEN_IF_BLOCK_ELSE"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitTHEN_IF_BLOCK_ELSE([NotNull] FormatterParser.THEN_IF_BLOCK_ELSEContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.tHEN_IF_BLOCK_ELSEIF"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitTHEN_IF_BLOCK_ELSEIF([NotNull] FormatterParser.THEN_IF_BLOCK_ELSEIFContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.tHEN_IF_BLOCK_ELSE_BLOCK"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitTHEN_IF_BLOCK_ELSE_BLOCK([NotNull] FormatterParser.THEN_IF_BLOCK_ELSE_BLOCKContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.blockElement"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitBlockElement([NotNull] FormatterParser.BlockElementContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.eXP"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitEXP([NotNull] FormatterParser.EXPContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.eXP_OP"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitEXP_OP([NotNull] FormatterParser.EXP_OPContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by the <c>UNARYEXP_UNARY</c>
    /// labeled alternative in <see cref="FormatterParser.unaryExpLeft"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitUNARYEXP_UNARY([NotNull] FormatterParser.UNARYEXP_UNARYContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by the <c>UNARYEXP_NOT</c>
    /// labeled alternative in <see cref="FormatterParser.unaryExpLeft"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitUNARYEXP_NOT([NotNull] FormatterParser.UNARYEXP_NOTContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by the <c>UNARYEXP</c>
    /// labeled alternative in <see cref="FormatterParser.unaryExpLeft"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitUNARYEXP([NotNull] FormatterParser.UNARYEXPContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.value"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitValue([NotNull] FormatterParser.ValueContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.nonBracketingValue"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitNonBracketingValue([NotNull] FormatterParser.NonBracketingValueContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.bracketingValue"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitBracketingValue([NotNull] FormatterParser.BracketingValueContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.literal"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitLiteral([NotNull] FormatterParser.LiteralContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.uNAMBIGUOUSEXP_OP"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitUNAMBIGUOUSEXP_OP([NotNull] FormatterParser.UNAMBIGUOUSEXP_OPContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by the <c>UNAMBIGUOUSEXP_NOT</c>
    /// labeled alternative in <see cref="FormatterParser.uNAMBIGUOUSUNARYEXP"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitUNAMBIGUOUSEXP_NOT([NotNull] FormatterParser.UNAMBIGUOUSEXP_NOTContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by the <c>UNAMBIGUOUSEXP</c>
    /// labeled alternative in <see cref="FormatterParser.uNAMBIGUOUSUNARYEXP"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitUNAMBIGUOUSEXP([NotNull] FormatterParser.UNAMBIGUOUSEXPContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.arguments"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitArguments([NotNull] FormatterParser.ArgumentsContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.namedParameter"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitNamedParameter([NotNull] FormatterParser.NamedParameterContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.generalElement"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitGeneralElement([NotNull] FormatterParser.GeneralElementContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.expSequence"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitExpSequence([NotNull] FormatterParser.ExpSequenceContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.operator"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitOperator([NotNull] FormatterParser.OperatorContext context) { return VisitChildren(context); }
    /// <summary>
    /// Visit a parse tree produced by <see cref="FormatterParser.crossOp"/>.
    /// <para>
    /// The default implementation returns the result of calling
    /// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitCrossOp([NotNull] FormatterParser.CrossOpContext context) { return VisitChildren(context); }
}
