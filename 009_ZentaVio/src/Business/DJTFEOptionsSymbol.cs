/*
 * Converts option orders between a compact text symbol and numeric leg fields: root, expiry as a
 * yyyyMM integer, strike scaled by STRIKEPREC, call/put and buy/sell. It handles one or two legs.
 * DJSetOption is the single entry point and dispatches on kind. Kind 1 parses a symbol text, kind
 * 2 builds one leg from fields, and kind 3 builds two legs and classifies their combination
 * through DJParseAgsy. Parsing uses DJParseExpire and DJParseStrike, and composing uses
 * DJComposeExpire and DJComposeStrike, which invert them. An expiry letter carries both the month
 * and the call/put side: A–L are calls and M–X are puts. The two lookup tables at the bottom are
 * built from the strings declared just above them.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace ZentaVio.Business
{
	/// <summary>
	/// Holds no per-instance state; every member is static, and the shared state is the regex, the
	/// constants and the two lookup tables at the end of the class.
	/// </summary>
	public class DJTFEOptionsSymbol
	{


		/// <summary>
		/// Has no second-leg symbol, so it passes an empty one; the call resolves to the all-int
		/// overload below, which then uses prec for both legs.
		/// </summary>
		public static DJTFEOptions DJSetOption(int kind,string symb,int exdt,int stpr,int capu,int losh,int seed,int sesp,int secp,int sels,int prec)
		{
			return DJSetOption(kind,symb,exdt,stpr,capu,losh,string.Empty,seed,sesp,secp,sels,prec);
		}
		/// <summary>
		/// Same as above but keeps a separate precision for the second leg, passing it straight to
		/// the full int overload.
		/// </summary>
		public static DJTFEOptions DJSetOption(int kind,string symb,int exdt,int stpr,int capu,int losh,int seed,int sesp,int secp,int sels,int prec,int prec2)
		{
			return DJSetOption(kind,symb,exdt,stpr,capu,losh,string.Empty,seed,sesp,secp,sels,prec,prec2);
		}
		/// <summary>
		/// Float-strike form with one precision; it forwards prec twice so the float overload below
		/// does the scaling.
		/// </summary>
		public static DJTFEOptions DJSetOption(int kind,string symb,int exdt,float stpr,int capu,int losh,string sesy,int seed,float sesp,int secp,int sels,int prec)
		{
			return DJSetOption(kind,symb,exdt,stpr,capu,losh,sesy,seed,sesp,secp,sels,prec,prec);
		}
		public static DJTFEOptions DJSetOption(int kind,string symb,int exdt,float stpr,int capu,int losh,string sesy,int seed,float sesp,int secp,int sels,int prec,int prec2)
		{
			// Scales a decimal strike to integer hundredths, rounding halves away from zero, then
			// round-trips it through a string into an int; for example 12.5 becomes 1250 and 0.125
			// becomes 13.
			int stpr2 = FenroDex.GetDataValueInt( ((int)Math.Round( (stpr*STRIKEPREC),0,MidpointRounding.AwayFromZero )).ToString(),"0" );
			int sesp2 = FenroDex.GetDataValueInt( ((int)Math.Round( (sesp*STRIKEPREC),0,MidpointRounding.AwayFromZero )).ToString(),"0" );
			return DJSetOption(kind,symb,exdt,stpr2,capu,losh,sesy,seed,sesp2,secp,sels,prec,prec2);
		}
		public static DJTFEOptions DJSetOption(int kind,string symb,int exdt,int stpr,int capu,int losh,string sesy,int seed,int sesp,int secp,int sels,int prec)
		{
			return DJSetOption(kind,symb,exdt,stpr,capu,losh,sesy,seed,sesp,secp,sels,prec,prec);
		}
		/// <summary>
		/// Full int form that all other overloads end in; it returns a new DJTFEOptions filled
		/// according to kind, and leaves the object as constructed for any kind other than 1, 2 or
		/// 3.
		/// </summary>
		public static DJTFEOptions DJSetOption(int kind,string symb,int exdt,int stpr,int capu,int losh,string sesy,int seed,int sesp,int secp,int sels,int prec,int prec2)
		{
			DJTFEOptions opt = new DJTFEOptions() ;
			
			// Precisions must be set before the switch because every helper reads data.Prec and
			// data.Prec2 when parsing or composing strikes.
			opt.Prec = prec;
			opt.Prec2 = prec2;
			
			switch(kind)
			{
				case 1:
					// Kind 1 parses a text symbol: symbols recognised by IsCust use the
					// fixed-position layout, and all others go through the regex.
					if ( IsCust(symb) )
					{
						DJSetOption1Cust(opt,symb,losh);
					}
					else
					{
						DJSetOption1(opt,symb,losh);
					}
					break;
				case 2:
					// Kind 2 builds a single leg from fields; IsCustByTradeSymbol asks the
					// DJFutureToolService singleton when the fifth character is X.
					if ( IsCustByTradeSymbol(symb) )
					{
						DJSetOption2Cust(opt,symb,exdt,stpr,capu,losh);
					}
					else
					{
						DJSetOption2(opt,symb,exdt,stpr,capu,losh);
					}
					break;
				case 3:
					// A kind-3 request with neither a second symbol nor a second expiry is rerun
					// as kind 2 with all second-leg fields zero, and the result replaces opt.
					if ( (sesy == null || sesy.Length == 0) && seed == 0 )
					{
						opt=DJSetOption(2,symb,exdt,stpr,capu,losh,string.Empty,0,0,0,0,prec,prec2);
					}
					else
					{
						DJSetOption3(opt,symb,exdt,stpr,capu,losh,sesy,seed,sesp,secp,sels);
					}
					break;
			}
			// Derives display values after the switch so the kind-3 fallback object gets them too;
			// for example Stpr 1250 gives StprValue 12.5.
			opt.StprValue = (float)opt.Stpr/(float)STRIKEPREC;
			opt.SespValue = (float)opt.Sesp/(float)STRIKEPREC;
			return opt;
		}
	
		/// <summary>
		/// Fills data from a regex parse of symb; it sets Kind to one of the combination codes, or
		/// to DJOPTIONS_ERROR when the text, an expiry letter or the side does not fit. Agsy always
		/// keeps the input text.
		/// </summary>
		private static void DJSetOption1(DJTFEOptions data,string symb,int losh)
		{
			data.Agsy = symb;
			data.Agls = losh;

			// The separator in group 5 picks the combination: none means one leg, "/" a spread,
			// ":" a straddle or strangle, "-" a conversion or reversal; group 7, a second strike,
			// splits each pair.
			Match m = m_regex.Match(symb);
			if ( m.Success && m.Groups.Count >= 10)
			{
				// naked option
				if (!m.Groups[5].Success )
				{
					// Uses .Value rather than Captures[0] because groups 3 and 4 are optional; an
					// unmatched group gives an empty month, DJParseExpire returns null and the
					// result is an error.
					Hashtable exinfo = DJParseExpire(m.Groups[3].Value, m.Groups[4].Value);
					if ( exinfo == null )
					{
						data.Kind = DJTFEOptionsSymbol.DJOPTIONS_ERROR;
					}
					else
					{
						data.Kind = DJTFEOptionsSymbol.DJOPTIONS_NAKED;

						data.Symb = m.Groups[1].Captures[0].Value;
						data.Exdt = Convert.ToInt32( FenroDex.GetDataValue(exinfo,"exdt","0",0) );
						data.Stpr = DJParseStrike( m.Groups[2].Captures[0].Value, data.Prec );
						data.Capu = Convert.ToInt32( FenroDex.GetDataValue(exinfo,"capu","0",0) );
						data.Losh = losh;
					}
				}
				else
				{
					if ( m.Groups[5].Captures[0].Value == "/" && m.Groups[7].Success )
					{
						// A vertical spread carries one expiry, written after the second strike in
						// groups 8 and 9, and that expiry is used for both legs.
						Hashtable exinfo = DJParseExpire(m.Groups[8].Captures[0].Value, m.Groups[9].Captures[0].Value);
						if ( exinfo == null )
						{
							data.Kind = DJTFEOptionsSymbol.DJOPTIONS_ERROR;
						}
						else
						{
							data.Kind = DJTFEOptionsSymbol.DJOPTIONS_VSPREAD;

							data.Symb = m.Groups[1].Captures[0].Value;
							data.Exdt = Convert.ToInt32( FenroDex.GetDataValue(exinfo,"exdt","0",0) );
							data.Stpr = DJParseStrike( m.Groups[2].Captures[0].Value, data.Prec );
							data.Capu = Convert.ToInt32( FenroDex.GetDataValue(exinfo,"capu","0",0) );

							// When the text names no second root, the second leg reuses the first
							// leg's root.
							data.Sesy = m.Groups[6].Success ? m.Groups[6].Captures[0].Value : data.Symb;
							data.Seed = Convert.ToInt32( FenroDex.GetDataValue(exinfo,"exdt","0",0) );
							data.Sesp = DJParseStrike( m.Groups[7].Captures[0].Value, data.Prec2 );
							data.Secp = Convert.ToInt32( FenroDex.GetDataValue(exinfo,"capu","0",0) );

							// In a spread the order side is given to the second leg and the first
							// leg takes the opposite side: buy becomes first-sell/second-buy. Any
							// other side value makes it an error.
							if ( losh == DJOPTIONS_BUY ) 
							{
								data.Losh = DJOPTIONS_SELL;
								data.Sels = DJOPTIONS_BUY;
							}
							else if ( losh == DJOPTIONS_SELL ) 
							{
								data.Losh = DJOPTIONS_BUY;
								data.Sels = DJOPTIONS_SELL;
							}
							else
							{
								data.Kind = DJTFEOptionsSymbol.DJOPTIONS_ERROR;
							}
						}
					}
					else if ( m.Groups[5].Captures[0].Value == "/" && !m.Groups[7].Success )
					{
						// A horizontal spread has one strike and two expiries, so the second leg
						// takes its strike from group 2 again, scaled with Prec2.
						Hashtable exinfo = DJParseExpire(m.Groups[3].Captures[0].Value, m.Groups[4].Captures[0].Value);
						Hashtable exinfo2 = DJParseExpire(m.Groups[8].Captures[0].Value, m.Groups[9].Captures[0].Value);
						if ( exinfo == null || exinfo2 == null)
						{
							data.Kind = DJTFEOptionsSymbol.DJOPTIONS_ERROR;
						}
						else
						{
							data.Kind = DJTFEOptionsSymbol.DJOPTIONS_HSPREAD;

							data.Symb = m.Groups[1].Captures[0].Value;
							data.Exdt = Convert.ToInt32( FenroDex.GetDataValue(exinfo,"exdt","0",0) );
							data.Stpr = DJParseStrike( m.Groups[2].Captures[0].Value, data.Prec );
							data.Capu = Convert.ToInt32( FenroDex.GetDataValue(exinfo,"capu","0",0) );

							data.Sesy = m.Groups[6].Success ? m.Groups[6].Captures[0].Value : data.Symb;
							data.Seed = Convert.ToInt32( FenroDex.GetDataValue(exinfo2,"exdt","0",0) );
							data.Sesp = DJParseStrike( m.Groups[2].Captures[0].Value, data.Prec2 );
							data.Secp = Convert.ToInt32( FenroDex.GetDataValue(exinfo2,"capu","0",0) );
						}
						// This side mapping is outside the else, so it runs even when an expiry
						// failed; Kind is already error in that case and stays error.
						if ( losh == DJOPTIONS_BUY ) 
						{
							data.Losh = DJOPTIONS_SELL;
							data.Sels = DJOPTIONS_BUY;
						}
						else if ( losh == DJOPTIONS_SELL ) 
						{
							data.Losh = DJOPTIONS_BUY;
							data.Sels = DJOPTIONS_SELL;
						}
						else
						{
							data.Kind = DJTFEOptionsSymbol.DJOPTIONS_ERROR;
						}
					}
					else if ( m.Groups[5].Captures[0].Value == ":" && !m.Groups[7].Success )
					{
						// A straddle shares one strike; each leg's call/put comes from its own
						// expiry letter through DJParseExpire.
						Hashtable exinfo = DJParseExpire(m.Groups[3].Captures[0].Value, m.Groups[4].Captures[0].Value);
						Hashtable exinfo2 = DJParseExpire(m.Groups[8].Captures[0].Value, m.Groups[9].Captures[0].Value);
						if ( exinfo == null || exinfo2 == null)
						{
							data.Kind = DJTFEOptionsSymbol.DJOPTIONS_ERROR;
						}
						else
						{
							data.Kind = DJTFEOptionsSymbol.DJOPTIONS_STRADDLE;

							data.Symb = m.Groups[1].Captures[0].Value;
							data.Exdt = Convert.ToInt32( FenroDex.GetDataValue(exinfo,"exdt","0",0) );
							data.Stpr = DJParseStrike( m.Groups[2].Captures[0].Value, data.Prec );
							data.Capu = Convert.ToInt32( FenroDex.GetDataValue(exinfo,"capu","0",0) );

							data.Sesy = m.Groups[6].Success ? m.Groups[6].Captures[0].Value : data.Symb;
							data.Seed = Convert.ToInt32( FenroDex.GetDataValue(exinfo2,"exdt","0",0) );
							data.Sesp = DJParseStrike( m.Groups[2].Captures[0].Value, data.Prec2 );
							data.Secp = Convert.ToInt32( FenroDex.GetDataValue(exinfo2,"capu","0",0) );
							
						}
						// For straddles and strangles both legs take the order's side, unlike the
						// spreads above.
						if ( losh == DJOPTIONS_BUY )
						{
							data.Losh = DJOPTIONS_BUY;
							data.Sels = DJOPTIONS_BUY;
						}
						else if ( losh == DJOPTIONS_SELL )
						{
							data.Losh = DJOPTIONS_SELL;
							data.Sels = DJOPTIONS_SELL;
						}
						else
						{
							data.Kind = DJTFEOptionsSymbol.DJOPTIONS_ERROR;
						}
					}
					else if ( m.Groups[5].Captures[0].Value == ":" && m.Groups[7].Success )
					{
						// A strangle has a second strike in group 7, scaled with Prec2.
						Hashtable exinfo = DJParseExpire(m.Groups[3].Captures[0].Value, m.Groups[4].Captures[0].Value);
						Hashtable exinfo2 = DJParseExpire(m.Groups[8].Captures[0].Value, m.Groups[9].Captures[0].Value);
						if ( exinfo == null || exinfo2 == null )
						{
							data.Kind = DJTFEOptionsSymbol.DJOPTIONS_ERROR;
						}
						else
						{
							data.Kind = DJTFEOptionsSymbol.DJOPTIONS_STRANGLE;

							data.Symb = m.Groups[1].Captures[0].Value;
							data.Exdt = Convert.ToInt32( FenroDex.GetDataValue(exinfo,"exdt","0",0) );
							data.Stpr = DJParseStrike( m.Groups[2].Captures[0].Value, data.Prec );
							data.Capu = Convert.ToInt32( FenroDex.GetDataValue(exinfo,"capu","0",0) );

							data.Sesy = m.Groups[6].Success ? m.Groups[6].Captures[0].Value : data.Symb;
							data.Seed = Convert.ToInt32( FenroDex.GetDataValue(exinfo2,"exdt","0",0) );
							data.Sesp = DJParseStrike( m.Groups[7].Captures[0].Value, data.Prec2 );
							data.Secp = Convert.ToInt32( FenroDex.GetDataValue(exinfo2,"capu","0",0) );
						}
						if ( losh == DJOPTIONS_BUY )
						{
							data.Losh = DJOPTIONS_BUY;
							data.Sels = DJOPTIONS_BUY;
						}
						else if ( losh == DJOPTIONS_SELL )
						{
							data.Losh = DJOPTIONS_SELL;
							data.Sels = DJOPTIONS_SELL;
						}
						else
						{
							data.Kind = DJTFEOptionsSymbol.DJOPTIONS_ERROR;
						}
					}
					else if ( m.Groups[5].Captures[0].Value == "-" && losh == DJOPTIONS_BUY )
					{
						// A "-" order to buy is a conversion: Agls is forced to buy, the first leg
						// sells and the second buys, with one strike for both legs.
						Hashtable exinfo = DJParseExpire(m.Groups[3].Captures[0].Value, m.Groups[4].Captures[0].Value);
						Hashtable exinfo2 = DJParseExpire(m.Groups[8].Captures[0].Value, m.Groups[9].Captures[0].Value);
						if ( exinfo == null || exinfo2 == null )
						{
							data.Kind = DJTFEOptionsSymbol.DJOPTIONS_ERROR;
						}
						else
						{
							data.Agls = DJOPTIONS_BUY;
							data.Kind = DJTFEOptionsSymbol.DJOPTIONS_CONVERSION;

							data.Symb = m.Groups[1].Captures[0].Value;
							data.Exdt = Convert.ToInt32( FenroDex.GetDataValue(exinfo,"exdt","0",0) );
							data.Stpr = DJParseStrike( m.Groups[2].Captures[0].Value, data.Prec );
							data.Capu = Convert.ToInt32( FenroDex.GetDataValue(exinfo,"capu","0",0) );
							data.Losh = DJOPTIONS_SELL;

							data.Sesy = m.Groups[6].Success ? m.Groups[6].Captures[0].Value : data.Symb;
							data.Seed = Convert.ToInt32( FenroDex.GetDataValue(exinfo2,"exdt","0",0) );
							data.Sesp = DJParseStrike( m.Groups[2].Captures[0].Value, data.Prec2 );
							data.Secp = Convert.ToInt32( FenroDex.GetDataValue(exinfo2,"capu","0",0) );
							data.Sels = DJOPTIONS_BUY;
						}
					}
					else if ( m.Groups[5].Captures[0].Value == "-" && losh == DJOPTIONS_SELL )
					{
						// A "-" order to sell is a reversal, the mirror of the conversion: the
						// first leg buys and the second sells.
						Hashtable exinfo = DJParseExpire(m.Groups[3].Captures[0].Value, m.Groups[4].Captures[0].Value);
						Hashtable exinfo2 = DJParseExpire(m.Groups[8].Captures[0].Value, m.Groups[9].Captures[0].Value);
						if ( exinfo == null || exinfo2 == null )
						{
							data.Kind = DJTFEOptionsSymbol.DJOPTIONS_ERROR;
						}
						else
						{
							data.Agls = DJOPTIONS_SELL;
							data.Kind = DJTFEOptionsSymbol.DJOPTIONS_REVERSAL;

							data.Symb = m.Groups[1].Captures[0].Value;
							data.Exdt = Convert.ToInt32( FenroDex.GetDataValue(exinfo,"exdt","0",0) );
							data.Stpr = DJParseStrike( m.Groups[2].Captures[0].Value, data.Prec );
							data.Capu = Convert.ToInt32( FenroDex.GetDataValue(exinfo,"capu","0",0) );
							data.Losh = DJOPTIONS_BUY;

							data.Sesy = m.Groups[6].Success ? m.Groups[6].Captures[0].Value : data.Symb;
							data.Seed = Convert.ToInt32( FenroDex.GetDataValue(exinfo2,"exdt","0",0) );
							data.Sesp = DJParseStrike( m.Groups[2].Captures[0].Value, data.Prec2 );
							data.Secp = Convert.ToInt32( FenroDex.GetDataValue(exinfo2,"capu","0",0) );
							data.Sels = DJOPTIONS_SELL;

						}
					}
					else
					{
						// Reached by any other separator, including the comma the regex class also
						// accepts, or by "-" with a side that is neither buy nor sell.
						data.Kind = DJTFEOptionsSymbol.DJOPTIONS_ERROR;
					}
				}
			}
			else
			{
				data.Kind = DJTFEOptionsSymbol.DJOPTIONS_ERROR;
			}

			#region Calc Prev and Current Sybmol
			// Rebuilds each leg as a canonical one-leg symbol through DJGetSymbol, so Symbol1 can
			// differ in layout from the input text; error results get neither symbol.
			if ( data.Kind == DJOPTIONS_NAKED )
			{
				data.Symbol1 = DJTFEOptionsSymbol.DJGetSymbol( data.Symb, data.Exdt, data.Stpr, data.Capu, data.Prec);
			}
			else if ( data.Kind == DJOPTIONS_ERROR )
			{
			}
			else
			{
				data.Symbol1 = DJTFEOptionsSymbol.DJGetSymbol( data.Symb, data.Exdt, data.Stpr, data.Capu, data.Prec);
				data.Symbol2 = DJTFEOptionsSymbol.DJGetSymbol( data.Sesy, data.Seed, data.Sesp, data.Secp, data.Prec2);
			}
			#endregion Calc Prev and Cuurent Symbol

		}
		/// <summary>
		/// Parses the fixed-position custom layout: root in characters 0–4, six-digit expiry in
		/// 5–10, C or P at 11, and an optional seven-digit strike in 12–18.
		/// </summary>
		private static void DJSetOption1Cust(DJTFEOptions data,string symb,int losh)
		{
			// The || chain is ordered so that each Substring runs only after the length test
			// before it has passed; characters 3 and 11 must be "O" and C/P.
			if ((symb.Length <= 3)
				|| (symb.Substring(3, 1) != "O")
				|| (symb.Length <= 11)
				|| ((symb.Substring(11, 1) != "C")
				&& (symb.Substring(11, 1) != "P")))
			{
				data.Kind = DJTFEOptionsSymbol.DJOPTIONS_ERROR;
				return;
			}
			data.Agsy = symb;
			data.Agls = losh;

			data.Kind = DJTFEOptionsSymbol.DJOPTIONS_NAKED;
			data.Symb = symb.Substring(0, 5);
			data.Exdt = FenroDex.GetDataValueInt(symb.Substring(5, 6), "0");
			// For "ABCOX123456C0001500" the strike field 0001500 gives 1500 × 100 = 150000; a
			// symbol shorter than 19 characters gets strike 0.
			data.Stpr = (symb.Length >= 19) ? FenroDex.GetDataValueInt(symb.Substring(12, 7), "0") * STRIKEPREC : 0;
			data.Capu = (symb.Substring(11, 1) == "C") ? DJTFEOptionsSymbol.DJOPTIONS_CALL : DJTFEOptionsSymbol.DJOPTIONS_PUT;
			data.Losh = losh;

			// Custom symbols keep the input text as Symbol1 instead of a recomposed one, and set
			// no second leg.
			data.Symbol1 = symb;
		}
		/// <summary>
		/// Builds a one-leg order from fields and then asks DJParseAgsy for the composed symbol
		/// text, side and kind.
		/// </summary>
		private static void DJSetOption2(DJTFEOptions data,string symb,int exdt,int stpr,int capu,int losh)
		{
			data.Kind = DJTFEOptionsSymbol.DJOPTIONS_NAKED;
			data.Agsy = null;
			data.Agls = losh;
			data.Symb = symb;
			data.Exdt = exdt;
			data.Stpr = stpr;
			data.Capu = capu;
			data.Losh = losh;

			data.Symbol1 = DJGetSymbol( symb, exdt, stpr, capu, data.Prec);

			// DJParseAgsy sees Kind set to naked above, so it takes its one-leg path; the returned
			// kind then overwrites the preset.
			Hashtable ret = DJParseAgsy(data);
			data.Agsy = FenroDex.GetDataValue(ret,"agsy",null,0);
			data.Agls = Convert.ToInt32(FenroDex.GetDataValue(ret,"agls","0",0));
			data.Kind = Convert.ToInt32(FenroDex.GetDataValue(ret,"kind","0",0));
		}
		/// <summary>
		/// Custom one-leg build: it only checks that the fourth character is "O" and does not
		/// recompose through DJParseAgsy.
		/// </summary>
		private static void DJSetOption2Cust(DJTFEOptions data, string symb, int exdt, int stpr, int capu, int losh)
		{
			if ((symb.Length <= 3) || (symb.Substring(3, 1) != "O"))
			{
				data.Kind = DJTFEOptionsSymbol.DJOPTIONS_ERROR;
				return;
			}
			data.Kind = DJTFEOptionsSymbol.DJOPTIONS_NAKED;
			// Joins the raw fields with no scaling or padding; for example "ABCOX", 123456, put
			// and 150000 give "ABCOX123456P150000". Any capu other than 1 is written as P.
			data.Agsy = string.Format("{0}{1}{2}{3}", new object[] { symb, exdt, (capu == 1) ? "C" : "P", stpr.ToString() });
			data.Agls = losh;
			data.Symb = symb;
			data.Exdt = exdt;
			data.Stpr = stpr;
			data.Capu = capu;
			data.Losh = losh;

			data.Symbol1 = string.Format("{0}{1}{2}{3}", new object[] { symb, exdt, (capu == 1) ? "C" : "P", stpr.ToString() });
		}
		/// <summary>
		/// Builds a two-leg order from fields, and DJParseAgsy decides which combination, if any,
		/// the legs form.
		/// </summary>
		private static void DJSetOption3(DJTFEOptions data,string symb,int exdt,int stpr,int capu,int losh,string sesy,int seed,int sesp,int secp,int sels)
		{
			// Kind is preset to error, not naked, so that DJParseAgsy takes its two-leg path
			// instead of composing a one-leg symbol.
			data.Kind = DJTFEOptionsSymbol.DJOPTIONS_ERROR;
			data.Agsy = null;
			data.Agls = 0;
			data.Symb = symb;
			data.Exdt = exdt;
			data.Stpr = stpr;
			data.Capu = capu;
			data.Losh = losh;
			data.Sesy = sesy;
			data.Seed = seed;
			data.Sesp = sesp;
			data.Secp = secp;
			data.Sels = sels;

			// Both leg symbols must be set before DJParseAgsy, because its equal-strike,
			// equal-expiry branch reads Symbol1.
			data.Symbol1 = DJGetSymbol( symb, exdt, stpr, capu, data.Prec);
			data.Symbol2 = DJGetSymbol( sesy, seed, sesp, secp, data.Prec2);

			Hashtable ret = DJParseAgsy(data);
			data.Agsy = FenroDex.GetDataValue(ret,"agsy",null,0);
			data.Agls = Convert.ToInt32(FenroDex.GetDataValue(ret,"agls","0",0));
			data.Kind = Convert.ToInt32(FenroDex.GetDataValue(ret,"kind","0",0));
		}
		/// <summary>
		/// Returns the canonical one-leg symbol for the given fields by running DJParseAgsy on a
		/// temporary naked option; only the agsy entry is used, so the side is irrelevant.
		/// </summary>
		private static string DJGetSymbol(string symb,int exdt,int stpr,int capu,int prec)
		{
			DJTFEOptions opt = new DJTFEOptions() ;

			opt.Kind = DJTFEOptionsSymbol.DJOPTIONS_NAKED;
			opt.Symb = symb;
			opt.Exdt = exdt;
			opt.Stpr = stpr;
			opt.Capu = capu;
			opt.Prec = prec;

			Hashtable ret2 = DJParseAgsy(opt);

			return FenroDex.GetDataValue(ret2,"agsy",string.Empty,0);
		}

		private static void DJParseSymbol()
		{}
		/// <summary>
		/// Turns an expiry letter and a one-digit year into a hashtable holding capu and exdt
		/// (yyyyMM) as strings, or returns null when the letter falls outside A–X.
		/// </summary>
		private static Hashtable DJParseExpire(string month,string year)
		{
			
			Hashtable ret = null;
			int capu=0;
			int exdt=0;
			int year2 = FenroDex.GetDataValueInt(year,"0");
			DateTime now = DateTime.Now;
			// Takes the current year's decade (its first three digits × 10) and adds the year
			// digit.
			int year3 = (FenroDex.GetDataValueInt(now.Year.ToString().Substring(0,3),"0"))*10;
			int noOfYear = FenroDex.GetDataValueInt(now.Year.ToString().Substring(3,1),"0");
			year3 = year3 + year2;
			// A digit below the current year's last digit rolls into the next decade; when the
			// year ends in 4, digit 7 stays in this decade and digit 3 moves to the next.
			if ( year2 < noOfYear) year3=year3+10;

			// The range bounds come from the same letter table as the month, so the comparisons
			// below work on letter positions 1–26.
			int ch_A = Convert.ToInt32( FenroDex.GetDataValue(m_charMap,"A","0",0) );
			int ch_L = Convert.ToInt32( FenroDex.GetDataValue(m_charMap,"L","0",0) );
			int ch_M = Convert.ToInt32( FenroDex.GetDataValue(m_charMap,"M","0",0) );
			int ch_X = Convert.ToInt32( FenroDex.GetDataValue(m_charMap,"X","0",0) );

			int ch_Month = Convert.ToInt32( FenroDex.GetDataValue(m_charMap,month,"0",0) );
			// Letters A–L are call months 1–12, zero-padded; for example C, at position 3, gives
			// "03" and a call.
			if ( ch_Month >= ch_A && ch_Month <= ch_L ) 
			{
				month = (ch_Month - ch_A + 1).ToString();
				month=(month.Length==1?"0":"")+month;
				capu=DJOPTIONS_CALL;
			}
			else if ( ch_Month >= ch_M && ch_Month <= ch_X ) 
			{
				// Letters M–X are put months 1–12; for example O, at position 15, gives 15 − 13 +
				// 1 = 3, that is "03", and a put.
				month = (ch_Month - ch_M + 1).ToString();
				month=(month.Length==1?"0":"")+month;
				capu=DJOPTIONS_PUT;
			}

			// capu stays 0 for Y, Z or a letter missing from the table, and the method then
			// returns null, which callers treat as an error.
			if (capu!=0)
			{
				ret = new Hashtable();
				// Appends the two-digit month to the four-digit year, giving an int such as a year
				// followed by 03.
				exdt = FenroDex.GetDataValueInt(year3.ToString()+month,"0");
				ret["capu"]=capu.ToString();
				ret["exdt"]=exdt.ToString();
			}
			return ret;
			
		}
		/// <summary>
		/// Inverse of DJParseExpire: takes the year's last digit (index 3) and the month (indexes
		/// 4–5) from a yyyyMM string, and looks up month plus capu for the letter.
		/// </summary>
		public static string DJComposeExpire(string exdt,string capu)
		{
			string year = FenroDex.GetSubstring(exdt,3,1);
			string month = FenroDex.GetSubstring(exdt,4,2);
			// A key such as "03" + "2" gives "032", which maps to O; an unknown key yields an
			// empty letter, leaving only the year digit.
			string word = FenroDex.GetDataValue(m_ptionMonthMap,month+capu,string.Empty,0);
			return word+year;
		}
		/// <summary>
		/// Converts the five-digit strike text into hundredths: "01500" with prec 10 gives 1500 ×
		/// 100 / 10 = 15000, truncated by integer division.
		/// </summary>
		private static int DJParseStrike(string stpr,int prec)
		{
			return FenroDex.GetDataValueInt(stpr,"0")*STRIKEPREC/prec;
		}
		/// <summary>
		/// Inverse of DJParseStrike: 15000 with prec 10 gives 15000 × 10 / 100 = 1500, which
		/// callers pad back to "01500".
		/// </summary>
		private static int DJComposeStrike(string stpr,int prec)
		{
			return FenroDex.GetDataValueInt(stpr,"0")*prec/STRIKEPREC;
		}
		/// <summary>
		/// Composes the symbol text (agsy), the order side (agls) and the combination kind from
		/// filled fields; the first outer condition that matches wins, and a failed inner check
		/// leaves kind as error without trying later branches.
		/// </summary>
		private static Hashtable DJParseAgsy(DJTFEOptions data)
		{
			Hashtable ret = new Hashtable();
			// Defaults to error, so any path below that sets no kind, including a null data,
			// reports an error.
			ret["kind"]=DJTFEOptionsSymbol.DJOPTIONS_ERROR;

			if (data !=null)
			{
				if (data.Kind == DJTFEOptionsSymbol.DJOPTIONS_NAKED)
				{
					// One-leg text is root, five-digit strike, then expiry letter and year digit;
					// root ABC, strike 15000, prec 10 and a call expiring in month 03 of a year
					// ending in 5 give "ABC01500C5".
					ret["agsy"] = data.Symb+DJComposeStrike(data.Stpr.ToString(),data.Prec).ToString().PadLeft(5,'0')+DJComposeExpire(data.Exdt.ToString(),data.Capu.ToString());
					ret["kind"] = data.Kind;
					ret["agls"] = data.Losh;
				}
				else
				{
					// Every combination needs a second expiry; Seed 0 means no second leg.
					if ( data.Seed != 0 )
					{
						// Same call/put, opposite sides, same expiry and different strikes make a
						// vertical spread candidate.
						if ( data.Capu == data.Secp && data.Losh != data.Sels && data.Exdt == data.Seed && data.Stpr != data.Sesp  )
						{
							// A vertical spread is accepted only when calls have the first strike
							// higher, or puts have it lower; the reversed order stays an error.
							if ( ( data.Capu == DJTFEOptionsSymbol.DJOPTIONS_CALL && data.Stpr > data.Sesp ) || ( data.Capu == DJTFEOptionsSymbol.DJOPTIONS_PUT && data.Stpr < data.Sesp ) )
							{
								ret["kind"] = DJTFEOptionsSymbol.DJOPTIONS_VSPREAD;
								// The second root is written only when it is non-empty and differs
								// from the first.
								if ( data.Symb != data.Sesy && ((data.Sesy != null && data.Sesy.Length > 0) ) )
								{
									ret["agsy"] = data.Symb+DJComposeStrike(data.Stpr.ToString(),data.Prec).ToString().PadLeft(5,'0')+"/"+data.Sesy+DJComposeStrike(data.Sesp.ToString(),data.Prec2).ToString().PadLeft(5,'0')+DJComposeExpire(data.Exdt.ToString(),data.Capu.ToString());
								}
								else
								{
									ret["agsy"] = data.Symb+DJComposeStrike(data.Stpr.ToString(),data.Prec).ToString().PadLeft(5,'0')+"/"+DJComposeStrike(data.Sesp.ToString(),data.Prec2).ToString().PadLeft(5,'0')+DJComposeExpire(data.Exdt.ToString(),data.Capu.ToString());
								}
								// A vertical spread reports the second leg's side as the order
								// side, matching the swap in DJSetOption1.
								ret["agls"] = data.Sels;	
							}
						}
						else if ( data.Capu == data.Secp && data.Losh != data.Sels && data.Exdt != data.Seed && data.Stpr == data.Sesp )
						{
							// Same call/put, opposite sides, same strike and different expiries
							// form a horizontal spread only when the first leg expires earlier.
							if ( data.Exdt < data.Seed)
							{
								ret["kind"] = DJOPTIONS_HSPREAD;
								if ( data.Symb != data.Sesy && ((data.Sesy != null && data.Sesy.Length > 0) ) )
								{
									ret["agsy"] = data.Symb+DJComposeStrike(data.Stpr.ToString(),data.Prec).ToString().PadLeft(5,'0')+DJComposeExpire(data.Exdt.ToString(),data.Capu.ToString())+"/"+data.Sesy+DJComposeExpire(data.Seed.ToString(),data.Secp.ToString());
								}
								else
								{
									ret["agsy"] = data.Symb+DJComposeStrike(data.Stpr.ToString(),data.Prec).ToString().PadLeft(5,'0')+DJComposeExpire(data.Exdt.ToString(),data.Capu.ToString())+"/"+DJComposeExpire(data.Seed.ToString(),data.Secp.ToString());
								}
								// Set new rule for buy/sell qty.
								if ( data.Capu != 0 )
								{
									// For calls and puts these four checks all yield the second
									// leg's side, since the legs' sides are opposite here.
									if ( data.Losh == DJTFEOptionsSymbol.DJOPTIONS_SELL && data.Sels == DJTFEOptionsSymbol.DJOPTIONS_BUY && data.Capu == DJTFEOptionsSymbol.DJOPTIONS_CALL )
									{
										ret["agls"] = DJTFEOptionsSymbol.DJOPTIONS_BUY;
									}
									if ( data.Losh == DJTFEOptionsSymbol.DJOPTIONS_BUY && data.Sels == DJTFEOptionsSymbol.DJOPTIONS_SELL && data.Capu == DJTFEOptionsSymbol.DJOPTIONS_CALL )
									{
										ret["agls"] = DJTFEOptionsSymbol.DJOPTIONS_SELL;
									}
									if ( data.Losh == DJTFEOptionsSymbol.DJOPTIONS_BUY && data.Sels == DJTFEOptionsSymbol.DJOPTIONS_SELL && data.Capu == DJTFEOptionsSymbol.DJOPTIONS_PUT )
									{
										ret["agls"] = DJTFEOptionsSymbol.DJOPTIONS_SELL;
									}
									if ( data.Losh == DJTFEOptionsSymbol.DJOPTIONS_SELL && data.Sels == DJTFEOptionsSymbol.DJOPTIONS_BUY && data.Capu == DJTFEOptionsSymbol.DJOPTIONS_PUT )
									{
										ret["agls"] = DJTFEOptionsSymbol.DJOPTIONS_BUY;
									}
								}
								else
								{
									// Reached only when both legs have capu 0; it stores the side
									// as a string, unlike the int branches.
									ret["agls"] = data.Sels.ToString();
								}
							}
						}
						else if ( data.Capu == data.Secp && data.Losh != data.Sels && data.Exdt == data.Seed && data.Stpr == data.Sesp)
						{
							// Same strike and same expiry is treated as a horizontal spread only
							// when Symbol1's fourth character parses as 1 or 2; otherwise kind
							// stays error.
							int _d = FenroDex.GetDataValueInt(FenroDex.GetSubstring( data.Symbol1,3,1),"0");
							if ( _d == 1 || _d == 2)
							{
								ret["kind"] = DJOPTIONS_HSPREAD;
								if ( data.Symb != data.Sesy && ((data.Sesy != null && data.Sesy.Length > 0) ) )
								{
									ret["agsy"] = data.Symb+DJComposeStrike(data.Stpr.ToString(),data.Prec).ToString().PadLeft(5,'0')+DJComposeExpire(data.Exdt.ToString(),data.Capu.ToString())+"/"+data.Sesy+DJComposeExpire(data.Seed.ToString(),data.Secp.ToString());
								}
								else
								{
									ret["agsy"] = data.Symb+DJComposeStrike(data.Stpr.ToString(),data.Prec).ToString().PadLeft(5,'0')+DJComposeExpire(data.Exdt.ToString(),data.Capu.ToString())+"/"+DJComposeExpire(data.Seed.ToString(),data.Secp.ToString());
								}
								if ( data.Capu != 0 )
								{
									if ( data.Losh == DJTFEOptionsSymbol.DJOPTIONS_SELL && data.Sels == DJTFEOptionsSymbol.DJOPTIONS_BUY && data.Capu == DJTFEOptionsSymbol.DJOPTIONS_CALL )
									{
										ret["agls"] = DJTFEOptionsSymbol.DJOPTIONS_BUY;
									}
									if ( data.Losh == DJTFEOptionsSymbol.DJOPTIONS_BUY && data.Sels == DJTFEOptionsSymbol.DJOPTIONS_SELL && data.Capu == DJTFEOptionsSymbol.DJOPTIONS_CALL )
									{
										ret["agls"] = DJTFEOptionsSymbol.DJOPTIONS_SELL;
									}
									if ( data.Losh == DJTFEOptionsSymbol.DJOPTIONS_BUY && data.Sels == DJTFEOptionsSymbol.DJOPTIONS_SELL && data.Capu == DJTFEOptionsSymbol.DJOPTIONS_PUT )
									{
										ret["agls"] = DJTFEOptionsSymbol.DJOPTIONS_SELL;
									}
									if ( data.Losh == DJTFEOptionsSymbol.DJOPTIONS_SELL && data.Sels == DJTFEOptionsSymbol.DJOPTIONS_BUY && data.Capu == DJTFEOptionsSymbol.DJOPTIONS_PUT )
									{
										ret["agls"] = DJTFEOptionsSymbol.DJOPTIONS_BUY;
									}
								}
								else
								{
									ret["agls"] = data.Sels.ToString();
								}
							}
						}
						else if ( data.Capu != data.Secp && data.Losh == data.Sels && data.Exdt == data.Seed && data.Stpr == data.Sesp )
						{
							// Call plus put on the same side, expiry and strike is a straddle, but
							// only with the call as the first leg.
							if ( data.Capu == DJTFEOptionsSymbol.DJOPTIONS_CALL && data.Secp == DJTFEOptionsSymbol.DJOPTIONS_PUT)
							{
								ret["kind"] = DJTFEOptionsSymbol.DJOPTIONS_STRADDLE;
								if ( data.Symb != data.Sesy && ((data.Sesy != null && data.Sesy.Length > 0) ) )
								{
									ret["agsy"] = data.Symb+DJComposeStrike(data.Stpr.ToString(),data.Prec).ToString().PadLeft(5,'0')+DJComposeExpire(data.Exdt.ToString(),data.Capu.ToString())+":"+data.Sesy.ToString()+DJComposeExpire(data.Seed.ToString(),data.Secp.ToString());
								}
								else
								{
									ret["agsy"] = data.Symb+DJComposeStrike(data.Stpr.ToString(),data.Prec).ToString().PadLeft(5,'0')+DJComposeExpire(data.Exdt.ToString(),data.Capu.ToString())+":"+DJComposeExpire(data.Seed.ToString(),data.Secp.ToString());
								}
								ret["agls"] = data.Losh;
							}
						}
						else if ( data.Capu != data.Secp && data.Losh == data.Sels && data.Exdt == data.Seed && data.Stpr != data.Sesp )
						{
							// As the straddle but with different strikes, so both strikes are
							// written.
							if ( data.Capu == DJTFEOptionsSymbol.DJOPTIONS_CALL && data.Secp == DJTFEOptionsSymbol.DJOPTIONS_PUT)
							{
								ret["kind"] = DJTFEOptionsSymbol.DJOPTIONS_STRANGLE;
								if ( data.Symb != data.Sesy && ((data.Sesy != null && data.Sesy.Length > 0) ) )
								{
									ret["agsy"] = data.Symb+DJComposeStrike(data.Stpr.ToString(),data.Prec).ToString().PadLeft(5,'0')+DJComposeExpire(data.Exdt.ToString(),data.Capu.ToString())+":"+data.Sesy.ToString()+DJComposeStrike(data.Sesp.ToString(),data.Prec2).ToString().PadLeft(5,'0')+DJComposeExpire(data.Seed.ToString(),data.Secp.ToString());
								}
								else
								{
									ret["agsy"] = data.Symb+DJComposeStrike(data.Stpr.ToString(),data.Prec).ToString().PadLeft(5,'0')+DJComposeExpire(data.Exdt.ToString(),data.Capu.ToString())+":"+DJComposeStrike(data.Sesp.ToString(),data.Prec2).ToString().PadLeft(5,'0')+DJComposeExpire(data.Seed.ToString(),data.Secp.ToString());
								}
								ret["agls"] = data.Losh;
							}
						}
						else if ( data.Capu == DJTFEOptionsSymbol.DJOPTIONS_CALL && data.Losh == DJTFEOptionsSymbol.DJOPTIONS_SELL && data.Secp == DJTFEOptionsSymbol.DJOPTIONS_PUT && data.Sels == DJTFEOptionsSymbol.DJOPTIONS_BUY && data.Exdt == data.Seed )
						{
							// A sold call with a bought put at the same expiry is a conversion;
							// strikes are not compared and one strike is written. These sides
							// differ, so the straddle and strangle branches cannot have matched
							// first.
							ret["kind"] = DJTFEOptionsSymbol.DJOPTIONS_CONVERSION;
							if ( data.Symb != data.Sesy && ((data.Sesy != null && data.Sesy.Length > 0) ) )
							{
								ret["agsy"] = data.Symb+DJComposeStrike(data.Stpr.ToString(),data.Prec).ToString().PadLeft(5,'0')+DJComposeExpire(data.Exdt.ToString(),data.Capu.ToString())+"-"+data.Sesy+DJComposeExpire(data.Seed.ToString(),data.Secp.ToString());
							}
							else
							{
								ret["agsy"] = data.Symb+DJComposeStrike(data.Stpr.ToString(),data.Prec).ToString().PadLeft(5,'0')+DJComposeExpire(data.Exdt.ToString(),data.Capu.ToString())+"-"+DJComposeExpire(data.Seed.ToString(),data.Secp.ToString());
							}
							ret["agls"] = DJTFEOptionsSymbol.DJOPTIONS_BUY;
						}
						else if ( data.Capu == DJTFEOptionsSymbol.DJOPTIONS_CALL && data.Losh == DJTFEOptionsSymbol.DJOPTIONS_BUY && data.Secp == DJTFEOptionsSymbol.DJOPTIONS_PUT && data.Sels == DJTFEOptionsSymbol.DJOPTIONS_SELL && data.Exdt == data.Seed )
						{
							// A bought call with a sold put is the reversal, the mirror of the
							// conversion, with side sell.
							ret["kind"] = DJTFEOptionsSymbol.DJOPTIONS_REVERSAL;
							if ( data.Symb != data.Sesy && ((data.Sesy != null && data.Sesy.Length > 0) ) )
							{
								ret["agsy"] = data.Symb+DJComposeStrike(data.Stpr.ToString(),data.Prec).ToString().PadLeft(5,'0')+DJComposeExpire(data.Exdt.ToString(),data.Capu.ToString())+"-"+data.Sesy+DJComposeExpire(data.Seed.ToString(),data.Secp.ToString());
							}
							else
							{
								ret["agsy"] = data.Symb+DJComposeStrike(data.Stpr.ToString(),data.Prec).ToString().PadLeft(5,'0')+DJComposeExpire(data.Exdt.ToString(),data.Capu.ToString())+"-"+DJComposeExpire(data.Seed.ToString(),data.Secp.ToString());
							}
							ret["agls"] = DJTFEOptionsSymbol.DJOPTIONS_SELL;
						}
						else
						{
							ret["kind"] = DJTFEOptionsSymbol.DJOPTIONS_ERROR;
						}
					}
					else
					{
						ret["kind"] = DJTFEOptionsSymbol.DJOPTIONS_ERROR;
					}
				}
			}
			
			return ret;
		}


		/// <summary>
		/// Recognises the custom layout: at least 11 characters, X as the fifth character and
		/// characters 5–10 parsing as an int.
		/// </summary>
		public static bool	IsCust( string tradeId )
		{
			bool result = false;

			if (tradeId.Length >= 11)
			{
				// Character "X" at Position 5 is Customized symbol
				string teType	= tradeId.Substring(4,1);
				string lastSix	= tradeId.Substring(5,6);
				int result2 = -1;
				if (int.TryParse(lastSix,out result2))
					{
						if (teType == "X")				result = true;
				}
			}

			return result;
		}
		/// <summary>
		/// Checks only the fifth character locally and leaves the final decision to the service.
		/// </summary>
		public static bool	IsCustByTradeSymbol( string tradeSymbol )
		{
			bool result = false;

			if (tradeSymbol.Length >= 5)
			{
				// The service instance is fetched even when the fifth character is not X.
				DJFutureToolService mserv = DJSingleton<DJFutureToolService>.Instance();

				// Character "X" at Position 5 is Customized symbol
				string teType	= tradeSymbol.Substring(4,1);

				result =	( teType == "X" ?
					mserv.IsCustByTradeSymbol( tradeSymbol ) :
					false );

			}

			return result;
		}

		/// <summary>
		/// Group 1 is the root, 2 the five-digit strike, 3 and 4 the expiry letter and year digit,
		/// 5 the separator, 6 a second root, 7 a second strike, and 8 and 9 the second expiry.
		/// Matching ignores case.
		/// </summary>
		private static Regex m_regex = new Regex(@"([0-9A-Z\s]{2,8}[0-9]{0,1}){1}([0-9]{5}){1}([A-Z]{1})?([0-9]{1})?([\/,\:,\-]{1})?([A-Z]{2,3}[0-9]{0,1})?([0-9]{5})?([A-Z]{1})?([0-9]{1})?",RegexOptions.Compiled | RegexOptions.IgnoreCase);

		/// <summary>
		/// Strikes are stored as integers in hundredths; for example 12.5 is stored as 1250.
		/// </summary>
		public static int STRIKEPREC = 100;

		/// <summary>
		/// Kind codes: tens group the combination families, with 0 as error and 1 as a single leg.
		/// </summary>
		public static int DJOPTIONS_ERROR = 0;
		public static int DJOPTIONS_NAKED = 1;
		public static int DJOPTIONS_VSPREAD = 10;
		public static int DJOPTIONS_HSPREAD = 11;
		public static int DJOPTIONS_STRADDLE = 20;
		public static int DJOPTIONS_STRANGLE = 21;
		public static int DJOPTIONS_CONVERSION = 30;
		public static int DJOPTIONS_REVERSAL = 31;
	
		/// <summary>
		/// Call/put and buy/sell reuse the values 1 and 2, so the two families can be compared by
		/// mistake without any compile error.
		/// </summary>
		public static int DJOPTIONS_CALL = 1;
		public static int DJOPTIONS_PUT = 2;
		public static int DJOPTIONS_BUY = 1;
		public static int DJOPTIONS_SELL = 2;

		/// <summary>
		/// Maps each letter to its alphabet position; DJParseExpire uses positions 1–24 as expiry
		/// letters.
		/// </summary>
		private static string m_charStr = "A:1,B:2,C:3,D:4,E:5,F:6,G:7,H:8,I:9,J:10,K:11,L:12,M:13,N:14,O:15,P:16,Q:17,R:18,S:19,T:20,U:21,V:22,W:23,X:24,Y:25,Z:26";
		/// <summary>
		/// Keys are a two-digit month followed by a capu digit, 1 for call and 2 for put; for
		/// example "011" is A and "012" is M.
		/// </summary>
		private static string m_ptionMonthStr = "011:A,021:B,031:C,041:D,051:E,061:F,071:G,081:H,091:I,101:J,111:K,121:L,012:M,022:N,032:O,042:P,052:Q,062:R,072:S,082:T,092:U,102:V,112:W,122:X";

		/// <summary>
		/// These tables must come after the strings above because static initializers run in text
		/// order; if they came first, the strings would still be null when the tables were built.
		/// </summary>
		private static Hashtable m_charMap = FenroDex.CreateHashTableFormString(m_charStr);
		private static Hashtable m_ptionMonthMap = FenroDex.CreateHashTableFormString(m_ptionMonthStr);
	}
}
