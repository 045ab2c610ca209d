/*
 * Static helpers that work on native object layouts through raw pointer arithmetic: fixed byte
 * offsets into windows, dialogs, strings, rectangles and thread objects are read and written
 * directly, and stored pointers are handled as 32-bit ints. One group keeps a managed server
 * object reachable from native memory through a GCHandle whose address sits in a native slot;
 * AllocServerHandle must run before any get or set, GetClientService creates the server on first
 * use, and FreeServerHandle ends the handle. A string group picks between an inline buffer and a
 * heap pointer by the capacity at offset 20, and the allocation helpers switch to a 32-byte
 * aligned block once a request reaches 4096 bytes. The remaining methods read the window handle at
 * offset 32 of a window wrapper and forward to Win32 calls or to the short-named helpers, and
 * supply dialog message, timer and data-exchange handlers.
 */
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    internal static unsafe void DestroyExceptionPtr(std.exception_ptr* ptr)
    {
        // The exception pointer object is handed over untyped, so its layout stays opaque here.
        __ExceptionPtrDestroy((void*)ptr);
    }

    internal static unsafe std.exception_ptr* AssignExceptionPtr(std.exception_ptr* ptr, std.exception_ptr* _Rhs)
    {
        // Copies the right-hand exception pointer into ptr, then returns ptr so assignments can be
        // chained.
        __ExceptionPtrCopy((void*)ptr, (void*)_Rhs);
        return ptr;
    }

    /// <summary>
    /// Clears the int at offset 4 of the target and copies only the first int from _Right, so the
    /// target takes the source's value at offset 0 while its offset-4 int is reset rather than
    /// copied.
    /// </summary>
    internal static unsafe std._Iterator_base12* AssignIteratorBase(std._Iterator_base12* iterator, std._Iterator_base12* _Right)
    {
        *(int*)((byte*)iterator + 4) = 0;
        *(int*)iterator = *(int*)_Right;
        return iterator;
    }

    /// <summary>
    /// Unlike AssignIteratorBase, copies the first int only and leaves the int at offset 4 as it
    /// was.
    /// </summary>
    internal static unsafe std._Iterator_base12* CopyIteratorProxy(std._Iterator_base12* iterator, std._Iterator_base12* _Right)
    {
        *(int*)iterator = *(int*)_Right;
        return iterator;
    }

    internal static unsafe std.ds* AssignEmpty(std.ds* target, std.ds* source)
    {
        return target;
    }

    internal static int CheckThreadResult(int _Res)
    {
        // Zero is passed through untouched; any other result goes to ctr, and the method returns 0
        // whenever ctr returns.
        if (_Res != 0)
        {
            ctr(_Res);
        }
        return 0;
    }

    internal static unsafe void DestroyThread(std.thread* thread)
    {
        // The int at offset 4 is the same value IsThreadJoinable tests, so destroying a thread
        // object whose value there is still nonzero calls terminate; callers must clear it first.
        if (*(int*)((byte*)thread + 4) != 0)
        {
            terminate();
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsThreadJoinable(std.thread* thread)
    {
        return *(int*)((byte*)thread + 4) != 0;
    }

    internal static unsafe void DestroyThreadArgs(al.__l2.du* args)
    {
    }

    /// <summary>
    /// Packs four pointers as 32-bit ints at offsets 0, 4, 8 and 12, 16 bytes in all, which matches
    /// the 16-byte size that DeleteThreadState and DestroyThreadStateHolder pass to delete for the
    /// state that GetThreadArgs reads back as this block.
    /// </summary>
    internal static unsafe al.__l2.du* InitThreadArgs(al.__l2.du* args, ATL.dt* first, ATL.dt* second, ATL.dt* third, ATL.dt* fourth)
    {
        *(int*)args = (int)first;
        *(int*)((byte*)args + 4) = (int)second;
        *(int*)((byte*)args + 8) = (int)third;
        *(int*)((byte*)args + 12) = (int)fourth;
        return args;
    }

    internal static unsafe dv* GetClientService(CAdaptorIBApp* app)
    {
        // The server slot is embedded at byte offset 204 of the app object and holds a GCHandle
        // address, so AllocServerHandle must already have filled it.
        dv* server = (dv*)((byte*)app + 204);
        // A handle allocated with a null target reads back null here, so the first call creates
        // the server and later calls reuse it.
        if ((object)GetServer(server) == null)
        {
            SetServer(server, new CyreLia.TalteVelServer());
        }
        return server;
    }

    internal static unsafe CyreLia.TalteVelServer DereferenceServer(dv* server)
    {
        // GCHandle.FromIntPtr throws on a zero address, so this fails once FreeServerHandle has
        // cleared the slot.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)server));
        return (CyreLia.TalteVelServer)handle.Target;
    }

    /// <summary>
    /// Same read as DereferenceServer: turns the int in the slot back into a handle and returns its
    /// target, which is null until SetServer stores one.
    /// </summary>
    internal static unsafe CyreLia.TalteVelServer GetServer(dv* server)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)server));
        return (CyreLia.TalteVelServer)handle.Target;
    }

    internal static unsafe dv* SetServer(dv* server, CyreLia.TalteVelServer value)
    {
        // Replacing the handle target keeps the slot value unchanged, so anything holding the slot
        // address sees the new server.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)server));
        handle.Target = value;
        return server;
    }

    internal static unsafe void FreeServerHandle(dv* server)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)server));
        // Frees the handle, then zeroes the slot so later reads no longer see the released handle
        // address.
        handle.Free();
        *(int*)server = 0;
    }

    internal static unsafe dv* AllocServerHandle(dv* server)
    {
        // Allocates a normal handle with no target; the handle's address is narrowed with ToInt32
        // into the 4-byte slot.
        IntPtr handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        *(int*)server = handle.ToInt32();
        return server;
    }

    internal static unsafe std.thread* ConstructThread(std.thread* thread, al.__l2.du* _Fx)
    {
        bha(thread, _Fx);
        return thread;
    }

    internal static unsafe al.__l2.du* ForwardThreadArgs(al.__l2.du* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.fo* ReleaseThreadState(std.fn* holder)
    {
        // Reads the state pointer and zeroes the holder, giving ownership to the caller, so
        // DestroyThreadStateHolder on the emptied holder deletes nothing.
        std.fo* state = (std.fo*)*(int*)holder;
        *(int*)holder = 0;
        return state;
    }

    internal static unsafe std.fo* GetThreadState(std.fn* holder)
    {
        return (std.fo*)*(int*)holder;
    }

    internal static unsafe void DestroyThreadStateHolder(std.fn* holder)
    {
        // A holder emptied by ReleaseThreadState or MoveThreadStateHolder holds 0 and is skipped;
        // otherwise the 16-byte state is deleted.
        void* state = (void*)*(int*)holder;
        if (state != null)
        {
            delete(state, 16u);
        }
    }

    internal static unsafe std.fq* GetDeleter(std.fp* pair)
    {
        // The deleter has no data of its own, so the pair's address serves as the deleter's
        // address.
        return (std.fq*)pair;
    }

    internal static unsafe void DeleteThreadState(std.fq* deleter, std.fo* _Ptr)
    {
        delete((void*)_Ptr, 16u);
    }

    internal static unsafe std.fn* MoveThreadStateHolder(std.fn* holder, std.fn* _Right)
    {
        // Takes the state from _Right and zeroes it before storing it in holder, so only holder
        // deletes the state afterwards.
        std.fo* state = (std.fo*)*(int*)_Right;
        *(int*)_Right = 0;
        *(int*)holder = (int)state;
        return holder;
    }

    internal static unsafe std.fo* ExchangeThreadState(std.fo** _Val, void** _New_val)
    {
        // Returns the previous state pointer after storing the new one; for example old 0x2000
        // with new 0x3000 leaves 0x3000 in place and returns 0x2000.
        std.fo* old = *_Val;
        *_Val = (std.fo*)*_New_val;
        return old;
    }

    internal static unsafe std.fo* GetThreadStatePointer(std.fn* holder)
    {
        return (std.fo*)*(int*)holder;
    }

    internal static unsafe std.fq* GetThreadStateDeleter(std.fn* holder)
    {
        return (std.fq*)holder;
    }

    internal static unsafe std.fn* InitThreadStateHolder(std.fn* holder, std.fo* _Ptr)
    {
        *(int*)holder = (int)_Ptr;
        return holder;
    }

    internal static unsafe std.fq* ForwardDeleter(std.fq* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// The tag and deleter argument are ignored; only the state pointer is stored at offset 0 of
    /// the pair.
    /// </summary>
    internal static unsafe std.fp* InitPairWithDeleter(std.fp* pair, std._One_then_variadic_args_t tag, std.fq* _Val1, std.fo** state)
    {
        *(int*)pair = *(int*)state;
        return pair;
    }

    internal static unsafe al.__l2.du* GetThreadArgs(std.fo* _Tuple)
    {
        // The thread arguments start at offset 0 of the state, so a cast is enough to reach them.
        return (al.__l2.du*)_Tuple;
    }

    internal static unsafe al.__l2.du* ForwardTuple(al.__l2.du* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void DestroyTuple(al.__l2.du* _Obj)
    {
    }

    /// <summary>
    /// Same layout as InitPairWithDeleter: the pair is just the state pointer at offset 0.
    /// </summary>
    internal static unsafe std.fp* InitPair(std.fp* pair, std._Zero_then_variadic_args_t tag, std.fo** state)
    {
        *(int*)pair = *(int*)state;
        return pair;
    }

    internal static unsafe std.fo** ForwardStatePointer(std.fo** _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.ds* ConstructExactArgs(std.ds* target, std._Exact_args_t tag)
    {
        return target;
    }

    internal static unsafe std.fo** ForwardStatePointerValue(std.fo** _Arg)
    {
        return _Arg;
    }

    internal static unsafe uint GetIBResetStateTimeOut(CWinApp* app)
    {
        // Returns the fixed value 5000 whatever app is passed.
        return 5000u;
    }

    internal static unsafe void* GetAppContext(CWinApp* app)
    {
        return null;
    }

    internal static unsafe uint GetAppOptions(CWinApp* app)
    {
        return 0u;
    }

    internal static unsafe int HasAppOption32(CWinApp* app)
    {
        // Each HasAppOption method masks the int at offset 172 and returns the bit's own value,
        // not 0 or 1; with flags 42 this returns 32, HasAppOption8 returns 8, HasAppOption2
        // returns 2 and HasAppOption16 returns 0.
        return *(int*)((byte*)app + 172) & 32;
    }

    internal static unsafe int HasAppOption16(CWinApp* app)
    {
        return *(int*)((byte*)app + 172) & 16;
    }

    internal static unsafe int HasAppOption8(CWinApp* app)
    {
        return *(int*)((byte*)app + 172) & 8;
    }

    internal static unsafe int HasAppOption4(CWinApp* app)
    {
        return *(int*)((byte*)app + 172) & 4;
    }

    internal static unsafe int HasAppOption2(CWinApp* app)
    {
        return *(int*)((byte*)app + 172) & 2;
    }

    internal static unsafe int HasAppOption1(CWinApp* app)
    {
        return *(int*)((byte*)app + 172) & 1;
    }

    internal static unsafe void DumpObject(CObject* obj, CDumpContext* dc)
    {
    }

    internal static unsafe void AssertObjectValid(CObject* obj)
    {
    }

    internal static unsafe void SerializeObject(CObject* obj, CArchive* ar)
    {
    }

    internal static unsafe void DeleteObject(void* p)
    {
        delete(p);
    }

    /// <summary>
    /// Placement form: no memory is allocated, the given address is returned for construction in
    /// place.
    /// </summary>
    internal static unsafe void* @new(uint size, void* _Where, ah.__clr_placement_new_t tag)
    {
        return _Where;
    }

    internal static int int_Max()
    {
        // Same value as int.MaxValue; GetMaxStringSize returns this value too.
        return 2147483647;
    }

    internal static unsafe void* Allocate(uint _Bytes)
    {
        return @new(_Bytes);
    }

    internal static unsafe void OrphanAll(std._Container_base0* container)
    {
    }

    internal static unsafe void SwapContainer(std._Container_base0* container, std._Container_base0* other)
    {
    }

    internal static unsafe void AllocProxy(std._Container_base0* container, std._Fake_allocator* allocator)
    {
    }

    internal static unsafe std._Fake_proxy_ptr_impl* ConstructFakeProxy(std._Fake_proxy_ptr_impl* proxy, std._Fake_allocator* allocator, std._Container_base0* container)
    {
        return proxy;
    }

    internal static unsafe void DestroyFakeProxy(std._Fake_proxy_ptr_impl* proxy)
    {
    }

    internal static unsafe void ResetAdaptorConfig(CAdaptorImpl* adaptor)
    {
        // The adaptor configuration string lives at byte offset 1164; ResetAdaptorConfig and
        // SetAdaptorConfig both act on that same field.
        ctu((ATL.en*)((byte*)adaptor + 1164));
    }

    internal static unsafe void SetAdaptorConfig(CAdaptorImpl* adaptor, sbyte* lpszAdaptorConfig)
    {
        ctt((ATL.dt*)((byte*)adaptor + 1164), lpszAdaptorConfig);
    }

    internal static unsafe void DestroyStringPair(std.eg* pair)
    {
    }

    internal static unsafe void DestroyStringValue(std.ek* value)
    {
    }

    internal static unsafe std.em* GetStringAllocator(std.dq* str)
    {
        return (std.em*)str;
    }

    internal static unsafe std.em* GetStringAllocatorConst(std.dq* str)
    {
        return (std.em*)str;
    }

    /// <summary>
    /// Empty state: size 0 at offset 16, capacity 15 at offset 20, and a terminating zero in the
    /// first inline byte; capacity 15 keeps the inline branch of the readers below.
    /// </summary>
    internal static unsafe void InitEmptyString(std.dq* str)
    {
        *(int*)((byte*)str + 16) = 0;
        *(int*)((byte*)str + 20) = 15;
        *(sbyte*)str = 0;
    }

    internal static unsafe void DestroyStringBuffer(std.ek._Bxty* buffer)
    {
    }

    internal static unsafe sbyte* GetValueCharacters(std.ek* value)
    {
        sbyte* data = (sbyte*)value;
        // Capacity of 16 or more means the first int holds a heap pointer; below that, the
        // characters are stored inline at the object's start.
        if (*(uint*)((byte*)value + 20) >= 16u)
        {
            data = (sbyte*)*(int*)value;
        }
        return data;
    }

    internal static unsafe std.em* CopyAllocator(std.em* allocator, std.em* _Al)
    {
        return allocator;
    }

    internal static unsafe uint* MaxOf(uint* _Left, uint* _Right)
    {
        // Ties return _Left; with 7 and 7 the left pointer is returned.
        return *_Left >= *_Right ? _Left : _Right;
    }

    internal static unsafe std.em* GetPairAllocator(std.eg* pair)
    {
        return (std.em*)pair;
    }

    internal static unsafe std.em* GetPairAllocatorConst(std.eg* pair)
    {
        return (std.em*)pair;
    }

    internal static unsafe void AssignStringAllocator(std.dq* str, std.dq* _Right)
    {
    }

    internal static unsafe uint GetMaxStringSize(std.dq* str)
    {
        return 2147483647u;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsLargeString(std.ek* value)
    {
        // Same capacity test as GetValueCharacters, returning the branch choice itself.
        return *(uint*)((byte*)value + 20) >= 16u;
    }

    internal static unsafe sbyte* AllocateChars(std.em* allocator, uint _Count)
    {
        void* memory;
        // Requests of 4096 or more go through AllocateAligned, which hides a header before the
        // returned address; zero returns null without allocating.
        if (_Count >= 4096u)
        {
            memory = AllocateAligned(_Count);
        }
        else if (_Count != 0u)
        {
            memory = @new(_Count);
        }
        else
        {
            memory = null;
        }
        return (sbyte*)memory;
    }

    internal static unsafe void AssignChar(sbyte* _Left, sbyte* _Right)
    {
        *_Left = *_Right;
    }

    internal static unsafe uint GetMaxAllocatorSize(std.em* allocator)
    {
        // Reports uint.MaxValue, while GetMaxStringSize reports 2147483647.
        return uint.MaxValue;
    }

    internal static unsafe uint* MinOf(uint* _Left, uint* _Right)
    {
        // Ties return _Left as well: with 4 and 4 the first test is true, so the left pointer is
        // returned.
        return *_Right >= *_Left ? _Left : _Right;
    }

    internal static unsafe std.em* ForwardAllocator(std.em* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void DestroyCharPointer(sbyte** _Obj)
    {
    }

    /// <summary>
    /// Copies the pointer value as a 32-bit int.
    /// </summary>
    internal static unsafe void ConstructCharPointer(sbyte** _Obj, sbyte** source)
    {
        *(int*)_Obj = *(int*)source;
    }

    internal static unsafe sbyte* UnfancyPointer(sbyte* _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe void ConstructCharPointerCopy(sbyte** _Obj, sbyte** source)
    {
        *(int*)_Obj = *(int*)source;
    }

    internal static unsafe std.ek* AddressOfStringValue(std.ek* _Val)
    {
        return _Val;
    }

    internal static unsafe std.ek* AddressOfStringValueConst(std.ek* _Val)
    {
        return _Val;
    }

    internal static uint ConvertSize(uint _Count)
    {
        return _Count;
    }

    internal static unsafe void* AllocateBytes(uint _Bytes)
    {
        // Same size thresholds as AllocateChars: 4096 and above aligned, 1 to 4095 plain, 0 gives
        // null.
        if (_Bytes >= 4096u)
        {
            return AllocateAligned(_Bytes);
        }
        if (_Bytes != 0u)
        {
            return @new(_Bytes);
        }
        return null;
    }

    internal static unsafe std.ek._Bxty* InitStringBuffer(std.ek._Bxty* buffer)
    {
        *(int*)buffer = 0;
        return buffer;
    }

    internal static unsafe std.em* ForwardAllocatorRef(std.em* _Arg)
    {
        return _Arg;
    }

    internal static unsafe sbyte** AddressOfCharPointer(sbyte** _Val)
    {
        return _Val;
    }

    internal static unsafe void* VoidifyIterator(sbyte** _It)
    {
        return (void*)_It;
    }

    internal static unsafe sbyte** ForwardCharPointer(sbyte** _Arg)
    {
        return _Arg;
    }

    internal static unsafe sbyte** ForwardCharPointerRef(sbyte** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void* AllocateAligned(uint _Bytes)
    {
        // Adds 35 bytes: 31 to reach the next 32-byte boundary plus 4 for the saved block address.
        uint blockSize = _Bytes + 35u;
        // If adding 35 wraps past uint.MaxValue the sum is no larger than the request, so bim is
        // called for such sizes.
        if (blockSize <= _Bytes)
        {
            bim();
        }
        void* block = @new(blockSize);
        if (block != null)
        {
            // Rounds up to a multiple of 32; a block at 0x1004 gives 0x1027 masked to 0x1020,
            // leaving at least 4 bytes below it inside the block.
            void* aligned = (void*)(((uint)block + 35u) & 0xFFFFFFE0u);
            *((int*)aligned - 1) = (int)block;
            return aligned;
        }
        // Reached when @new returns null.
        _invalid_parameter_noinfo_noreturn();
        return null;
    }

    internal static unsafe void* @new(uint _Size, void* _Where)
    {
        return _Where;
    }

    internal static unsafe void* @new(uint size, void* _Where, q.__clr_placement_new_t tag)
    {
        return _Where;
    }

    internal static unsafe sbyte* GetAccountIdString(CTradeAccount* account)
    {
        // The account's id and name strings sit at offsets 24 and 48, and cth returns a character
        // pointer for each.
        return cth((ATL.en*)((byte*)account + 24));
    }

    internal static unsafe sbyte* GetAccountNameString(CTradeAccount* account)
    {
        return cth((ATL.en*)((byte*)account + 48));
    }

    internal static unsafe void ChangePasswordDoDataExchange(CChPswDlg* dialog, CDataExchange* pDX)
    {
        // Binds controls IDs 1 and 2 and the three edits 3014, 3016 and 3018 to the wrapper
        // members at offsets 168, 296, 448, 576 and 704.
        DDX_Control(pDX, 1, (CWnd*)((byte*)dialog + 168));
        DDX_Control(pDX, 2, (CWnd*)((byte*)dialog + 296));
        DDX_Control(pDX, 3014, (CWnd*)((byte*)dialog + 448));
        DDX_Control(pDX, 3016, (CWnd*)((byte*)dialog + 576));
        DDX_Control(pDX, 3018, (CWnd*)((byte*)dialog + 704));
        // The same three edit IDs are also exchanged as text with the strings at offsets 432, 436
        // and 440, after their controls are bound.
        DDX_Text(pDX, 3014, (ATL.dt*)((byte*)dialog + 432));
        DDX_Text(pDX, 3016, (ATL.dt*)((byte*)dialog + 436));
        DDX_Text(pDX, 3018, (ATL.dt*)((byte*)dialog + 440));
    }

    internal static unsafe AFX_MSGMAP* GetChangePasswordMessageMap(CChPswDlg* dialog)
    {
        return blq();
    }

    internal static unsafe void ChangePasswordCancel(CChPswDlg* dialog)
    {
        cuj((CDialog*)dialog);
    }

    internal static unsafe void ChangePasswordOnMove(CChPswDlg* dialog, int x, int y)
    {
    }

    internal static unsafe void ChangePasswordDlgHandler(CChPswDlg* dialog)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AreStringsDifferent(ATL.dt* str1, ATL.dt* str2)
    {
        // Compares str1 against the characters of str2 through cuc; any nonzero result counts as
        // different.
        return cuc(str1, cth((ATL.en*)str2)) != 0;
    }

    internal static unsafe int CreateDialogFromTemplateId(CDialog* dialog, uint nIDTemplate, CWnd* pParentWnd)
    {
        // The template ID is narrowed to 16 bits before bmb is called, so higher bits are dropped.
        return bmb(dialog, (ushort)nIDTemplate, pParentWnd);
    }

    internal static unsafe int SendMessage(HWND__* hWnd, uint Msg, uint wParam, int lParam)
    {
        return SendMessageA(hWnd, Msg, wParam, lParam);
    }

    internal static unsafe void SetEditLimitText(CEdit* edit, uint nMax)
    {
        // Sends message 197 with the limit in wParam to the edit's handle stored at offset 32.
        SendMessageA((HWND__*)*(int*)((byte*)edit + 32), 197u, nMax, 0);
    }

    internal static unsafe void GetWindowClientRect(CWnd* wnd, tagRECT* lpRect)
    {
        GetClientRect((HWND__*)*(int*)((byte*)wnd + 32), lpRect);
    }

    internal static unsafe int RectWidth(CRect* rect)
    {
        // Rectangles store left, top, right and bottom at offsets 0, 4, 8 and 12; a rectangle from
        // 10 to 30 has width 20.
        return *(int*)((byte*)rect + 8) - *(int*)rect;
    }

    internal static unsafe int RectHeight(CRect* rect)
    {
        return *(int*)((byte*)rect + 12) - *(int*)((byte*)rect + 4);
    }

    internal static unsafe tagRECT* RectToTagRect(CRect* rect)
    {
        return (tagRECT*)rect;
    }

    internal static unsafe void GetWindowScreenRect(CWnd* wnd, tagRECT* lpRect)
    {
        GetWindowRect((HWND__*)*(int*)((byte*)wnd + 32), lpRect);
    }

    internal static unsafe CRect* InitEmptyRect(CRect* rect)
    {
        *(int*)rect = 0;
        *(int*)((byte*)rect + 4) = 0;
        *(int*)((byte*)rect + 8) = 0;
        *(int*)((byte*)rect + 12) = 0;
        return rect;
    }

    internal static unsafe void delete(void* memory, void* place, i.__clr_placement_new_t tag)
    {
    }

    internal static unsafe CWinApp* AfxGetApp()
    {
        // The current app object pointer is read from offset 4 of the module state.
        return (CWinApp*)*(int*)((byte*)AfxGetModuleState() + 4);
    }

    internal static unsafe HICON__* LoadAppCursor(CWinApp* app, sbyte* lpszCursorName)
    {
        // The app argument is unused; LoadCursorA receives a null module handle.
        return LoadCursorA(null, lpszCursorName);
    }

    internal static unsafe int ShowMessageBox(CWnd* wnd, sbyte* lpszText, sbyte* lpszCaption, uint nType)
    {
        return cun(wnd, lpszText, lpszCaption, nType);
    }

    internal static unsafe void WndDoDataExchange(CWnd* wnd, CDataExchange* pDX)
    {
    }

    internal static unsafe void DisableWindow(CWnd* wnd)
    {
        EnableWindow((HWND__*)*(int*)((byte*)wnd + 32), 0);
    }

    internal static unsafe void EnableWindowOn(CWnd* wnd)
    {
        EnableWindow((HWND__*)*(int*)((byte*)wnd + 32), 1);
    }

    internal static unsafe void* @new(uint size, void* _Where, i.__clr_placement_new_t tag)
    {
        return _Where;
    }

    internal static unsafe AFX_MSGMAP* GetComboAutoMessageMap(CComboAuto* combo)
    {
        return bmw();
    }

    internal static unsafe int ComboAutoPreCreateWindow(CComboAuto* combo, tagCREATESTRUCTA* cs)
    {
        return cvg((CWnd*)combo, cs);
    }

    internal static unsafe int ComboAutoPreTranslateMessage(CComboAuto* combo, tagMSG* pMsg)
    {
        // For message 256 the flag at offset 388 is set, and cleared again when the key in wParam
        // is 46 or 8; the message is always passed on to cvh afterwards.
        if (*(int*)((byte*)pMsg + 4) == 256)
        {
            *(int*)((byte*)combo + 388) = 1;
            int key = *(int*)((byte*)pMsg + 8);
            if (key == 46 || key == 8)
            {
                *(int*)((byte*)combo + 388) = 0;
            }
        }
        return cvh((CWnd*)combo, pMsg);
    }

    internal static unsafe int ComboAutoStartTimer(CComboAuto* combo, uint wp, int lp)
    {
        *(int*)((byte*)combo + 384) = (int)wp;
        SetTimer((HWND__*)*(int*)((byte*)combo + 32), 1u, 1u, null);
        return 1;
    }

    internal static unsafe HBRUSH__* ComboAutoOnCtlColor(CComboAuto* combo, CDC* pDC, CWnd* pWnd, uint nCtlColor)
    {
        // Value 1 selects the embedded edit wrapper at offset 128 and value 2 the list wrapper at
        // offset 256; each is handed to cvb with pWnd's handle only while its own handle is still
        // 0, so this happens once per wrapper.
        if (nCtlColor == 1u)
        {
            CWnd* edit = (CWnd*)((byte*)combo + 128);
            if (edit == null || *(int*)((byte*)edit + 32) == 0)
            {
                HWND__* editHandle = pWnd == null ? null : (HWND__*)*(int*)((byte*)pWnd + 32);
                cvb((CWnd*)((byte*)combo + 128), editHandle);
            }
        }
        else if (nCtlColor == 2u)
        {
            CWnd* list = (CWnd*)((byte*)combo + 256);
            if (list == null || *(int*)((byte*)list + 32) == 0)
            {
                HWND__* listHandle = pWnd == null ? null : (HWND__*)*(int*)((byte*)pWnd + 32);
                cvb((CWnd*)((byte*)combo + 256), listHandle);
            }
        }
        // Every branch ends in cva, so the brush returned always comes from cva.
        return cva((CWnd*)combo, pDC, pWnd, nCtlColor);
    }

    internal static unsafe void ComboAutoOnDestroy(CComboAuto* combo)
    {
        // The embedded edit and list wrappers are passed to cuz before the combo itself goes to
        // cuy, and only those that still hold a handle.
        CWnd* edit = (CWnd*)((byte*)combo + 128);
        if (edit != null && *(int*)((byte*)edit + 32) != 0)
        {
            cuz(edit);
        }
        CWnd* list = (CWnd*)((byte*)combo + 256);
        if (list != null && *(int*)((byte*)list + 32) != 0)
        {
            cuz(list);
        }
        cuy((CWnd*)combo);
    }

    internal static unsafe void WndOnTimer(CWnd* wnd, uint nIDEvent)
    {
        cvc(wnd);
    }

    internal static unsafe int SendWndMessage(CWnd* wnd, uint message, uint wParam, int lParam)
    {
        return SendMessageA((HWND__*)*(int*)((byte*)wnd + 32), message, wParam, lParam);
    }

    internal static unsafe int SendWndMessageCopy(CWnd* wnd, uint message, uint wParam, int lParam)
    {
        return SendMessageA((HWND__*)*(int*)((byte*)wnd + 32), message, wParam, lParam);
    }

    internal static unsafe CPoint* InitPoint(CPoint* point, int initX, int initY)
    {
        *(int*)point = initX;
        *(int*)((byte*)point + 4) = initY;
        return point;
    }

    internal static unsafe CPoint* RectCenter(CRect* rect, CPoint* center)
    {
        *(int*)center = (*(int*)((byte*)rect + 8) + *(int*)rect) / 2;
        *(int*)((byte*)center + 4) = (*(int*)((byte*)rect + 12) + *(int*)((byte*)rect + 4)) / 2;
        return center;
    }

    internal static unsafe int ListBoxGetCount(CListBox* listBox)
    {
        // Message 395 takes no arguments and returns the value from SendMessageA unchanged.
        return SendMessageA((HWND__*)*(int*)((byte*)listBox + 32), 395u, 0u, 0);
    }

    internal static unsafe int ListBoxGetItemRect(CListBox* listBox, int nIndex, tagRECT* lpRect)
    {
        // The rectangle pointer is passed as a 32-bit lParam, so the list box writes the rectangle
        // for nIndex into lpRect.
        return SendMessageA((HWND__*)*(int*)((byte*)listBox + 32), 408u, (uint)nIndex, (int)lpRect);
    }

    internal static unsafe int KillWndTimer(CWnd* wnd, uint nIDEvent)
    {
        return KillTimer((HWND__*)*(int*)((byte*)wnd + 32), nIDEvent);
    }

    internal static unsafe int PostWndMessage(CWnd* wnd, uint message, uint wParam, int lParam)
    {
        return PostMessageA((HWND__*)*(int*)((byte*)wnd + 32), message, wParam, lParam);
    }

    internal static unsafe int ComboSelectString(CComboBox* combo, int nStartAfter, sbyte* lpszString)
    {
        return SendMessageA((HWND__*)*(int*)((byte*)combo + 32), 333u, (uint)nStartAfter, (int)lpszString);
    }

    internal static unsafe int ComboSetEditSel(CComboBox* combo, int nStartChar, int nEndChar)
    {
        // Packs the end in the high word and the start in the low word of lParam; start 2 and end
        // 5 give 0x00050002, and -1 becomes 0xFFFF.
        return SendMessageA((HWND__*)*(int*)((byte*)combo + 32), 322u, 0u, (ushort)nEndChar << 16 | (ushort)nStartChar);
    }

    internal static unsafe void ComboShowDropDown(CComboBox* combo, int bShowIt)
    {
        SendMessageA((HWND__*)*(int*)((byte*)combo + 32), 335u, (uint)bShowIt, 0);
    }

    internal static unsafe uint ComboGetEditSel(CComboBox* combo)
    {
        return (uint)SendMessageA((HWND__*)*(int*)((byte*)combo + 32), 320u, 0u, 0);
    }

    internal static unsafe int ComboGetInfo(CComboBox* combo, tagCOMBOBOXINFO* pcbi)
    {
        if (pcbi == null)
        {
            // A null pcbi raises an exception before any call is made.
            AfxThrowInvalidArgException();
        }
        return GetComboBoxInfo((HWND__*)*(int*)((byte*)combo + 32), pcbi);
    }

    internal static unsafe HWND__* GetSafeHwnd(CWnd* wnd)
    {
        // Unlike the other wrappers this accepts a null window and returns a null handle.
        return wnd == null ? null : (HWND__*)*(int*)((byte*)wnd + 32);
    }

    internal static unsafe int WndOnCreate(CWnd* wnd, tagCREATESTRUCTA* lpCreateStruct)
    {
        return cvc(wnd);
    }

    internal static uint ConvertLength(uint _Len)
    {
        return _Len;
    }

    internal static unsafe AFX_MSGMAP* GetLoginDlgMessageMap(CIBLoginDlg* dialog)
    {
        return boi();
    }

    internal static unsafe int LoginDlgPreTranslateMessage(CIBLoginDlg* dialog, tagMSG* pMsg)
    {
        // Message 256 with wParam 13 returns 1 so that key never reaches cvu; all other messages
        // go to cvu.
        if (*(int*)((byte*)pMsg + 4) == 256 && *(int*)((byte*)pMsg + 8) == 13)
        {
            return 1;
        }
        return cvu((CDialog*)dialog, pMsg);
    }

    internal static unsafe void LoginDlgOnOK(CIBLoginDlg* dialog)
    {
        cuk((CDialog*)dialog);
    }

    internal static unsafe void LoginDlgOnCancel(CIBLoginDlg* dialog)
    {
        cuj((CDialog*)dialog);
    }

    internal static unsafe void LoginDlgDoDataExchange(CIBLoginDlg* dialog, CDataExchange* pDX)
    {
    }

    internal static unsafe void LoginDlgOpenLink(CIBLoginDlg* dialog)
    {
        // The string at offset 184 is passed to cvs with the Open operation.
        cvs(cth((ATL.en*)((byte*)dialog + 184)), CDefaultBrowserUtil.BrowserOP.Open);
    }

    internal static unsafe int LoginDlgEnableClose(CIBLoginDlg* dialog, int bEnable)
    {
        // Returns 0 when cvr yields no menu; otherwise sets item 61536 to flags 0 when enabling or
        // 3 when disabling and returns 1.
        CMenu* menu = cvr(GetSystemMenu((HWND__*)*(int*)((byte*)dialog + 32), 0));
        if (menu == null)
        {
            return 0;
        }
        if (bEnable != 0)
        {
            EnableMenuItem((HMENU__*)*(int*)((byte*)menu + 4), 61536u, 0u);
        }
        else
        {
            EnableMenuItem((HMENU__*)*(int*)((byte*)menu + 4), 61536u, 3u);
        }
        return 1;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsStringEmpty(std.dq* str)
    {
        // Only the size at offset 16 is tested, so a string is empty whatever its capacity.
        return *(int*)((byte*)str + 16) == 0;
    }

    internal static unsafe sbyte* GetStringCharacters(std.dq* str)
    {
        sbyte* data = (sbyte*)str;
        if (*(uint*)((byte*)str + 20) >= 16u)
        {
            data = (sbyte*)*(int*)str;
        }
        return data;
    }

    internal static unsafe uint GetStringSize(std.dq* str)
    {
        return (uint)(*(int*)((byte*)str + 16));
    }

    internal static unsafe std.dq* AssignString(std.dq* str, sbyte* _Ptr)
    {
        sbyte* end = _Ptr;
        // Counts bytes up to the terminating zero; "abc" gives length 3 for bpe and an empty
        // string gives 0.
        while (*end != 0)
        {
            end++;
        }
        return bpe(str, _Ptr, (uint)(end - _Ptr));
    }

    internal static unsafe sbyte* GetValueCharactersConst(std.ek* value)
    {
        sbyte* data = (sbyte*)value;
        if (*(uint*)((byte*)value + 20) >= 16u)
        {
            data = (sbyte*)*(int*)value;
        }
        return data;
    }

    internal static unsafe uint CharLength(sbyte* _First)
    {
        sbyte* end = _First;
        while (*end != 0)
        {
            end++;
        }
        return (uint)(end - _First);
    }

    internal static unsafe sbyte* CopyChars(sbyte* _First1, sbyte* _First2, uint _Count)
    {
        // memmove allows the source and destination ranges to overlap.
        memmove((void*)_First1, (void*)_First2, _Count);
        return _First1;
    }

    internal static unsafe std.em* SelectAllocator(std.em* allocator)
    {
        return allocator;
    }

    internal static unsafe uint MenuEnableItem(CMenu* menu, uint nIDEnableItem, uint nEnable)
    {
        return (uint)EnableMenuItem((HMENU__*)*(int*)((byte*)menu + 4), nIDEnableItem, nEnable);
    }

    internal static unsafe CMenu* GetWndSystemMenu(CWnd* wnd, int bRevert)
    {
        return cvr(GetSystemMenu((HWND__*)*(int*)((byte*)wnd + 32), bRevert));
    }

    internal static unsafe void WndOnSize(CWnd* wnd, uint nType, int cx, int cy)
    {
        cvc(wnd);
    }

    internal static unsafe CRect* InitRect(CRect* rect, int left, int top, int right, int bottom)
    {
        *(int*)rect = left;
        *(int*)((byte*)rect + 4) = top;
        *(int*)((byte*)rect + 8) = right;
        *(int*)((byte*)rect + 12) = bottom;
        return rect;
    }

    internal static unsafe void* AllocateObject(uint nSize)
    {
        return @new(nSize);
    }

    internal static unsafe void MoveWindowToRect(CWnd* wnd, tagRECT* lpRect, int bRepaint)
    {
        int left = *(int*)lpRect;
        int top = *(int*)((byte*)lpRect + 4);
        // Converts the right and bottom edges to width and height for bpq; left 10, top 20, right
        // 110, bottom 70 pass 100 by 50.
        bpq(wnd, left, top, *(int*)((byte*)lpRect + 8) - left, *(int*)((byte*)lpRect + 12) - top, bRepaint);
    }

    internal static unsafe void delete(void* memory, void* place, e.__clr_placement_new_t tag)
    {
    }

    internal static unsafe void DestroyObject(CObject* obj)
    {
    }

    internal static unsafe CObject* ConstructObject(CObject* obj)
    {
        return obj;
    }

    internal static unsafe void* @new(uint size, void* _Where, e.__clr_placement_new_t tag)
    {
        return _Where;
    }

    /// <summary>
    /// Each handler from here to the end returns without reading its arguments or writing through
    /// pointers such as pbCancel and pbActiveWS, so callers keep any values they set beforehand.
    /// </summary>
    internal static unsafe void HtmlNavigateTo(CHtmlExternal* external, ATL.dt* strUrl, ATL.dt* strTitle, [MarshalAs(UnmanagedType.U1)] bool bReplaceNavHist)
    {
    }

    internal static unsafe void HtmlOpenWindow(CHtmlExternal* external, ATL.dt* strUrl, ATL.dt* strTitle, ATL.dt* strParam)
    {
    }

    internal static unsafe void HtmlShowSymbol(CHtmlExternal* external, ATL.dt* strArea, ATL.dt* strSymbolID, ATL.dt* strMode)
    {
    }

    internal static unsafe void HtmlSetLists(CHtmlExternal* external, ATL.dt* strList1, ATL.dt* strList2, ATL.dt* strList3, ATL.dt* strSymbolID)
    {
    }

    internal static unsafe void HtmlSymbolCommand(CHtmlExternal* external, ATL.dt* strSymbolID, sbyte cParam)
    {
    }

    internal static unsafe void HtmlSymbolCommandAlt(CHtmlExternal* external, ATL.dt* strSymbolID, sbyte cParam)
    {
    }

    internal static unsafe void HtmlSetGroupList(CHtmlExternal* external, ATL.dt* strList, ATL.dt* strGroup)
    {
    }

    internal static unsafe void HtmlInput(CHtmlExternal* external, ATL.dt* strInput)
    {
    }

    internal static unsafe void HtmlSendData(CHtmlExternal* external, ATL.dt* strData1, ATL.dt* strData2, ATL.dt* strData3)
    {
    }

    internal static unsafe void HtmlSendIndexedData(CHtmlExternal* external, int nData, ATL.dt* strData)
    {
    }

    internal static unsafe void HtmlSwitchSymbol(CHtmlExternal* external, ATL.dt* strPrevSymbolID, ATL.dt* strNextSymbolID)
    {
    }

    internal static unsafe void HtmlReceiveData(CHtmlExternal* external, ATL.dt* strData)
    {
    }

    internal static unsafe void HtmlProgressChange(CHtmlExternal* external, int nProgress, int nProgressMax)
    {
    }

    internal static unsafe void HtmlNavigateComplete(CHtmlExternal* external, ATL.dt* strUrl)
    {
    }

    internal static unsafe void HtmlBeforeNavigate(CHtmlExternal* external, sbyte* lpszURL, uint nFlags, sbyte* lpszTargetFrameName, CByteArray* baPostedData, sbyte* lpszHeaders, int* pbCancel)
    {
    }

    internal static unsafe void HtmlQueryActiveWorkspace(CHtmlExternal* external, int* pbActiveWS)
    {
    }

    internal static unsafe void HtmlSelectSymbol(CHtmlExternal* external, ATL.dt* strSymbolID)
    {
    }

    internal static unsafe void HtmlSetTagData(CHtmlExternal* external, ATL.dt* strTag, ATL.dt* strData)
    {
    }

    internal static unsafe void HtmlGetTagData(CHtmlExternal* external, ATL.dt* strTag, ATL.dt* strData)
    {
    }

    internal static unsafe void HtmlWriteLog(CHtmlExternal* external, ATL.dt* strLog)
    {
    }

    internal static unsafe void HtmlRequestWithData(CHtmlExternal* external, ATL.dt* strID, ATL.dt* strType, ATL.dt* strParam, ATL.dt* strData)
    {
    }

    internal static unsafe void HtmlRequest(CHtmlExternal* external, ATL.dt* strID, ATL.dt* strType, ATL.dt* strParam)
    {
    }

    internal static unsafe void HtmlCancelRequest(CHtmlExternal* external, ATL.dt* strID, ATL.dt* strType, ATL.dt* strParam)
    {
    }
}
