/*
 * Implements low-level container and tree bookkeeping by reading and writing 32-bit fields at
 * fixed offsets. Sequence headers hold three addresses: first element at offset 0, one past the
 * last element at 4, and end of storage at 8. Their elements are 24 bytes (std.dg), 20 bytes
 * (ImportResult), 8 bytes (std.aty) or 4 bytes (ATL.dd). Tree nodes are 48 bytes (std.aue) or 64
 * bytes (std.aug), and a nonzero byte at offset 13 marks a terminal node. Teardown walks a range
 * with a per-element destroyer (fot, ert, far, fat) before csx frees the block, and growth
 * computes a new capacity before reallocation installs fresh addresses. Every address is stored as
 * an int, so all offsets and sizes here assume 32-bit pointers.
 */
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Releases the GCHandle whose value sits as an int at a, then zeroes the slot; the slot must
    /// hold a handle created by etf.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void ete(atz* a)
    {
        // Widens the stored int back to IntPtr so it can be cast to the GCHandle it was made from.
        IntPtr intPtr = new IntPtr(*(int*)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(int*)a = 0;
    }
    /// <summary>
    /// Allocates a GCHandle with no target and stores its pointer value, truncated to int, into the
    /// slot at a.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe atz* etf(atz* a)
    {
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
        *(int*)a = (int)intPtr.ToPointer();
        return a;
    }
    /// <summary>
    /// Copies the end-of-data address (offset 4) of a 20-byte-element sequence into the iterator b.
    /// </summary>
    internal static unsafe std.aub* etg(std.aua* a, std.aub* b)
    {
        *(int*)b = *(int*)((nint)a + 4);
        return b;
    }
    /// <summary>
    /// Builds an iterator over ImportResult elements by storing the element address; the container
    /// argument is not used.
    /// </summary>
    internal static unsafe std.aub* eth(std.aub* a, ImportResult* A_0, std._Container_base0* A_1)
    {
        *(int*)a = (int)A_0;
        return a;
    }
    /// <summary>
    /// Copies the first-element address (offset 0) into the iterator b.
    /// </summary>
    internal static unsafe std.aub* eti(std.aua* a, std.aub* b)
    {
        *(int*)b = *(int*)a;
        return b;
    }
    /// <summary>
    /// Destroys all elements and frees storage through evj.
    /// </summary>
    internal static unsafe void etj(std.aua* a)
    {
        evj(a);
    }
    /// <summary>
    /// Puts an empty sequence header in place: first, last and end all null.
    /// </summary>
    internal static unsafe std.aua* etk(std.aua* a)
    {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        return a;
    }
    /// <summary>
    /// Returns the address of element _Pos in 24-byte steps from first, with no bounds check; for
    /// _Pos 3 it is first + 72.
    /// </summary>
    internal static unsafe std.dg* etl(std.ado* a, uint _Pos)
    {
        return (std.dg*)((int)(_Pos * 24u) + *(int*)a);
    }
    /// <summary>
    /// Counts elements as (last - first) / 24; 72 bytes of data give 3.
    /// </summary>
    internal static unsafe uint etm(std.ado* a)
    {
        return (uint)((*(int*)((nint)a + 4) - *(int*)a) / 24);
    }
    internal static unsafe void eto(std.ado* a)
    {
        dfy(a);
    }
    /// <summary>
    /// Starts with an empty header, then euo fills it with _Count elements; the zeroing must come
    /// first so euo sees a valid empty state.
    /// </summary>
    internal static unsafe std.ado* dem(std.ado* a, uint _Count, std.aeo* _Al)
    {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        euo(a, _Count);
        return a;
    }
    internal static unsafe std.ado* dem(std.ado* a)
    {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        return a;
    }
    internal static unsafe std.aeo* dgm(std.aeo* a)
    {
        return a;
    }
    /// <summary>
    /// Iterator equality compares the stored element addresses only.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool etp(std.auc* a, std.auc* _Right)
    {
        return *(int*)a == *(int*)_Right;
    }
    /// <summary>
    /// Pre-increment: advances the stored address by one 4-byte element.
    /// </summary>
    internal static unsafe std.auc* etq(std.auc* a)
    {
        *(int*)a = *(int*)a + 4;
        return a;
    }
    internal static unsafe ATL.dd* etr(std.auc* a)
    {
        return (ATL.dd*)(*(int*)a);
    }
    /// <summary>
    /// Returns the address of 4-byte element _Pos from first, unchecked; _Pos 5 gives first + 20.
    /// </summary>
    internal static unsafe ATL.dd* ets(std.adp* a, uint _Pos)
    {
        return (ATL.dd*)((int)(_Pos * 4u) + *(int*)a);
    }
    /// <summary>
    /// Counts 4-byte elements as (last - first) &gt;&gt; 2.
    /// </summary>
    internal static unsafe uint ett(std.adp* a)
    {
        return (uint)(*(int*)((nint)a + 4) - *(int*)a >> 2);
    }
    internal static unsafe std.aud* etu(std.adp* a, std.aud* b)
    {
        *(int*)b = *(int*)((nint)a + 4);
        return b;
    }
    internal static unsafe std.aud* etv(std.aud* a, ATL.dd* A_0, std._Container_base0* A_1)
    {
        *(int*)a = (int)A_0;
        return a;
    }
    internal static unsafe std.aud* etw(std.adp* a, std.aud* b)
    {
        *(int*)b = *(int*)a;
        return b;
    }
    /// <summary>
    /// Copy constructor: zeroes the new header, then eut allocates for and copies the elements of
    /// _Right's range [first, last).
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.adp* deo(std.adp* a, std.adp* _Right)
    {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        std.adp* ptr = (std.adp*)((nint)_Right + 4);
        // The count passed is _Right's size, (last - first) >> 2, so storage is sized to the
        // source.
        eut(a, (uint)(*(int*)ptr - *(int*)_Right >> 2), (ATL.dd**)_Right, (ATL.dd**)ptr);
        return a;
    }
    internal static unsafe std.adp* deo(std.adp* a)
    {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        return a;
    }
    /// <summary>
    /// Each of these four helpers builds an iterator by storing a node address; the list argument
    /// is not used.
    /// </summary>
    internal static unsafe std.aru* ety(std.aru* a, std.aue* A_0, std.auf* A_1)
    {
        *(int*)a = (int)A_0;
        return a;
    }
    internal static unsafe std.atw* etz(std.atw* a, std.aug* A_0, std.auh* A_1)
    {
        *(int*)a = (int)A_0;
        return a;
    }
    internal static unsafe std.ars* eua(std.ars* a, std.aue* A_0, std.auf* A_1)
    {
        *(int*)a = (int)A_0;
        return a;
    }
    internal static unsafe std.atu* eub(std.atu* a, std.aug* A_0, std.auh* A_1)
    {
        *(int*)a = (int)A_0;
        return a;
    }
    /// <summary>
    /// Appends b: when last differs from end there is room, so the element is built at last and
    /// last moves 24 bytes; otherwise evo handles the full case.
    /// </summary>
    internal static unsafe std.dg* euc(std.ado* a, std.dg* b)
    {
        std.ado* ptr = (std.ado*)((nint)a + 4);
        uint num = (uint)(*(int*)ptr);
        if ((int)num != *(int*)((nint)a + 8))
        {
            std.dg** ptr2 = (std.dg**)ptr;
            exm((std.dg*)(*(int*)ptr2), b);
            // Keeps the pre-advance address, which is the slot just filled and the value returned.
            int result = *(int*)ptr2;
            *(int*)ptr2 = *(int*)ptr2 + 24;
            return (std.dg*)result;
        }
        else
        {
            // When storage is full, evo receives the current last address as the position.
            int result = (int)num;
            return evo(a, result, b);
        }
    }
    internal static unsafe std.aul* euh(std.aul* _Val)
    {
        return _Val;
    }
    /// <summary>
    /// These constructors zero three header fields; the tag and allocator arguments are unused.
    /// </summary>
    internal static unsafe std.aun* euj(std.aun* a, std._Zero_then_variadic_args_t A_0)
    {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        return a;
    }
    internal static unsafe std.auo* euk(std.auo* _Val)
    {
        return _Val;
    }
    internal static unsafe std.aup* eul(std.aup* a, std._Zero_then_variadic_args_t A_0)
    {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        return a;
    }
    internal static unsafe std.aen* eun(std.aen* a, std._One_then_variadic_args_t __unnamed000, std.aeo* _Val1)
    {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        return a;
    }
    internal static unsafe std.aen* eup(std.aen* a, std._Zero_then_variadic_args_t A_0)
    {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        return a;
    }
    internal static unsafe std.afh* euq(std.afh* _Val)
    {
        return _Val;
    }
    /// <summary>
    /// Resizes a 4-byte-element sequence to _Newsize; nothing happens when it already has that
    /// size.
    /// </summary>
    internal static unsafe void eur(std.adp* a, uint _Newsize, std._Value_init_tag* _Val)
    {
        int lastAddress = *(int*)((nint)a + 4);
        int firstAddress = *(int*)a;
        uint size = (uint)(lastAddress - firstAddress >> 2);
        if (_Newsize < size)
        {
            // Shrinking: everything from first + _Newsize * 4 up to old last is destroyed with
            // fot; with size 5 and _Newsize 3, elements 3 and 4 go and last becomes first + 12.
            ATL.dd* newLast = (ATL.dd*)((int)(_Newsize * 4u) + firstAddress);
            ATL.dd* oldLast = (ATL.dd*)lastAddress;
            ATL.dd* element = newLast;
            if ((nint)newLast != (nint)oldLast)
            {
                do
                {
                    fot(element);
                    element = (ATL.dd*)((nint)element + 4);
                }
                while ((nint)element != (nint)oldLast);
            }
            *(int*)((nint)a + 4) = (int)newLast;
        }
        else if (_Newsize > size)
        {
            // Growing beyond capacity, (end - first) >> 2, goes through ewb, which handles the
            // reallocating path, so the last-pointer update below is skipped.
            if (_Newsize > (uint)(*(int*)((nint)a + 8) - firstAddress >> 2))
            {
                ewb(a, _Newsize, _Val);
                return;
            }
            *(int*)((nint)a + 4) = ewc((ATL.dd*)lastAddress, _Newsize - size, (std.adq*)a);
        }
    }
    /// <summary>
    /// Further empty-header constructors: three fields zeroed, arguments ignored.
    /// </summary>
    internal static unsafe std.aep* eus(std.aep* a, std._One_then_variadic_args_t __unnamed000, std.adq* _Val1)
    {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        return a;
    }
    internal static unsafe std.aep* euu(std.aep* a, std._Zero_then_variadic_args_t A_0)
    {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        return a;
    }
    internal static unsafe void euv(std.arr* a, std.arr* _Right)
    {
    }
    /// <summary>
    /// Builds an iterator by storing the element address; _Pvector is not used.
    /// </summary>
    internal static unsafe std.arr* euw(std.arr* a, ImportResult* _Parg, std._Container_base0* _Pvector)
    {
        *(int*)a = (int)_Parg;
        return a;
    }
    internal static unsafe std.auq* eux(std.auq* a, std.aue* _Pnode, std.auf* _Plist)
    {
        *(int*)a = (int)_Pnode;
        return a;
    }
    internal static unsafe std.auf* euy(std.art* a)
    {
        return (std.auf*)a;
    }
    internal static unsafe std.auj* euz(std.art* a)
    {
        return (std.auj*)a;
    }
    /// <summary>
    /// Zeroes the head and size fields, then ewu stores a freshly made head node; the head must
    /// exist before any insert or lookup.
    /// </summary>
    internal static unsafe std.art* eva(std.art* a, std.aur* _Parg)
    {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        ewu(a);
        return a;
    }
    internal static unsafe void evb(std.arv* a, std.arv* _Right)
    {
    }
    /// <summary>
    /// Builds an iterator over CXQStrategyResultSymbol by storing the element address.
    /// </summary>
    internal static unsafe std.arv* evc(std.arv* a, CXQStrategyResultSymbol* _Parg, std._Container_base0* _Pvector)
    {
        *(int*)a = (int)_Parg;
        return a;
    }
    internal static unsafe std.aus* eve(std.aus* a, std.aug* _Pnode, std.auh* _Plist)
    {
        *(int*)a = (int)_Pnode;
        return a;
    }
    internal static unsafe std.auh* evf(std.atv* a)
    {
        return (std.auh*)a;
    }
    internal static unsafe std.aum* evg(std.atv* a)
    {
        return (std.aum*)a;
    }
    /// <summary>
    /// Same head setup as eva for the 64-byte node tree, using exa.
    /// </summary>
    internal static unsafe std.atv* evh(std.atv* a, std.aur* _Parg)
    {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        exa(a);
        return a;
    }
    /// <summary>
    /// Destroys every 8-byte element (fot on the field at offset 4), frees the block and leaves the
    /// header null; an already-null header is left untouched.
    /// </summary>
    internal static unsafe void evi(std.atx* a)
    {
        std.aty* first = (std.aty*)(*(int*)a);
        if (first != null)
        {
            std.aty* last = (std.aty*)(*(int*)((nint)a + 4));
            std.aty* element = first;
            if (element != last)
            {
                do
                {
                    fot((ATL.dd*)((nint)element + 4));
                    element = (std.aty*)((nint)element + 8);
                }
                while (element != last);
            }
            uint block = (uint)(*(int*)a);
            // The byte count is end - first rounded down to a multiple of 8, so it matches the
            // full capacity that was allocated, not just the used part.
            csx(block, (uint)((int)((uint)(*(int*)((nint)a + 8)) - block) >> 3 << 3));
            *(int*)a = 0;
            *(int*)((nint)a + 4) = 0;
            *(int*)((nint)a + 8) = 0;
        }
    }
    /// <summary>
    /// Same teardown for 20-byte ImportResult elements, destroyed by ert; the freed size is (end -
    /// first) / 20 * 20.
    /// </summary>
    internal static unsafe void evj(std.aua* a)
    {
        ImportResult* first = (ImportResult*)(*(int*)a);
        if (first != null)
        {
            ImportResult* last = (ImportResult*)(*(int*)((nint)a + 4));
            ImportResult* element = first;
            if (element != last)
            {
                do
                {
                    ert(element);
                    element = (ImportResult*)((nint)element + 20);
                }
                while (element != last);
            }
            uint block = (uint)(*(int*)a);
            csx(block, (uint)((*(int*)((nint)a + 8) - (int)block) / 20 * 20));
            *(int*)a = 0;
            *(int*)((nint)a + 4) = 0;
            *(int*)((nint)a + 8) = 0;
        }
    }
    internal static unsafe void evk(std.auc* a, std.auc* _Right)
    {
    }
    /// <summary>
    /// Builds an iterator by storing the ATL.dd element address.
    /// </summary>
    internal static unsafe std.auc* evl(std.auc* a, ATL.dd* _Parg, std._Container_base0* _Pvector)
    {
        *(int*)a = (int)_Parg;
        return a;
    }
    internal static unsafe std.adq* evm(std.adq* a, std.adq* _Al)
    {
        return a;
    }
    /// <summary>
    /// Constructs b at last and advances last by 24 without comparing to end, so the caller must
    /// ensure spare capacity first.
    /// </summary>
    internal static unsafe std.dg* evn(std.ado* a, std.dg* b)
    {
        exm((std.dg*)(*(int*)((nint)a + 4)), b);
        int result = *(int*)((nint)a + 4);
        *(int*)((nint)a + 4) = *(int*)((nint)a + 4) + 24;
        return (std.dg*)result;
    }
    /// <summary>
    /// True when _Bound is not a terminal node and ezb reports false for the key against the node's
    /// value at offset 16.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool evq(std.art* a, std.aue* _Bound, std.dg* _Keyval)
    {
        return *(sbyte*)((nint)_Bound + 13) == 0 && !ezb((std.aur*)a, _Keyval, (std.dg*)((nint)_Bound + 16));
    }
    /// <summary>
    /// Frees a whole subtree: recurses into the pointer at offset 8, then moves to the pointer at
    /// offset 0 and frees the node just left, looping until it reaches a terminal node.
    /// </summary>
    internal static unsafe void evr(std.auf* a, std.auj* _Al, std.aue* _Rootnode)
    {
        if (*(sbyte*)((nint)_Rootnode + 13) == 0)
        {
            do
            {
                evr(a, _Al, (std.aue*)(*(int*)((nint)_Rootnode + 8)));
                std.aue* ptr = _Rootnode;
                // The next node is read before exs frees the current one, since its fields are
                // gone afterwards.
                _Rootnode = (std.aue*)(*(int*)_Rootnode);
                exs(_Al, ptr);
            }
            while (*(sbyte*)((nint)_Rootnode + 13) == 0);
        }
    }
    /// <summary>
    /// Frees a 48-byte node without destroying its value.
    /// </summary>
    internal static unsafe void evs(std.auj* _Al, std.aue* _Ptr)
    {
        csx(_Ptr, 48u);
    }
    /// <summary>
    /// Builds a pair of a node pointer and a flag byte at offset 4; evv is identical.
    /// </summary>
    internal static unsafe std.auk* evu(std.auk* a, std.aue** _Val1, bool* _Val2)
    {
        *(int*)a = *(int*)_Val1;
        *(byte*)((nint)a + 4) = *(byte*)_Val2;
        return a;
    }
    internal static unsafe std.auk* evv(std.auk* a, std.aue** _Val1, bool* _Val2)
    {
        *(int*)a = *(int*)_Val1;
        *(byte*)((nint)a + 4) = *(byte*)_Val2;
        return a;
    }
    /// <summary>
    /// Same subtree teardown for 64-byte nodes, freed through eya.
    /// </summary>
    internal static unsafe void evw(std.auh* a, std.aum* _Al, std.aug* _Rootnode)
    {
        if (*(sbyte*)((nint)_Rootnode + 13) == 0)
        {
            do
            {
                evw(a, _Al, (std.aug*)(*(int*)((nint)_Rootnode + 8)));
                std.aug* ptr = _Rootnode;
                _Rootnode = (std.aug*)(*(int*)_Rootnode);
                eya(_Al, ptr);
            }
            while (*(sbyte*)((nint)_Rootnode + 13) == 0);
        }
    }
    /// <summary>
    /// Frees a 64-byte node without destroying its value.
    /// </summary>
    internal static unsafe void evx(std.aum* _Al, std.aug* _Ptr)
    {
        csx(_Ptr, 64u);
    }
    internal static unsafe std.aeo* ewa(std.aeo* _Arg)
    {
        return _Arg;
    }
    internal static unsafe std.adq* ewd(std.adq* _Arg)
    {
        return _Arg;
    }
    internal static unsafe ATL.dd** ewe(ATL.dd** _Arg)
    {
        return _Arg;
    }
    /// <summary>
    /// Dereferences an iterator slot to get the element address it holds.
    /// </summary>
    internal static unsafe ATL.dd* ewg(ATL.dd** _It)
    {
        return (ATL.dd*)(*(int*)_It);
    }
    internal static unsafe ATL.dd* ewh(ATL.dd** _Se)
    {
        return (ATL.dd*)(*(int*)_Se);
    }
    internal static unsafe std.auf* ewi(std.auf* _Val)
    {
        return _Val;
    }
    /// <summary>
    /// Zeroes both fields of the tree header; the allocator and tag arguments are unused.
    /// </summary>
    internal static unsafe std.auv* ewj(std.auv* a, std._One_then_variadic_args_t __unnamed000, std.aur* _Val1, std._Zero_then_variadic_args_t* b)
    {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        return a;
    }
    internal static unsafe std.auh* ewk(std.auh* _Val)
    {
        return _Val;
    }
    internal static unsafe std.auw* ewl(std.auw* a, std._One_then_variadic_args_t __unnamed000, std.aur* _Val1, std._Zero_then_variadic_args_t* b)
    {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        return a;
    }
    /// <summary>
    /// Destroys each 8-byte element in [_First, _Last) through fot on its field at offset 4; an
    /// empty range does nothing.
    /// </summary>
    internal static unsafe void ewm(std.aty* _First, std.aty* _Last, std.aux* _Al)
    {
        if (_First != _Last)
        {
            do
            {
                fot((ATL.dd*)((nint)_First + 4));
                _First = (std.aty*)((nint)_First + 8);
            }
            while (_First != _Last);
        }
    }
    /// <summary>
    /// Destroys each 20-byte ImportResult in [_First, _Last) with ert.
    /// </summary>
    internal static unsafe void ewn(ImportResult* _First, ImportResult* _Last, std.auy* _Al)
    {
        if (_First != _Last)
        {
            do
            {
                ert(_First);
                _First = (ImportResult*)((nint)_First + 20);
            }
            while (_First != _Last);
        }
    }
    /// <summary>
    /// Releases the node held at offset 4: returns it and clears the field, so a later eyq will not
    /// free it.
    /// </summary>
    internal static unsafe std.aue* ewp(std.auz* a)
    {
        int result = *(int*)((nint)a + 4);
        *(int*)((nint)a + 4) = 0;
        return (std.aue*)result;
    }
    internal static unsafe std.auo* ewr(std.auo* a)
    {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        return a;
    }
    internal static unsafe std.auj* ews(std.ava* a)
    {
        return (std.auj*)a;
    }
    internal static unsafe std.auf* fum(std.art* a)
    {
        return (std.auf*)a;
    }
    /// <summary>
    /// Stores the head node made by eyo into field 0.
    /// </summary>
    internal static unsafe void ewu(std.art* a)
    {
        *(int*)a = eyo((std.auj*)a);
    }
    /// <summary>
    /// Calls eqt when the size at offset 4 has reached eyx's fixed limit; insert paths check this
    /// before adding a node.
    /// </summary>
    internal static unsafe void ewv(std.art* a)
    {
        uint num = (uint)(*(int*)((nint)a + 4));
        if (eyx(a) == num)
        {
            eqt();
        }
    }
    internal static unsafe std.avb* ewx(std.avb* a)
    {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        return a;
    }
    internal static unsafe std.aum* ewy(std.avc* a)
    {
        return (std.aum*)a;
    }
    /// <summary>
    /// Stores the head node made by eyp into field 0.
    /// </summary>
    internal static unsafe void exa(std.atv* a)
    {
        *(int*)a = eyp((std.aum*)a);
    }
    internal static unsafe std.aux* exb(std.atx* a)
    {
        return (std.aux*)a;
    }
    /// <summary>
    /// Frees _Count 8-byte elements, _Count &lt;&lt; 3 bytes.
    /// </summary>
    internal static unsafe void exc(std.aux* a, std.aty* _Ptr, uint _Count)
    {
        csx(_Ptr, _Count << 3);
    }
    internal static unsafe std.aux* exd(std.aux* a)
    {
        return a;
    }
    internal static unsafe std.auy* exe(std.aua* a)
    {
        return (std.auy*)a;
    }
    /// <summary>
    /// Frees _Count 20-byte elements.
    /// </summary>
    internal static unsafe void exf(std.auy* a, ImportResult* _Ptr, uint _Count)
    {
        csx(_Ptr, _Count * 20u);
    }
    internal static unsafe std.auy* exg(std.auy* a)
    {
        return a;
    }
    /// <summary>
    /// These two range-destroy helpers do nothing for their element types.
    /// </summary>
    internal static unsafe void exh(std.ado* a, std.dg* A_0, std.dg* A_1)
    {
    }
    internal static unsafe void exi(std.adp* a, ATL.dd* A_0, ATL.dd* A_1)
    {
    }
    /// <summary>
    /// Frees the 48-byte node at offset 4 when it is nonzero.
    /// </summary>
    internal static unsafe void exj(std.avd* a)
    {
        uint num = (uint)(*(int*)((nint)a + 4));
        if (num != default)
        {
            csx(num, 48u);
        }
    }
    internal static unsafe std.ava* exk(std.ava* a, std._Zero_then_variadic_args_t A_0)
    {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        return a;
    }
    internal static unsafe std.avc* exl(std.avc* a, std._Zero_then_variadic_args_t A_0)
    {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        return a;
    }
    /// <summary>
    /// Both forward to fte, which builds the 24-byte element at the first address from the second.
    /// </summary>
    internal static unsafe void exm(std.dg* _Obj, std.dg* a)
    {
        fte(_Obj, a);
    }
    internal static unsafe void exn(std.aeo* __unnamed000, std.dg* _Ptr, std.dg* a)
    {
        fte(_Ptr, a);
    }
    internal static unsafe std.dg* exp(std.dg** _It)
    {
        return (std.dg*)(*(int*)_It);
    }
    internal static unsafe std.dg* exq(std.avg* _Val)
    {
        return (std.dg*)_Val;
    }
    /// <summary>
    /// Exchange: writes the new node pointer and returns the old one; exz and eyl do the same.
    /// </summary>
    internal static unsafe std.aue* exr(std.aue** _Val, std.aue** _New_val)
    {
        int result = *(int*)_Val;
        *(int*)_Val = *(int*)_New_val;
        return (std.aue*)result;
    }
    /// <summary>
    /// Destroys the value at offset 16 with far before freeing the 48-byte node.
    /// </summary>
    internal static unsafe void exs(std.auj* _Al, std.aue* _Ptr)
    {
        far((std.avg*)((nint)_Ptr + 16), 0u);
        csx(_Ptr, 48u);
    }
    internal static unsafe void ext(std.aue** _Obj)
    {
    }
    internal static unsafe std.avg* exu(std.avg* _Val)
    {
        return _Val;
    }
    /// <summary>
    /// Builds a node value in place at _Ptr through ezk.
    /// </summary>
    internal static unsafe void exv(std.auj* __unnamed000, std.avg* _Ptr, std.piecewise_construct_t* a, std.anw* b, std.ep* e)
    {
        ezk(_Ptr, a, b, e);
    }
    internal static unsafe void exw(std.aue** _Obj, std.aue** a)
    {
        *(int*)_Obj = *(int*)a;
    }
    internal static unsafe std.aue** exx(std.aue** _Arg)
    {
        return _Arg;
    }
    internal static unsafe std.aue** exy(std.aue** _Arg)
    {
        return _Arg;
    }
    internal static unsafe std.aug* exz(std.aug** _Val, std.aug** _New_val)
    {
        int result = *(int*)_Val;
        *(int*)_Val = *(int*)_New_val;
        return (std.aug*)result;
    }
    /// <summary>
    /// Destroys the value at offset 16 with fat before freeing the 64-byte node.
    /// </summary>
    internal static unsafe void eya(std.aum* _Al, std.aug* _Ptr)
    {
        fat((std.arn*)((nint)_Ptr + 16));
        csx(_Ptr, 64u);
    }
    internal static unsafe void eyb(std.aug** _Obj)
    {
    }
    /// <summary>
    /// Builds a 24-byte element with cpr at the cursor held at offset 4, then advances the cursor;
    /// the cursor is the next free slot.
    /// </summary>
    internal static unsafe void eyc(std.aga* a)
    {
        cpr(*(int*)((nint)a + 4));
        *(int*)((nint)a + 4) = *(int*)((nint)a + 4) + 24;
    }
    /// <summary>
    /// Same as eyc for 4-byte elements built with fos.
    /// </summary>
    internal static unsafe void eyd(std.agb* a)
    {
        fos(*(int*)((nint)a + 4));
        *(int*)((nint)a + 4) = *(int*)((nint)a + 4) + 4;
    }
    internal static unsafe ATL.dd** eye(ATL.dd** _Arg)
    {
        return _Arg;
    }
    /// <summary>
    /// Builds a 4-byte element from b at the cursor, then advances it by 4.
    /// </summary>
    internal static unsafe void eyf(std.agb* a, ATL.dd* b)
    {
        fos(*(int*)((nint)a + 4), b);
        *(int*)((nint)a + 4) = *(int*)((nint)a + 4) + 4;
    }
    internal static unsafe std.aur* eyg(std.aur* _Arg)
    {
        return _Arg;
    }
    internal static unsafe std.aty* eyh(std.aty* _Ptr)
    {
        return _Ptr;
    }
    /// <summary>
    /// Destroys the element's field at offset 4 without freeing memory.
    /// </summary>
    internal static unsafe void eyi(std.aux* __unnamed000, std.aty* _Ptr)
    {
        fot((ATL.dd*)((nint)_Ptr + 4));
    }
    internal static unsafe ImportResult* eyj(ImportResult* _Ptr)
    {
        return _Ptr;
    }
    internal static unsafe void eyk(std.auy* __unnamed000, ImportResult* _Ptr)
    {
        ert(_Ptr);
    }
    /// <summary>
    /// Exchange that takes the replacement through a void** slot.
    /// </summary>
    internal static unsafe std.aue* eyl(std.aue** _Val, void** _New_val)
    {
        int result = *(int*)_Val;
        *(int*)_Val = *(int*)_New_val;
        return (std.aue*)result;
    }
    internal static unsafe void eym(std.auj* __unnamed000, std.avg* _Ptr)
    {
        far(_Ptr, 0u);
    }
    internal static unsafe std.auf* eyn(std.auf* _Val)
    {
        return _Val;
    }
    /// <summary>
    /// Frees the node held at offset 4 unless ewp has already released it.
    /// </summary>
    internal static unsafe void eyq(std.auz* a)
    {
        uint num = (uint)(*(int*)((nint)a + 4));
        if (num != default)
        {
            csx(num, 48u);
        }
    }
    internal static unsafe std.auy* eys(std.aup* a)
    {
        return (std.auy*)a;
    }
    /// <summary>
    /// Frees _Count 48-byte nodes.
    /// </summary>
    internal static unsafe void eyv(std.auj* _Al, std.aue* _Ptr, uint _Count)
    {
        csx(_Ptr, _Count * 48u);
    }
    internal static unsafe std.aur* eyw(std.art* a)
    {
        return (std.aur*)a;
    }
    /// <summary>
    /// Fixed node-count limit; 89478485 * 48 = 4294967280 still fits in a uint.
    /// </summary>
    internal static unsafe uint eyx(std.art* a)
    {
        return 89478485u;
    }
    internal static unsafe std.aux* eyy(std.aun* a)
    {
        return (std.aux*)a;
    }
    /// <summary>
    /// Frees _Count 64-byte nodes.
    /// </summary>
    internal static unsafe void eza(std.aum* _Al, std.aug* _Ptr, uint _Count)
    {
        csx(_Ptr, _Count * 64u);
    }
    /// <summary>
    /// Picks a new capacity for the 24-byte sequence: grow by half, but never less than _Newsize;
    /// capacity 10 with _Newsize 12 gives 15, with _Newsize 20 gives 20.
    /// </summary>
    internal static unsafe uint ezd(std.ado* a, uint _Newsize)
    {
        uint capacity = (uint)((*(int*)((nint)a + 8) - *(int*)a) / 24);
        uint maxSize = djx(a);
        uint half = capacity >> 1;
        // If capacity + capacity / 2 would go past djx's maximum, the maximum is returned, so the
        // sum never overflows.
        if (capacity > maxSize - half)
        {
            return maxSize;
        }
        uint grown = half + capacity;
        uint newCapacity;
        if (grown >= _Newsize)
        {
            newCapacity = grown;
        }
        else
        {
            newCapacity = _Newsize;
        }
        return newCapacity;
    }
    /// <summary>
    /// Guard cleanup: when the block at offset 4 is set, destroys elements in [offset 12, offset
    /// 16) and frees the block, sized as the count at offset 8 times 4.
    /// </summary>
    internal static unsafe void eze(std.adp._Reallocation_guard* a)
    {
        if (*(int*)((nint)a + 4) != default)
        {
            ATL.dd* last = (ATL.dd*)(*(int*)((nint)a + 16));
            ATL.dd* element = (ATL.dd*)(*(int*)((nint)a + 12));
            if (element != last)
            {
                do
                {
                    fot(element);
                    element = (ATL.dd*)((nint)element + 4);
                }
                while (element != last);
            }
            csx(*(int*)((nint)a + 4), (uint)(*(int*)((nint)a + 8) << 2));
        }
    }
    /// <summary>
    /// Swaps in new storage: destroys and frees any old elements, then points first at _Newvec and
    /// sets last and end from _Newsize and _Newcapacity.
    /// </summary>
    internal static unsafe void ezf(std.adp* a, ATL.dd* _Newvec, uint _Newsize, uint _Newcapacity)
    {
        int firstAddress = *(int*)a;
        if (firstAddress != default)
        {
            ATL.dd* last = (ATL.dd*)(*(int*)((nint)a + 4));
            ATL.dd* element = (ATL.dd*)firstAddress;
            if (element != last)
            {
                do
                {
                    fot(element);
                    element = (ATL.dd*)((nint)element + 4);
                }
                while (element != last);
            }
            uint block = (uint)(*(int*)a);
            // The freed size is the old capacity in bytes, end - first rounded down to a multiple
            // of 4.
            csx(block, (uint)((int)((uint)(*(int*)((nint)a + 8)) - block) >> 2 << 2));
        }
        *(int*)a = (int)_Newvec;
        *(int*)((nint)a + 4) = (int)((int)_Newsize * 4 + (nint)_Newvec);
        *(int*)((nint)a + 8) = (int)((int)_Newcapacity * 4 + (nint)_Newvec);
    }
    /// <summary>
    /// Same one-and-a-half growth rule as ezd for 4-byte elements, capped by dka; capacity 8 with
    /// _Newsize 9 gives 12.
    /// </summary>
    internal static unsafe uint ezg(std.adp* a, uint _Newsize)
    {
        uint num = (uint)(*(int*)((nint)a + 8) - *(int*)a >> 2);
        uint num2 = dka(a);
        uint num4 = num >> 1;
        if (num > num2 - num4)
        {
            return num2;
        }
        uint num5 = num4 + num;
        uint num6;
        if (num5 >= _Newsize)
        {
            num6 = num5;
        }
        else
        {
            num6 = _Newsize;
        }
        return num6;
    }
    internal static unsafe std.dg* ezi(std.dg* _Location, std.dg* a)
    {
        return fte(_Location, a);
    }
    /// <summary>
    /// Builds a 24-byte element from b at the cursor, then moves the cursor 24 bytes.
    /// </summary>
    internal static unsafe void ezj(std.aga* a, std.dg* b)
    {
        fte(*(int*)((nint)a + 4), b);
        *(int*)((nint)a + 4) = *(int*)((nint)a + 4) + 24;
    }
    internal static unsafe std.aue** ezl(std.aue** _Val)
    {
        return _Val;
    }
    internal static unsafe std.aue** ezm(std.aue** _Arg)
    {
        return _Arg;
    }
    /// <summary>
    /// Copies a node pointer into _Location and returns it; fax and fba do the same.
    /// </summary>
    internal static unsafe std.aue** ezn(std.aue** _Location, std.aue** a)
    {
        *(int*)_Location = *(int*)a;
        return _Location;
    }
    internal static unsafe std.arn* ezo(std.arn* _Val)
    {
        return _Val;
    }
    internal static unsafe void ezp(std.aum* __unnamed000, std.arn* _Ptr)
    {
        fat(_Ptr);
    }
    internal static unsafe void ezq(std.aeo* __unnamed000, std.dg* _Ptr)
    {
        cpr(_Ptr);
    }
    internal static unsafe void ezr(std.adq* __unnamed000, ATL.dd* _Ptr)
    {
        fos(_Ptr);
    }
    internal static unsafe ATL.dd* ezs(ATL.dd* _Arg)
    {
        return _Arg;
    }
    internal static unsafe void ezt(std.adq* __unnamed000, ATL.dd* _Ptr, ATL.dd* a)
    {
        fos(_Ptr, a);
    }
    internal static unsafe void ezu(std.aty* _Location)
    {
        fot((ATL.dd*)((nint)_Location + 4));
    }
    internal static unsafe void ezv(std.aty* a)
    {
        fot((ATL.dd*)((nint)a + 4));
    }
    internal static unsafe void ezw(ImportResult* _Location)
    {
        ert(_Location);
    }
    internal static unsafe void ezx(std.avg* _Location)
    {
        far(_Location, 0u);
    }
    internal static unsafe void ezz(std.aue** _Obj, std.aue** a)
    {
        *(int*)_Obj = *(int*)a;
    }
    internal static unsafe void faa(std.aug** _Obj, std.aug** a)
    {
        *(int*)_Obj = *(int*)a;
    }
    /// <summary>
    /// Allocates a 48-byte node into field 4; the field is cleared first so it is zero if cun does
    /// not return.
    /// </summary>
    internal static unsafe void fab(std.auz* a)
    {
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 4) = cun(48u);
    }
    /// <summary>
    /// Sets up a node holder: allocator in field 0, no node yet.
    /// </summary>
    internal static unsafe std.auz* fac(std.auz* a, std.auj* _Al_)
    {
        *(int*)a = (int)_Al_;
        *(int*)((nint)a + 4) = 0;
        return a;
    }
    internal static unsafe std.aur* fad(std.auv* a)
    {
        return (std.aur*)a;
    }
    internal static unsafe std.auf* fae(std.auf* a)
    {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        return a;
    }
    internal static unsafe uint faf(std.auj* A_0)
    {
        return 89478485u;
    }
    /// <summary>
    /// Allocates _Count 48-byte nodes; above 89478485, cmr is called before the multiply, since
    /// more would overflow the uint byte count.
    /// </summary>
    internal static unsafe std.aue* fag(std.auj* a, uint _Count)
    {
        if (_Count > 89478485u)
        {
            cmr();
        }
        return (std.aue*)cun(_Count * 48u);
    }
    internal static unsafe void fah(std.auj* a, std.aue* _Ptr, uint _Count)
    {
        csx(_Ptr, _Count * 48u);
    }
    internal static unsafe std.auj* fai(std.auj* a)
    {
        return a;
    }
    internal static unsafe std.auj* fun(std.art* a)
    {
        return (std.auj*)a;
    }
    internal static unsafe std.auh* faj(std.auh* a)
    {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        return a;
    }
    /// <summary>
    /// Allocates _Count 64-byte nodes; 67108863 is the highest count for which _Count * 64
    /// (4294967232) fits in a uint.
    /// </summary>
    internal static unsafe std.aug* fak(std.aum* a, uint _Count)
    {
        if (_Count > 67108863u)
        {
            cmr();
        }
        return (std.aug*)cun(_Count * 64u);
    }
    internal static unsafe void fal(std.aum* a, std.aug* _Ptr, uint _Count)
    {
        csx(_Ptr, _Count * 64u);
    }
    internal static unsafe std.aum* fam(std.aum* a)
    {
        return a;
    }
    /// <summary>
    /// Capacity in 24-byte elements, (end - first) / 24.
    /// </summary>
    internal static unsafe uint fan(std.ado* a)
    {
        return (uint)((*(int*)((nint)a + 8) - *(int*)a) / 24);
    }
    /// <summary>
    /// Capacity in 4-byte elements, (end - first) &gt;&gt; 2.
    /// </summary>
    internal static unsafe uint fao(std.adp* a)
    {
        return (uint)(*(int*)((nint)a + 8) - *(int*)a >> 2);
    }
    /// <summary>
    /// Destroys the 8-byte element and, when bit 0 of A_0 is set, also deletes its memory; it
    /// returns a either way.
    /// </summary>
    internal static unsafe void* fap(std.aty* a, uint A_0)
    {
        fot((ATL.dd*)((nint)a + 4));
        if ((A_0 & 1u) != 0)
        {
            delete(a, 8u);
        }
        return a;
    }
    /// <summary>
    /// Same pattern for a 20-byte ImportResult destroyed with ert.
    /// </summary>
    internal static unsafe void* faq(ImportResult* a, uint A_0)
    {
        ert(a);
        if ((A_0 & 1u) != 0)
        {
            delete(a, 20u);
        }
        return a;
    }
    internal static unsafe std.dg* fau(std.dg* _Location)
    {
        return cpr(_Location);
    }
    internal static unsafe ATL.dd* fav(ATL.dd* _Location)
    {
        return fos(_Location);
    }
    internal static unsafe ATL.dd* faw(ATL.dd* _Location, ATL.dd* a)
    {
        return fos(_Location, a);
    }
    internal static unsafe std.aue** fax(std.aue** _Location, std.aue** a)
    {
        *(int*)_Location = *(int*)a;
        return _Location;
    }
    internal static unsafe std.aug** fay(std.aug** _Val)
    {
        return _Val;
    }
    internal static unsafe std.aug** faz(std.aug** _Arg)
    {
        return _Arg;
    }
    internal static unsafe std.aug** fba(std.aug** _Location, std.aug** a)
    {
        *(int*)_Location = *(int*)a;
        return _Location;
    }
    /// <summary>
    /// Converts a 64-byte node count to bytes, calling cmr first when the product would overflow.
    /// </summary>
    internal static uint fbb(uint _Count)
    {
        if (_Count > 67108863u)
        {
            cmr();
        }
        return _Count * 64u;
    }
    internal static unsafe std.auj* fuo(std.ava* a)
    {
        return (std.auj*)a;
    }
    /// <summary>
    /// Three-way comparison of two 24-byte values: ewo gets each value's data from ftd and its
    /// length from offset 16, left operand first.
    /// </summary>
    internal static unsafe int fbc(std.dg* a, std.dg* _Right)
    {
        uint num = (uint)(*(int*)((nint)_Right + 16));
        sbyte* ptr = ftd((std.gk*)_Right);
        uint num2 = (uint)(*(int*)((nint)a + 16));
        return ewo(ftd((std.gk*)a), num2, ptr, num);
    }
    /// <summary>
    /// Adds newElement at the current count (offset 8) through fqz and returns that count, which is
    /// the index used for the new item.
    /// </summary>
    internal static unsafe int fbg(CStringArray* a, ATL.dd* newElement)
    {
        int size = *(int*)((nint)a + 8);
        fqz(a, size, newElement);
        return size;
    }
}
