/*
 * Base node for calls to built-in functions. It validates a call's name, script type, argument
 * count and argument types against the global BIFNameParser table, and holds the argument list
 * plus an accumulated back-reference offset used when code is emitted. InitFunction drives
 * validation: CheckArgCount must run first, because it sets FunctionLiteral, Type and Arguments,
 * which the fixed or variable count checks then read. Subclasses call InitFunction from their
 * constructors and override NodeTranslate. NodeToBackRef pushes an offset into every argument and
 * sums it onto BackReference. Every validation failure is an ELException carrying this node's line
 * and position.
 */
using System;
using BrideVo.Common;
using BrideVo.Script;
using XQScriptParser.Object;
using XQScriptParser.Var;

namespace XQScriptParser.Node
{
  internal class SEBuiltinFunctionBase : SENode
  {
    public SENodeList Arguments { get; protected set; }


    public string FunctionLiteral { get; protected set; }

    public bool   bArgCountFixed { get; protected set; } // 인자개수 고정인지

    public ELParserImp Parser { get; protected set; }

    /// <summary>
    /// Filled in CheckArgCount from the table, looked up by the raw sFunction rather than the
    /// resolved FunctionLiteral, and carried over by the copy constructor.
    /// </summary>
    protected bool m_bneedCtx = false;

    protected ScriptDoc Script;


    /// <summary>
    /// Accumulated offset from NodeToBackRef. It stays null until the first call, then holds either
    /// a single SENumber with the running sum or an SEBinaryExpression chaining the added nodes
    /// with "+".
    /// </summary>
    public SENode BackReference { get; protected set; }


    /// <summary>
    /// CheckArgCount runs first because it resolves FunctionLiteral and fills Arguments. The fixed
    /// check is chosen when the table gives a count other than -1, and the variable check
    /// otherwise.
    /// </summary>
    public virtual void InitFunction( string sFunction , ScriptType scType , SENodeList args ,
                                      ScriptDoc  scriptDoc )
    {
      CheckArgCount( sFunction, scType, args );
      if ( BIFNameParser.Global.GetArgCount( FunctionLiteral ) != -1 )
      {
        CheckFixedArgCount();
      }
      else
      {
        CheckUnFixedArgCount();
      }

      // The call counts as input only when every argument is input. The first argument with
      // IsInput false clears the flag and stops the scan; a null args leaves it true.
      IsInput = true;

      if ( args != null )
      {
        foreach ( var arg in args )
          if ( arg.IsInput == false )
          {
            IsInput = arg.IsInput;
            break;
          }
      }
      // Assigned only after every check above has passed, so a thrown ELException leaves Script as
      // it was.
      Script = scriptDoc;
    }



    /// <summary>
    /// Resolves the name and return type, checks the script type, then enforces count rules. With a
    /// fixed count n &gt; 0 the call needs exactly n arguments. With -1, an empty call fails unless
    /// the minimum is 0. Example: a fixed count of 2 with three arguments passes the empty check
    /// and throws E1035 at the last comparison.
    /// </summary>
    protected virtual void CheckArgCount( string sFunction , ScriptType scType , SENodeList args)
    {
      FunctionLiteral = BIFNameParser.Global.ParseToString( sFunction );

      // 이름이 다른 경우, 사용자가 잘못 입력한 경우다.
      if ( FunctionLiteral == null )
      {
        throw new ELException( "E1013", LineNumber, LinePosition, new object[] { sFunction } );
      }

      // A null args becomes an empty SENodeList built on Parser, so later loops can use
      // Arguments.Count.
      Arguments = args != null ? (SENodeList) args.Clone() : new SENodeList( Parser );

      Type = BIFNameParser.Global.GetRetType( FunctionLiteral );

      m_bneedCtx = BIFNameParser.Global.GetIsNeedCtx( sFunction );

      if ( !BIFNameParser.Global.IsSupportScriptType( FunctionLiteral, scType ) )
      {
        throw new ELException( "E1030", LineNumber, LinePosition,
                               new object[] { FunctionLiteral, scType.ToCultureName() } );
      }

      var nFixedCount = BIFNameParser.Global.GetArgCount( FunctionLiteral );
      var nMinCount   = BIFNameParser.Global.GetArgCountBiggerThan( FunctionLiteral );


      // A fixed count of 0 skips this empty check, and an empty list then passes the last
      // comparison because 0 equals Count.
      if ( nFixedCount > 0 )
      {
        // 인자개수가 고정되어 있다면, 0개의 인자값인 경우, 에러
        if ( args == null || args.Count == 0 )
        {
          throw new ELException( "E1035", LineNumber, LinePosition, new object[] { FunctionLiteral, nFixedCount } );
        }
      }

      if ( nFixedCount == -1 )
      {
        // 인자개수가 고정되어 있지 않고 입력 인자값이 없는 경우 BIF의 기본 입력 인자 개수(nMinCount)보다 작으면 에러
        if ( args == null || args.Count == 0 )
        {
          // 최소인자개수만큼은 해줘야함.
          if ( nMinCount   != 0 )
          {
            throw new ELException( "E1036", LineNumber, LinePosition, new object[] { FunctionLiteral, nMinCount } );
          }
        }
      }

      // Also reached with a fixed count of 0, where any supplied argument fails. A null args skips
      // this comparison.
      if (args != null && nFixedCount != -1 && nFixedCount != args.Count  )
      {
        throw new ELException( "E1035", LineNumber, LinePosition, new object[] { FunctionLiteral, nFixedCount } );
      }
    } //end CheckArgCount



    /// <summary>
    /// Walks the nCount positions in written order, reading what the user wrote from originalArgs
    /// while Arguments is rewritten so each named argument lands in the slot its name maps to. Each
    /// slot is then type-checked at the mapped index nArgIndex, while messages report the written
    /// position i + 1. Example: in f(a, y := b) where y maps to index 1, position 1 is the named
    /// param and Arguments[1] becomes b.
    /// </summary>
    protected virtual void CheckFixedArgCount()
    {
      // 설정된 argument count에 만족 하지 않는경우 exception 발생( compil단계)
      var        nCount      = BIFNameParser.Global.GetArgCount( FunctionLiteral );
      
      bArgCountFixed  = true;

      var        HaveFoundNamedParam = false;
      // Reads go through this separate list because Arguments[nArgIndex] is overwritten below, and
      // a later Arguments[i] could hold a value moved there instead of what was written at i.
      var        originalArgs        = (SENodeList) Arguments.Clone();
      for ( var i = 0; i < nCount; i++ )
      {
        var nArgIndex = i;
        if( originalArgs[ i ] is SENamedParam ) // 명명된 인자가 처음 검출되면
        {
          // The named-parameter support check runs only for the first named argument met. Once one
          // is found, every later argument must also be named (E1061 below).
          if ( !HaveFoundNamedParam && !BIFNameParser.Global.IsSupportNamedParameter( FunctionLiteral ) )
          {
            throw new ELException( "E1060", LineNumber, LinePosition, new object[] { FunctionLiteral } );
          }

          var param = originalArgs[ i ] as SENamedParam;

          // A name the table does not know gives -1, which is reported with the written position
          // and the name.
          nArgIndex = BIFNameParser.Global.FindArgIndexByName( FunctionLiteral, param.Name );
          if ( nArgIndex != -1 ) // 인덱스가 범위에 있으면,
          {
            Arguments[ nArgIndex ] = param.Value; // 최종 인자 값에 명명된 인자를 넣어준다.
          }
          else
          {
            throw new ELException( "E1059", param.LineNumber, param.LinePosition,
                                   new object[] { FunctionLiteral, i + 1, param.Name } );
          }

          HaveFoundNamedParam = true;
        }
        else
        {
          if ( HaveFoundNamedParam ) // 명명된 인자는 처음의 인자가 나온 이후부터는 명명된 인자만 나오는지 체크한다.
          {
            throw new ELException( "E1061", LineNumber, LinePosition );
          }
        }

        var sArgType = BIFNameParser.Global.GetSupportArgType( FunctionLiteral, nArgIndex );

        var bDeclArray = false; // 인자값이 배열(단순변수명)이면 true
        if ( Arguments[ nArgIndex ] is SEVarRefNode )
        {
          var varRef = Arguments[ nArgIndex ] as SEVarRefNode;
          // An array variable used without indices stands for the whole array, which
          // IsArgTypeCorrect treats differently from one element.
          bDeclArray = varRef.GetVar.IsArray && varRef.GetListIndices == null;
        }

        if ( !BIFNameParser.Global.IsArgTypeCorrect( FunctionLiteral, nArgIndex, Arguments, bDeclArray ) )
        {
          throw new ELException( "E1037", LineNumber, LinePosition,
                                 new object[] { FunctionLiteral, i + 1, sArgType } );
        }

        // A non-null result is a key/value pair. Its Value becomes the error code and its Key the
        // detail in the message.
        var ret = BIFNameParser.Global.IsArgTypeRelationshipCorrect( FunctionLiteral, nArgIndex, Arguments );
        if ( ret != null )
        {
          throw new ELException( ret.Value.Value, LineNumber, LinePosition,
                                 new object[] { FunctionLiteral, i + 1, ret.Value.Key } );
        }

        // Applies only when the resolved name contains "Array" (case-sensitive) and the argument
        // is a variable. An array there must have exactly one dimension; non-array variables pass.
        if ( FunctionLiteral.IndexOf( "Array" ) > -1 &&
             Arguments[ nArgIndex ] is SEVarRefNode )
        {
          var var = ( Arguments[ nArgIndex ] as SEVarRefNode ).GetVar;
          if ( var.IsArray )
          {
            if ( 1 != var.ArrayDim ) // 1dim
            {
              throw new ELException( "E1037", LineNumber, LinePosition,
                                     new object[] { FunctionLiteral, i + 1, "1D array" } );
            }
          }
        }

      }
    }

    /// <summary>
    /// Only the first argument is type-checked against the table, and a named argument in first
    /// position is rejected. Unless the function is one of the listed names, every later argument
    /// must have the same Type as the first. The minimum-count check runs last. Example: one valid
    /// argument with a minimum of 2 passes the type checks and then throws E1038.
    /// </summary>
    protected virtual void CheckUnFixedArgCount()
    {
      var        nMinCount  = BIFNameParser.Global.GetArgCountBiggerThan( FunctionLiteral );

      if ( Arguments != null && Arguments.Count != 0 )
      {
        var        sArgType = BIFNameParser.Global.GetSupportArgType( FunctionLiteral, 0 );
        var        bDeclArray = false; // 인자값이 배열(단순변수명)이면 true

        if( Arguments[ 0 ] is SENamedParam ) // 명명된 인자 
        {
          throw new ELException( "E1060", LineNumber, LinePosition, new object[] { FunctionLiteral } );
        }

        if( Arguments[ 0 ] is SEVarRefNode )
        {
          var varRef = Arguments[ 0 ] as SEVarRefNode;
          bDeclArray = varRef.GetVar.IsArray && varRef.GetListIndices == null;
        }

        if ( !BIFNameParser.Global.IsArgTypeCorrect( FunctionLiteral, 0, Arguments, bDeclArray ) )
        {
          throw new ELException( "E1037", LineNumber, LinePosition,
                                 new object[] { FunctionLiteral, 1, sArgType } );
        }

        // The listed names, matched ignoring case, are exempt from the rule below that all
        // arguments share the first argument's Type.
        if ( !FunctionLiteral.Equals( "print", StringComparison.OrdinalIgnoreCase ) 
          && !FunctionLiteral.Equals( "text", StringComparison.OrdinalIgnoreCase ) 
          && !FunctionLiteral.Equals( "strcompare", StringComparison.OrdinalIgnoreCase )
          && !FunctionLiteral.Equals( "settotalbar", StringComparison.OrdinalIgnoreCase )
          && !FunctionLiteral.Equals( "setbackbar", StringComparison.OrdinalIgnoreCase )
          && !FunctionLiteral.Equals( "setbarback", StringComparison.OrdinalIgnoreCase )
          && !FunctionLiteral.Equals( "setfirstbardate", StringComparison.OrdinalIgnoreCase )
          && !FunctionLiteral.Equals( "instr", StringComparison.OrdinalIgnoreCase )
          && !FunctionLiteral.Equals( "strstartwith", StringComparison.OrdinalIgnoreCase )
          && !FunctionLiteral.Equals( "strendwith", StringComparison.OrdinalIgnoreCase )
          && !FunctionLiteral.Equals( "strtrim", StringComparison.OrdinalIgnoreCase )
         )
        {
          for( int i = 1; i < Arguments.Count; i++ )
          {
            // All argument should be same as first argument type
            if( Arguments[ i ].Type != Arguments[ 0 ].Type )
            {
              throw new ELException( "E1037", LineNumber, LinePosition,
                                     new object[] { FunctionLiteral, i + 1, Arguments[ 0 ].Type } );
            }
          }
        }
      }

      // 최소인자개수만큼은 해줘야함.
      if ( Arguments != null && Arguments.Count < nMinCount )
      {
        throw new ELException( "E1038", LineNumber, LinePosition );
      }
    }

    /// <summary>
    /// Returns the index of the first argument that is an array variable used without indices, or
    /// -1 when there is none.
    /// </summary>
    protected int IsArrayWithNoIndice()
    {
      for( int i = 0; i < Arguments.Count; i++ )
      {
        if( Arguments[ i ] is SEVarRefNode )
        {
          SEVarRefNode varRef = Arguments[ i ] as SEVarRefNode;

          bool bDeclArray = varRef.GetVar.IsArray && varRef.GetListIndices == null;
          if( bDeclArray == true )
          {
            return i;
          }
        }
      }

      return -1;
    }

    /// <summary>
    /// Returns the index of the first SEFile argument, or -1 when there is none.
    /// </summary>
    protected int CheckArgTypeIsFile()
    {
      for( int i = 0; i < Arguments.Count; i++ )
      {
        if( Arguments[ i ] is SEFile )
        {
          return i;
        }
      }

      return -1;
    }

    /// <summary>
    /// Builds a comma-joined list of translated arguments and keeps the trailing comma.
    /// Integer-typed non-array variables, numbers, unary and binary expressions get at most one
    /// "(double)" prefix. Since args starts as null, an empty list returns null. Example: the
    /// number 5 and a string s give "(double)5,s," with each part rendered by the translator.
    /// </summary>
    protected virtual string GetArgList( IELTranslator translator, bool bBreak, int nTab )
    {
      string args = null;
      for (var i = 0; i < Arguments.Count; i++)
      {
        if (Arguments[i].Type == ELType.Integer)
        {
          if (Arguments[i] is SEVarRefNode &&
              !((SEVarRefNode)Arguments[i]).GetVar.IsArray)
            args += "(double)";

          if (Arguments[i].Type == ELType.Integer)
          {
            if (Arguments[i] is SENumber
              || Arguments[i] is SEUnaryExpression
              || Arguments[i] is SEBinaryExpression)
              args += "(double)";
          }
        }
        args += Arguments[i].NodeTranslate( translator, bBreak, nTab ) + ",";
      }

      return args;
    }

    protected SEBuiltinFunctionBase( ELParserImp parser, SENodeList args = null ) : base( parser )
    {
      // May be null here. InitFunction later sets it to a list built from the call's arguments.
      Arguments = args;

      Parser = parser;
    }

    /// <summary>Name of the runtime class the built-in functions are emitted on.</summary>
    protected const string STRING_BUILTIN_FUNC_NAME = "BIF";

    /// <summary>A built-in function named sFunction at the rule info stands for.</summary>
    protected SEBuiltinFunctionBase( Antlr.ELNodeInfo info, string sFunction, SENodeList args ) : this( (ELParserImp)info, args )
    {
      // Set after the chained constructor so that InitFunction(ScriptType) can later resolve this
      // name against the table.
      FunctionLiteral = sFunction;
    }

    /// <summary>Checks the arguments against the function table for the running script.</summary>
    public void InitFunction( ScriptType scType )
    {
      // Reuses the stored name and arguments, so FunctionLiteral must already be set, as the
      // constructor above does. The script comes from Parser.CurrentScript.
      InitFunction( FunctionLiteral, scType, Arguments, Parser.CurrentScript );
    }

    protected SEBuiltinFunctionBase( SEBuiltinFunctionBase node ) : base( node )
    {
      // The argument list is cloned, while BackReference, Parser and Script keep referring to the
      // same objects as the source node.
      Arguments       = node.Arguments != null ? (SENodeList) node.Arguments.Clone() : null;
      m_bneedCtx      = node.m_bneedCtx;
      BackReference   = node.BackReference;
      Parser          = node.Parser;
      FunctionLiteral = node.FunctionLiteral;
      bArgCountFixed  = node.bArgCountFixed;
      Script    = node.Script;
    }

    /// <summary>
    /// Rebuilds the source text as name(arg,arg). TrimEnd removes the trailing comma, and a null or
    /// empty argument list gives name().
    /// </summary>
    public override string GetELCode()
    {
      var strCode = string.Empty;
      if ( Arguments != null && Arguments.Count != 0 )
      {
        for ( var i = 0; i < Arguments.Count; i++ )
        {
          // BIF doesn't have named params
          strCode += Arguments[ i ].GetELCode() + ",";
        }
      }

      return FunctionLiteral + "(" + strCode.TrimEnd( ',' ) + ")";
    }

    public override SENode Clone( )
    {
      return new SEBuiltinFunctionBase( this );
    }

    /// <summary>
    /// Example: SENumber offsets 1 then 2 leave BackReference as SENumber 3. A following non-number
    /// offset n then gives the expression 3 + n.
    /// </summary>
    public override SENode NodeToBackRef( ELParserImp Parser, SENode nodeBB )
    {
      for( int i = 0; i < Arguments.Count; i++ )
      {
        Arguments[ i ] = Arguments[ i ].NodeToBackRef( Parser, nodeBB );
      }

      // 자기자신 node 에 바로 방해시세를 붙이는 과정에서 방해시세 값을 전달받아 누적시킨다.
      // “f(SMA(Close,5))” 식에서 최종적으로 “SMA()”가 “this” 가 되고 그대로 실행식에 반영된다.
      // 즉, 배열끼리도 곱하기 되므로 “f(배열)”의 방식으로 사용할 수 없으며
      // “f” 내부에서 처리해서 내보낸다.
      // BIF SMA()의 BackReference 값에 리턴된 값(방해시세 +1)을 집어넣는다.
      if ( BackReference == null )
      {
        // 첫 방해시세 값 저장
        BackReference = nodeBB;
      }
      else
      {
        if ( BackReference is SENumber && nodeBB is SENumber )
        {
          var sNum1 = BackReference as SENumber;

          var sNum2 = nodeBB as SENumber;

          BackReference = new SENumber( Parser, ( ( sNum1.Value + sNum2.Value ) ).ToString() );
        }
        else
        {
          BackReference = new SEBinaryExpression( Parser,
                                                  BackReference,
                                                  "+",
                                                  nodeBB );
        }
      }

      return this;
    }

    /// <summary>
    /// True for a string that is empty or only whitespace once trimmed.
    /// </summary>
    public bool IsOnlyWhiteSpace(string s)
    {
      return s.Trim().Length < 1;
    }

  } // class
}
