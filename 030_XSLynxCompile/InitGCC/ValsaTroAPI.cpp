// Entry points of the library PreCompileAsync builds once at start (see script.cpp).

ScriptBase* CreatePrecompileScript(IScriptContext* ctx);

extern "C" VALSATRO_API ScriptBase* CreateScript(const char* szScriptName, IScriptContext* ctx)
{
	if (_strcmpi("CPrecompile", szScriptName) == 0)
		return CreatePrecompileScript(ctx);
	return NULL;
}

extern "C" VALSATRO_API void ReleaseScript(ScriptBase* pScriptObj)
{
	pScriptObj->Release();
}
