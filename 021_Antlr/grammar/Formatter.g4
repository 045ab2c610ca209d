// Grammar the script beautifier (030 CompileExtension.Beautify / FormatterListenerImp) parses with.
// It only needs the shape of the control flow; simple statements are runs of expressions.
// Fixed numbers the listener uses: token types RParen 1, LParen 9, Colon 10, LBracket 11,
// RBracket 12, Comma 13, ColonEq 14, Semi 15, Newline 46, BlockComment 47, LineComment 48 (the
// lexer rule order gives them); channel 1 holds newlines, channel 2 comments; rule index 21 is
// expression.
grammar Formatter;

options { caseInsensitive = true; }

program : statements EOF ;

statements : statement* ;

statement
    : rankDeclStmt
    | blockStatement
    | elementStatement
    ;

elementStatement
    : controlFlowElement
    | elementWithoutBlockStatement
    ;

elementWithoutBlockStatement
    : elementWithoutBlockElement Semi
    | Semi
    ;

blockStatement : blockElement Semi? ;

rankDeclStmt : Rank Identifier Identifier? blockStatement ;

elementWithoutBlockElement : generalElement ;

elementWithoutIfElseElement : elementWithoutBlockElement ;

controlFlowElement
    : oNCE | oNCE_BLOCK | oNCE_EXPRESSION_SPECIAL_CASE
    | switchElement
    | wHILE | wHILE_BLOCK
    | rEPEAT | rEPEAT_BLOCK
    | fOR | fOR_BLOCK
    // an else followed by an if is an else-if, so those forms come first
    | iF_ELSEIF | iF_BLOCK_ELSEIF | iF | iF_BLOCK | iF_ELSE | iF_ELSE_BLOCK | iF_BLOCK_ELSE | iF_BLOCK_ELSE_BLOCK
    ;

oNCE : Once (LParen expression RParen)? elementWithoutBlockStatement ;

oNCE_BLOCK : Once (LParen expression RParen)? blockStatement ;

oNCE_EXPRESSION_SPECIAL_CASE : Once generalElement Semi ;

switchElement : Switch expression Begin caseStatements End Semi? ;

caseStatements : caseStatement+ ;

// "default" only opens the last case (as a value it would read as a statement of the case before).
caseStatement : (Case operator? expSequence | Default) Colon statement* ;

wHILE : While expression elementWithoutBlockStatement ;

wHILE_BLOCK : While expression blockStatement ;

rEPEAT : Repeat elementWithoutBlockStatement Until expression Semi ;

rEPEAT_BLOCK : Repeat blockStatement Until expression Semi ;

fOR : For expression elementWithoutBlockStatement ;

expression
    : expression operator unaryExp      # EXP_OP
    | unaryExp                          # EXP
    ;

fOR_BLOCK : For expression blockStatement ;

iF : If expression Then elementStatement ;

iF_BLOCK : If expression Then blockStatement ;

iF_ELSE : If expression Then thenElement Else elementStatement ;

iF_ELSEIF : If expression Then thenElement Else (iF | iF_BLOCK | iF_ELSE | iF_ELSEIF | iF_ELSE_BLOCK | iF_BLOCK_ELSE | iF_BLOCK_ELSEIF | iF_BLOCK_ELSE_BLOCK) ;

iF_ELSE_BLOCK : If expression Then thenElement Else blockStatement ;

iF_BLOCK_ELSE : If expression Then blockElement Else elementStatement ;

iF_BLOCK_ELSEIF : If expression Then blockElement Else (iF | iF_BLOCK | iF_ELSE | iF_ELSEIF | iF_ELSE_BLOCK | iF_BLOCK_ELSE | iF_BLOCK_ELSEIF | iF_BLOCK_ELSE_BLOCK) ;

iF_BLOCK_ELSE_BLOCK : If expression Then blockElement Else blockStatement ;

// The part before an else: it holds no if without an else.
thenElement
    : elementWithoutIfElseElement
    | tHEN_IF_ELSE | tHEN_IF_ELSEIF | tHEN_IF_ELSE_BLOCK
    | tHEN_IF_BLOCK_ELSE | tHEN_IF_BLOCK_ELSEIF | tHEN_IF_BLOCK_ELSE_BLOCK
    ;

tHEN_IF_ELSE : If expression Then thenElement Else elementWithoutIfElseElement ;

tHEN_IF_ELSEIF : If expression Then thenElement Else (tHEN_IF_ELSE | tHEN_IF_ELSEIF | tHEN_IF_ELSE_BLOCK | tHEN_IF_BLOCK_ELSE | tHEN_IF_BLOCK_ELSEIF | tHEN_IF_BLOCK_ELSE_BLOCK) ;

tHEN_IF_ELSE_BLOCK : If expression Then thenElement Else blockElement ;

tHEN_IF_BLOCK_ELSE : If expression Then blockElement Else elementWithoutIfElseElement ;

tHEN_IF_BLOCK_ELSEIF : If expression Then blockElement Else (tHEN_IF_ELSE | tHEN_IF_ELSEIF | tHEN_IF_ELSE_BLOCK | tHEN_IF_BLOCK_ELSE | tHEN_IF_BLOCK_ELSEIF | tHEN_IF_BLOCK_ELSE_BLOCK) ;

tHEN_IF_BLOCK_ELSE_BLOCK : If expression Then blockElement Else blockElement ;

blockElement : Begin statement* End ;

unaryExp
    : (Plus | Minus) value              # UNARYEXP_UNARY
    | Not unaryExp                      # UNARYEXP_NOT
    | value                             # UNARYEXP
    ;

value
    : nonBracketingValue
    | bracketingValue
    ;

bracketingValue : LParen expression RParen (LBracket arguments RBracket)* ;

nonBracketingValue
    : Identifier (LParen arguments? RParen)? (LBracket arguments RBracket)*
    | LBracket arguments RBracket
    | literal
    ;

literal : DecLiteral | RealLiteral | StringLiteral | True | False ;

// After the first expression of a simple statement, a value in brackets would read as a call.
unambiguousExpression
    : unambiguousExpression operator unaryExp   # UNAMBIGUOUSEXP_OP
    | Not unaryExp                              # UNAMBIGUOUSEXP_NOT
    | nonBracketingValue                        # UNAMBIGUOUSEXP
    ;

arguments : (namedParameter | expression) (Comma (namedParameter | expression))* ;

namedParameter : Identifier ColonEq expression ;

generalElement : expression ((Comma | Colon)? unambiguousExpression)* ;

expSequence : expression (Comma operator? expression)* ;

operator
    : Plus | Minus | Times | Div | Eq | NotEq | Lt | Gt | LtEq | GtEq
    | And | Or | Xor | To | DownTo | PlusEq | MinusEq | TimesEq | DivEq
    | crossOp
    ;

crossOp : CrossesAbove | CrossesBelow ;

// ---- lexer: the rule order gives the token numbers ----
RParen       : ')' ;
If           : 'if' ;
Then         : 'then' ;
Else         : 'else' ;
Once         : 'once' ;
Switch       : 'switch' ;
Case         : 'case' ;
Default      : 'default' ;
LParen       : '(' ;
Colon        : ':' ;
LBracket     : '[' ;
RBracket     : ']' ;
Comma        : ',' ;
ColonEq      : ':=' ;
Semi         : ';' ;
While        : 'while' ;
Repeat       : 'repeat' ;
Until        : 'until' ;
For          : 'for' ;
To           : 'to' ;
DownTo       : 'downto' ;
Begin        : 'begin' ;
End          : 'end' ;
And          : 'and' ;
Or           : 'or' ;
Xor          : 'xor' ;
Not          : 'not' ;
True         : 'true' ;
False        : 'false' ;
Rank         : 'rank' ;
CrossesAbove : ('cross' | 'crosses') [ \t]+ ('above' | 'over') ;
CrossesBelow : ('cross' | 'crosses') [ \t]+ ('below' | 'under') ;
PlusEq       : '+=' ;
MinusEq      : '-=' ;
TimesEq      : '*=' ;
DivEq        : '/=' ;
NotEq        : '<>' ;
LtEq         : '<=' ;
GtEq         : '>=' ;
Eq           : '=' ;
Lt           : '<' ;
Gt           : '>' ;
Plus         : '+' ;
Minus        : '-' ;
Times        : '*' ;
Newline      : '\r'? '\n' -> channel(1) ;
BlockComment : '{' .*? '}' -> channel(2) ;
LineComment  : '//' ~[\r\n]* -> channel(2) ;
Div          : '/' ;
RealLiteral  : ([0-9]+ '.' [0-9]* | '.' [0-9]+) ('e' [+-]? [0-9]+)? ;
DecLiteral   : [0-9]+ ;
StringLiteral: '"' (~["\r\n] | '""')* '"' ;
Identifier   : [a-z_\u0080-\uFFFF] [a-z0-9_.\u0080-\uFFFF]* ;
// Spacing is the beautifier's: blanks between tokens are dropped and written anew.
WS           : [ \t\u3000]+ -> skip ;
