/*
 * Static helpers that work on native objects by reading and writing fields at fixed byte offsets,
 * with every pointer stored as a 4-byte int. They cover application start-up, dialog control
 * binding, a three-pointer array of 4-byte elements, thin wrappers over COM, Win32 heap, critical
 * section, registry key and handle objects, GDI+ value copies, checked arithmetic, a linked list
 * and archive transfer of element arrays. Several helpers come in matched pairs that must be
 * called in order: ckr then cks, csq then css, cst then csu, cul then cuj, and cvo followed by
 * repeated cvp. The only static field written here is bmb, set by cts.
 */
namespace MFCMIFC80;

internal partial class Module1 {
    /// <summary>
    /// Start-up sequence: enable control containers, initialize COM on this thread, then pass the
    /// object to eho as a CWinApp; the return of 1 reports success.
    /// </summary>
    internal static unsafe int cjc(CixbeRioApp* self) {
        AfxEnableControlContainer(null);
        CoInitialize(null);
        eho((CWinApp*)self);
        return 1;
    }

    internal static unsafe uint cjd(CWinApp* self) {
        return 5000;
    }

    internal static unsafe void* cje(CWinApp* self) {
        return null;
    }

    internal static unsafe uint cjf(CWinApp* self) {
        return 0;
    }

    internal static unsafe int cjg(CWinApp* self) {
        // Each of cjg through cjl tests one bit of the int at offset 172 and returns the masked
        // value itself, not 0 or 1; for example, with flags 0x24 cjg returns 32 and cjj returns 4.
        return *(int*)(unchecked((nint)self + 172)) & 32;
    }

    internal static unsafe int cjh(CWinApp* self) {
        return *(int*)(unchecked((nint)self + 172)) & 16;
    }

    internal static unsafe int cji(CWinApp* self) {
        return *(int*)(unchecked((nint)self + 172)) & 8;
    }

    internal static unsafe int cjj(CWinApp* self) {
        return *(int*)(unchecked((nint)self + 172)) & 4;
    }

    internal static unsafe int cjk(CWinApp* self) {
        return *(int*)(unchecked((nint)self + 172)) & 2;
    }

    internal static unsafe int cjl(CWinApp* self) {
        return *(int*)(unchecked((nint)self + 172)) & 1;
    }

    internal static unsafe void cjm(CObject* self, CDumpContext* dc) {
    }

    internal static unsafe void cjn(CObject* self) {
    }

    internal static unsafe void cjo(CObject* self, CArchive* ar) {
    }

    internal static unsafe void cjp(void* p) {
        // Goes to the single-argument delete overload, not the sized one clg uses.
        delete(p);
    }

    internal static unsafe CRuntimeClass* ckd() {
        return eid();
    }

    internal static unsafe void ckj(CSetNormalSensorTime* self, CDataExchange* pDX) {
        // Binds control IDs 9000 and 9001 to the embedded control objects at offsets 168 and 296;
        // the offsets must match the class layout.
        DDX_Control(pDX, 9000, (CWnd*)(unchecked((nint)self + 168)));
        DDX_Control(pDX, 9001, (CWnd*)(unchecked((nint)self + 296)));
    }

    internal static unsafe ATL.dr* cko(std.dz* self, uint _Pos) {
        // Element address is the begin pointer plus 4 bytes per position; no bounds check, so a
        // _Pos at or past the count points outside the live range.
        return (ATL.dr*)(unchecked((int)(_Pos * 4u)) + *(int*)self);
    }

    internal static unsafe uint ckp(std.dz* self) {
        // Count is (end − begin) / 4; for example begin 0x1000 and end 0x1010 give 4 elements.
        return (uint)(*(int*)(unchecked((nint)self + 4)) - *(int*)self >> 2);
    }

    internal static unsafe void ckq(std.dz* self) {
        cks(self);
    }

    /// <summary>
    /// Empty state: begin, end and capacity-end (offsets 0, 4, 8) all zero. cks treats a zero begin
    /// as nothing to release.
    /// </summary>
    internal static unsafe std.dz* ckr(std.dz* self) {
        *(int*)self = 0;
        *(int*)(unchecked((nint)self + 4)) = 0;
        *(int*)(unchecked((nint)self + 8)) = 0;
        return self;
    }

    /// <summary>
    /// Calls eii on every element from begin up to end, frees the block, then zeroes all three
    /// pointers so a second call does nothing.
    /// </summary>
    internal static unsafe void cks(std.dz* self) {
        uint first = (uint)(*(int*)self);
        if (first != 0u) {
            ATL.dr* last = (ATL.dr*)(*(int*)(unchecked((nint)self + 4)));
            ATL.dr* current = (ATL.dr*)first;
            if ((nint)current != (nint)last) {
                do {
                    eii(current);
                    current = unchecked((ATL.dr*)((nint)current + 4));
                } while ((nint)current != (nint)last);
            }
            first = (uint)(*(int*)self);
            // Byte size passed to cky comes from capacity-end minus begin, with the low two bits
            // cleared; e.g. begin 0x1000 and capacity-end 0x1020 give 32 bytes.
            cky((void*)first, (uint)((int)((uint)(*(int*)(unchecked((nint)self + 8))) - first) >> 2 << 2));
            *(int*)self = 0;
            *(int*)(unchecked((nint)self + 4)) = 0;
            *(int*)(unchecked((nint)self + 8)) = 0;
        }
    }

    internal static unsafe std.ew* ckt(std.dz* self) {
        return (std.ew*)self;
    }

    internal static unsafe void cku(std.ew* self, ATL.dr* _Ptr, uint _Count) {
        // Converts an element count to bytes at 4 bytes each before calling cky.
        cky((void*)_Ptr, _Count << 2);
    }

    internal static unsafe std.ew* ckv(std.fh* self) {
        return (std.ew*)self;
    }

    internal static unsafe std.fh* ckw(std.fh* self, std._Zero_then_variadic_args_t tag) {
        *(int*)self = 0;
        *(int*)(unchecked((nint)self + 4)) = 0;
        *(int*)(unchecked((nint)self + 8)) = 0;
        return self;
    }

    internal static unsafe void ckx(ATL.dr* _First, ATL.dr* _Last, std.ew* _Al) {
        // Half-open range: _Last is not visited, and an empty range (_First == _Last) calls
        // nothing.
        if ((nint)_First != (nint)_Last) {
            do {
                eii(_First);
                _First = unchecked((ATL.dr*)((nint)_First + 4));
            } while ((nint)_First != (nint)_Last);
        }
    }

    internal static unsafe std.eu* ckz(std.eu* self, std.eu* other) {
        return self;
    }

    internal static unsafe std.ev* cla(std.ev* self, std.ev* other) {
        return self;
    }

    internal static unsafe std.fn* clb(std.fn* self) {
        *(int*)self = 0;
        *(int*)(unchecked((nint)self + 4)) = 0;
        *(int*)(unchecked((nint)self + 8)) = 0;
        return self;
    }

    internal static unsafe std.ew* clc(std.ew* self) {
        return self;
    }

    internal static unsafe ATL.dr* cld(ATL.dr* _Ptr) {
        return _Ptr;
    }

    internal static unsafe void cle(std.ew* allocator, ATL.dr* _Ptr) {
        eii(_Ptr);
    }

    internal static unsafe void clf(ATL.dr* _Location) {
        eii(_Location);
    }

    /// <summary>
    /// Calls eii, then frees the 4-byte object only when bit 0 of flags is set; the returned
    /// pointer is self either way and must not be used after a freeing call.
    /// </summary>
    internal static unsafe void* clg(ATL.dr* self, uint flags) {
        eii(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 4u);
        }
        return (void*)self;
    }

    internal static unsafe int clh(CDialog* self, uint nIDTemplate, CWnd* pParentWnd) {
        return clh(self, (ushort)nIDTemplate, pParentWnd);
    }

    internal static bool clp() {
        return false;
    }

    internal static unsafe void clq(std._Container_base0* self) {
    }

    internal static unsafe void clr(std._Container_base0* self, std._Fake_allocator* allocator) {
    }

    internal static unsafe long clt(ATL.CTimeSpan* self) {
        // Span is a 64-bit count of seconds held in the first 8 bytes.
        return *(long*)self;
    }

    internal static unsafe ATL.CTimeSpan* clv(ATL.CTimeSpan* self, int lDays, int nHours, int nMins, int nSecs) {
        *(long*)self = ((((long)lDays * 24L + (long)nHours) * 60L + (long)nMins) * 60L + (long)nSecs);
        return self;
    }

    internal static unsafe ATL.CTime* clw(ATL.CTime* self, long time) {
        *(long*)self = time;
        return self;
    }

    internal static unsafe ATL.CTime* clx(ATL.CTime* self) {
        *(long*)self = _time64(null);
        return self;
    }

    internal static unsafe int SendMessage(HWND__* hWnd, uint Msg, uint wParam, int lParam) {
        // Forwards to the ANSI SendMessageA with the same four arguments.
        return SendMessageA(hWnd, Msg, wParam, lParam);
    }

    internal static unsafe int cly(CDateTimeCtrl* self, sbyte* pstrFormat) {
        // Window handle is read from offset 32; the format string pointer travels as lParam, cast
        // to a 32-bit int.
        return SendMessageA((HWND__*)(*(int*)(unchecked((nint)self + 32))), 4101u, 0u, (int)pstrFormat);
    }

    internal static unsafe ATL.CTime* clw(ATL.CTime* self) {
        *(long*)self = 0L;
        return self;
    }

    internal static unsafe void cmb(CWnd* self, CDataExchange* pDX) {
    }

    internal static unsafe void cmc(CWnd* self) {
        // cmc disables and cmd enables the window whose handle is at offset 32.
        EnableWindow((HWND__*)(*(int*)(unchecked((nint)self + 32))), 0);
    }

    internal static unsafe void cmd(CWnd* self) {
        EnableWindow((HWND__*)(*(int*)(unchecked((nint)self + 32))), 1);
    }

    internal static unsafe void cmj(CObject* self) {
    }

    internal static unsafe CObject* cmk(CObject* self) {
        return self;
    }

    internal static void cml(int hr) {
        // Every path throws: this one code becomes an MFC memory exception, all others an OLE
        // exception carrying hr.
        if (hr == -2147024882) {
            AfxThrowMemoryException();
        }
        AfxThrowOleException(hr);
    }

    internal static unsafe CRuntimeClass* cmo() {
        return eid();
    }

    internal static unsafe void cmu(CSetSingleSensorTime* self, CDataExchange* pDX) {
        // Binds control ID 9000 to the embedded control at offset 168.
        DDX_Control(pDX, 9000, (CWnd*)(unchecked((nint)self + 168)));
    }

    internal static unsafe void* @new(uint size, void* _Where, g.__clr_placement_new_t placement) {
        // Placement form: the size is ignored and the caller's storage is returned unchanged.
        return _Where;
    }

    internal static unsafe void delete(void* pointer, void* where, g.__clr_placement_new_t placement) {
    }

    internal static unsafe void* @new(uint _Size, void* _Where) {
        return _Where;
    }

    internal static int HRESULT_FROM_WIN32(uint x) {
        uint result;
        // Values that are zero or negative as int (high bit set) pass through unchanged.
        if ((int)x <= 0) {
            result = x;
        } else {
            // Keeps the low 16 bits, ORs in 7 in bits 16–23 and sets the sign bit; e.g. x = 5
            // gives 0x80070005.
            result = (x & 65535u) | 7u << 16 | 2147483648U;
        }

        return (int)result;
    }

    internal static unsafe int cmz(uint* piResult, uint iLeft, uint iRight) {
        // Multiplying in 64 bits makes the product exact; e.g. 65536 × 65536 = 4294967296 exceeds
        // uint and returns the failure code, leaving *piResult untouched.
        ulong product = (ulong)iLeft * iRight;
        if (product > 4294967295UL) {
            return unchecked((int)(0x80070216));
        }
        *piResult = (uint)product;
        return 0;
    }

    internal static unsafe int cna(uint* piResult, uint iLeft, uint iRight) {
        ulong product = (ulong)iLeft * iRight;
        if (product > 4294967295UL) {
            return unchecked((int)(0x80070216));
        }
        *piResult = (uint)product;
        return 0;
    }

    internal static unsafe ATL.gr* cnb(ATL.gr* self, sbyte* text) {
        // cnb through cnx only return self; the text argument is never read.
        return self;
    }

    internal static unsafe ATL.gt* cnc(ATL.gt* self, sbyte* text) {
        return self;
    }

    internal static unsafe ATL.gv* cnd(ATL.gv* self, sbyte* text) {
        return self;
    }

    internal static unsafe ATL.gx* cne(ATL.gx* self, sbyte* text) {
        return self;
    }

    internal static unsafe ATL.gz* cnf(ATL.gz* self, sbyte* text) {
        return self;
    }

    internal static unsafe ATL.hb* cng(ATL.hb* self, sbyte* text) {
        return self;
    }

    internal static unsafe ATL.hd* cnh(ATL.hd* self, sbyte* text) {
        return self;
    }

    internal static unsafe ATL.hf* cni(ATL.hf* self, sbyte* text) {
        return self;
    }

    internal static unsafe ATL.hh* cnj(ATL.hh* self, sbyte* text) {
        return self;
    }

    internal static unsafe ATL.hj* cnk(ATL.hj* self, sbyte* text) {
        return self;
    }

    internal static unsafe ATL.hl* cnl(ATL.hl* self, sbyte* text) {
        return self;
    }

    internal static unsafe ATL.hn* cnm(ATL.hn* self, sbyte* text) {
        return self;
    }

    internal static unsafe ATL.hp* cnn(ATL.hp* self, sbyte* text) {
        return self;
    }

    internal static unsafe ATL.hs* cno(ATL.hs* self, sbyte* text) {
        return self;
    }

    internal static unsafe ATL.hu* cnp(ATL.hu* self, sbyte* text) {
        return self;
    }

    internal static unsafe ATL.hw* cnq(ATL.hw* self, sbyte* text) {
        return self;
    }

    internal static unsafe ATL.hy* cnr(ATL.hy* self, sbyte* text) {
        return self;
    }

    internal static unsafe ATL.ia* cns(ATL.ia* self, sbyte* text) {
        return self;
    }

    internal static unsafe ATL.ic* cnt(ATL.ic* self, sbyte* text) {
        return self;
    }

    internal static unsafe ATL.ig* cnu(ATL.ig* self, sbyte* text) {
        return self;
    }

    internal static unsafe ATL.ii* cnv(ATL.ii* self, sbyte* text) {
        return self;
    }

    internal static unsafe ATL.ik* cnw(ATL.ik* self, sbyte* text) {
        return self;
    }

    internal static unsafe ATL.im* cnx(ATL.im* self, sbyte* text) {
        return self;
    }

    internal static unsafe void cnz(ATL.CComCriticalSection* self) {
    }

    internal static unsafe int coa(ATL.CComCriticalSection* self) {
        int result = 0;
        // Critical section at self is initialized through eij with zero arguments; a zero result
        // means failure and the last Win32 error is converted the same way HRESULT_FROM_WIN32
        // does.
        if (eij((_RTL_CRITICAL_SECTION*)self, 0u, 0u) == 0) {
            uint error = GetLastError();
            uint hr;
            if ((int)error <= 0) {
                hr = error;
            } else {
                hr = (uint)(int)((error & (uint)65535) | (uint)7 << 16 | 2147483648U);
            }

            result = (int)hr;
        }

        // Returns 0 on success, otherwise the converted HRESULT.
        return result;
    }

    internal static unsafe int cob(ATL.CComCriticalSection* self) {
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)self);
        return 0;
    }

    internal static unsafe HINSTANCE__* coc(ATL.CAtlBaseModule* self) {
        // Instance handle stored at offset 4.
        return (HINSTANCE__*)(*(int*)(unchecked((nint)self + 4)));
    }

    internal static unsafe void* cog(ATL.CWin32Heap* self, uint nBytes) {
        // cog, coh and coj all use the heap handle at offset 4 with no flags.
        return HeapAlloc((void*)(*(int*)(unchecked((nint)self + 4))), 0u, nBytes);
    }

    internal static unsafe void coh(ATL.CWin32Heap* self, void* p) {
        // A null pointer is skipped instead of being passed to HeapFree.
        if (p != null) {
            HeapFree((void*)(*(int*)(unchecked((nint)self + 4))), 0u, p);
        }
    }

    internal static unsafe uint coj(ATL.CWin32Heap* self, void* p) {
        return HeapSize((void*)(*(int*)(unchecked((nint)self + 4))), 0u, p);
    }

    internal static unsafe ATL.CComBSTR* coo(ATL.CComBSTR* self, ATL.CComBSTR* src) {
        char* result = cop(src);
        *(int*)self = (int)result;
        // A null source copies to null without error; only a non-null source whose copy came back
        // null reaches cml and throws the memory exception.
        if (*(int*)src != 0 && result == null) {
            cml(-2147024882);
        }

        return self;
    }

    internal static unsafe char* cop(ATL.CComBSTR* self) {
        uint bstr = (uint)(*(int*)self);
        if (bstr == 0u) {
            return null;
        }

        // Copies by byte length, so the new string keeps the exact byte count of the source rather
        // than stopping at a terminator.
        uint byteLength = SysStringByteLen((char*)bstr);
        return SysAllocStringByteLen((sbyte*)(*(int*)self), byteLength);
    }

    internal static unsafe bool coq(ATL.CComBSTR* self) {
        // True when the string pointer is null.
        return *(int*)self == 0;
    }

    internal static unsafe ATL.CComVariant* cpx(ATL.CComVariant* self, ATL.CComVariant* varSrc) {
        *(short*)self = 0;
        int hr = VariantCopy((tagVARIANT*)self, (tagVARIANT*)varSrc);
        if (hr < 0) {
            *(short*)self = 10;
            *(int*)(unchecked((nint)self + 8)) = hr;
            cml(hr);
        }

        return self;
    }

    internal static unsafe int cpy(ATL.CComVariant* self, tagVARIANT* pSrc) {
        // Unlike cpx and cpz, returns the HRESULT and throws nothing.
        return VariantCopy((tagVARIANT*)self, pSrc);
    }

    internal static unsafe void cpz(ATL.CComVariant* self, tagVARIANT* pSrc) {
        int hr = VariantCopy((tagVARIANT*)self, pSrc);
        if (hr < 0) {
            *(short*)self = 10;
            *(int*)(unchecked((nint)self + 8)) = hr;
            cml(hr);
        }
    }

    internal static unsafe ATL.CNilStringData* cqb(ATL.CNilStringData* self) {
        *(int*)self = 0;
        *(int*)(unchecked((nint)self + 12)) = 2;
        *(int*)(unchecked((nint)self + 4)) = 0;
        *(int*)(unchecked((nint)self + 8)) = 0;
        *(short*)(unchecked((nint)self + 16)) = 0;
        *(short*)(unchecked((nint)self + 18)) = 0;
        return self;
    }

    internal static unsafe void cqc(ATL.CNilStringData* self, ATL.IAtlStringMgr* pMgr) {
        *(int*)self = (int)pMgr;
    }

    internal static unsafe ATL.CFileTimeSpan* cqd(ATL.CFileTimeSpan* self, ATL.CFileTimeSpan* span) {
        *(long*)self = *(long*)span;
        return self;
    }

    internal static unsafe CRect* cqe(CRect* self) {
        *(int*)self = 0;
        *(int*)(unchecked((nint)self + 4)) = 0;
        *(int*)(unchecked((nint)self + 8)) = 0;
        *(int*)(unchecked((nint)self + 12)) = 0;
        return self;
    }

    internal static int _AfxInitManaged() {
        return 0;
    }

    internal static unsafe int cqf(CArchive* self) {
        // Returns 1 when bit 0 of the flags at offset 24 is clear, 0 when it is set; cvt branches
        // on the same bit.
        return ~(*(int*)(unchecked((nint)self + 24))) & 1;
    }

    internal static unsafe CArchive* cqg(CArchive* self, CArchive* arSrc) {
        // The source archive is not read; only eie is applied to the field at offset 20.
        eie(unchecked((ATL.dr*)((nint)self + 20)));
        return self;
    }

    internal static unsafe void cqh(CArchive* self, void* lpBuf, uint nCount) {
        // A short count from eiq raises an end-of-file archive exception.
        if (eiq(self, lpBuf, nCount) != nCount) {
            AfxThrowArchiveException(CArchiveException.endOfFile, null);
        }
    }

    internal static unsafe CDumpContext* cqi(CDumpContext* self, CDumpContext* dcSrc) {
        return self;
    }

    internal static unsafe ATL.CHandle* cqj(ATL.CHandle* self, ATL.CHandle* h) {
        // Move: the handle is taken from h and h is zeroed, so only self owns it afterwards.
        void* handle = (void*)(*(int*)h);
        *(int*)h = 0;
        *(int*)self = (int)handle;
        return self;
    }

    internal static unsafe void cqk(ATL.CHandle* self, void* h) {
        *(int*)self = (int)h;
    }

    internal static unsafe void* cql(ATL.CHandle* self) {
        int handle = *(int*)self;
        *(int*)self = 0;
        return (void*)handle;
    }

    internal static unsafe ATL.CAtlReleaseManagedClassFactories* cqv(ATL.CAtlReleaseManagedClassFactories* self) {
        return self;
    }

    internal static unsafe void cqx() {
        // Registers cqy to run at exit.
        _atexit_m((delegate*<void>)(unchecked((delegate*<void>)(&cqy))));
    }

    internal static unsafe ATL.CRegKey* cqz(ATL.CRegKey* self, ATL.CRegKey* key) {
        // Move of all three fields (key, access flags, transaction pointer); the source is zeroed
        // so only self owns the key.
        uint samWOW64 = (uint)(*(int*)(unchecked((nint)key + 4)));
        ATL.CAtlTransactionManager* transactionManager = (ATL.CAtlTransactionManager*)(*(int*)(unchecked((nint)key + 8)));
        HKEY__* hKey = (HKEY__*)(*(int*)key);
        *(int*)key = 0;
        *(int*)(unchecked((nint)key + 4)) = 0;
        *(int*)(unchecked((nint)key + 8)) = 0;
        *(int*)self = (int)hKey;
        *(int*)(unchecked((nint)self + 4)) = (int)samWOW64;
        *(int*)(unchecked((nint)self + 8)) = (int)transactionManager;

        return self;
    }

    internal static unsafe HKEY__* cra(ATL.CRegKey* self) {
        // Detach returns the key and clears every field, including the flags and transaction
        // pointer.
        int hKey = *(int*)self;
        *(int*)self = 0;
        *(int*)(unchecked((nint)self + 4)) = 0;
        *(int*)(unchecked((nint)self + 8)) = 0;
        return (HKEY__*)hKey;
    }

    internal static unsafe void crb(ATL.CRegKey* self, HKEY__* hKey) {
        *(int*)self = (int)hKey;
        *(int*)(unchecked((nint)self + 4)) = 0;
        *(int*)(unchecked((nint)self + 8)) = 0;
    }

    internal static unsafe int crd(ATL._ATL_WIN_MODULE70* pWinModule) {
        // Rejects a null pointer, or a first field other than 44, with the same failure code
        // before touching anything.
        if (pWinModule == null)
            return -2147024809;
        if (*(int*)pWinModule != 44)
            return -2147024809;
        *(int*)(unchecked((nint)pWinModule + 28)) = 0;
        return coa((ATL.CComCriticalSection*)(unchecked((nint)pWinModule + 4)));
    }

    internal static unsafe ATL.IAtlStringMgr* crl(ATL.CAtlStringMgr* self) {
        return unchecked((ATL.IAtlStringMgr*)self);
    }

    internal static unsafe ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* crp(ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* self) {
        crg();
        return self;
    }

    internal static unsafe void* crq(ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* self) {
        return unchecked((void*)self);
    }

    internal static void crr() {
        crg();
    }

    internal static unsafe void* crt(CPlex* self) {
        // Data follows an 8-byte header at the start of the block.
        return unchecked((void*)((nint)self + 8));
    }

    internal static unsafe int crv(ATL.COleDateTime* self, _SYSTEMTIME* systimeSrc) {
        // cod converts the SYSTEMTIME and writes the double stored in self.
        return cod(systimeSrc, (double*)self);
    }

    internal static unsafe void csa(Microsoft.VisualC.MFC.CWinFormsControlSite* self, object sender, System.EventArgs e) {
        // The event arrives on a sub-object 240 bytes into the site; subtracting 240 recovers the
        // containing object before the call.
        eiu(unchecked((Microsoft.VisualC.MFC.CWinFormsControlSite*)((nint)self - 240)));
    }

    internal static unsafe void csb(Microsoft.VisualC.MFC.CWinFormsControlSite* self, object sender, System.EventArgs e) {
        eip(unchecked((COleControlSite*)((nint)self - 240)));
    }

    internal static unsafe Gdiplus.SizeF* csc(Gdiplus.SizeF* self, Gdiplus.SizeF* size) {
        *(float*)self = *(float*)size;
        *(float*)(unchecked((nint)self + 4)) = *(float*)(unchecked((nint)size + 4));
        return self;
    }

    internal static unsafe Gdiplus.Size* csd(Gdiplus.Size* self, Gdiplus.Size* size) {
        *(int*)self = *(int*)size;
        *(int*)(unchecked((nint)self + 4)) = *(int*)(unchecked((nint)size + 4));
        return self;
    }

    internal static unsafe Gdiplus.PointF* cse(Gdiplus.PointF* self, Gdiplus.PointF* point) {
        *(float*)self = *(float*)point;
        *(float*)(unchecked((nint)self + 4)) = *(float*)(unchecked((nint)point + 4));
        return self;
    }

    internal static unsafe Gdiplus.Point* csf(Gdiplus.Point* self, Gdiplus.Point* point) {
        *(int*)self = *(int*)point;
        *(int*)(unchecked((nint)self + 4)) = *(int*)(unchecked((nint)point + 4));
        return self;
    }

    internal static unsafe Gdiplus.StringFormat* csg(Gdiplus.StringFormat* self, Gdiplus.StringFormat* source) {
        *(int*)self = 0;
        *(int*)(unchecked((nint)self + 4)) = ((int)(GdipCloneStringFormat((Gdiplus.GpStringFormat*)(*(int*)source), (Gdiplus.GpStringFormat**)self)));
        return self;
    }

    internal static unsafe void csi(Gdiplus.GraphicsPath* self, Gdiplus.GpPath* nativePathArg) {
        *(int*)self = (int)nativePathArg;
    }

    internal static unsafe Gdiplus.Status csj(Gdiplus.GraphicsPath* self, Gdiplus.Status status) {
        // Only a non-Ok status is written to offset 4, so an earlier error is kept after later
        // successes.
        if (status != Gdiplus.Status.Ok) {
            *(int*)(unchecked((nint)self + 4)) = ((int)(status));

            return status;
        }

        return Gdiplus.Status.Ok;
    }

    internal static unsafe ATL.ATLImplementationDetails.CImageStaticInitializer* cso(ATL.ATLImplementationDetails.CImageStaticInitializer* self) {
        csk();
        csl();
        return self;
    }

    internal static unsafe ATL.CImage.CInitGDIPlus* csq(ATL.CImage.CInitGDIPlus* self) {
        *(int*)self = 0;
        *(int*)(unchecked((nint)self + 28)) = 0;
        *(int*)(unchecked((nint)self + 32)) = 0;
        if (eij(unchecked((_RTL_CRITICAL_SECTION*)((nint)self + 4)), 0u, 0u) == 0) {
            uint error = GetLastError();
            int hr;
            if ((int)error <= 0) {
                hr = (int)error;
            } else {
                // Same conversion as HRESULT_FROM_WIN32; e.g. error 8 gives 0x80070008.
                hr = (int)error & 65535 | -2147024896;
            }

            *(int*)(unchecked((nint)self + 32)) = hr;
        }

        return self;
    }

    internal static unsafe void csr(ATL.CImage.CInitGDIPlus* self) {
        css(self);
    }

    internal static unsafe void css(ATL.CImage.CInitGDIPlus* self) {
        uint gdiplusToken;
        _RTL_CRITICAL_SECTION* section = unchecked((_RTL_CRITICAL_SECTION*)((nint)self + 4));

        // Token is read, shut down and cleared under the lock, so only one caller can shut down a
        // given token and later calls find zero.
        EnterCriticalSection(section);
        gdiplusToken = (uint)(*(int*)self);
        if (gdiplusToken != 0)
        {
            GdiplusShutdown(gdiplusToken);
        }
        *(int*)self = 0;
        LeaveCriticalSection(section);
    }

    internal static unsafe ATL.CImage.CDCCache* cst(ATL.CImage.CDCCache* self) {
        *(int*)self = 0;
        *(int*)(unchecked((nint)self + 4)) = 0;
        *(int*)(unchecked((nint)self + 8)) = 0;
        *(int*)(unchecked((nint)self + 12)) = 0;
        return self;
    }

    internal static unsafe void csu(ATL.CImage.CDCCache* self) {
        // Four handle slots of 4 bytes each; nonzero ones are deleted, but the slots are not
        // cleared afterwards.
        for (int i = 0; i < 4; i++) {
            uint hdc = (uint)(*(int*)(unchecked(i * 4 + (nint)self)));
            if (hdc != 0u) {
                DeleteDC((HDC__*)hdc);
            }
        }
    }

    internal static void cta(int hr) {
        // Only negative HRESULTs throw; zero and positive values return normally.
        if (hr < 0) {
            _com_issue_error(hr);
        }
    }

    internal static unsafe _variant_t* cte(_variant_t* self, _variant_t* varSrc) {
        // Destination is initialized first because VariantCopy clears its target before copying.
        VariantInit(unchecked((tagVARIANT*)(self)));
        int hr = VariantCopy(unchecked((tagVARIANT*)(self)), unchecked((tagVARIANT*)(varSrc)));
        if (hr < 0) {
            _com_issue_error(hr);
        }

        return self;
    }

    internal static uint cti(uint key) {
        // Drops the low four bits; e.g. 0x1230 gives 0x123, so keys differing only in those bits
        // map alike.
        return key >> 4;
    }

    internal static unsafe void ctj(std.exception_ptr* self) {
        __ExceptionPtrDestroy((void*)self);
    }

    internal static unsafe std.exception_ptr* ctk(std.exception_ptr* self, std.exception_ptr* _Rhs) {
        *(int*)self = 0;
        *(int*)(unchecked((nint)self + 4)) = 0;
        __ExceptionPtrCopy((void*)self, (void*)_Rhs);
        return self;
    }

    internal static unsafe std.ld* ctp(std.ld* self, std.ld* other) {
        return self;
    }

    internal static unsafe std._Iterator_base12* ctq(std._Iterator_base12* self, std._Iterator_base12* _Right) {
        *(int*)(unchecked((nint)self + 4)) = 0;
        *(int*)self = *(int*)_Right;
        return self;
    }

    internal static unsafe std._Iterator_base12* ctr(std._Iterator_base12* self, std._Iterator_base12* _Right) {
        *(int*)self = *(int*)_Right;
        return self;
    }

    internal static unsafe void cts() {
        // Stores the registered message number in the static bmb for later use.
        bmb = RegisterWindowMessageA(bju);
    }

    internal static unsafe CXTPCalendarView.CUndoBuffer.SUndoAction* cua(CXTPCalendarView.CUndoBuffer.SUndoAction* self, CXTPCalendarView.CUndoBuffer.SUndoAction* src) {
        // Only the fields at offsets 4 and 12 are copied through cud; offset 0 is left as it was.
        cud(unchecked((ne*)((nint)self + 4)), unchecked((ne*)((nint)src + 4)));
        cud(unchecked((ne*)((nint)self + 12)), unchecked((ne*)((nint)src + 12)));
        return self;
    }

    internal static unsafe CXTPCalendarEvent* cuc(ne* self) {
        return (CXTPCalendarEvent*)(*(int*)(unchecked((nint)self + 4)));
    }

    internal static unsafe ushort* cui(ATL.pg* self, int nIndex) {
        // Valid range is 0 to count − 1 with the count at offset 4; elements are 2 bytes from the
        // buffer at offset 0.
        if (nIndex >= 0 && nIndex < *(int*)(unchecked((nint)self + 4))) {
            return (ushort*)(unchecked(nIndex * 2 + *(int*)self));
        }

        // Out-of-range indexes throw through cml, so the null return is never reached by a normal
        // path.
        cml(-2147483637);
        return null;
    }

    internal static unsafe void cuj(ATL.pg* self) {
        uint data = (uint)(*(int*)self);
        if (data != 0) {
            // Releases the buffer with free, then resets both the count and the field at offset 8
            // even when no buffer was held.
            free((void*)data);
            *(int*)self = 0;
        }

        *(int*)(unchecked((nint)self + 4)) = 0;
        *(int*)(unchecked((nint)self + 8)) = 0;
    }

    internal static unsafe int cuk(ATL.pg* self) {
        return *(int*)(unchecked((nint)self + 4));
    }

    internal static unsafe ATL.pg* cul(ATL.pg* self) {
        *(int*)self = 0;
        *(int*)(unchecked((nint)self + 4)) = 0;
        *(int*)(unchecked((nint)self + 8)) = 0;
        return self;
    }

    internal static unsafe int cuw(uint* ptResult, uint tLeft, uint tRight) {
        // Overflow test without wrapping: tLeft must not exceed 0xFFFFFFFF − tRight; e.g.
        // 0xFFFFFFF0 + 0x20 fails and leaves *ptResult untouched.
        if (((uint)tLeft > (uint)0xFFFFFFFF - (uint)tRight)) {
            return unchecked((int)(0x80070216));
        }

        *(int*)ptResult = (int)(tLeft + tRight);

        return 0;
    }

    internal static unsafe int cux(uint* ptResult, uint tLeft, uint tRight) {
        if (((uint)tLeft > (uint)0xFFFFFFFF - (uint)tRight)) {
            return unchecked((int)(0x80070216));
        }

        *(int*)ptResult = (int)(tLeft + tRight);

        return 0;
    }

    internal static unsafe int cuy(int* ptResult, int tLeft, int tRight) {
        // For a non-negative tLeft, the sum fits when tRight ≤ int.MaxValue − tLeft; e.g.
        // int.MaxValue − 10 plus 11 fails.
        if (int.MaxValue - tLeft < tRight) {
            return unchecked((int)(0x80070216));
        }

        *ptResult = tLeft + tRight;
        return 0;
    }

    internal static unsafe void cuz(ATL.pg* self) {
        cuj(self);
    }

    internal static int cva(int n, uint nAlign) {
        // Rounds n up to a multiple of nAlign, which must be a power of two for the mask to work;
        // e.g. n = 13, nAlign = 8 gives 20 & ~7 = 16.
        return unchecked(((int)nAlign + n - 1 & ~((int)nAlign - 1)));
    }

    internal static unsafe void cvd(re* self, re* pNewList) {
        // A null list throws; otherwise nodes are walked from the head at offset 4.
        if (pNewList == null) {
            AfxThrowInvalidArgException();
        }
        else {
            __POSITION* position = (__POSITION*)(*(int*)(unchecked((nint)pNewList + 4)));
            while (position != null) {
                re.CNode* node = (re.CNode*)position;
                // Next pointer (node offset 0) is read before the call; the element at node offset
                // 8 is passed to the cvd overload taking a uint*.
                position = (__POSITION*)(*(int*)position);
                cvd(self, (uint*)(unchecked((nint)node + 8)));
            }
        }
    }

    internal static unsafe void cve(re* self) {
        *(int*)(unchecked((nint)self + 12)) = 0;
        *(int*)(unchecked((nint)self + 16)) = 0;

        *(int*)(unchecked((nint)self + 8)) = 0;
        *(int*)(unchecked((nint)self + 4)) = 0;

        // Node blocks chained from offset 20 are handed to eiw, then the chain pointer is cleared.
        eiw((CPlex*)(*(int*)(unchecked((nint)self + 20))));
        *(int*)(unchecked((nint)self + 20)) = 0;
    }

    internal static unsafe void cvk(CMFCRestoredTabInfo* self) {
        eii(unchecked((ATL.dr*)(self)));
    }

    internal static unsafe __POSITION* cvo(re* self) {
        // Head position; null when the list is empty.
        return (__POSITION*)(*(int*)(unchecked((nint)self + 4)));
    }

    internal static unsafe uint* cvp(re* self, __POSITION** rPosition) {
        re.CNode* node = (re.CNode*)(*(int*)rPosition);
        *(int*)(rPosition) = *(int*)node;
        return unchecked((uint*)((nint)node + 8));
    }

    internal static unsafe void cvq(rw* self, uint key, CXTPImageManagerIcon* newValue) {
        *(int*)cvw(self, key) = (int)newValue;
    }

    internal static unsafe int cvs(uint* pElement1, uint* pElement2) {
        // Either pointer null throws; otherwise returns 1 for equal values and 0 otherwise.
        if (pElement1 == null || pElement2 == null) {
            AfxThrowInvalidArgException();
        }
        return *(int*)pElement1 == *(int*)pElement2 ? 1 : 0;
    }

    internal static unsafe void cvt(CArchive* ar, uint* pElements, int nCount) {
        // A null array is allowed only when nCount is 0.
        if (nCount != 0 && pElements == null) {
            AfxThrowInvalidArgException();
        }

        uint remaining = (uint)nCount;
        uint* current = pElements;
        if (((*(int*)(unchecked((nint)ar + 24))) & 1) == 0) {
            while (remaining > 0u) {
                // Chunks of at most 536870911 elements keep the byte count within uint: 536870911
                // × 4 = 2147483644.
                uint chunk = remaining >= 536870911u ? 536870911u : remaining;
                eir(ar, (void*)current, chunk * 4u);
                remaining -= chunk;
                current += chunk;
            }
        }
        else {
            while (remaining > 0u) {
                uint chunk = remaining >= 536870911u ? 536870911u : remaining;
                uint byteCount = chunk * 4u;
                // A short transfer raises an end-of-file archive exception and ends the loop.
                if (eiq(ar, (void*)current, byteCount) != byteCount) {
                    AfxThrowArchiveException(CArchiveException.endOfFile, null);
                    return;
                }
                remaining -= chunk;
                current += chunk;
            }
        }
    }
}
