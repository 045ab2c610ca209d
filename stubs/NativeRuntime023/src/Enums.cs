// Stand-in for an enum of the native runtime 023_part compiles against (the host's browser helper):
// the member the translated code names.

public struct CDefaultBrowserUtil
{
    public enum BrowserOP { Open }
}
