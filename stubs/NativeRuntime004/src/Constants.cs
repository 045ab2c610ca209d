// Stand-in for constants of the native runtime 004_MFCMIFC80 was compiled against (GDI+ status codes,
// the MFC archive exception cause): the members the translated code reads.

namespace Gdiplus
{
    public enum Status { Ok = 0 }
}

public struct CArchiveException
{
    public const int endOfFile = 3;
}
