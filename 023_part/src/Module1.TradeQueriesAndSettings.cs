internal partial class Module1 {
    /// <summary>
    /// A null _Ptr skips both steps. Otherwise byf runs on the object first, and only then is its
    /// 20-byte block released, so the object is never touched after its memory is gone.
    /// </summary>
    internal static unsafe void DefaultDelete(std.qu* deleter, std.qs* _Ptr) {
        if (_Ptr != null) {
            byf((am.__l2.ql*)_Ptr);
            delete((void*)_Ptr, 20u);
        }
    }

    /// <summary>
    /// byf always runs. Bit 0 of flags alone decides whether the 20-byte block is also freed: flags
    /// 1 destructs and frees, flags 0 only destructs. self is returned in both cases, so after
    /// freeing, the caller must not dereference it.
    /// </summary>
    internal static unsafe void* DeletingDestructor(std.qs* self, uint flags) {
        byf((am.__l2.ql*)self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 20u);
        }
        return (void*)self;
    }

    internal static unsafe void Destruct(std.qs* self) {
        byf((am.__l2.ql*)self);
    }

    internal static unsafe void Destruct(std.qv* self) {
        byf((am.__l2.ql*)self);
    }

    /// <summary>
    /// Moves ownership: the pointer is read out of _Right and _Right is set to null before self
    /// takes it. Without the nulling, both holders would later release the same object.
    /// </summary>
    internal static unsafe std.qr* ConstructUniquePtr(std.qr* self, std.qr* _Right) {
        std.qs* pointer = *(std.qs**)_Right;
        *(std.qs**)_Right = null;
        *(std.qs**)self = pointer;
        return self;
    }

    /// <summary>
    /// Swaps in the new pointer and hands back the old one. The caller becomes responsible for
    /// releasing the returned object.
    /// </summary>
    internal static unsafe std.qs* Exchange(std.qs** _Val, void** _New_val) {
        std.qs* previous = *_Val;
        *_Val = (std.qs*)*_New_val;
        return previous;
    }

    internal static unsafe std.qs* GetPointer(std.qr* self) {
        return *(std.qs**)self;
    }

    /// <summary>
    /// The deleter shares its address with the stored pointer at offset 0 and needs no storage of
    /// its own, so self itself is returned.
    /// </summary>
    internal static unsafe std.qu* GetDeleter(std.qr* self) {
        return (std.qu*)self;
    }

    internal static unsafe std.qs* Construct(std.qs* self, am.__l2.ql* _This_arg) {
        bye((am.__l2.ql*)self, _This_arg);
        return self;
    }

    internal static unsafe std.qr* ConstructUniquePtr(std.qr* self, std.qs* _Ptr) {
        *(std.qs**)self = _Ptr;
        return self;
    }

    internal static unsafe std.qu* Forward(std.qu* _Arg) {
        return _Arg;
    }

    /// <summary>
    /// Only the pointer read through _Val2 is stored; the tag and _Val1 are not read.
    /// </summary>
    internal static unsafe std.qt* ConstructPair(std.qt* self, std._One_then_variadic_args_t tag, std.qu* _Val1, std.qs** _Val2) {
        *(std.qs**)self = *_Val2;
        return self;
    }

    internal static unsafe am.__l2.ql* GetFirstElement(std.qs* _Tuple) {
        return (am.__l2.ql*)_Tuple;
    }

    internal static unsafe am.__l2.ql* Forward(am.__l2.ql* _Arg) {
        return _Arg;
    }

    internal static unsafe void DestroyObject(am.__l2.ql* _Obj) {
        byd(_Obj);
    }

    internal static unsafe std.qs* Construct(std.qs* self, std._Exact_args_t tag, am.__l2.ql* _This_arg) {
        bye((am.__l2.ql*)self, _This_arg);
        return self;
    }

    /// <summary>
    /// Same layout as the overload with a deleter argument: the pair's first 4 bytes hold the
    /// pointer copied from *_Val2.
    /// </summary>
    internal static unsafe std.qt* ConstructPair(std.qt* self, std._Zero_then_variadic_args_t tag, std.qs** _Val2) {
        *(std.qs**)self = *_Val2;
        return self;
    }

    internal static unsafe std.qs** Forward(std.qs** _Arg) {
        return _Arg;
    }

    internal static unsafe std.qv* Construct(std.qv* self, am.__l2.ql* _Arg) {
        bye((am.__l2.ql*)self, _Arg);
        return self;
    }

    internal static unsafe std.qs** Move(std.qs** _Arg) {
        return _Arg;
    }

    /// <summary>
    /// cwh returns how many units it read. Any shortfall, for example 3 when nCount is 8, raises an
    /// archive exception with cause 3. The caller therefore gets either the full nCount or an
    /// exception, never a partial buffer.
    /// </summary>
    internal static unsafe void ReadExact(CArchive* self, void* lpBuf, uint nCount) {
        if (cwh(self, lpBuf, nCount) != nCount) {
            AfxThrowArchiveException(3, null);
        }
    }

    /// <summary>
    /// 0 and 80 are returned unchanged. 12 reaches the memory-exception call first. 22, 34 and
    /// every other value reach the invalid-argument call. The final returns are reached only if
    /// those calls come back.
    /// </summary>
    internal static int AfxCrtErrorCheck(int error) {
        switch (error) {
        case 0:
        case 80:
            return error;
        case 12:
            AfxThrowMemoryException();
            AfxThrowInvalidArgException();
            return error;
        case 22:
        case 34:
            AfxThrowInvalidArgException();
            return error;
        default:
            AfxThrowInvalidArgException();
            return 0;
        }
    }

    /// <summary>
    /// Classifies the error from cdc the same way AfxCrtErrorCheck does: 0 and 80 return quietly,
    /// 12 goes first to the memory exception, and anything else ends in the invalid-argument
    /// exception.
    /// </summary>
    internal static unsafe void CheckedMemcpy(void* _S1, uint _S1max, void* _S2, uint _N) {
        int error = cdc(_S1, _S1max, _S2, _N);
        if (error == 0 || error == 80) {
            return;
        }
        if (error == 12) {
            AfxThrowMemoryException();
        }
        if (error == 12 || error == 22 || error == 34) {
            AfxThrowInvalidArgException();
        }
        AfxThrowInvalidArgException();
    }

    /// <summary>
    /// Returns 1 when bit 0 of the mode word at offset 24 is set. A mode of 0 gives 0; a mode of
    /// 1 gives 1.
    /// </summary>
    internal static unsafe int IsLoading(CArchive* self) {
        return *(int*)((nint)self + 24) & 1;
    }

    /// <summary>
    /// cwn yields the address of the value slot for key, and newValue is written straight into it.
    /// Writing through a slot replaces any value already stored under that key.
    /// </summary>
    internal static unsafe void SetAt(CMapStringToPtr* self, sbyte* key, void* newValue) {
        *(void**)cwn(self, key) = newValue;
    }

    internal static unsafe int MessageBox(HWND__* hWnd, sbyte* lpText, sbyte* lpCaption, uint uType) {
        return MessageBoxA(hWnd, lpText, lpCaption, uType);
    }

    /// <summary>
    /// Lays out the 12-byte block: the wide string from cwr at offset 0, a second buffer field at
    /// offset 4 cleared to 0, and the field at offset 8 set to 1. FreeData later reads offsets 0
    /// and 4.
    /// </summary>
    internal static unsafe _bstr_t.Data_t* ConstructData(_bstr_t.Data_t* self, sbyte* s) {
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 1;
        *(char**)self = cwr(s);
        return self;
    }

    internal static unsafe _bstr_t* ConstructBstr(_bstr_t* self, sbyte* s) {
        // The same 12-byte layout that ConstructData builds is filled in inline here.
        _bstr_t.Data_t* data = (_bstr_t.Data_t*)@new(12u);
        bool constructed = false;
        _bstr_t.Data_t* result;
        try {
            if (data != null) {
                *(int*)((nint)data + 4) = 0;
                *(int*)((nint)data + 8) = 1;
                *(char**)data = cwr(s);
                result = data;
            } else {
                result = null;
            }
            // The flag is set only after initialization finishes. If cwr throws, the finally block
            // sees it still false and frees the block, so a failed construction does not leak it.
            constructed = true;
        } finally {
            if (!constructed) {
                delete((void*)data, 12u);
            }
        }
        *(_bstr_t.Data_t**)self = result;
        // When allocation gave null, the null is still stored in self before the error is raised.
        // This is the same HRESULT that ThrowHResult routes to a memory exception.
        if (result == null) {
            _com_issue_error(-2147024882);
        }
        return self;
    }

    /// <summary>
    /// Pairs with the placement new overloads. Those hand back the caller's own buffer, so there is
    /// nothing here to free.
    /// </summary>
    internal static unsafe void delete(void* pointer, void* where, m.__clr_placement_new_t tag) {
    }

    internal static unsafe void Destruct(CSingleLock* self) {
        cws(self);
    }

    /// <summary>
    /// The critical section lives at offset 8 of the object. EnterCriticalSection blocks until it
    /// is acquired, which is why 1 is always returned.
    /// </summary>
    internal static unsafe int Lock(CCriticalSection* self) {
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)((nint)self + 8));
        return 1;
    }

    /// <summary>
    /// Waits without a limit exactly like the parameterless overload; dwTimeout is not read.
    /// </summary>
    internal static unsafe int Lock(CCriticalSection* self, uint dwTimeout) {
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)((nint)self + 8));
        return 1;
    }

    internal static unsafe int Unlock(CSyncObject* self, int lCount, int* lpPrevCount) {
        return 1;
    }

    /// <summary>
    /// Must pair with a prior Lock on the same object, since it leaves the section at offset 8.
    /// </summary>
    internal static unsafe int Unlock(CCriticalSection* self) {
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)((nint)self + 8));
        return 1;
    }

    /// <summary>
    /// Values that are zero or negative as signed pass through unchanged. A positive code keeps its
    /// low 16 bits and gets the high bits set, so 5 becomes 2147942405, returned as -2147024891.
    /// </summary>
    internal static int HRESULT_FROM_WIN32(uint x) {
        uint result;
        if ((int)x <= 0) {
            result = x;
        } else {
            result = x & 65535u | 2147942400u;
        }
        return (int)result;
    }

    /// <summary>
    /// Returns 0 on success. On failure, GetLastError is converted exactly as in
    /// HRESULT_FROM_WIN32, so the caller receives a negative HRESULT rather than a raw error
    /// number.
    /// </summary>
    internal static unsafe int Init(CCriticalSection* self) {
        if (InitializeCriticalSectionAndSpinCount((_RTL_CRITICAL_SECTION*)((nint)self + 8), 0u) == 0) {
            uint lastError = GetLastError();
            uint result;
            if ((int)lastError <= 0) {
                result = lastError;
            } else {
                result = lastError & 65535u | 2147942400u;
            }
            return (int)result;
        }
        return 0;
    }

    internal static unsafe char** GetWString(_bstr_t.Data_t* self) {
        return (char**)self;
    }

    /// <summary>
    /// Releases the string at offset 0 and the buffer at offset 4 independently, zeroing each field
    /// afterwards. A second call therefore finds both empty and does nothing.
    /// </summary>
    internal static unsafe void FreeData(_bstr_t.Data_t* self) {
        char* bstr = *(char**)self;
        if (bstr != null) {
            SysFreeString(bstr);
            *(char**)self = null;
        }
        uint chars = *(uint*)((nint)self + 4);
        if (chars != 0u) {
            cts(chars);
            *(int*)((nint)self + 4) = 0;
        }
    }

    internal static unsafe void Destruct(_bstr_t.Data_t* self) {
        FreeData(self);
    }

    /// <summary>
    /// FreeData always runs. Bit 0 of flags decides whether the 12-byte block itself is released.
    /// </summary>
    internal static unsafe void* DeletingDestructor(_bstr_t.Data_t* self, uint flags) {
        FreeData(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 12u);
        }
        return (void*)self;
    }

    /// <summary>
    /// The first 4 bytes hold the data handle. It is passed to ccv once and then zeroed, so a later
    /// Destruct or Free finds 0 and skips it.
    /// </summary>
    internal static unsafe void Free(_bstr_t* self) {
        uint data = *(uint*)self;
        if (data != 0u) {
            ccv(data);
            *(int*)self = 0;
        }
    }

    internal static unsafe void Destruct(_bstr_t* self) {
        uint data = *(uint*)self;
        if (data != 0u) {
            ccv(data);
            *(int*)self = 0;
        }
    }

    internal static unsafe void* @new(uint size, void* _Where, m.__clr_placement_new_t tag) {
        return _Where;
    }

    internal static unsafe int GetSize(CPtrArray* self) {
        return *(int*)((nint)self + 8);
    }

    /// <summary>
    /// Valid indices run from 0 to the count at offset 8 minus one. The element address is the
    /// array base at offset 4 plus 4 bytes per slot: with base 4096, index 3 gives 4108. With a
    /// count of 5, index 5 throws.
    /// </summary>
    internal static unsafe ATL.dt* ElementAt(CStringArray* self, int nIndex) {
        if (nIndex >= 0 && nIndex < *(int*)((nint)self + 8)) {
            return (ATL.dt*)(nIndex * 4 + *(int*)((nint)self + 4));
        }
        AfxThrowInvalidArgException();
        return null;
    }

    internal static unsafe ATL.dt* GetAt(CStringArray* self, int nIndex) {
        if (nIndex >= 0 && nIndex < *(int*)((nint)self + 8)) {
            return (ATL.dt*)(nIndex * 4 + *(int*)((nint)self + 4));
        }
        AfxThrowInvalidArgException();
        return null;
    }

    internal static unsafe int GetSize(CStringArray* self) {
        return *(int*)((nint)self + 8);
    }

    /// <summary>
    /// One specific HRESULT is routed to the memory exception; every other value becomes an OLE
    /// exception carrying hr.
    /// </summary>
    internal static void ThrowHResult(int hr) {
        if (hr == -2147024882) {
            AfxThrowMemoryException();
        }
        AfxThrowOleException(hr);
    }

    internal static unsafe ATL.IAtlStringMgr* GetStringManager() {
        return AfxGetStringManager();
    }

    /// <summary>
    /// The first record is embedded at offset 4 of the format object, not allocated separately. The
    /// query methods test the int at this same offset.
    /// </summary>
    internal static unsafe CFirstRec* GetFirstRec(CTradeFmt* self) {
        return (CFirstRec*)((nint)self + 4);
    }

    internal static unsafe int GetRecCount(CTradeFmt* self) {
        return *(int*)((nint)self + 52);
    }

    internal static unsafe int QueryOrderRecords(CInstanceImpl* self, sbyte* szAccountID, XTP_QUERY_INFO* pInfo, XTP_ORDERRECORDLIST* pRecordList) {
        return 0;
    }

    internal static unsafe int QueryMatchRecords(CInstanceImpl* self, sbyte* szAccountID, XTP_QUERYOPTION opt, sbyte* szOrderKey, XTP_MATCHRECORDLIST* pRecordList) {
        return 0;
    }

    internal static unsafe int SetLotSize(CInstanceImpl* self, IJTLotSize* ILotSize) {
        return DJTradeSetILotSize(ILotSize);
    }

    internal static unsafe int SetTradeDate(CInstanceImpl* self, sbyte* lpszTSID, int nType, DAS_TDATE* pTDate) {
        return DJTrade_SetTDate(lpszTSID, nType, pTDate);
    }

    /// <summary>
    /// A null account or format yields 0. Only accounts whose type field at offset 28 equals 5 are
    /// queried. The result string is filled from the account key at offset 4 and then parsed into
    /// pFmt by cnp. Success requires both calls to succeed and the first record's leading int to be
    /// nonzero. For example, a good query and parse with that int at 0 still returns 0.
    /// </summary>
    internal static unsafe int QueryOrder(CInstanceImpl* self, CTradeAccount* pAccount, CTradeFmt* pFmt, int nForceQuery, ATL.dt* strResult) {
        if (!(0 != (nint)pAccount)) {
            return 0;
        }

        if (!(0 != (nint)pFmt)) {
            return 0;
        }

        if (*(int*)((nint)pAccount + 28) == 5) {
            if (DJTradeIB_QueryOrder(cth((ATL.en*)((nint)pAccount + 4)), nForceQuery, strResult) != 0 && cnp(pFmt, strResult) != 0) {
                int result;
                if (*(int*)((nint)pFmt + 4) != 0) {
                    result = 1;
                } else {
                    result = 0;
                }
                return result;
            }
            return 0;
        }
        return 0;
    }

    internal static unsafe int QueryOrderDetail(CInstanceImpl* self, CTradeAccount* pAccount, CTradeFmt* pFmt, int nTT, ATL.dt* strOID, ATL.dt* strOrderNo, int nForceQuery, ATL.dt* strResult) {
        return 0;
    }

    /// <summary>
    /// Follows the same checks and result rule as QueryOrder, using the match query instead of the
    /// order query.
    /// </summary>
    internal static unsafe int QueryMatch(CInstanceImpl* self, CTradeAccount* pAccount, CTradeFmt* pFmt, int nForceQuery, ATL.dt* strResult) {
        if (!(0 != (nint)pAccount)) {
            return 0;
        }

        if (!(0 != (nint)pFmt)) {
            return 0;
        }

        if (*(int*)((nint)pAccount + 28) == 5) {
            if (DJTradeIB_QueryMatch(cth((ATL.en*)((nint)pAccount + 4)), nForceQuery, strResult) != 0 && cnp(pFmt, strResult) != 0) {
                int result;
                if (*(int*)((nint)pFmt + 4) != 0) {
                    result = 1;
                } else {
                    result = 0;
                }
                return result;
            }
            return 0;
        }
        return 0;
    }

    internal static unsafe int QueryHistoryOrder(CInstanceImpl* self, CTradeAccount* pAccount, CTradeFmt* pFmt, int nStartDate, int nEndDate, ATL.dt* strResult) {
        return 0;
    }

    internal static unsafe int QueryHistoryMatch(CInstanceImpl* self, CTradeAccount* pAccount, CTradeFmt* pFmt, int nStartDate, int nEndDate, ATL.dt* strResult) {
        return 0;
    }

    internal static unsafe int QueryHistoryOrderEx(CInstanceImpl* self, CTradeAccount* pAccount, CTradeFmt* pFmt, int nStartDate, int nEndDate, ATL.dt* strExtraParams, ATL.dt* strResult) {
        return 0;
    }

    internal static unsafe int QueryHistoryMatchEx(CInstanceImpl* self, CTradeAccount* pAccount, CTradeFmt* pFmt, int nStartDate, int nEndDate, ATL.dt* strExtraParams, ATL.dt* strResult) {
        return 0;
    }

    internal static unsafe int QueryDeliveryEx(CInstanceImpl* self, CTradeAccount* pAccount, CTradeFmt* pFmt, int nStartDate, int nEndDate, ATL.dt* strExtraParams, ATL.dt* strResult) {
        return 0;
    }

    /// <summary>
    /// Same pattern as QueryOrder, but the start and end dates are forwarded to the underlying
    /// query.
    /// </summary>
    internal static unsafe int QueryTrans(CInstanceImpl* self, CTradeAccount* pAccount, CTradeFmt* pFmt, int nStartDate, int nEndDate, ATL.dt* strResult) {
        if (!(0 != (nint)pAccount)) {
            return 0;
        }

        if (!(0 != (nint)pFmt)) {
            return 0;
        }

        if (*(int*)((nint)pAccount + 28) == 5) {
            if (DJTradeIB_QueryTrans(cth((ATL.en*)((nint)pAccount + 4)), nStartDate, nEndDate, strResult) != 0 && cnp(pFmt, strResult) != 0) {
                int result;
                if (*(int*)((nint)pFmt + 4) != 0) {
                    result = 1;
                } else {
                    result = 0;
                }
                return result;
            }
            return 0;
        }
        return 0;
    }

    internal static unsafe int QueryTransEx(CInstanceImpl* self, CTradeAccount* pAccount, CTradeFmt* pFmt, int nStartDate, int nEndDate, ATL.dt* strExtraParams, ATL.dt* strResult) {
        return 0;
    }

    /// <summary>
    /// Unlike the other queries, no account type is filtered out. The type at offset 28 is passed
    /// along with the API name and parameter strings, so any type may succeed.
    /// </summary>
    internal static unsafe int QueryData(CInstanceImpl* self, CTradeAccount* pAccount, CTradeFmt* pFmt, ATL.dt* strAPI, ATL.dt* strParams, ATL.dt* strResult) {
        if (!(0 != (nint)pAccount)) {
            return 0;
        }

        if (!(0 != (nint)pFmt)) {
            return 0;
        }
        int accountType = *(int*)((nint)pAccount + 28);
        if (DJTradeMIX_QueryData(cth((ATL.en*)((nint)pAccount + 4)), accountType, cth((ATL.en*)strAPI), cth((ATL.en*)strParams), strResult) != 0 && cnp(pFmt, strResult) != 0) {
            int result;
            if (*(int*)((nint)pFmt + 4) != 0) {
                result = 1;
            } else {
                result = 0;
            }
            return result;
        }
        return 0;
    }

    /// <summary>
    /// Same checks and result rule as QueryOrder; nExecDelayTime is not read.
    /// </summary>
    internal static unsafe int QueryCredit(CInstanceImpl* self, CTradeAccount* pAccount, CTradeFmt* pFmt, ATL.dt* strResult, int nExecDelayTime) {
        if (!(0 != (nint)pAccount)) {
            return 0;
        }

        if (!(0 != (nint)pFmt)) {
            return 0;
        }

        if (*(int*)((nint)pAccount + 28) == 5) {
            if (DJTradeIB_QueryCredit(cth((ATL.en*)((nint)pAccount + 4)), strResult) != 0 && cnp(pFmt, strResult) != 0) {
                int result;
                if (*(int*)((nint)pFmt + 4) != 0) {
                    result = 1;
                } else {
                    result = 0;
                }
                return result;
            }
            return 0;
        }
        return 0;
    }

    /// <summary>
    /// Stores the 64-bit seconds value as given. The parameterless overload below fills it with the
    /// current time from _time64.
    /// </summary>
    internal static unsafe ATL.CTime* ConstructTime(ATL.CTime* self, long time) {
        *(long*)self = time;
        return self;
    }

    internal static unsafe ATL.CTime* ConstructTime(ATL.CTime* self) {
        *(long*)self = _time64(null);
        return self;
    }

    /// <summary>
    /// Routes to _mbsnbcpy, so _Count limits bytes copied, not characters.
    /// </summary>
    internal static unsafe sbyte* _tcsncpy(sbyte* _Dst, sbyte* _Source, uint _Count) {
        return (sbyte*)_mbsnbcpy((byte*)_Dst, (byte*)_Source, _Count);
    }

    internal static unsafe void* @new(uint size, void* _Where, f.__clr_placement_new_t tag) {
        return _Where;
    }

    /// <summary>
    /// The new element's index is the current count at offset 8. With 4 elements, cxe writes at
    /// index 4 and 4 is returned.
    /// </summary>
    internal static unsafe int Add(CStringArray* self, sbyte* newElement) {
        int index = *(int*)((nint)self + 8);
        cxe(self, index, newElement);
        return index;
    }

    internal static unsafe ATL.dt* GetItem(CStringArray* self, int nIndex) {
        if (nIndex >= 0 && nIndex < *(int*)((nint)self + 8)) {
            return (ATL.dt*)(nIndex * 4 + *(int*)((nint)self + 4));
        }
        AfxThrowInvalidArgException();
        return null;
    }

    internal static unsafe int GetSize(CUIntArray* self) {
        return *(int*)((nint)self + 8);
    }

    internal static unsafe void* @new(uint size, void* _Where, ag.__clr_placement_new_t tag) {
        return _Where;
    }

    /// <summary>
    /// The identifier, name and value strings sit at offsets 8, 12 and 20; cth turns each into a
    /// character pointer.
    /// </summary>
    internal static unsafe sbyte* GetId(CTradeSetting* self) {
        return cth((ATL.en*)((nint)self + 8));
    }

    internal static unsafe sbyte* GetName(CTradeSetting* self) {
        return cth((ATL.en*)((nint)self + 12));
    }

    internal static unsafe sbyte* GetValue(CTradeSetting* self) {
        return cth((ATL.en*)((nint)self + 20));
    }

    internal static unsafe CRuntimeClass* GetRuntimeClass() {
        return cxn();
    }

    /// <summary>
    /// Binds three control IDs to member control objects at offsets 216, 608 and 736.
    /// UpdateControls and FreeBrokerItems later use the object at offset 216.
    /// </summary>
    internal static unsafe void DoDataExchange(CInstanceSettingDlg* self, CDataExchange* pDX) {
        DDX_Control(pDX, 3006, (CWnd*)((nint)self + 216));
        DDX_Control(pDX, 3001, (CWnd*)((nint)self + 608));
        DDX_Control(pDX, 3002, (CWnd*)((nint)self + 736));
    }

    internal static unsafe AFX_MSGMAP* GetMessageMap(CInstanceSettingDlg* self) {
        return cfw();
    }

    /// <summary>
    /// Control 3005 must exist and have a nonzero handle at offset 32 before UpdateControls and cgc
    /// run. The method returns 1 whether or not they ran.
    /// </summary>
    internal static unsafe int OnInitDialog(CInstanceSettingDlg* self) {
        cue((CDialog*)self);
        CWnd* control = cuo((CWnd*)self, 3005);
        if (control != null && *(int*)((nint)control + 32) != 0) {
            UpdateControls(self);
            cgc(self);
            return 1;
        }
        return 1;
    }

    internal static unsafe void OnOK(CInstanceSettingDlg* self) {
        cxj((CPropertyPage*)self);
    }

    /// <summary>
    /// The combo handle is read from offset 248, which is 216 plus 32, the handle slot of the bound
    /// control. Each item's data is treated as a 16-byte object: bzg is run on it and it is freed.
    /// The item count is re-queried on every pass, and an empty combo skips the loop.
    /// </summary>
    internal static unsafe void FreeBrokerItems(CInstanceSettingDlg* self) {
        int index = 0;
        CBrokerInfoData* item;
        HWND__* combo = *(HWND__**)((nint)self + 248);
        if (0 < SendMessageA(combo, 326u, 0u, 0)) {
            do {
                item = (CBrokerInfoData*)SendMessageA(*(HWND__**)((nint)self + 248), 336u, (uint)index, 0);
                if (item != null) {
                    bzg(item);
                    delete((void*)item, 16u);
                }
                index = index + 1;
                combo = *(HWND__**)((nint)self + 248);
            } while (index < SendMessageA(combo, 326u, 0u, 0));
        }
    }

    /// <summary>
    /// Flips the mode at offset 864. 0 becomes 1, and any nonzero value becomes 0, so afterwards
    /// the mode is always 0 or 1.
    /// </summary>
    internal static unsafe void OnToggleMode(CInstanceSettingDlg* self) {
        int mode = *(int*)((nint)self + 864) == 0 ? 1 : 0;
        *(int*)((nint)self + 864) = mode;
        UpdateControls(self);
    }

    /// <summary>
    /// Both controls need nonzero handles at offset 32, or nothing changes. In mode 0 the first
    /// control gets 5 and enable 1, and the second gets 0 and 0. Mode 1 reverses this. Any other
    /// mode passes 0 to both controls.
    /// </summary>
    internal static unsafe void UpdateControls(CInstanceSettingDlg* self) {
        CWnd* firstControl = cuo((CWnd*)self, 3005);
        if (firstControl != null && *(int*)((nint)firstControl + 32) != 0) {
            CWnd* secondControl = (CWnd*)((nint)self + 216);
            if (secondControl != null && *(int*)((nint)secondControl + 32) != 0) {
                int firstShow;
                if (*(int*)((nint)self + 864) != 0) {
                    firstShow = 0;
                } else {
                    firstShow = 5;
                }
                cuf(firstControl, firstShow);
                int firstEnable = *(int*)((nint)self + 864) == 0 ? 1 : 0;
                cul(firstControl, firstEnable);
                int secondShow;
                if (*(int*)((nint)self + 864) != 1) {
                    secondShow = 0;
                } else {
                    secondShow = 5;
                }
                cuf(secondControl, secondShow);
                int secondEnable = *(int*)((nint)self + 864) == 1 ? 1 : 0;
                cul(secondControl, secondEnable);
            }
        }
    }

    /// <summary>
    /// Every combo wrapper here sends its message to the handle at offset 32 and returns
    /// SendMessageA's result unchanged.
    /// </summary>
    internal static unsafe int SetCurSel(CComboBox* self, int nSelect) {
        return SendMessageA(*(HWND__**)((nint)self + 32), 334u, (uint)nSelect, 0);
    }

    internal static unsafe int SetItemData(CComboBox* self, int nIndex, uint dwItemData) {
        return SendMessageA(*(HWND__**)((nint)self + 32), 337u, (uint)nIndex, (int)dwItemData);
    }

    internal static unsafe int AddString(CComboBox* self, sbyte* lpszString) {
        return SendMessageA(*(HWND__**)((nint)self + 32), 323u, 0u, (int)lpszString);
    }

    internal static unsafe int GetCount(CComboBox* self) {
        return SendMessageA(*(HWND__**)((nint)self + 32), 326u, 0u, 0);
    }

    /// <summary>
    /// The returned value is the stored item data reinterpreted as unsigned; FreeBrokerItems treats
    /// the same value as an object pointer.
    /// </summary>
    internal static unsafe uint GetItemData(CComboBox* self, int nIndex) {
        return (uint)SendMessageA(*(HWND__**)((nint)self + 32), 336u, (uint)nIndex, 0);
    }

    internal static unsafe int GetCurSel(CComboBox* self) {
        return SendMessageA(*(HWND__**)((nint)self + 32), 327u, 0u, 0);
    }

    internal static unsafe void* @new(uint size, void* _Where, ak.__clr_placement_new_t tag) {
        return _Where;
    }

    /// <summary>
    /// self is not read: these map directly onto malloc, realloc and free, so buffers must be freed
    /// with Free, not another allocator.
    /// </summary>
    internal static unsafe sbyte* Alloc(CMemBuffer* self, uint nSize) {
        return (sbyte*)malloc(nSize);
    }

    internal static unsafe sbyte* Realloc(CMemBuffer* self, sbyte* pBuf, uint nSize) {
        return (sbyte*)realloc((void*)pBuf, nSize);
    }

    internal static unsafe void Free(CMemBuffer* self, sbyte* pBuf) {
        free((void*)pBuf);
    }

    /// <summary>
    /// Zeroes the fields at offsets 20 and 8 without releasing any memory.
    /// </summary>
    internal static unsafe void Reset(CMemBuffer* self) {
        *(int*)((nint)self + 20) = 0;
        *(int*)((nint)self + 8) = 0;
    }

    /// <summary>
    /// The product is formed in 64 bits, so it cannot wrap. 65535 times 65537 equals 4294967295 and
    /// fits. 65536 times 65536 exceeds it, returns the error code and leaves *piResult untouched.
    /// </summary>
    internal static unsafe int Multiply(uint* piResult, uint iLeft, uint iRight) {
        ulong product = (ulong)iLeft * (ulong)iRight;
        if (product > 4294967295ul) {
            return -2147024362;
        }
        *piResult = (uint)product;
        return 0;
    }

    internal static unsafe int MultiplyUInt(uint* piResult, uint iLeft, uint iRight) {
        ulong product = (ulong)iLeft * (ulong)iRight;
        if (product > 4294967295ul) {
            return -2147024362;
        }
        *piResult = (uint)product;
        return 0;
    }

    /// <summary>
    /// Raises the exception with no arguments.
    /// </summary>
    internal static unsafe void RaiseError(uint dwExceptionCode, uint dwExceptionFlags) {
        RaiseException(dwExceptionCode, dwExceptionFlags, 0u, null);
    }

    internal static unsafe void Destruct(ATL.CComCriticalSection* self) {}

    /// <summary>
    /// This section sits at offset 0, unlike CCriticalSection's at offset 8. The result is 0 on
    /// success, or the last error converted as in HRESULT_FROM_WIN32.
    /// </summary>
    internal static unsafe int Init(ATL.CComCriticalSection* self) {
        int result = 0;
        if (cxo((_RTL_CRITICAL_SECTION*)self, 0u, 0u) == 0) {
            uint lastError = GetLastError();
            uint code;
            if ((int)lastError <= 0) {
                code = lastError;
            } else {
                code = lastError & 65535u | 2147942400u;
            }
            result = (int)code;
        }
        return result;
    }

    /// <summary>
    /// Destruct does nothing, so the section is released only here; Term always reports 0.
    /// </summary>
    internal static unsafe int Term(ATL.CComCriticalSection* self) {
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)self);
        return 0;
    }

    internal static unsafe HINSTANCE__* GetResourceInstance(ATL.CAtlBaseModule* self) {
        return *(HINSTANCE__**)((nint)self + 4);
    }

    /// <summary>
    /// The heap handle is read from offset 4, and every call passes flags 0.
    /// </summary>
    internal static unsafe void* HeapAllocate(ATL.CWin32Heap* self, uint nBytes) {
        return HeapAlloc(*(void**)((nint)self + 4), 0u, nBytes);
    }

    /// <summary>
    /// A null block is skipped.
    /// </summary>
    internal static unsafe void HeapFreeBlock(ATL.CWin32Heap* self, void* p) {
        if (p != null) {
            HeapFree(*(void**)((nint)self + 4), 0u, p);
        }
    }

    internal static unsafe uint HeapGetSize(ATL.CWin32Heap* self, void* p) {
        return HeapSize(*(void**)((nint)self + 4), 0u, p);
    }

    /// <summary>
    /// Copy gives null only for a null source or a failed allocation. A null result from a non-null
    /// source is therefore treated as out of memory and thrown.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ATL.CComBSTR* CopyConstruct(ATL.CComBSTR* self, ATL.CComBSTR* src) {
        char* copy = Copy(src);
        *(char**)self = copy;
        if (*(char**)src != null && copy == null) {
            ThrowHResult(-2147024882);
        }
        return self;
    }

    internal static unsafe char* Copy(ATL.CComBSTR* self) {
        char* bstr = *(char**)self;
        if (bstr == null) {
            return null;
        }
        // Copies by byte length rather than up to a terminator, so the full stored length is
        // preserved.
        return SysAllocStringByteLen((sbyte*)bstr, SysStringByteLen(bstr));
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsEmpty(ATL.CComBSTR* self) {
        return *(char**)self == null;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ATL.CComVariant* CopyConstruct(ATL.CComVariant* self, ATL.CComVariant* varSrc) {
        *(short*)self = 0;
        int hr = VariantCopy((tagVARIANT*)self, (tagVARIANT*)varSrc);
        if (hr < 0) {
            *(short*)self = 10;
            *(int*)((nint)self + 8) = hr;
            ThrowHResult(hr);
        }
        return self;
    }

    /// <summary>
    /// Returns VariantCopy's HRESULT to the caller without throwing, unlike InternalCopy, which
    /// records the failure and throws.
    /// </summary>
    internal static unsafe int CopyFrom(ATL.CComVariant* self, tagVARIANT* pSrc) {
        return VariantCopy((tagVARIANT*)self, pSrc);
    }

    internal static unsafe void InternalCopy(ATL.CComVariant* self, tagVARIANT* pSrc) {
        int hr = VariantCopy((tagVARIANT*)self, pSrc);
        if (hr < 0) {
            *(short*)self = 10;
            *(int*)((nint)self + 8) = hr;
            ThrowHResult(hr);
        }
    }

    /// <summary>
    /// Sets up the shared empty-string header: the manager slot stays null until SetManager, the
    /// field at offset 12 is 2, and the two shorts at offsets 16 and 18 are zeroed.
    /// </summary>
    internal static unsafe ATL.CNilStringData* ConstructNilData(ATL.CNilStringData* self) {
        *(int*)self = 0;
        *(int*)((nint)self + 12) = 2;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        *(short*)((nint)self + 16) = 0;
        *(short*)((nint)self + 18) = 0;
        return self;
    }

    internal static unsafe void SetManager(ATL.CNilStringData* self, ATL.IAtlStringMgr* pMgr) {
        *(ATL.IAtlStringMgr**)self = pMgr;
    }

    /// <summary>
    /// The span is a single 64-bit value copied as is.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ATL.CFileTimeSpan* CopyConstruct(ATL.CFileTimeSpan* self, ATL.CFileTimeSpan* span) {
        *(long*)self = *(long*)span;
        return self;
    }
}
