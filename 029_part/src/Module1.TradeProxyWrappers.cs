/*
 * Connects native trade-API records to managed wrapper objects by reading and writing raw 32-bit
 * words at fixed byte offsets. Two-word smart-pointer records hold an object pointer at offset 0
 * and a counter pointer at offset 4. The Init helpers zero both words, the Move helpers transfer
 * them, the getters read the object word, and the Release helpers pass a nonzero counter to cnw.
 * Managed helpers are reached through a GCHandle whose value sits in the first word of a root
 * record: Alloc creates the handle with no target, Set attaches the object, Get or Peek read it,
 * and Free releases it and zeroes the word. Observer callbacks find that root at a fixed offset in
 * the native observer and forward events to it, while the archive helpers move arrays of 4-byte
 * elements in bounded chunks.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;

internal unsafe partial class Module1
{
    /// <summary>
    /// Returns true only when frg reports 0 for the two strings; any other result, positive or
    /// negative, gives false. The U1 marshalling makes the result a one-byte bool for native
    /// callers.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool CStringEquals(ATL.CString* str1, sbyte* psz2)
    {
        return frg(str1, psz2) == 0;
    }

    /// <summary>
    /// Placement-delete partner of the placement new below. It has no body because that new never
    /// allocates; the storage belongs to the caller.
    /// </summary>
    internal static void delete(void* A_0, void* A_1, Crt.__clr_placement_new_t A_2)
    {
    }

    /// <summary>
    /// Placement new: ignores the size and returns the caller-supplied address, so construction
    /// happens in memory the caller already owns.
    /// </summary>
    internal static void* @new(uint __unnamed000, void* _Where, Crt.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    /// <summary>
    /// Drops the low four bits of the key, so keys that differ only in those bits share a bucket.
    /// For example, 0x1230 and 0x123F both give 0x123.
    /// </summary>
    internal static uint GetHashKey(uint key)
    {
        return key >> 4;
    }

    /// <summary>
    /// Finds the managed trade helper through the GCHandle root stored 8 bytes into the observer
    /// and forwards the login result to it. Returns 0 without forwarding when the handle has no
    /// target, for instance after AllocTradeHelper but before SetTradeHelper. Returns 1 once the
    /// call has been made.
    /// </summary>
    internal static int GetAccountLoginResult(XQAppWrapper.AccountQueryObserverWrapper* a, ATL.CString* strTSID, ATL.CString* strUID, ATL.CString* strInsID, int bLogin, ATL.CString* strLoginMsg)
    {
        if (PeekTradeHelper((TradeHelperWrapperRoot*)((byte*)a + 8)) == null)
            return 0;
        GetTradeHelper((TradeHelperWrapperRoot*)((byte*)a + 8)).LoginResult(strTSID, strUID, strInsID, bLogin, strLoginMsg);
        return 1;
    }

    /// <summary>
    /// Uses the same pattern as the login callback: root at offset 8, 0 when no helper is attached,
    /// otherwise MsgInfo receives every argument unchanged and 1 is returned.
    /// </summary>
    internal static int GetAccountMsgInfoWithOrderType(XQAppWrapper.AccountQueryObserverWrapper* a, ATL.CString* strTSID, DasAccType eType, ATL.CString* strAID, int nOrderType, ATL.CString* strSymbolID)
    {
        if (PeekTradeHelper((TradeHelperWrapperRoot*)((byte*)a + 8)) == null)
            return 0;
        GetTradeHelper((TradeHelperWrapperRoot*)((byte*)a + 8)).MsgInfo(strTSID, eType, strAID, nOrderType, strSymbolID);
        return 1;
    }

    /// <summary>
    /// Forwards a query result to the managed helper, reading the handle root 4 bytes into the
    /// observer. It returns 0 when the handle has no target and 1 after forwarding.
    /// </summary>
    internal static int GetQueryResult(
      XQAppWrapper.AccountQueryObserverWrapper* a,
      int nType,
      ATL.CString* strCookie,
      ATL.CString* strData,
      IXQTradeQueryDataTable* pDataTable)
    {
        if (PeekTradeHelper((TradeHelperWrapperRoot*)((byte*)a + 4)) == null)
            return 0;
        GetTradeHelper((TradeHelperWrapperRoot*)((byte*)a + 4)).QueryResult(nType, strCookie, strData, pDataTable);
        return 1;
    }

    /// <summary>
    /// Thin U1-marshalled entry point; the comparison itself happens in StdStringEqualsCore.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool StdStringEquals(std.StdString* _Left, sbyte* _Right)
    {
        return StdStringEqualsCore(_Left, _Right);
    }

    /// <summary>
    /// Treats a smart-pointer record as null when its object word at offset 0 is zero. The counter
    /// word at offset 4 is not consulted, and the second argument is ignored.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsNullOrderRecordPtr(std.OrderRecordPtr* _Left, void* __unnamed001)
    {
        return *(int*)_Left == 0;
    }

    /// <summary>
    /// Returns the object pointer held in the record's first word without touching the counter word
    /// at offset 4. A record that was just initialised or moved from yields null.
    /// </summary>
    internal static XSTradeAPI.CancelOrderMessage* GetCancelOrderMessage(std.CancelOrderMessagePtr* a)
    {
        return (XSTradeAPI.CancelOrderMessage*)*(int*)a;
    }

    internal static XSTradeAPI.CancelMultiOrderMessage* GetCancelMultiOrderMessage(std.CancelMultiOrderMessagePtr* a)
    {
        return (XSTradeAPI.CancelMultiOrderMessage*)*(int*)a;
    }

    internal static XSTradeAPI.BaseMessage* GetBaseMessage(std.BaseMessagePtr* a)
    {
        return (XSTradeAPI.BaseMessage*)*(int*)a;
    }

    internal static XSTradeAPI.OrderRecord* GetOrderRecord(std.OrderRecordPtr* a)
    {
        return (XSTradeAPI.OrderRecord*)*(int*)a;
    }

    internal static XSTradeAPI.MsgConnStateEventMessage* GetMsgConnStateEventMessage(std.MsgConnStateEventMessagePtr* a)
    {
        return (XSTradeAPI.MsgConnStateEventMessage*)*(int*)a;
    }

    /// <summary>
    /// Applies the same first-word null test as IsNullOrderRecordPtr, here to a data-handler
    /// record.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsNullDataHandlerPtr(std.DataHandlerPtr* _Left, void* __unnamed001)
    {
        return *(int*)_Left == 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsNullBaseMessagePtr(std.BaseMessagePtr* _Left, void* __unnamed001)
    {
        return *(int*)_Left == 0;
    }

    /// <summary>
    /// Reads the counter word at offset 4 and calls cnw only when it is nonzero, so records that
    /// were just initialised or moved from cause no call. The object word and the record itself are
    /// left unchanged.
    /// </summary>
    internal static void ReleaseCancelMultiOrderMessagePtr(std.CancelMultiOrderMessagePtr* a)
    {
        uint counter = (uint)*(int*)((byte*)a + 4);
        if (counter != 0u)
            cnw(counter);
    }

    internal static void ReleaseCancelOrderMessagePtr(std.CancelOrderMessagePtr* a)
    {
        uint counter = (uint)*(int*)((byte*)a + 4);
        if (counter != 0u)
            cnw(counter);
    }

    /// <summary>
    /// Turns the 32-bit handle value in the record's first word back into a GCHandle and casts its
    /// target. A null target gives null, and a target of another type makes the cast throw
    /// InvalidCastException.
    /// </summary>
    [SecuritySafeCritical]
    internal static XQAppWrapper.TradePositionHelper GetTradePositionHelper(TradePositionHelperRoot* a)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)a));
        return (XQAppWrapper.TradePositionHelper)handle.Target;
    }

    /// <summary>
    /// Replaces the target of the existing handle in place. The handle value stored in the record
    /// does not change, so AllocTradePositionHelper must have run first.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static TradePositionHelperRoot* SetTradePositionHelper(TradePositionHelperRoot* a, XQAppWrapper.TradePositionHelper t)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)a));
        handle.Target = t;
        return a;
    }

    /// <summary>
    /// Frees the GCHandle and then zeroes the record's word. Once that word is zero, FromIntPtr in
    /// Get or Set receives IntPtr.Zero and throws, so Alloc must run again before any further use.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeTradePositionHelper(TradePositionHelperRoot* a)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)a));
        handle.Free();
        *(int*)a = 0;
    }

    /// <summary>
    /// Allocates a normal GCHandle with no target and stores its value as a 32-bit int in the
    /// record's first word. The helper object is attached later by SetTradePositionHelper.
    /// </summary>
    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static TradePositionHelperRoot* AllocTradePositionHelper(TradePositionHelperRoot* a)
    {
        *(int*)a = (int)GCHandle.ToIntPtr(GCHandle.Alloc(null));
        return a;
    }

    /// <summary>
    /// Reads the trade helper behind the root's handle. The observer callbacks above call this only
    /// after PeekTradeHelper has returned non-null for the same root.
    /// </summary>
    [SecuritySafeCritical]
    internal static XQAppWrapper.XQTradeHelperWrapper GetTradeHelper(TradeHelperWrapperRoot* a)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)a));
        return (XQAppWrapper.XQTradeHelperWrapper)handle.Target;
    }

    /// <summary>
    /// Performs the same handle lookup as GetTradeHelper. The callbacks use it as a null test on
    /// the target before they call GetTradeHelper.
    /// </summary>
    [SecuritySafeCritical]
    internal static XQAppWrapper.XQTradeHelperWrapper PeekTradeHelper(TradeHelperWrapperRoot* a)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)a));
        return (XQAppWrapper.XQTradeHelperWrapper)handle.Target;
    }

    /// <summary>
    /// Attaches or replaces the managed trade helper on the handle created by AllocTradeHelper.
    /// Passing null detaches it, and afterwards the observer callbacks return 0.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static TradeHelperWrapperRoot* SetTradeHelper(TradeHelperWrapperRoot* a, XQAppWrapper.XQTradeHelperWrapper t)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)a));
        handle.Target = t;
        return a;
    }

    /// <summary>
    /// Follows the same contract as FreeTradePositionHelper: the handle is freed, the word is
    /// zeroed, and Alloc is required before the root is used again.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeTradeHelper(TradeHelperWrapperRoot* a)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)a));
        handle.Free();
        *(int*)a = 0;
    }

    /// <summary>
    /// Creates the empty handle that SetTradeHelper later fills. Until then, PeekTradeHelper yields
    /// null and the callbacks report 0.
    /// </summary>
    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static TradeHelperWrapperRoot* AllocTradeHelper(TradeHelperWrapperRoot* a)
    {
        *(int*)a = (int)GCHandle.ToIntPtr(GCHandle.Alloc(null));
        return a;
    }

    /// <summary>
    /// Follows the same nonzero-counter rule as the other Release helpers.
    /// </summary>
    internal static void ReleaseMsgConnStateEventMessagePtr(std.MsgConnStateEventMessagePtr* a)
    {
        uint counter = (uint)*(int*)((byte*)a + 4);
        if (counter != 0u)
            cnw(counter);
    }

    /// <summary>
    /// Each element is 8 bytes, an object word plus a counter word. The count is therefore the byte
    /// distance from begin (offset 0) to end (offset 4) shifted right by 3. With begin 0x1000 and
    /// end 0x1018, the size is 24 &gt;&gt; 3 = 3.
    /// </summary>
    internal static uint OrderRecordVectorSize(std.OrderRecordPtrVector* a)
    {
        return (uint)((*(int*)((byte*)a + 4) - *(int*)a) >> 3);
    }

    /// <summary>
    /// Returns the end pointer from the word at offset 4; the third word, at offset 8, marks the
    /// end of the allocated storage.
    /// </summary>
    internal static std.OrderRecordPtr* OrderRecordVectorEnd(std.OrderRecordPtrVector* a)
    {
        return (std.OrderRecordPtr*)*(int*)((byte*)a + 4);
    }

    internal static std.OrderRecordPtr* OrderRecordVectorBegin(std.OrderRecordPtrVector* a)
    {
        return (std.OrderRecordPtr*)*(int*)a;
    }

    /// <summary>
    /// Delegates wholly to TidyOrderRecordVector, which leaves all three words zero.
    /// </summary>
    internal static void ClearOrderRecordVector(std.OrderRecordPtrVector* a)
    {
        TidyOrderRecordVector(a);
    }

    /// <summary>
    /// Zeroes begin, end and storage end. An all-zero vector has size 0, and TidyOrderRecordVector
    /// returns at once on it.
    /// </summary>
    internal static std.OrderRecordPtrVector* InitOrderRecordVector(std.OrderRecordPtrVector* a)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        *(int*)((byte*)a + 8) = 0;
        return a;
    }

    /// <summary>
    /// Applies the same nonzero-counter rule to a single order record.
    /// </summary>
    internal static void ReleaseOrderRecordPtr(std.OrderRecordPtr* a)
    {
        uint counter = (uint)*(int*)((byte*)a + 4);
        if (counter != 0u)
            cnw(counter);
    }

    /// <summary>
    /// Copies both words to the destination, then zeroes the source, so releasing the source later
    /// makes no cnw call. Any counter already in the destination is overwritten without a call.
    /// </summary>
    internal static std.DataHandlerPtr* MoveDataHandlerPtr(std.DataHandlerPtr* a, std.DataHandlerPtr* _Right)
    {
        *(int*)a = *(int*)_Right;
        *(int*)((byte*)a + 4) = *(int*)((byte*)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((byte*)_Right + 4) = 0;
        return a;
    }

    /// <summary>
    /// Applies the nonzero-counter rule to a base-message record.
    /// </summary>
    internal static void ReleaseBaseMessagePtr(std.BaseMessagePtr* a)
    {
        uint counter = (uint)*(int*)((byte*)a + 4);
        if (counter != 0u)
            cnw(counter);
    }

    /// <summary>
    /// Performs the same two-word transfer with a zeroed source as MoveDataHandlerPtr.
    /// </summary>
    internal static std.BaseMessagePtr* MoveBaseMessagePtr(std.BaseMessagePtr* a, std.BaseMessagePtr* _Right)
    {
        *(int*)a = *(int*)_Right;
        *(int*)((byte*)a + 4) = *(int*)((byte*)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((byte*)_Right + 4) = 0;
        return a;
    }

    /// <summary>
    /// Every Init helper zeroes both words. That is the state the IsNull checks report as null and
    /// the Release helpers pass over.
    /// </summary>
    internal static std.CancelOrderMessagePtr* InitCancelOrderMessagePtr(std.CancelOrderMessagePtr* a)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        return a;
    }

    internal static std.CancelOrderMessageHolder* InitCancelOrderMessageHolder(std.CancelOrderMessageHolder* a)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        return a;
    }

    internal static std.BaseMessageHolder* InitBaseMessageHolder(std.BaseMessageHolder* a)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        return a;
    }

    internal static std.CancelMultiOrderMessagePtr* InitCancelMultiOrderMessagePtr(std.CancelMultiOrderMessagePtr* a)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        return a;
    }

    internal static std.CancelMultiOrderMessageHolder* InitCancelMultiOrderMessageHolder(std.CancelMultiOrderMessageHolder* a)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        return a;
    }

    internal static std.MsgConnStateEventMessagePtr* InitMsgConnStateEventMessagePtr(std.MsgConnStateEventMessagePtr* a)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        return a;
    }

    internal static std.MsgConnStateEventMessageHolder* InitMsgConnStateEventMessageHolder(std.MsgConnStateEventMessageHolder* a)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        return a;
    }

    internal static std.OrderRecordPtr* InitOrderRecordPtr(std.OrderRecordPtr* a)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        return a;
    }

    internal static std.OrderRecordHolder* InitOrderRecordHolder(std.OrderRecordHolder* a)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        return a;
    }

    internal static std.GenericSharedPtr* InitGenericSharedPtr(std.GenericSharedPtr* a)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        return a;
    }

    /// <summary>
    /// Returns its argument unchanged, as do the Pass, Forward and Unfancy helpers below.
    /// </summary>
    internal static XSTradeAPI.CancelOrderMessage* PassCancelOrderMessage(XSTradeAPI.CancelOrderMessage* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Stores the object pointer at offset 0 and the counter pointer at offset 4 as 32-bit values.
    /// Whatever the record held before is overwritten without a cnw call.
    /// </summary>
    internal static void SetCancelOrderMessagePtr(std.CancelOrderMessagePtr* a, XSTradeAPI.CancelOrderMessage* _Px, std._Ref_count_base* _Rx)
    {
        *(int*)a = (int)_Px;
        *(int*)((byte*)a + 4) = (int)_Rx;
    }

    internal static XSTradeAPI.CancelMultiOrderMessage* PassCancelMultiOrderMessage(XSTradeAPI.CancelMultiOrderMessage* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Writes the same two-word layout as SetCancelOrderMessagePtr.
    /// </summary>
    internal static void SetCancelMultiOrderMessagePtr(std.CancelMultiOrderMessagePtr* a, XSTradeAPI.CancelMultiOrderMessage* _Px, std._Ref_count_base* _Rx)
    {
        *(int*)a = (int)_Px;
        *(int*)((byte*)a + 4) = (int)_Rx;
    }

    /// <summary>
    /// Moves nCount 4-byte values between the buffer and the archive. A null buffer raises an
    /// invalid-argument exception unless nCount is 0, in which case both loops are skipped. Bit 0
    /// of the archive word at offset 24 selects the branch, and IsArchiveStoring tests the same
    /// bit.
    /// </summary>
    internal static void SerializeUIntElements(CArchive* ar, uint* pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
            AfxThrowInvalidArgException();
        // When the bit is clear, IsArchiveStoring would return 1; each chunk goes to frl and its
        // result is not checked.
        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            uint remaining = (uint)nCount;
            uint* current = pElements;
            if ((uint)nCount > 0u)
            {
                do
                {
                    // 536870911 is the largest count whose byte size, 2147483644, still fits in a
                    // positive int, so the int cast in the pointer step cannot overflow. A count
                    // of 3 finishes in one pass of 12 bytes.
                    uint chunk = remaining >= 536870911u ? 536870911u : remaining;
                    frl(ar, current, chunk * 4u);
                    remaining -= chunk;
                    current = (uint*)((byte*)current + (int)(chunk * 4u));
                }
                while (remaining > 0u);
            }
        }
        else
        {
            // When the bit is set, each chunk goes through frk, which must report exactly the
            // requested byte count.
            uint remaining = (uint)nCount;
            uint* current = pElements;
            if ((uint)nCount > 0u)
            {
                do
                {
                    uint chunk = remaining >= 536870911u ? 536870911u : remaining;
                    uint bytes = chunk * 4u;
                    // A short transfer raises an archive exception with cause 3, which MFC defines
                    // as end of file. Chunks that completed earlier stay in the buffer.
                    if (frk(ar, current, bytes) != bytes)
                    {
                        AfxThrowArchiveException(3, 0);
                        break;
                    }
                    remaining -= chunk;
                    current = (uint*)((byte*)current + (int)(chunk * 4u));
                }
                while (remaining > 0u);
            }
        }
    }

    /// <summary>
    /// Runs the same chunked transfer as SerializeUIntElements over an array of icon pointers. Each
    /// pointer is one 4-byte element, so raw pointer values are what cross the archive.
    /// </summary>
    internal static void SerializeIconElements(CArchive* ar, CXTPImageManagerIcon** pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
            AfxThrowInvalidArgException();
        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            uint remaining = (uint)nCount;
            CXTPImageManagerIcon** current = pElements;
            if ((uint)nCount > 0u)
            {
                do
                {
                    uint chunk = remaining >= 536870911u ? 536870911u : remaining;
                    frl(ar, current, chunk * 4u);
                    remaining -= chunk;
                    current = (CXTPImageManagerIcon**)((byte*)current + (int)(chunk * 4u));
                }
                while (remaining > 0u);
            }
        }
        else
        {
            uint remaining = (uint)nCount;
            CXTPImageManagerIcon** current = pElements;
            if ((uint)nCount > 0u)
            {
                do
                {
                    uint chunk = remaining >= 536870911u ? 536870911u : remaining;
                    uint bytes = chunk * 4u;
                    if (frk(ar, current, bytes) != bytes)
                    {
                        AfxThrowArchiveException(3, 0);
                        break;
                    }
                    remaining -= chunk;
                    current = (CXTPImageManagerIcon**)((byte*)current + (int)(chunk * 4u));
                }
                while (remaining > 0u);
            }
        }
    }

    internal static std.OrderRecordPtr* PassOrderRecordPtr(std.OrderRecordPtr* _Ptr)
    {
        return _Ptr;
    }

    /// <summary>
    /// Zeroes the three vector words inside the pair; the tag argument only selects this overload.
    /// </summary>
    internal static std.OrderRecordPtrVectorPair* InitOrderRecordVectorPair(std.OrderRecordPtrVectorPair* a, std._Zero_then_variadic_args_t A_0)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        *(int*)((byte*)a + 8) = 0;
        return a;
    }

    internal static std.DataHandlerPtr* ForwardDataHandlerPtr(std.DataHandlerPtr* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Performs the same two-word transfer as the other Move helpers, leaving the source zeroed.
    /// </summary>
    internal static void MoveGenericSharedPtr(std.GenericSharedPtr* a, std.GenericSharedPtr* _Right)
    {
        *(int*)a = *(int*)_Right;
        *(int*)((byte*)a + 4) = *(int*)((byte*)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((byte*)_Right + 4) = 0;
    }

    internal static std.BaseMessagePtr* ForwardBaseMessagePtr(std.BaseMessagePtr* _Arg)
    {
        return _Arg;
    }

    internal static void MoveBaseMessageHolder(std.BaseMessageHolder* a, std.BaseMessageHolder* _Right)
    {
        *(int*)a = *(int*)_Right;
        *(int*)((byte*)a + 4) = *(int*)((byte*)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((byte*)_Right + 4) = 0;
    }

    /// <summary>
    /// Writes the icon pointer into the slot whose address fgg returns for this key, overwriting
    /// whatever pointer the slot held.
    /// </summary>
    internal static void SetIcon(IconMap* a, uint key, CXTPImageManagerIcon* newValue)
    {
        *(int*)fgg(a, key) = (int)newValue;
    }

    /// <summary>
    /// Applies the nonzero-counter rule; the object word at offset 0 is left in place.
    /// </summary>
    internal static void ReleaseMsgConnStateEventMessageHolder(std.MsgConnStateEventMessageHolder* a)
    {
        uint counter = (uint)*(int*)((byte*)a + 4);
        if (counter != 0u)
            cnw(counter);
    }

    internal static XSTradeAPI.MsgConnStateEventMessage* GetMsgConnStateEventMessageFromHolder(std.MsgConnStateEventMessageHolder* a)
    {
        return (XSTradeAPI.MsgConnStateEventMessage*)*(int*)a;
    }

    internal static void ReleaseCancelMultiOrderMessageHolder(std.CancelMultiOrderMessageHolder* a)
    {
        uint counter = (uint)*(int*)((byte*)a + 4);
        if (counter != 0u)
            cnw(counter);
    }

    internal static XSTradeAPI.CancelMultiOrderMessage* GetCancelMultiOrderMessageFromHolder(std.CancelMultiOrderMessageHolder* a)
    {
        return (XSTradeAPI.CancelMultiOrderMessage*)*(int*)a;
    }

    /// <summary>
    /// Copies both words to the destination and zeroes the source, then returns the destination for
    /// chaining.
    /// </summary>
    internal static std.CancelMultiOrderMessagePtr* MoveCancelMultiOrderMessagePtr(std.CancelMultiOrderMessagePtr* a, std.CancelMultiOrderMessagePtr* _Right)
    {
        *(int*)a = *(int*)_Right;
        *(int*)((byte*)a + 4) = *(int*)((byte*)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((byte*)_Right + 4) = 0;
        return a;
    }

    internal static void ReleaseBaseMessageHolder(std.BaseMessageHolder* a)
    {
        uint counter = (uint)*(int*)((byte*)a + 4);
        if (counter != 0u)
            cnw(counter);
    }

    internal static XSTradeAPI.BaseMessage* GetBaseMessageFromHolder(std.BaseMessageHolder* a)
    {
        return (XSTradeAPI.BaseMessage*)*(int*)a;
    }

    internal static void ReleaseCancelOrderMessageHolder(std.CancelOrderMessageHolder* a)
    {
        uint counter = (uint)*(int*)((byte*)a + 4);
        if (counter != 0u)
            cnw(counter);
    }

    internal static XSTradeAPI.CancelOrderMessage* GetCancelOrderMessageFromHolder(std.CancelOrderMessageHolder* a)
    {
        return (XSTradeAPI.CancelOrderMessage*)*(int*)a;
    }

    /// <summary>
    /// Performs the same transfer as MoveCancelMultiOrderMessagePtr, returning the destination.
    /// </summary>
    internal static std.CancelOrderMessagePtr* MoveCancelOrderMessagePtr(std.CancelOrderMessagePtr* a, std.CancelOrderMessagePtr* _Right)
    {
        *(int*)a = *(int*)_Right;
        *(int*)((byte*)a + 4) = *(int*)((byte*)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((byte*)_Right + 4) = 0;
        return a;
    }

    internal static void ReleaseOrderRecordHolder(std.OrderRecordHolder* a)
    {
        uint counter = (uint)*(int*)((byte*)a + 4);
        if (counter != 0u)
            cnw(counter);
    }

    internal static XSTradeAPI.OrderRecord* GetOrderRecordFromHolder(std.OrderRecordHolder* a)
    {
        return (XSTradeAPI.OrderRecord*)*(int*)a;
    }

    /// <summary>
    /// Walks the elements 8 bytes at a time from begin to end and passes each nonzero counter word
    /// to cnw. It then hands the block to csx with the capacity in bytes and zeroes all three
    /// words. A vector whose begin word is 0 is left untouched.
    /// </summary>
    internal static void TidyOrderRecordVector(std.OrderRecordPtrVector* a)
    {
        uint first = (uint)*(int*)a;
        if (first != 0u)
        {
            std.OrderRecordPtr* last = (std.OrderRecordPtr*)*(int*)((byte*)a + 4);
            std.OrderRecordPtr* current = (std.OrderRecordPtr*)first;
            if (current != last)
            {
                do
                {
                    uint counter = (uint)*(int*)((byte*)current + 4);
                    if (counter != 0u)
                        cnw(counter);
                    current = (std.OrderRecordPtr*)((byte*)current + 8);
                }
                while (current != last);
            }
            uint begin = (uint)*(int*)a;
            // Capacity in bytes is storage end minus begin, rounded down to a multiple of 8. With
            // begin 0x1000 and storage end 0x1020, csx receives 32.
            csx((void*)begin, (uint)((int)((uint)*(int*)((byte*)a + 8) - begin) >> 3 << 3));
            *(int*)a = 0;
            *(int*)((byte*)a + 4) = 0;
            *(int*)((byte*)a + 8) = 0;
        }
    }

    /// <summary>
    /// Counts characters up to the terminating zero, reads the stored length from offset 16, and
    /// passes both buffers with their lengths to eor. An empty C string gives length 0, while "abc"
    /// leaves end 3 bytes past the start.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool StdStringEqualsCore(std.StdString* a, sbyte* _Ptr)
    {
        sbyte* end = _Ptr;
        if (*_Ptr != 0)
        {
            do
            {
                end++;
            }
            while (*end != 0);
        }
        int length = (int)(end - _Ptr);
        uint size = (uint)*(int*)((byte*)a + 16);
        return eor(ftd((std.StringValue*)a), size, _Ptr, (uint)length);
    }

    internal static std.CancelMultiOrderMessagePtr* ForwardCancelMultiOrderMessagePtr(std.CancelMultiOrderMessagePtr* _Arg)
    {
        return _Arg;
    }

    internal static void MoveCancelMultiOrderMessageHolder(std.CancelMultiOrderMessageHolder* a, std.CancelMultiOrderMessageHolder* _Right)
    {
        *(int*)a = *(int*)_Right;
        *(int*)((byte*)a + 4) = *(int*)((byte*)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((byte*)_Right + 4) = 0;
    }

    internal static std.CancelOrderMessagePtr* ForwardCancelOrderMessagePtr(std.CancelOrderMessagePtr* _Arg)
    {
        return _Arg;
    }

    internal static void MoveCancelOrderMessageHolder(std.CancelOrderMessageHolder* a, std.CancelOrderMessageHolder* _Right)
    {
        *(int*)a = *(int*)_Right;
        *(int*)((byte*)a + 4) = *(int*)((byte*)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((byte*)_Right + 4) = 0;
    }

    /// <summary>
    /// Visits the counter word of each element in [first, last) by starting 4 bytes in and stepping
    /// by 8. The loop stops when the slot minus 4 equals last, so last minus first must be a
    /// multiple of 8. For first 0x100 and last 0x110, the slots 0x104 and 0x10C are processed.
    /// </summary>
    internal static void DestroyOrderRecordRange(std.OrderRecordPtr* _First, std.OrderRecordPtr* _Last, std.OrderRecordPtrAllocator* _Al)
    {
        if (_First != _Last)
        {
            std.OrderRecordPtr* counterSlot = (std.OrderRecordPtr*)((byte*)_First + 4);
            do
            {
                uint counter = (uint)*(int*)counterSlot;
                if (counter != 0u)
                    cnw(counter);
                counterSlot = (std.OrderRecordPtr*)((byte*)counterSlot + 8);
            }
            while ((byte*)counterSlot - 4 != (byte*)_Last);
        }
    }

    internal static std.OrderRecordPtrVectorStorage* InitOrderRecordVectorStorage(std.OrderRecordPtrVectorStorage* a)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        *(int*)((byte*)a + 8) = 0;
        return a;
    }

    /// <summary>
    /// Takes the allocator at the vector's own address; no separate allocator state is read.
    /// </summary>
    internal static std.OrderRecordPtrAllocator* GetOrderRecordAllocator(std.OrderRecordPtrVector* a)
    {
        return (std.OrderRecordPtrAllocator*)a;
    }

    /// <summary>
    /// Frees count times 8 bytes, so three elements give csx 24 bytes.
    /// </summary>
    internal static void DeallocateOrderRecords(std.OrderRecordPtrAllocator* a, std.OrderRecordPtr* _Ptr, uint _Count)
    {
        csx((void*)_Ptr, _Count << 3);
    }

    internal static std.OrderRecordPtrAllocator* PassOrderRecordAllocator(std.OrderRecordPtrAllocator* a)
    {
        return a;
    }

    internal static std.OrderRecordPtr* UnfancyOrderRecordPtr(std.OrderRecordPtr* _Ptr)
    {
        return _Ptr;
    }

    /// <summary>
    /// Applies the nonzero-counter rule to one element; the allocator argument is not used.
    /// </summary>
    internal static void DestroyOrderRecordPtr(std.OrderRecordPtrAllocator* __unnamed000, std.OrderRecordPtr* _Ptr)
    {
        uint counter = (uint)*(int*)((byte*)_Ptr + 4);
        if (counter != 0u)
            cnw(counter);
    }

    /// <summary>
    /// Returns 1 for equal values and 0 otherwise, not an ordering. A null pointer on either side
    /// raises an invalid-argument exception before any read.
    /// </summary>
    internal static int CompareUIntElements(uint* pElement1, uint* pElement2)
    {
        if (pElement1 == null || pElement2 == null)
            AfxThrowInvalidArgException();
        return *(int*)pElement1 == *(int*)pElement2 ? 1 : 0;
    }

    internal static std.OrderRecordPtrAllocator* GetOrderRecordPairAllocator(std.OrderRecordPtrVectorPair* a)
    {
        return (std.OrderRecordPtrAllocator*)a;
    }

    internal static void DestroyOrderRecordAt(std.OrderRecordPtr* _Location)
    {
        uint counter = (uint)*(int*)((byte*)_Location + 4);
        if (counter != 0u)
            cnw(counter);
    }

    /// <summary>
    /// Sets only the key word; the other fields of the association are left to the caller.
    /// </summary>
    internal static IconMap.CAssoc* InitIconAssoc(IconMap.CAssoc* a, uint key)
    {
        *(int*)a = (int)key;
        return a;
    }

    /// <summary>
    /// Passes the counter to cnw first, then uses bit 0 of the flags to decide whether the 8-byte
    /// record is also deleted. The address is returned either way.
    /// </summary>
    internal static void* DeleteOrderRecordPtr(std.OrderRecordPtr* a, uint A_0)
    {
        uint counter = (uint)*(int*)((byte*)a + 4);
        if (counter != 0u)
            cnw(counter);
        if ((A_0 & 1u) != 0u)
            delete((void*)a, 8u);
        return (void*)a;
    }

    internal static IconMap.CPair* InitIconPair(IconMap.CPair* a, uint keyval)
    {
        *(int*)a = (int)keyval;
        return a;
    }

    /// <summary>
    /// The payload begins 8 bytes past the block header.
    /// </summary>
    internal static void* GetPlexData(CPlex* a)
    {
        return (byte*)a + 8;
    }

    /// <summary>
    /// Any short read ends in an archive exception with cause 3, MFC's end-of-file cause.
    /// </summary>
    internal static void ReadArchiveBytes(CArchive* a, void* lpBuf, uint nCount)
    {
        if (frk(a, lpBuf, nCount) != nCount)
            AfxThrowArchiveException(3, 0);
    }

    /// <summary>
    /// Returns 1 when bit 0 of the word at offset 24 is clear and 0 when it is set. Both serialize
    /// helpers branch on that same bit.
    /// </summary>
    internal static int IsArchiveStoring(CArchive* a)
    {
        return ~*(int*)((byte*)a + 24) & 1;
    }

    /// <summary>
    /// The CObject helpers from here on only return or ignore their arguments.
    /// </summary>
    internal static CObject* InitObject(CObject* a)
    {
        return a;
    }

    internal static void DestroyObject(CObject* a)
    {
    }

    internal static void SerializeObject(CObject* a, CArchive* ar)
    {
    }

    internal static void AssertObjectValid(CObject* a)
    {
    }

    internal static void DumpObject(CObject* a, CDumpContext* dc)
    {
    }

    internal static void DeleteObjectMemory(void* p)
    {
        delete(p);
    }

    internal static void delete(void* A_0, void* A_1, Mfc.__clr_placement_new_t A_2)
    {
    }

    /// <summary>
    /// Reads the element count from offset 8.
    /// </summary>
    internal static int GetPtrArraySize(CPtrArray* a)
    {
        return *(int*)((byte*)a + 8);
    }

    internal static void* @new(uint __unnamed000, void* _Where, Mfc.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    /// <summary>
    /// Zeroes both words, so the proxy-client record reads as null until it is set.
    /// </summary>
    internal static std.DaqProxyClientPtr* InitDaqProxyClientPtr(std.DaqProxyClientPtr* a)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        return a;
    }

    internal static std.DaqProxyClientHolder* InitDaqProxyClientHolder(std.DaqProxyClientHolder* a)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        return a;
    }

    /// <summary>
    /// Follows the same pattern as DeleteOrderRecordPtr: counter first, then an 8-byte delete only
    /// when bit 0 of the flags is set.
    /// </summary>
    internal static void* DeleteObserverWrapperPtr(std.ObserverWrapperPtr* a, uint A_0)
    {
        uint counter = (uint)*(int*)((byte*)a + 4);
        if (counter != 0u)
            cnw(counter);
        if ((A_0 & 1u) != 0u)
            delete((void*)a, 8u);
        return (void*)a;
    }

    /// <summary>
    /// Hands the callback to fjq as its base type, as DestroyObserverCallbackBase does.
    /// </summary>
    internal static void DestroyObserverCallback(std.ObserverCallback* a)
    {
        fjq((std.ObserverCallbackBase*)a);
    }

    /// <summary>
    /// Stores the status at offset 4 before raising StatusNotify on the managed wrapper, so any
    /// reader of that field during the event sees the new value.
    /// </summary>
    internal static void ObserverStatusNotify(XQAppWrapper.XSTradeProxyClientObserverWrapper* a, DAQEngineMsg.Status nStatus)
    {
        *(int*)((byte*)a + 4) = (int)nStatus;
        GetTradeProxyClientWrapper((TradeProxyClientWrapperRoot*)((byte*)a + 8)).raise_StatusNotify(nStatus);
    }

    /// <summary>
    /// Passes the buffer pointer and size unchanged to the managed wrapper whose handle root sits
    /// at offset 8. That wrapper must have been set beforehand.
    /// </summary>
    internal static void ObserverOnData(XQAppWrapper.XSTradeProxyClientObserverWrapper* a, XSTradeProxyClientDef.NotifyType nType, byte* pBuf, uint lSize)
    {
        GetTradeProxyClientWrapper((TradeProxyClientWrapperRoot*)((byte*)a + 8)).OnData(nType, pBuf, lSize);
    }

    internal static void ObserverOnBinaryData(XQAppWrapper.XSTradeProxyClientObserverWrapper* a, byte* pBuf, uint lSize)
    {
        GetTradeProxyClientWrapper((TradeProxyClientWrapperRoot*)((byte*)a + 8)).OnBinaryData(pBuf, lSize);
    }

    /// <summary>
    /// Writes the same status field as ObserverStatusNotify without raising any event.
    /// </summary>
    internal static void ObserverSetStatus(XQAppWrapper.XSTradeProxyClientObserverWrapper* a, int nType)
    {
        *(int*)((byte*)a + 4) = nType;
    }

    internal static IDAQProxyClient* GetDaqProxyClient(std.DaqProxyClientPtr* a)
    {
        return (IDAQProxyClient*)*(int*)a;
    }

    internal static IXSTradeProxyClient* GetTradeProxyClient(std.TradeProxyClientPtr* a)
    {
        return (IXSTradeProxyClient*)*(int*)a;
    }

    /// <summary>
    /// Builds the bound call by passing the member function, observer and placeholder to fkh with a
    /// default tag. InitBoundObserverCallCopy follows the identical steps.
    /// </summary>
    internal static std.BoundObserverCall* InitBoundObserverCall(std.BoundObserverCall* a, Binding.ObserverMemberFunction* _Func, XQAppWrapper.XSTradeProxyClientObserverWrapper** observer, std.PlaceholderArg* placeholder)
    {
        std._One_then_variadic_args_t tag = default(std._One_then_variadic_args_t);
        fkh((std.BoundObserverCallPair*)a, tag, _Func, observer, placeholder);
        return a;
    }

    internal static int* ForwardInt(int* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Stores the address of the int, not its value, in the tuple's first word; the Select helpers
    /// read it back from there.
    /// </summary>
    internal static std.IntRefTuple* InitIntRefTuple(std.IntRefTuple* a, int* value)
    {
        *(int*)a = (int)value;
        return a;
    }

    internal static void DestroyObserverCallbackBase(std.ObserverCallbackBase* a)
    {
        fjq(a);
    }

    internal static Binding.ObserverMemberFunction* GetObserverMemberFunction(std.BoundObserverCallPair* a)
    {
        return (Binding.ObserverMemberFunction*)a;
    }

    internal static IXSTradeProxyClientEvent* GetTradeProxyClientEvent(std.TradeProxyClientEventPtr* a)
    {
        return (IXSTradeProxyClientEvent*)*(int*)a;
    }

    internal static IXSTradeProxyClient* GetTradeProxyClientFromHolder(std.TradeProxyClientHolder* a)
    {
        return (IXSTradeProxyClient*)*(int*)a;
    }

    internal static void ReleaseTradeProxyClientPtr(std.TradeProxyClientPtr* a)
    {
        uint counter = (uint)*(int*)((byte*)a + 4);
        if (counter != 0u)
            cnw(counter);
    }

    /// <summary>
    /// Uses the same GCHandle root pattern as the trade helper, here for the proxy-client wrapper
    /// that the observer callbacks reach at offset 8.
    /// </summary>
    [SecuritySafeCritical]
    internal static XQAppWrapper.XSTradeProxyClientWrapper GetTradeProxyClientWrapper(TradeProxyClientWrapperRoot* a)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)a));
        return (XQAppWrapper.XSTradeProxyClientWrapper)handle.Target;
    }

    /// <summary>
    /// Retargets the existing handle; AllocTradeProxyClientWrapper must have run first.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static TradeProxyClientWrapperRoot* SetTradeProxyClientWrapper(TradeProxyClientWrapperRoot* a, XQAppWrapper.XSTradeProxyClientWrapper t)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)a));
        handle.Target = t;
        return a;
    }

    /// <summary>
    /// Frees the handle and zeroes the word, so Alloc is needed before the root is reused.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeTradeProxyClientWrapper(TradeProxyClientWrapperRoot* a)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)a));
        handle.Free();
        *(int*)a = 0;
    }

    /// <summary>
    /// Stores a new handle with no target; SetTradeProxyClientWrapper attaches the wrapper later.
    /// </summary>
    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static TradeProxyClientWrapperRoot* AllocTradeProxyClientWrapper(TradeProxyClientWrapperRoot* a)
    {
        *(int*)a = (int)GCHandle.ToIntPtr(GCHandle.Alloc(null));
        return a;
    }

    internal static void ReleaseObserverWrapperPtr(std.ObserverWrapperPtr* a)
    {
        uint counter = (uint)*(int*)((byte*)a + 4);
        if (counter != 0u)
            cnw(counter);
    }

    internal static void ReleaseDaqProxyClientPtr(std.DaqProxyClientPtr* a)
    {
        uint counter = (uint)*(int*)((byte*)a + 4);
        if (counter != 0u)
            cnw(counter);
    }

    internal static std.TradeProxyClientEventPtr* InitTradeProxyClientEventPtr(std.TradeProxyClientEventPtr* a)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        return a;
    }

    internal static std.IntRefTuple* ForwardIntRefTuple(std.IntRefTuple* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// The bound-arguments tuple holds the placeholder at offset 0 and the observer pointer at
    /// offset 4.
    /// </summary>
    internal static XQAppWrapper.XSTradeProxyClientObserverWrapper** GetBoundObserver(std.BoundArgsTuple* _Tuple)
    {
        return (XQAppWrapper.XSTradeProxyClientObserverWrapper**)((byte*)_Tuple + 4);
    }

    internal static XQAppWrapper.XSTradeProxyClientObserverWrapper** SelectBoundObserver(XQAppWrapper.XSTradeProxyClientObserverWrapper** _Tid, std.IntRefTuple* _Ut)
    {
        return _Tid;
    }

    internal static std.PlaceholderArg* GetBoundPlaceholder(std.BoundArgsTuple* _Tuple)
    {
        return (std.PlaceholderArg*)_Tuple;
    }

    /// <summary>
    /// Ignores the placeholder and returns the int pointer saved in the tuple's first word by
    /// InitIntRefTuple.
    /// </summary>
    internal static int* SelectPlaceholderArg(std.PlaceholderArg* _Tid, std.IntRefTuple* _Ut)
    {
        return (int*)*(int*)_Ut;
    }

    /// <summary>
    /// Writes the same object/counter layout as SetCancelOrderMessagePtr, overwriting the previous
    /// words without a cnw call.
    /// </summary>
    internal static void SetObserverWrapperPtr(std.ObserverWrapperPtr* a, XQAppWrapper.XSTradeProxyClientObserverWrapper* _Px, std._Ref_count_base* _Rx)
    {
        *(int*)a = (int)_Px;
        *(int*)((byte*)a + 4) = (int)_Rx;
    }

    internal static Binding.ObserverMemberFunction* ForwardObserverMemberFunction(Binding.ObserverMemberFunction* _Arg)
    {
        return _Arg;
    }

    internal static XQAppWrapper.XSTradeProxyClientObserverWrapper** ForwardObserverWrapper(XQAppWrapper.XSTradeProxyClientObserverWrapper** _Arg)
    {
        return _Arg;
    }

    internal static std.PlaceholderArg* ForwardPlaceholder(std.PlaceholderArg* _Arg)
    {
        return _Arg;
    }

    internal static std.IntRefTuple* InitIntRefTupleFrom(std.IntRefTuple* a, int* _This_arg)
    {
        *(int*)a = (int)_This_arg;
        return a;
    }

    internal static std.BoundObserverCall* ForwardBoundObserverCall(std.BoundObserverCall* _Arg)
    {
        return _Arg;
    }

    internal static std.ObserverCallback* ForwardObserverCallback(std.ObserverCallback* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Stores only the raw observer pointer; no counter word is involved.
    /// </summary>
    internal static std.ObserverRawHolder* InitObserverRawHolder(std.ObserverRawHolder* a, XQAppWrapper.XSTradeProxyClientObserverWrapper* _Ptr_)
    {
        *(int*)a = (int)_Ptr_;
        return a;
    }

    /// <summary>
    /// Clears only the word at offset 36; the rest of the callback base is left for later setup.
    /// </summary>
    internal static std.ObserverCallbackBase* InitObserverCallbackBase(std.ObserverCallbackBase* a)
    {
        *(int*)((byte*)a + 36) = 0;
        return a;
    }

    internal static std.BoundObserverCall* InitBoundObserverCallCopy(std.BoundObserverCall* a, Binding.ObserverMemberFunction* _Func, XQAppWrapper.XSTradeProxyClientObserverWrapper** observer, std.PlaceholderArg* placeholder)
    {
        std._One_then_variadic_args_t tag = default(std._One_then_variadic_args_t);
        fkh((std.BoundObserverCallPair*)a, tag, _Func, observer, placeholder);
        return a;
    }

    internal static void ReleaseTradeProxyClientEventPtr(std.TradeProxyClientEventPtr* a)
    {
        uint counter = (uint)*(int*)((byte*)a + 4);
        if (counter != 0u)
            cnw(counter);
    }

    internal static void ReleaseTradeProxyClientHolder(std.TradeProxyClientHolder* a)
    {
        uint counter = (uint)*(int*)((byte*)a + 4);
        if (counter != 0u)
            cnw(counter);
    }

    internal static void ReleaseDaqProxyClientHolder(std.DaqProxyClientHolder* a)
    {
        uint counter = (uint)*(int*)((byte*)a + 4);
        if (counter != 0u)
            cnw(counter);
    }

    internal static IDAQProxyClient* GetDaqProxyClientFromHolder(std.DaqProxyClientHolder* a)
    {
        return (IDAQProxyClient*)*(int*)a;
    }

    internal static void DestroyObserverDeleter(std.ObserverDeleter* a)
    {
    }

    /// <summary>
    /// Returns the bound observer unchanged; the call-time tuple is not consulted.
    /// </summary>
    internal static XQAppWrapper.XSTradeProxyClientObserverWrapper** SelectObserverArg(XQAppWrapper.XSTradeProxyClientObserverWrapper** _Tid, std.IntRefTuple* __unnamed001)
    {
        return _Tid;
    }

    /// <summary>
    /// Performs the same read as SelectPlaceholderArg: the first tuple word is returned as an int
    /// pointer.
    /// </summary>
    internal static int* SelectPlaceholderValue(std.PlaceholderArg* __unnamed000, std.IntRefTuple* _Ut)
    {
        return (int*)*(int*)_Ut;
    }
}
