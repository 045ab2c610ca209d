namespace XQScriptParser
{
    /// <summary>
    /// Symbol indices of the compiled GOLD grammar table. Each value must match the table's symbol
    /// order, so renumbering or inserting an entry breaks token lookup.
    /// </summary>
    internal enum SymbolConstants : int
    {
        /// <summary>
        /// Values 0 to 4 are the special symbols GOLD reserves for end of input, errors, comments,
        /// new lines and whitespace.
        /// </summary>
        SYMBOL_EOF = 0,// (EOF)
        SYMBOL_ERROR = 1,// (Error)
        SYMBOL_COMMENT = 2,// (Comment)
        SYMBOL_NEWLINE = 3,// NewLine
        SYMBOL_WHITESPACE = 4,// Whitespace
        /// <summary>
        /// Values 5 to 29 are punctuation and operator terminals, in the order the grammar table
        /// lists them.
        /// </summary>
        SYMBOL_DIVDIV = 5,// '//'
        SYMBOL_LBRACE = 6,// '{'
        SYMBOL_RBRACE = 7,// '}'
        SYMBOL_MINUS = 8,// '-'
        SYMBOL_LPAREN = 9,// '('
        SYMBOL_RPAREN = 10,// ')'
        SYMBOL_TIMES = 11,// '*'
        SYMBOL_TIMESEQ = 12,// '*='
        SYMBOL_COMMA = 13,// ','
        SYMBOL_DIV = 14,// '/'
        SYMBOL_DIVEQ = 15,// '/='
        SYMBOL_COLON = 16,// ':'
        SYMBOL_COLONEQ = 17,// ':='
        SYMBOL_SEMI = 18,// ';'
        SYMBOL_LBRACKET = 19,// '['
        SYMBOL_RBRACKET = 20,// ']'
        SYMBOL_PLUS = 21,// '+'
        SYMBOL_PLUSEQ = 22,// '+='
        SYMBOL_LT = 23,// '<'
        SYMBOL_LTEQ = 24,// '<='
        SYMBOL_LTGT = 25,// '<>'
        SYMBOL_EQ = 26,// '='
        SYMBOL_MINUSEQ = 27,// '-='
        SYMBOL_GT = 28,// '>'
        SYMBOL_GTEQ = 29,// '>='
        /// <summary>
        /// Values 30 to 86 are keyword and identifier terminals. Their names follow the grammar's
        /// spelling, including DeclIteral and ReallIteral.
        /// </summary>
        SYMBOL_AND = 30,// And
        SYMBOL_ARRAY = 31,// Array
        SYMBOL_BEGIN = 32,// Begin
        SYMBOL_BOOL = 33,// Bool
        SYMBOL_BREAK = 34,// Break
        SYMBOL_CASE = 35,// Case
        SYMBOL_CROSSESABOVE = 36,// CrossesAbove
        SYMBOL_CROSSESBELOW = 37,// CrossesBelow
        SYMBOL_CROSSESOVER = 38,// CrossesOver
        SYMBOL_CROSSESUNDER = 39,// CrossesUnder
        SYMBOL_DECLITERAL = 40,// DeclIteral
        SYMBOL_DEFAULT = 41,// Default
        SYMBOL_DOUBLE = 42,// Double
        SYMBOL_DOWNTO = 43,// DownTo
        SYMBOL_ELSE = 44,// Else
        SYMBOL_END = 45,// End
        SYMBOL_FALSE = 46,// False
        SYMBOL_FLOAT = 47,// Float
        SYMBOL_FOR = 48,// For
        SYMBOL_IDENTIFIER = 49,// Identifier
        SYMBOL_IF = 50,// If
        SYMBOL_INPUT = 51,// Input
        SYMBOL_INT = 52,// Int
        /// <summary>
        /// The IntrabarPersist terminal is here. The nonterminal of the same name is
        /// SYMBOL_INTRABARPERSIST2.
        /// </summary>
        SYMBOL_INTRABARPERSIST = 53,// IntrabarPersist
        SYMBOL_NOT = 54,// Not
        SYMBOL_NUMERIC = 55,// Numeric
        SYMBOL_NUMERICARRAY = 56,// NumericArray
        SYMBOL_NUMERICARRAYREF = 57,// NumericArrayRef
        SYMBOL_NUMERICREF = 58,// NumericRef
        SYMBOL_NUMERICSERIES = 59,// NumericSeries
        SYMBOL_NUMERICSIMPLE = 60,// NumericSimple
        SYMBOL_ONCE = 61,// Once
        SYMBOL_OR = 62,// Or
        SYMBOL_REALLITERAL = 63,// ReallIteral
        SYMBOL_REPEAT = 64,// Repeat
        SYMBOL_RETURN = 65,// Return
        SYMBOL_STRING = 66,// String
        SYMBOL_STRINGARRAY = 67,// StringArray
        SYMBOL_STRINGARRAYREF = 68,// StringArrayRef
        SYMBOL_STRINGLITERAL = 69,// StringIteral
        SYMBOL_STRINGREF = 70,// StringRef
        SYMBOL_STRINGSERIES = 71,// StringSeries
        SYMBOL_STRINGSIMPLE = 72,// StringSimple
        SYMBOL_SWITCH = 73,// Switch
        SYMBOL_THEN = 74,// Then
        SYMBOL_TO = 75,// To
        SYMBOL_TRUE = 76,// True
        SYMBOL_TRUEFALSE = 77,// TrueFalse
        SYMBOL_TRUEFALSEARRAY = 78,// TrueFalseArray
        SYMBOL_TRUEFALSEARRAYREF = 79,// TrueFalseArrayRef
        SYMBOL_TRUEFALSEREF = 80,// TrueFalseRef
        SYMBOL_TRUEFALSESERIES = 81,// TrueFalseSeries
        SYMBOL_TRUEFALSESIMPLE = 82,// TrueFalseSimple
        SYMBOL_UNTIL = 83,// Until
        SYMBOL_VARIABLE = 84,// Variable
        SYMBOL_WHILE = 85,// While
        SYMBOL_XOR = 86,// Xor
        /// <summary>
        /// From this value on, entries are nonterminals shown in angle brackets. They follow all
        /// terminals in the table.
        /// </summary>
        SYMBOL_ADDEXP = 87,// <AddExp>
        SYMBOL_ANDEXP = 88,// <AndExp>
        SYMBOL_ARGUMENTS = 89,// <Arguments>
        SYMBOL_ARRAYDECLARATION = 90,// <ArrayDeclaration>
        SYMBOL_ARRAYDECLARATIONLIST = 91,// <ArrayDeclarationList>
        SYMBOL_ARRAYDECLSTMT = 92,// <ArrayDeclStmt>
        SYMBOL_ARRAYRANKLIST = 93,// <ArrayRankList>
        SYMBOL_ASSIGNMENTSTATEMENT = 94,// <AssignmentStatement>
        SYMBOL_ASSIGNMENTSTATEMENTSEMI = 95,// <AssignmentStatementSemi>
        SYMBOL_ASSIGNMETHOD = 96,// <Assignmethod>
        SYMBOL_BLOCK = 97,// <Block>
        SYMBOL_BLOCKSEMI = 98,// <BlockSemi>
        SYMBOL_BREAKELEMENT = 99,// <BreakElement>
        SYMBOL_BREAKSTATEMENT = 100,// <BreakStatement>
        SYMBOL_CASESTATEMENT = 101,// <CaseStatement>
        SYMBOL_CASESTATEMENTS = 102,// <CaseStatements>
        SYMBOL_COMPAREEXP = 103,// <CompareExp>
        SYMBOL_DECLTYPE = 104,// <DeclType>
        SYMBOL_ELEMENT = 105,// <Element>
        SYMBOL_EMPTYSTATEMENT = 106,// <EmptyStatement>
        SYMBOL_EQUALITYEXP = 107,// <EqualityExp>
        SYMBOL_EXPRESSION = 108,// <Expression>
        SYMBOL_FORELEMENT = 109,// <ForElement>
        SYMBOL_FORSTATEMENT = 110,// <ForStatement>
        SYMBOL_FUNCTIONEXP = 111,// <FunctionExp>
        SYMBOL_FUNCTIONEXPSEMI = 112,// <FunctionExpSemi>
        SYMBOL_IFELEMENT = 113,// <IfElement>
        SYMBOL_IFELSESTATEMENT = 114,// <IfElseStatement>
        SYMBOL_IFSTATEMENT = 115,// <IfStatement>
        SYMBOL_INITTYPE = 116,// <InitType>
        SYMBOL_INPUTDECLARATION = 117,// <InputDeclaration>
        SYMBOL_INPUTDECLARATIONLIST = 118,// <InputDeclarationList>
        SYMBOL_INPUTARRAYRANKLIST = 119,// <InputArrayRankList>
        SYMBOL_INPUTDECLSTMT = 120,// <InputDeclStmt>
        /// <summary>
        /// This carries the 2 suffix because SYMBOL_INTRABARPERSIST already names the keyword
        /// terminal.
        /// </summary>
        SYMBOL_INTRABARPERSIST2 = 121,// <IntrabarPersist>
        SYMBOL_LITERAL = 122,// <Literal>
        SYMBOL_MULTIEXP = 123,// <MultiExp>
        SYMBOL_NAMEDPARAMETER = 124,// <NamedParameter>
        SYMBOL_ONCESTATEMENT = 125,// <OnceStatement>
        SYMBOL_OREXP = 126,// <OrExp>
        SYMBOL_PROGRAM = 127,// <Program>
        SYMBOL_REPEATSTATEMENT = 128,// <RepeatStatement>
        SYMBOL_RETURNELEMENT = 129,// <ReturnElement>
        SYMBOL_RETURNSTATEMENT = 130,// <ReturnStatement>
        SYMBOL_STATEMENT = 131,// <Statement>
        SYMBOL_STATEMENTS = 132,// <Statements>
        SYMBOL_SWITCHSTATEMENT = 133,// <SwitchStatement>
        SYMBOL_UNARYEXP = 134,// <UnaryExp>
        SYMBOL_VALUE = 135,// <Value>
        SYMBOL_VARDECLARATION = 136,// <VarDeclaration>
        SYMBOL_VARDECLARATIONLIST = 137,// <VarDeclarationList>
        SYMBOL_VARDECLSTMT = 138,// <VarDeclStmt>
        SYMBOL_WHILESTATEMENT = 139,// <WhileStatement>
        SYMBOL_XOREXP = 140,// <XorExp>
    };

    /// <summary>
    /// Production indices of the grammar table. A reduction reports one of these numbers, so the
    /// order must match the table exactly.
    /// </summary>
    enum RuleConstants : int
    {
        RULE_LITERAL_TRUE = 0, // <Literal> ::= True
        RULE_LITERAL_FALSE = 1, // <Literal> ::= False
        RULE_LITERAL_DECLITERAL = 2, // <Literal> ::= DeclIteral
        RULE_LITERAL_REALLITERAL = 3, // <Literal> ::= ReallIteral
        RULE_LITERAL_STRINGLITERAL = 4, // <Literal> ::= StringIteral
        RULE_PROGRAM = 5, // <Program> ::= <InputDeclStmt> <Statements>
        RULE_PROGRAM2 = 6, // <Program> ::= <Statements>
        RULE_INPUTDECLSTMT_INPUT_COLON_SEMI = 7, // <InputDeclStmt> ::= Input ':' <InputDeclarationList> ';'
        RULE_INPUTARRAYRANKLIST_COMMA_IDENTIFIER = 8, // <InputArrayRankList> ::= <InputArrayRankList> ',' Identifier
        RULE_INPUTARRAYRANKLIST_IDENTIFIER = 9, // <InputArrayRankList> ::= Identifier
        RULE_INPUTDECLARATIONLIST = 10, // <InputDeclarationList> ::= <InputDeclaration>
        RULE_INPUTDECLARATIONLIST_COMMA = 11, // <InputDeclarationList> ::= <InputDeclarationList> ',' <InputDeclaration>
        /// <summary>
        /// This entry has no production text in the comments. Its index still holds a slot, so
        /// removing it shifts every later rule.
        /// </summary>
        RULE_INPUTDECLARATION = 12,
        RULE_INPUTDECLARATION_IDENTIFIER_LPAREN_RPAREN = 13, // <InputDeclaration> ::= Identifier LParen <InitType> RParen
        RULE_INPUTDECLARATION_IDENTIFIER_LBRACKET_RBRACKET_LPAREN_RPAREN = 14, // <InputDeclaration> ::= Identifier LBracket RBracket LParen <InitType> RParen
        /// <summary>
        /// This is the only input form that takes a rank list, in which each rank is given as an
        /// identifier.
        /// </summary>
        RULE_INPUTDECLARATION_IDENTIFIER_LBRACKET_RBRACKET_LPAREN_COMMA_RPAREN = 15, // <InputDeclaration> ::= Identifier LBracket RBracket LParen <InputArrayRankList> Comma <InitType> RParen
        RULE_INITTYPE_NUMERIC = 16, // <InitType> ::= Numeric
        RULE_INITTYPE_NUMERICARRAY = 17, // <InitType> ::= NumericArray
        RULE_INITTYPE_NUMERICARRAYREF = 18, // <InitType> ::= NumericArrayRef
        RULE_INITTYPE_NUMERICREF = 19, // <InitType> ::= NumericRef
        RULE_INITTYPE_NUMERICSERIES = 20, // <InitType> ::= NumericSeries
        RULE_INITTYPE_NUMERICSIMPLE = 21, // <InitType> ::= NumericSimple
        RULE_INITTYPE_STRING = 22, // <InitType> ::= String
        RULE_INITTYPE_STRINGARRAY = 23, // <InitType> ::= StringArray
        RULE_INITTYPE_STRINGARRAYREF = 24, // <InitType> ::= StringArrayRef
        RULE_INITTYPE_STRINGREF = 25, // <InitType> ::= StringRef
        RULE_INITTYPE_STRINGSERIES = 26, // <InitType> ::= StringSeries
        RULE_INITTYPE_STRINGSIMPLE = 27, // <InitType> ::= StringSimple
        RULE_INITTYPE_TRUEFALSE = 28, // <InitType> ::= TrueFalse
        RULE_INITTYPE_TRUEFALSEARRAY = 29, // <InitType> ::= TrueFalseArray
        RULE_INITTYPE_TRUEFALSEARRAYREF = 30, // <InitType> ::= TrueFalseArrayRef
        RULE_INITTYPE_TRUEFALSEREF = 31, // <InitType> ::= TrueFalseRef
        RULE_INITTYPE_TRUEFALSESERIES = 32, // <InitType> ::= TrueFalseSeries
        RULE_INITTYPE_TRUEFALSESIMPLE = 33, // <InitType> ::= TrueFalseSimple
        RULE_VARDECLSTMT_VARIABLE_COLON_SEMI = 34, // <VarDeclStmt> ::= Variable ':' <VardeclarationList> ';'
        RULE_VARDECLARATIONLIST = 35, // <VardeclarationList> ::= <VarDeclaration>
        RULE_VARDECLARATIONLIST_COMMA = 36, // <VardeclarationList> ::= <VarDeclarationList> ',' <VarDeclaration>
        RULE_VARDECLARATION_IDENTIFIER_LPAREN_RPAREN = 37, // <VarDeclaration> ::= Identifier LParen <DeclType> RParen
        RULE_ARRAYDECLSTMT_ARRAY_COLON_SEMI = 38, // <ArrayDeclStmt> ::= Array ':' <ArrayDeclarationList> ';'
        RULE_ARRAYDECLARATIONLIST = 39, // <ArrayDeclarationList> ::= <ArrayDeclaration>
        RULE_ARRAYDECLARATIONLIST_COMMA = 40, // <ArrayDeclarationList> ::= <ArrayDeclarationList> ',' <ArrayDeclaration>
        RULE_ARRAYDECLARATION_IDENTIFIER_LBRACKET_RBRACKET_LPAREN_RPAREN = 41, // <ArrayDeclaration> ::= Identifier LBracket RBracket LParen <DeclType> RParen
        /// <summary>
        /// Ranks in variable arrays are numeric literals, unlike the identifier ranks in input
        /// declarations.
        /// </summary>
        RULE_ARRAYRANKLIST_COMMA_DECLITERAL = 42, // <ArrayRankList> ::= <ArrayRankList> ',' DeclIteral
        RULE_ARRAYRANKLIST_DECLITERAL = 43, // <ArrayRankList> ::= DeclIteral
        /// <summary>
        /// An empty production lets an array be declared with no ranks.
        /// </summary>
        RULE_ARRAYRANKLIST = 44, // <ArrayRankList> ::= 
        RULE_DECLTYPE_INT = 45, // <DeclType> ::= Int
        RULE_DECLTYPE_FLOAT = 46, // <DeclType> ::= Float
        RULE_DECLTYPE_DOUBLE = 47, // <DeclType> ::= Double
        RULE_DECLTYPE_STRING = 48, // <DeclType> ::= String
        RULE_DECLTYPE_BOOL = 49, // <DeclType> ::= Bool
        /// <summary>
        /// An empty production lets a variable be declared with no type, so handlers need a
        /// fallback type.
        /// </summary>
        RULE_DECLTYPE = 50, // <DeclType> ::= 
        /// <summary>
        /// This production is right-recursive, so any number of IntrabarPersist keywords may follow
        /// a statement, including none through rule 52.
        /// </summary>
        RULE_INTRABARPERSIST_INTRABARPERSIST = 51, // <IntrabarPersist> ::= IntrabarPersist <IntrabarPersist>
        RULE_INTRABARPERSIST = 52, // <IntrabarPersist> ::= 
        RULE_STATEMENTS = 53, // <Statements> ::= <Statement> <IntrabarPersist> <Statements>
        /// <summary>
        /// The production's right side is just &lt;Statements&gt;, as the comment text shows.
        /// </summary>
        RULE_STATEMENTS2 = 54, // <Statements> ::= <Statements>
        RULE_STATEMENT = 55, // <Statement> ::= <EmptyStatement>
        RULE_STATEMENT2 = 56, // <Statement> ::= <AssignmentStatement>
        RULE_STATEMENT3 = 57, // <Statement> ::= <FunctionExpSemi>
        RULE_STATEMENT4 = 58, // <Statement> ::= <VarDeclStmt>
        RULE_STATEMENT5 = 59, // <Statement> ::= <ArrayDeclStmt>
        RULE_STATEMENT6 = 60, // <Statement> ::= <BlockSemi>
        RULE_STATEMENT7 = 61, // <Statement> ::= <OnceStatement>
        RULE_STATEMENT8 = 62, // <Statement> ::= <ReturnStatement>
        RULE_STATEMENT9 = 63, // <Statement> ::= <BreakStatement>
        RULE_STATEMENT10 = 64, // <Statement> ::= <IfStatement>
        RULE_STATEMENT11 = 65, // <Statement> ::= <IfElseStatement>
        RULE_STATEMENT12 = 66, // <Statement> ::= <WhileStatement>
        RULE_STATEMENT13 = 67, // <Statement> ::= <RepeatStatement>
        RULE_STATEMENT14 = 68, // <Statement> ::= <ForStatement>
        RULE_STATEMENT15 = 69, // <Statement> ::= <SwitchStatement>
        RULE_STATEMENT16 = 70, // <Statement> ::= Identifier
        /// <summary>
        /// The element list matches the statement list up to OnceStatement but leaves out
        /// control-flow statements. That keeps single-element bodies, such as an if without else,
        /// from nesting control flow.
        /// </summary>
        RULE_ELEMENT = 71, // <Element> ::= <EmptyStatement>
        RULE_ELEMENT2 = 72, // <Element> ::= <AssignmentStatement>
        RULE_ELEMENT3 = 73, // <Element> ::= <FunctionExpSemi>
        RULE_ELEMENT4 = 74, // <Element> ::= <VarDeclStmt>
        RULE_ELEMENT5 = 75, // <Element> ::= <ArrayDeclStmt>
        RULE_ELEMENT6 = 76, // <Element> ::= <BlockSemi>
        RULE_ELEMENT7 = 77, // <Element> ::= <OnceStatement>
        RULE_ELEMENT_IDENTIFIER = 78, // <Element> ::= Identifier
        RULE_EMPTYSTATEMENT_SEMI = 79, // <EmptyStatement> ::= ';'
        RULE_RETURNELEMENT_RETURN = 80, // <ReturnElement> ::= Return
        RULE_RETURNSTATEMENT_RETURN_SEMI = 81, // <ReturnStatement> ::= <ReturnElement> ';'
        RULE_BLOCK_BEGIN_END = 82, // <Block> ::= Begin <Statements> End
        RULE_BLOCK_BEGIN_END2 = 83, // <Block> ::= Begin End
        /// <summary>
        /// The trailing semicolon is optional, because rules 84 and 85 differ only in that token.
        /// </summary>
        RULE_BLOCKSEMI_BEGIN_END = 84, // <BlockSemi> ::= Begin <Statements> End
        RULE_BLOCKSEMI_BEGIN_END_SEMI = 85, // <BlockSemi> ::= Begin <Statements> End ';'
        RULE_IFELEMENT_IF_THEN = 86, // <IfElement> ::= If <Expression> Then
        /// <summary>
        /// The enum name mentions ELSE, but this production has no Else. It is an if with a single
        /// inline element.
        /// </summary>
        RULE_IFELEMENT_IF_THEN_ELSE = 87, // <IfElement> ::= If <Expression> Then <Element>
        RULE_IFSTATEMENT_IF_THEN_SEMI = 88, // <IfStatement> ::= <IfElement> ';'
        RULE_IFELSESTATEMENT_IF_THEN_ELSE_SEMI = 89, // <IfElseStatement> ::= <IfElement> Else <Statement>
        RULE_ONCESTATEMENT_ONCE = 90, // <OnceStatement> ::= Once <Statement>
        RULE_ONCESTATEMENT_ONCE2 = 91, // <OnceStatement> ::= <OnceStatement>
        RULE_SWITCHSTATEMENT_SWITCH_BEGIN_END_SEMI = 92, // <SwitchStatement> ::= Switch Identifier Begin <CaseStatements> End ';'
        RULE_CASESTATEMENTS = 93, // <CaseStatements> ::= <CaseStatement> <CaseStatements>
        RULE_CASESTATEMENTS2 = 94, // <CaseStatements> ::= <CaseStatements>
        RULE_CASESTATEMENT_DEFAULT_COLON = 95, // <CaseStatement> ::= Default ':' <Statement>
        RULE_CASESTATEMENT_CASE_COLON = 96, // <CaseStatement> ::= Case Literal ':' <Statement>
        RULE_ASSIGNMENTSTATEMENT_IDENTIFIER = 97, // <AssignmentStatement> ::= Identifier <Assignmethod> <Expression>
        RULE_ASSIGNMENTSTATEMENT_IDENTIFIER_LBRACKET_RBRACKET = 98, // <AssignmentStatement> ::= Identifier LBracket <Expression> RBracket <Assignmethod> <Expression>
        RULE_ASSIGNMENTSTATEMENTSEMI_IDENTIFIER_SEMI = 99, // <AssignmentStatementSemi> ::= Identifier <Assignmethod> <Expression> ';'
        RULE_ASSIGNMENTSTATEMENTSEMI_IDENTIFIER_LBRACKET_RBRACKET_SEMI = 100, // <AssignmentStatementSemi> ::= Identifier LBracket <Expression> RBracket <Assignmethod> <Expression> ';'
        RULE_ASSIGNMETHOD_EQ = 101, // <Assignmethod> ::= '='
        RULE_ASSIGNMETHOD_PLUSEQ = 102, // <Assignmethod> ::= '+='
        RULE_ASSIGNMETHOD_MINUSEQ = 103, // <Assignmethod> ::= '-='
        RULE_ASSIGNMETHOD_TIMESEQ = 104, // <Assignmethod> ::= '*='
        RULE_ASSIGNMETHOD_DIVEQ = 105, // <Assignmethod> ::= '/='
        RULE_WHILESTATEMENT_WHILE = 106, // <WhileStatement> ::= While <Expression> Do <Statement>
        RULE_REPEATSTATEMENT_REPEAT_UNTIL_SEMI = 107, // <RepeatStatement> ::= Repeat <Statements> Until <Expression> ';'
        /// <summary>
        /// The enum name says EQ, but the production uses the ':=' token.
        /// </summary>
        RULE_FORELEMENT_FOR_IDENTIFIER_EQ = 108, // <ForElement> ::= For Identifier := <Expression> To <Expression>
        RULE_FORSTATEMENT_FOR_IDENTIFIER_EQ_SEMI = 109, // <ForStatement> ::= <ForElement> Do <Statement>
        RULE_BREAKELEMENT_BREAK = 110, // <BreakElement> ::= Break
        RULE_BREAKSTATEMENT_SEMI = 111, // <BreakStatement> ::= <BreakElement> ';'
        /// <summary>
        /// To and DownTo bind looser than Or, so range bounds may be full boolean expressions.
        /// </summary>
        RULE_EXPRESSION_TO = 112, // <Expression> ::= <Expression> To <OrExp>
        RULE_EXPRESSION_DOWNTO = 113, // <Expression> ::= <Expression> DownTo <OrExp>
        RULE_EXPRESSION = 114, // <Expression> ::= <OrExp>
        /// <summary>
        /// Precedence rises down the chain from Or, Xor, And, equality, comparison, additive and
        /// multiplicative to unary. Each level is left-recursive, so operators at one level group
        /// from the left.
        /// </summary>
        RULE_OREXP_OR = 115, // <OrExp> ::= <OrExp> Or <XorExp>
        RULE_OREXP = 116, // <OrExp> ::= <XorExp>
        RULE_XOREXP_XOR = 117, // <XorExp> ::= <XorExp> Xor <AndExp>
        RULE_XOREXP = 118, // <XorExp> ::= <AndExp>
        RULE_ANDEXP_AND = 119, // <AndExp> ::= <AndExp> And <EqualityExp>
        RULE_ANDEXP = 120, // <AndExp> ::= <EqualityExp>
        RULE_EQUALITYEXP_EQ = 121, // <EqualityExp> ::= <EqualityExp> '=' <CompareExp>
        RULE_EQUALITYEXP_LTGT = 122, // <EqualityExp> ::= <EqualityExp> '<>' <CompareExp>
        RULE_EQUALITYEXP = 123, // <EqualityExp> ::= <CompareExp>
        RULE_COMPAREEXP_LT = 124, // <CompareExp> ::= <CompareExp> '<' <AddExp>
        RULE_COMPAREEXP_GT = 125, // <CompareExp> ::= <CompareExp> '>' <AddExp>
        RULE_COMPAREEXP_LTEQ = 126, // <CompareExp> ::= <CompareExp> '<=' <AddExp>
        RULE_COMPAREEXP_GTEQ = 127, // <CompareExp> ::= <CompareExp> '>=' <AddExp>
        /// <summary>
        /// The cross operators share the comparison level, so they bind the same as '&lt;' and
        /// '&gt;'.
        /// </summary>
        RULE_COMPAREEXP_CROSSESABOVE = 128, // <CompareExp> ::= <CompareExp> CrossesAbove <AddExp>
        RULE_COMPAREEXP_CROSSESOVER = 129, // <CompareExp> ::= <CompareExp> CrossesOver <AddExp>
        RULE_COMPAREEXP_CROSSESBELOW = 130, // <CompareExp> ::= <CompareExp> CrossesBelow <AddExp>
        RULE_COMPAREEXP_CROSSESUNDER = 131, // <CompareExp> ::= <CompareExp> CrossesUnder <AddExp>
        RULE_COMPAREEXP = 132, // <CompareExp> ::= <AddExp>
        RULE_ADDEXP_PLUS = 133, // <AddExp> ::= <AddExp> '+' <MultiExp>
        RULE_ADDEXP_MINUS = 134, // <AddExp> ::= <AddExp> '-' <MultiExp>
        RULE_ADDEXP = 135, // <AddExp> ::= <MultiExp>
        RULE_MULTIEXP_TIMES = 136, // <MultiExp> ::= <MultiExp> '*' <UnaryExp>
        RULE_MULTIEXP_DIV = 137, // <MultiExp> ::= <MultiExp> '/' <UnaryExp>
        RULE_MULTIEXP = 138, // <MultiExp> ::= <UnaryExp>
        RULE_UNARYEXP_MINUS = 139, // <UnaryExp> ::= '-' <UnaryExp>
        RULE_UNARYEXP_PLUS = 140, // <UnaryExp> ::= '+' <UnaryExp>
        RULE_UNARYEXP_NOT = 141, // <UnaryExp> ::= Not <UnaryExp>
        /// <summary>
        /// Unary comparison operators leave the left side implied, as in a case label or a partial
        /// comparison.
        /// </summary>
        RULE_UNARYEXP_LT = 142, // <UnaryExp> ::= '<' <UnaryExp>
        RULE_UNARYEXP_GT = 143, // <UnaryExp> ::= '>' <UnaryExp>
        RULE_UNARYEXP_LTEQ = 144, // <UnaryExp> ::= '<=' <UnaryExp>
        RULE_UNARYEXP_GTEQ = 145, // <UnaryExp> ::= '>=' <UnaryExp>
        RULE_UNARYEXP_LTGT = 146, // <UnaryExp> ::= '<>' <UnaryExp>
        RULE_UNARYEXP_EQ = 147, // <UnaryExp> ::= '=' <UnaryExp>
        RULE_UNARYEXP = 148, // <UnaryExp> ::= <Value>
        RULE_FUNCTIONEXP_IDENTIFIER_LPAREN_RPAREN = 149, // <FunctionExp> ::= Identifier LParen RParen
        RULE_FUNCTIONEXPSEMI_IDENTIFIER_LPAREN_RPAREN_SEMI = 150, // <FunctionExpSemi> ::= Identifier LParen RParen ';'
        RULE_FUNCTIONEXPSEMI_IDENTIFIER_LPAREN_RPAREN_LBRACKET_RBRACKET_SEMI = 151, // <FunctionExpSemi> ::= Identifier LParen RParen LBracket <Expression> RBracket ';'
        RULE_FUNCTIONEXPSEMI_IDENTIFIER_LBRACKET_RBRACKET_LPAREN_RPAREN_SEMI = 152, // <FunctionExpSemi> ::= Identifier LBracket <Expression> RBracket LParen RParen ';'
        RULE_FUNCTIONEXPSEMI_IDENTIFIER_SEMI = 153, // <FunctionExpSemi> ::= Identifier <FunctionExpSemi> ';'
        RULE_FUNCTIONEXPSEMI_IDENTIFIER_LBRACKET_RBRACKET_SEMI = 154, // <FunctionExpSemi> ::= Identifier LBracket <Expression> RBracket <FunctionExpSemi> ';'
        RULE_NAMEDPARAMETER_IDENTIFIER_COLONEQ = 155, // <NamedParameter> ::= Identifier ':=' <Expression>
        /// <summary>
        /// Named and positional arguments can be mixed. Rule 162 allows an empty argument list.
        /// </summary>
        RULE_ARGUMENTS_COMMA = 156, // <Arguments> ::= <NamedParameter> ',' <NamedParameter> <Arguments>
        RULE_ARGUMENTS_COMMA2 = 157, // <Arguments> ::= <Expression> ',' <NamedParameter> <Arguments>
        RULE_ARGUMENTS_COMMA3 = 158, // <Arguments> ::= <Expression> ',' <Expression> <Arguments>
        RULE_ARGUMENTS = 159, // <Arguments> ::= <NamedParameter> <Arguments>
        RULE_ARGUMENTS2 = 160, // <Arguments> ::= <Expression> <NamedParameter> <Arguments>
        RULE_ARGUMENTS3 = 161, // <Arguments> ::= <Expression>
        RULE_ARGUMENTS4 = 162, // <Arguments> ::= 
        RULE_VALUE_IDENTIFIER = 163, // <Value> ::= Identifier
        RULE_VALUE_DEFAULT = 164, // <Value> ::= Default
        RULE_VALUE = 165, // <Value> ::= <Literal>
        RULE_VALUE_LPAREN_RPAREN = 166, // <Value> ::= LParen <Expression> RParen
        RULE_VALUE_LBRACKET_RBRACKET = 167, // <Value> ::= LBracket <Expression> RBracket
        RULE_VALUE2 = 168, // <Value> ::= <FunctionExp>
        RULE_VALUE_LBRACKET_RBRACKET2 = 169, // <Value> ::= Identifier LBracket <Expression> RBracket
    };
}
