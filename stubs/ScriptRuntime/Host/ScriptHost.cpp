// Stand-in for the engine's script host (the native engine is not to be had here): runs a script
// of a translated script library over a symbol's bars and prints its plots.
//   ScriptHost <library> <class> <bars file>
// The bars file holds a line of field names (Date Time Open High Low Close ...), then a line of
// numbers per bar. A user function the script calls is created from FN_<ID>.dll beside the
// library. Each line printed is a bar: its date, then each plot's value.
// Built with the script header and library: g++ -include ScriptXS ScriptHost.cpp -lXSScriptLib -ldl
#include <dlfcn.h>
#include <fstream>
#include <iostream>

typedef ScriptBase* (*CreateScriptFn)(const char* szScriptName, IScriptContext* ctx);

class HostContext : public IScriptContext, public IScriptRuntimeExtSvcPlot, public IScriptRuntimeExtSvcLoop
{
public:
	HostContext(const std::string& strFolder, std::istream& bars) : m_strFolder(strFolder)
	{
		std::string line, name;
		std::getline(bars, line);
		std::istringstream fields(line);
		while (fields >> name)
			m_fields.push_back(name);
		while (std::getline(bars, line))
		{
			std::istringstream row(line);
			std::vector<double> values;
			double value;
			while (row >> value)
				values.push_back(value);
			if (!values.empty())
				m_bars.push_back(values);
		}
	}

	// Creates a script of a library by its class name.
	ScriptBase* Create(const std::string& strLibrary, const std::string& strClass)
	{
		void* lib = dlopen(strLibrary.c_str(), RTLD_NOW);
		CreateScriptFn create = lib ? (CreateScriptFn)dlsym(lib, "CreateScript") : NULL;
		if (create == NULL)
			throw std::runtime_error(dlerror());
		return create(strClass.c_str(), this);
	}

	void* GetExtService(EXTSVCTYPE type)
	{
		if (type == EXTSVCTYPE::$Loop)
			return (IScriptRuntimeExtSvcLoop*)this;
		return type == EXTSVCTYPE::$Plot ? (IScriptRuntimeExtSvcPlot*)this : NULL;
	}
	int GetBarCount() { return (int)m_bars.size(); }

	// A field of a bar; 0 before the first bar.
	double GetField(const char* szField, int nBar)
	{
		for (size_t i = 0; i < m_fields.size(); ++i)
			if (_strcmpi(m_fields[i].c_str(), szField) == 0)
				return nBar < 0 || nBar >= GetBarCount() ? 0 : m_bars[nBar].at(i);
		throw std::runtime_error(std::string("no field ") + szField);
	}

	int GetDate(int nBar) { return (int)GetField("Date", nBar); }
	int GetTime(int nBar) { return (int)GetField("Time", nBar); }
	void AddInputArgument(ScriptArg* pArg) { m_inputs.push_back(pArg); }

	ScriptBase* CreateFunction(const char* szPresetName, const char* szScriptID)
	{
		return Create(m_strFolder + "FN_" + szScriptID + ".dll", std::string("C") + szScriptID);
	}

	void SetPlotLine(int nIndex, PlotLine* pLine)
	{
		if ((int)m_plots.size() <= nIndex)
			m_plots.resize(nIndex + 1, NULL);
		m_plots[nIndex] = pLine;
	}

	// The stand-in lets each loop run as the script says: it has no debugger or limit to apply.
	void BeginLoop() {}
	void OnLoop() {}
	void EndLoop() {}

	void Print()
	{
		for (int bar = 0; bar < GetBarCount(); ++bar)
		{
			std::cout << GetDate(bar);
			for (size_t i = 0; i < m_plots.size(); ++i)
				std::cout << ' ' << (m_plots[i] ? m_plots[i]->GetPoint(bar + 1) : 0);
			std::cout << '\n';
		}
	}

protected:
	std::string m_strFolder;
	std::vector<std::string> m_fields;
	std::vector<std::vector<double> > m_bars;
	std::vector<ScriptArg*> m_inputs;
	std::vector<PlotLine*> m_plots;
};

int main(int argc, char* argv[])
{
	if (argc != 4)
	{
		std::cerr << "ScriptHost <library> <class> <bars file>\n";
		return 2;
	}
	try
	{
		std::string library = argv[1];
		std::ifstream bars(argv[3]);
		HostContext ctx(library.substr(0, library.find_last_of('/') + 1), bars);
		ScriptBase* script = ctx.Create(library, argv[2]);
		if (script == NULL || !script->Run())
			throw std::runtime_error("the script did not run");
		ctx.Print();
		script->Release();
	}
	catch (const std::exception& e)
	{
		std::cerr << e.what() << '\n';
		return 1;
	}
	return 0;
}
