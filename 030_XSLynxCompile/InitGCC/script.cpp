// The script PreCompileAsync builds once at start: an indicator plotting each bar's range.

class CPrecompile : public ScriptBase
{
public:
	CPrecompile(IScriptContext* ctx) : ScriptBase(ctx), plotData1(new PlotLine(this))
	{
		_range.SetScriptBase(this);
	}

	virtual ~CPrecompile()
	{
		plotData1->Release();
	}

	virtual void EvalInit()
	{
		_range.Reset();
		IScriptRuntimeExtSvcPlot* extSvcPlot = (IScriptRuntimeExtSvcPlot*)GetCtx()->GetExtService(EXTSVCTYPE::$Plot);
		if (NULL == extSvcPlot)
			throw std::exception();
		plotData1->SetNumber(1);
		extSvcPlot->SetPlotLine(0, plotData1);
		plotData1->SetName("range");
	}

	virtual void PreEvalBar(int bb)
	{
		_range.Init(0);
		_range.Restore();
	}

	virtual bool EvalBar(int bb)
	{
		_range.Set(0, F_DBL(High, 0) - F_DBL(Low, 0));
		plotData1->SetPoint(BIF::CurrentBar(this), SeqDate(0), Time(0), _range.Get(0));
		return true;
	}

protected:
	NumericSimpleVar _range;
	PlotLine* plotData1;
};

ScriptBase* CreatePrecompileScript(IScriptContext* ctx)
{
	return new CPrecompile(ctx);
}
