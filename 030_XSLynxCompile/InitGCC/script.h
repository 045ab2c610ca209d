// Header of the script PreCompileAsync builds once at start (beside script.cpp and
// ValsaTroAPI.cpp) so the compiler and the script library are ready before the first user's
// script. The sources are written under new names, so script.cpp declares what it needs itself.
#ifndef __PRECOMPILE_SCRIPT_H__
#define __PRECOMPILE_SCRIPT_H__

ScriptBase* CreatePrecompileScript(IScriptContext* ctx);

#endif
