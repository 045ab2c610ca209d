// Grammar of the script language. The generated ELParser/ELLexer fit the listener and visitor
// bases in src/Antlr (rule names and labelled alternatives) and 006's ELListenerImp/ELVisitorImp.
// Identifier is token type 64 (ELListenerImp reads it by number): see the lexer rule order.
grammar EL;

options { caseInsensitive = true; }

program : statements EOF ;

statements : statement* ;

statement
    : inputDeclStmt
    | varDeclStmt
    | arrayDeclStmt
    | groupDeclStmt
    | rankDeclStmt
    | element
    ;

inputDeclStmt : Input Colon inputDeclarationList Semi ;

inputDeclarationList
    : inputDeclarationList Comma inputDeclaration
    | inputDeclaration
    ;

inputDeclaration
    : declType? Identifier LParen Group (Comma StringLiteral)? RParen                # INPUT_GROUP
    | declType? Identifier (LBracket inputArrayRankList RBracket)? LParen arguments RParen # INPUT_ARGUMENT
    ;

inputArrayRankList
    : inputArrayRankList Comma Identifier
    | Identifier
    ;

varDeclStmt : Variable Colon varDeclarationList Semi ;

varDeclarationList
    : varDeclarationList Comma varDeclaration
    | varDeclaration
    ;

varDeclaration : Intrabarpersist? declType? Identifier LParen expression RParen ;

groupDeclStmt : Group Colon groupDeclarationList Semi ;

groupDeclarationList
    : groupDeclarationList Comma groupDeclaration
    | groupDeclaration
    ;

groupDeclaration : Identifier (LParen RParen)? ;

rankDeclStmt : Rank Identifier (OrderByAsc | OrderByDesc)? Begin statements End Semi? ;

arrayDeclStmt : Array Colon arrayDeclarationList Semi ;

arrayDeclarationList
    : arrayDeclarationList Comma arrayDeclaration
    | arrayDeclaration
    ;

arrayDeclaration : Intrabarpersist? declType? Identifier LBracket arrayRankList? RBracket LParen expression RParen ;

arrayRankList
    : arrayRankList Comma DecLiteral
    | DecLiteral
    ;

declType : Int | Float | Double | String | Bool ;

emptyStatement : Semi ;

// Child 0 is the element; the semicolon follows it.
elementStatement : elementWithoutIfElseElement Semi ;

// Loops, once and switch end with their body (or their own semicolon), so no semicolon follows them.
element
    : emptyStatement
    | elementStatement
    | ifElseElement
    | onceElement
    | switchElement
    | whileElement
    | repeatElement
    | forElement
    ;

elementWithoutIfElseElement
    : assignment
    | functionCall
    | breakElement
    | returnElement
    | blockElement
    ;

onceElement : Once (LParen expression RParen)? element ;

switchElement : Switch expression Begin caseStatements End Semi? ;

caseStatements
    : caseStatements caseStatement
    | caseStatement
    ;

caseStatement
    : Case caseArguments Colon statement*   # CASESTATEMENT_CASE_COLON
    | Default Colon statement*              # CASESTATEMENT_DEFAULT_COLON
    ;

whileElement : While expression element ;

repeatElement : Repeat elementStatement Until expression Semi ;

forElement : For Identifier Eq toDownToExpression element ;

breakElement : Break ;

returnElement : Return ;

blockElement : Begin statement* End ;

assignment
    : Identifier op=(Eq | PlusEq | MinusEq | TimesEq | DivEq) expression                                   # ASSIGNMENT_IDENTIFIER
    | Identifier LBracket arguments RBracket op=(Eq | PlusEq | MinusEq | TimesEq | DivEq) expression         # ASSIGNMENT_IDENTIFIER_LBRACKET_RBRACKET
    ;

functionCall
    : Identifier                                                                   # FUNCTION_IDENTIFIER
    | Identifier LParen arguments? RParen                                          # FUNCTION_IDENTIFIER_LPAREN_RPAREN
    | Identifier LBracket arguments RBracket                                       # FUNCTION_IDENTIFIER_LBRACKET_RBRACKET
    | Identifier LParen args=arguments? RParen LBracket bb=arguments RBracket      # FUNCTION_IDENTIFIER_LPAREN_RPAREN_LBRACKET_RBRACKET
    ;

// if ... then ... [else ...]; the part before else holds no open if, so each else has one if.
ifElseElement : If expression Then (thenElement Else)? element ;

thenElement
    : elementWithoutIfElseElement
    | ifElseThenElement
    ;

ifElseThenElement : If expression Then ifElement=thenElement Else elseElement=thenElement ;

expression
    : expression Or xorExp    # EXP_OR
    | xorExp                  # EXP
    ;

xorExp
    : xorExp Xor andExp       # XOREXP_XOR
    | andExp                  # XOREXP
    ;

andExp
    : equalityExp             # ANDEXP
    | andExp And equalityExp  # ANDEXP_AND
    ;

equalityExp
    : equalityExp op=(Eq | NotEq) compareExp  # EQUALITYEXP_EQUALITY
    | compareExp                              # EQUALITYEXP
    ;

compareExp
    : compareExp CrossesAbove addExp                  # COMPAREEXP_CROSSESABOVE
    | compareExp op=(Lt | Gt | LtEq | GtEq) addExp    # COMPAREEXP_COMPARE
    | addExp                                          # COMPAREEXP
    | compareExp CrossesBelow addExp                  # COMPAREEXP_CROSSESBELOW
    ;

addExp
    : addExp op=(Plus | Minus) multiExp   # ADDEXP_ADD
    | multiExp                            # ADDEXP
    ;

multiExp
    : multiExp op=(Times | Div) unaryExp  # MULTIEXP_MULTI
    | unaryExp                            # MULTIEXP
    ;

unaryExp
    : op=(Minus | Plus | Not) value       # UNARYEXP_UNARY
    | value                               # UNARYEXP
    ;

value
    : LBracket arguments RBracket               # VALUE_LBRACKET_RBRACKET
    | Default                                   # VALUE_DEFAULT
    | functionExp                               # VALUE_FUNCTIONEXP
    | Identifier                                # VALUE_IDENTIFIER
    | literal                                   # VALUE_LITERAL
    | value LBracket arguments RBracket         # VALUE_VALUE_LBRACKET_RBRACKET
    | LParen expression RParen                  # VALUE_LPAREN_RPAREN
    ;

functionExp : Identifier LParen arguments? RParen ;

literal
    : (True | False)                # LITERAL_BOOL
    | (DecLiteral | RealLiteral)    # LITERAL_NUM
    | StringLiteral                 # LITERAL_STRINGLITERAL
    ;

unaryExpCase : op=(Lt | Gt | LtEq | GtEq | NotEq | Eq) value ;

toDownToExpression : left=expression op=(To | DownTo) right=expression ;

arguments
    : arguments Comma arguments     # ARGUMENTS_COMMA
    | namedParameter                # ARGUMENTS
    | initType                      # ARGUMENTS
    | expression                    # ARGUMENTS
    ;

namedParameter : name=Identifier ColonEq expression ;

initType
    : Numeric | NumericSimple | NumericRef | NumericSeries | NumericArray | NumericArrayRef
    | String | StringSimple | StringRef | StringSeries | StringArray | StringArrayRef
    | TrueFalse | TrueFalseSimple | TrueFalseRef | TrueFalseSeries | TrueFalseArray | TrueFalseArrayRef
    ;

caseArguments
    : caseArguments Comma caseArguments   # CASE_ARGUMENTS_COMMA
    | toDownToExpression                  # CASE_ARGUMENTS
    | unaryExpCase                        # CASE_ARGUMENTS
    | expression                          # CASE_ARGUMENTS
    ;

// ---- lexer ----
// Keywords come before Identifier so they win on equal length; the rule order gives the token
// numbers, and exactly 63 rules precede Identifier (type 64).
Input            : ('input' | 'inputs') ;
Variable         : ('variable' | 'variables' | 'var' | 'vars') ;
Array            : ('array' | 'arrays') ;
Group            : 'group' ;
Rank             : 'rank' ;
OrderByAsc       : 'asc' ;
OrderByDesc      : 'desc' ;
Intrabarpersist  : 'intrabarpersist' ;
Int              : 'int' ;
Float            : 'float' ;
Double           : 'double' ;
String           : 'string' ;
Bool             : 'bool' ;
Numeric          : 'numeric' ;
NumericSimple    : 'numericsimple' ;
NumericRef       : 'numericref' ;
NumericSeries    : 'numericseries' ;
NumericArray     : 'numericarray' ;
NumericArrayRef  : 'numericarrayref' ;
StringSimple     : 'stringsimple' ;
StringRef        : 'stringref' ;
StringSeries     : 'stringseries' ;
StringArray      : 'stringarray' ;
StringArrayRef   : 'stringarrayref' ;
TrueFalse        : 'truefalse' ;
TrueFalseSimple  : 'truefalsesimple' ;
TrueFalseRef     : 'truefalseref' ;
TrueFalseSeries  : 'truefalseseries' ;
TrueFalseArray   : 'truefalsearray' ;
TrueFalseArrayRef  : 'truefalsearrayref' ;
If               : 'if' ;
Then             : 'then' ;
Else             : 'else' ;
Once             : 'once' ;
Switch           : 'switch' ;
Case             : 'case' ;
Default          : 'default' ;
While            : 'while' ;
Repeat           : 'repeat' ;
Until            : 'until' ;
For              : 'for' ;
To               : 'to' ;
DownTo           : 'downto' ;
Break            : 'break' ;
Return           : 'return' ;
Begin            : 'begin' ;
End              : 'end' ;
And              : 'and' ;
Or               : 'or' ;
Xor              : 'xor' ;
Not              : 'not' ;
True             : 'true' ;
False            : 'false' ;
CrossesAbove     : ('cross' | 'crosses') [ \t]+ ('above' | 'over') ;
CrossesBelow     : ('cross' | 'crosses') [ \t]+ ('below' | 'under') ;
Semi     : ';' ;
ColonEq  : ':=' ;
Colon    : ':' ;
Comma    : ',' ;
LParen   : '(' ;
RParen   : ')' ;
LBracket : '[' ;
RBracket : ']' ;
Identifier     : [a-z_\u0080-\uFFFF] [a-z0-9_.\u0080-\uFFFF]* ;
PlusEq   : '+=' ;
MinusEq  : '-=' ;
TimesEq  : '*=' ;
DivEq    : '/=' ;
NotEq    : '<>' ;
LtEq     : '<=' ;
GtEq     : '>=' ;
Eq       : '=' ;
Lt       : '<' ;
Gt       : '>' ;
Plus     : '+' ;
Minus    : '-' ;
Times    : '*' ;
Div      : '/' ;
RealLiteral    : ([0-9]+ '.' [0-9]* | '.' [0-9]+) ('e' [+-]? [0-9]+)? ;
DecLiteral     : [0-9]+ ;
StringLiteral  : '"' (~["\r\n] | '""')* '"' ;
LINE_COMMENT  : '//' ~[\r\n]* -> channel(HIDDEN) ;
BLOCK_COMMENT : '{' .*? '}' -> channel(HIDDEN) ;
WS            : [ \t\r\n\u3000]+ -> channel(HIDDEN) ;
