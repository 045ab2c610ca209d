// Stand-in for the engine's script library XSScriptLib (the native engine is not to be had here):
// definitions of the script runtime declared in ScriptXS, which every translated script links
// with (-lXSScriptLib).

#include <algorithm>
#include <numeric>

NumericSeriesVar::NumericSeriesVar() : m_pScript(NULL), m_dInit(0) {}

void NumericSeriesVar::SetScriptBase(ScriptBase* pScript) { m_pScript = pScript; }

void NumericSeriesVar::Reset() { m_values.clear(); }

void NumericSeriesVar::Init(double dValue) { m_dInit = dValue; }

// Carries the value of the bar before into the bar being evaluated (its initial value on the first).
void NumericSeriesVar::Restore()
{
	int bar = m_pScript ? m_pScript->CurrentBar() : 0;
	if ((int)m_values.size() <= bar)
		m_values.resize(bar + 1, m_values.empty() ? m_dInit : m_values.back());
}

double NumericSeriesVar::Get(int nBarsAgo)
{
	int bar = (m_pScript ? m_pScript->CurrentBar() : 0) - nBarsAgo;
	if (bar < 0 || bar >= (int)m_values.size())
		return m_dInit;
	return m_values[bar];
}

void NumericSeriesVar::Set(int nBarsAgo, double dValue)
{
	int bar = (m_pScript ? m_pScript->CurrentBar() : 0) - nBarsAgo;
	if (bar < 0)
		return;
	if ((int)m_values.size() <= bar)
		m_values.resize(bar + 1, m_dInit);
	m_values[bar] = dValue;
}

double& NumericSeriesVar::operator[](int nBarsAgo)
{
	int bar = (m_pScript ? m_pScript->CurrentBar() : 0) - nBarsAgo;
	if (bar < 0)
		bar = 0;
	if ((int)m_values.size() <= bar)
		m_values.resize(bar + 1, m_dInit);
	return m_values[bar];
}

void ScriptArg_DBL::Init_Literal(ScriptBase* pScript, const char* szName, double dValue)
{
	m_pScript = pScript;
	m_strName = szName ? szName : "";
	m_dValue = dValue;
}

PlotLine::PlotLine(ScriptBase* pScript) : m_pScript(pScript), m_nNumber(0), m_nType(0) {}

void PlotLine::Release() { delete this; }

void PlotLine::SetNumber(int nNumber) { m_nNumber = nNumber; }

void PlotLine::SetPlotType(int nType) { m_nType = nType; }

void PlotLine::SetName(const char* szName) { m_strName = szName ? szName : ""; }

void PlotLine::SetPoint(int nBar, int nDate, int nTime, double dValue) { m_points[nBar] = dValue; }

void PlotLine::SetColor(int nBar, int nColor) { m_colors[nBar] = nColor; }

void PlotLine::ErasePoint(int nBar) { m_points.erase(nBar); }

double PlotLine::GetPoint(int nBar) const
{
	std::map<int, double>::const_iterator it = m_points.find(nBar);
	return it == m_points.end() ? 0 : it->second;
}

ForStepInc::ForStepInc(NumericSeriesVar& var, double dFrom, double dTo) : m_var(var), m_dTo(dTo) { m_var.Set(0, dFrom); }

bool ForStepInc::IsValid() { return LessEq(m_var.Get(0), m_dTo); }

void ForStepInc::Step() { m_var.Set(0, m_var.Get(0) + 1); }

ForStepDec::ForStepDec(NumericSeriesVar& var, double dFrom, double dTo) : m_var(var), m_dTo(dTo) { m_var.Set(0, dFrom); }

bool ForStepDec::IsValid() { return GreaterEq(m_var.Get(0), m_dTo); }

void ForStepDec::Step() { m_var.Set(0, m_var.Get(0) - 1); }

ScriptBase::ScriptBase(IScriptContext* ctx) : m_ctx(ctx), m_nCurrentBar(0)
{
	_RetVal.SetScriptBase(this);
}

ScriptBase::~ScriptBase() {}

bool ScriptBase::Run()
{
	ArgInit();
	EvalInit();
	int count = m_ctx ? m_ctx->GetBarCount() : 0;
	for (int bar = 0; bar < count; ++bar)
		if (!RunBar(bar))
			return false;
	return true;
}

bool ScriptBase::RunBar(int nBar)
{
	m_nCurrentBar = nBar;
	PreEvalBar(nBar);
	return EvalBar(nBar);
}

double ScriptBase::GetField(const char* szField, int nBarsAgo)
{
	return m_ctx ? m_ctx->GetField(szField, m_nCurrentBar - nBarsAgo) : 0;
}

int ScriptBase::SeqDate(int nBarsAgo)
{
	return m_ctx ? m_ctx->GetDate(m_nCurrentBar - nBarsAgo) : 0;
}

int ScriptBase::Time(int nBarsAgo)
{
	return m_ctx ? m_ctx->GetTime(m_nCurrentBar - nBarsAgo) : 0;
}

namespace BIF
{
	int CurrentBar(ScriptBase* pScript) { return pScript->CurrentBar() + 1; }

	void OnOutputFieldTotalCount(ScriptBase* pScript, int nCount) { pScript->_OutputFields.resize(nCount); }

	void OnOutputField(ScriptBase* pScript, int nNum, double dValue)
	{
		pScript->_OutputFields.at(nNum - 1).m_values[pScript->CurrentBar()] = dValue;
	}

	void OnOutputFieldPrecise(ScriptBase* pScript, int nNum, int nPrecise) { pScript->_OutputFields.at(nNum - 1).m_nPrecise = nPrecise; }

	void OnOutputFieldName(ScriptBase* pScript, int nNum, const char* szName)
	{
		pScript->_OutputFields.at(nNum - 1).m_strName = szName ? szName : "";
	}

	void OnOutputFieldOrder(ScriptBase* pScript, int nNum, int nOrder) { pScript->_OutputFields.at(nNum - 1).m_nOrder = nOrder; }

	// Keeps a call site's value of the bar being evaluated and answers the site's values so far.
	static std::vector<double>& Series(ScriptBase* pScript, int nSite, double dValue)
	{
		std::vector<double>& values = pScript->_BIFSeries[nSite];
		values.resize(pScript->CurrentBar() + 1, dValue);
		values[pScript->CurrentBar()] = dValue;
		return values;
	}

	// The last dLength values of a call site (fewer on the first bars).
	static std::vector<double> Last(ScriptBase* pScript, int nSite, double dValue, double dLength)
	{
		std::vector<double>& values = Series(pScript, nSite, dValue);
		size_t n = std::min(values.size(), (size_t)std::max(1, INT(dLength)));
		return std::vector<double>(values.end() - n, values.end());
	}

	// (The names are in parentheses: ScriptXS makes them macros that add the script and site.)
	double (Average)(ScriptBase* pScript, int nSite, double dPrice, double dLength)
	{
		std::vector<double> values = Last(pScript, nSite, dPrice, dLength);
		return std::accumulate(values.begin(), values.end(), 0.0) / values.size();
	}

	double (Summation)(ScriptBase* pScript, int nSite, double dPrice, double dLength)
	{
		std::vector<double> values = Last(pScript, nSite, dPrice, dLength);
		return std::accumulate(values.begin(), values.end(), 0.0);
	}

	double (Highest)(ScriptBase* pScript, int nSite, double dPrice, double dLength)
	{
		std::vector<double> values = Last(pScript, nSite, dPrice, dLength);
		return *std::max_element(values.begin(), values.end());
	}

	double (Lowest)(ScriptBase* pScript, int nSite, double dPrice, double dLength)
	{
		std::vector<double> values = Last(pScript, nSite, dPrice, dLength);
		return *std::min_element(values.begin(), values.end());
	}

	// The left value is above the right one now and was not on the bar before (the right one
	// keeps its series under the site's negative number).
	bool (CrossOver)(ScriptBase* pScript, int nSite, double dLeft, double dRight)
	{
		std::vector<double>& left = Series(pScript, nSite, dLeft);
		std::vector<double>& right = Series(pScript, -1 - nSite, dRight);
		size_t n = left.size();
		return n > 1 && Greater(dLeft, dRight) && LessEq(left[n - 2], right[n - 2]);
	}

	bool (CrossUnder)(ScriptBase* pScript, int nSite, double dLeft, double dRight)
	{
		std::vector<double>& left = Series(pScript, nSite, dLeft);
		std::vector<double>& right = Series(pScript, -1 - nSite, dRight);
		size_t n = left.size();
		return n > 1 && Less(dLeft, dRight) && GreaterEq(left[n - 2], right[n - 2]);
	}

	double AbsValue(double dValue) { return dValue < 0 ? -dValue : dValue; }
}
