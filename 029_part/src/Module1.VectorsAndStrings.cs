/*
 * Works directly on 32-bit memory layouts through raw pointer offsets. The main layouts are
 * three-word vectors (begin, end, capacity pointers at 0, 4 and 8), two-word pairs whose second
 * word is passed to cnw when it is non-zero, and objects whose byte length sits at offset 16 with
 * data from cpl or ftd. Vectors of 8-byte pairs and 48-byte elements get storage from cun after a
 * count check, are filled by dvh, duy or dvi, and are torn down by releasing each element's second
 * word and then passing the block and its capacity in bytes to csx. Guard objects (cursor records
 * and reallocation guards) undo partly built storage unless they are committed first. Smaller
 * helpers cover digit formatting, memmove-based copies and shared-count swaps.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
    /// <summary>
    /// Starts a from three zeroed words and then hands dqf the element count of _Right together
    /// with pointers to _Right's begin and end words. The count is (end - begin) / 48; for begin
    /// 0x1000 and end 0x1060 that is 96 / 48 = 2. _Right is only read here.
    /// </summary>
    [SpecialName]
    internal static std.ack* del(std.ack* a, std.ack* _Right)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        *(int*)((byte*)a + 8) = 0;
        var b = (std.ack*)((byte*)_Right + 4);
        dqf(a, unchecked((uint)((*(int*)b - *(int*)_Right) / 48)), (std.acl**)_Right, (std.acl**)b);
        return a;
    }

    /// <summary>
    /// Two iterators are equal when their stored position pointers match. No container identity is
    /// compared.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool doj(std.aje* a, std.aje* _Right) => *(int*)a == *(int*)_Right;

    /// <summary>
    /// Steps the stored position forward by 8 bytes, which is exactly one element of the pair
    /// layout.
    /// </summary>
    internal static std.aje* dok(std.aje* a)
    {
        *(int*)a = unchecked(*(int*)a + 8);
        return a;
    }

    internal static std.aip* dol(std.aje* a) => *(std.aip**)a;

    /// <summary>
    /// The vector is empty when begin (offset 0) equals end (offset 4).
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool dom(std.ajf* a) => *(int*)a == *(int*)((byte*)a + 4);

    internal static std.aip* don(std.ajf* a) => *(std.aip**)((byte*)a + 4);

    internal static std.aip* doo(std.ajf* a) => *(std.aip**)a;

    /// <summary>
    /// Writes the end pointer into iterator b and returns b, so the caller can use the result
    /// directly. dor below does the same with begin.
    /// </summary>
    internal static std.ajg* dop(std.ajf* a, std.ajg* b)
    {
        *(int*)b = *(int*)((byte*)a + 4);
        return b;
    }

    /// <summary>
    /// A_1 is not recorded; the iterator holds only the raw position.
    /// </summary>
    internal static std.ajg* doq(std.ajg* a, std.aip* A_0, std._Container_base0* A_1)
    {
        *(std.aip**)a = A_0;
        return a;
    }

    internal static std.ajg* dor(std.ajf* a, std.ajg* b)
    {
        *(int*)b = *(int*)a;
        return b;
    }

    internal static void dos(std.ajf* a) => drg(a);

    internal static IXSScriptNode* dot(std.ajh* a) => *(IXSScriptNode**)a;

    /// <summary>
    /// Tests only the pointer word; the second word is not consulted.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool dou(std.aip* a) => *(int*)a != 0;

    /// <summary>
    /// Only the second word is released, through cnw when it is non-zero. The pointer word is left
    /// as it is, so the pair must not be used afterwards.
    /// </summary>
    internal static void dov(std.aip* a)
    {
        uint b = unchecked((uint)*(int*)((byte*)a + 4));
        if (b != 0u)
            cnw(b);
    }

    /// <summary>
    /// Offset 16 holds the length, and a length of zero means empty. doy and both dgg overloads
    /// read the same word.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool dox(std.dg* a) => *(int*)((byte*)a + 16) == 0;

    /// <summary>
    /// The end position is the data pointer from cpl plus the length at offset 16. For data at
    /// 0x2000 and length 5 this gives 0x2005. The arithmetic goes through int, which fits 32-bit
    /// pointers.
    /// </summary>
    internal static std.aft* doy(std.dg* a, std.aft* b)
    {
        sbyte* e = cpl((std.gk*)a);
        *(int*)b = unchecked(*(int*)((byte*)a + 16) + (int)e);
        return b;
    }

    internal static std.aft* doz(std.aft* a, sbyte* A_0, std._Container_base0* A_1)
    {
        *(sbyte**)a = A_0;
        return a;
    }

    internal static std.aft* dpa(std.dg* a, std.aft* b)
    {
        *(sbyte**)b = cpl((std.gk*)a);
        return b;
    }

    /// <summary>
    /// Measures the zero-terminated text by scanning forward from _Ptr, then forwards to the
    /// three-argument dgg. The first byte is tested before the loop, so an empty text gives length
    /// 0 without reading past its terminator. For "abc", b stops at offset 3 and e is 3.
    /// </summary>
    internal static std.dg* dgg(std.dg* a, sbyte* _Ptr)
    {
        int e;
        sbyte* b = _Ptr;

        if (*_Ptr != 0)
            do
            {
                ++b;
            } while (*b != 0);
        e = unchecked((int)(b - _Ptr));

        return dgg(a, _Ptr, (uint)e);
    }

    /// <summary>
    /// Copies from another object of the same layout, taking the length from offset 16 and the
    /// bytes from ftd.
    /// </summary>
    internal static std.dg* dgg(std.dg* a, std.dg* _Right)
    {
        sbyte* b;
        uint e;

        e = unchecked((uint)*(int*)((byte*)_Right + 16));
        b = ftd((std.gk*)_Right);

        return dgg(a, b, e);
    }

    /// <summary>
    /// On self-assignment it returns at once, so ctq is never handed a source that is its own
    /// destination.
    /// </summary>
    internal static std.dg* ftj(std.dg* a, std.dg* _Right)
    {
        if (a == _Right)
            return a;

        sbyte* b;
        uint e;
        e = unchecked((uint)*(int*)((byte*)_Right + 16));
        b = ftd((std.gk*)_Right);

        ctq(a, b, e);
        return a;
    }

    internal static std.aiq* dpb(std.aiq* a)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        return a;
    }

    internal static std.ajm* dpc(std.ajm* a)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        return a;
    }

    internal static std.ais* dpd(std.ais* a)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        return a;
    }

    internal static std.ajn* dpe(std.ajn* a)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        return a;
    }

    internal static std.ajh* dpf(std.ajh* a)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        return a;
    }

    /// <summary>
    /// Writes the decimal digits of _UVal backward, ending just before _RNext, and returns a
    /// pointer to the first digit. For 307 it stores '7', '0' and '3' at offsets -1, -2 and -3.
    /// Each digit is the remainder plus 48, the character code of '0'. The do-while writes a single
    /// "0" when the value is 0.
    /// </summary>
    internal static sbyte* dpg(sbyte* _RNext, uint _UVal)
    {
        uint a = _UVal;
        do
        {
            --_RNext;
            uint b = unchecked(a / 10u);
            *_RNext = unchecked((sbyte)(a - unchecked(b * 10u) + 48));
            a = b;
        } while (a != 0u);

        return _RNext;
    }

    internal static sbyte* dpi(sbyte** _It) => *_It;

    internal static ATL.dd* dpk(ATL.dd* _Arg) => _Arg;

    internal static IXSScriptSvc.ExportScriptItem* dpm(IXSScriptSvc.ExportScriptItem* _Val) => _Val;

    /// <summary>
    /// Overwrites both words without releasing what was stored before, so a must not hold a live
    /// second word.
    /// </summary>
    internal static void dpn(std.ais* a, IXSScriptSvc.ExportScriptItem* _Px, std._Ref_count_base* _Rx)
    {
        *(IXSScriptSvc.ExportScriptItem**)a = _Px;
        *(std._Ref_count_base**)((byte*)a + 4) = _Rx;
    }

    /// <summary>
    /// The tag and _Val1 are ignored; the result is three zero words.
    /// </summary>
    internal static std.ael* dpo(std.ael* a, std._One_then_variadic_args_t __unnamed000, std.im* _Val1)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        *(int*)((byte*)a + 8) = 0;
        return a;
    }

    internal static void dpp(std.aft* _First, std.aft* _Last)
    {
        return;
    }

    /// <summary>
    /// Gives the byte distance between the two positions; it is negative if _Last precedes _First.
    /// </summary>
    internal static int dpq(sbyte* _First, sbyte* _Last) => unchecked((int)(_Last - _First));

    internal static sbyte** dpr(sbyte** _Arg) => _Arg;

    internal static std.dg* dpt(std.dg* _Arg) => _Arg;

    /// <summary>
    /// Appends to a vector of 8-byte elements. While end differs from capacity, dtq builds the
    /// element in place at end, end moves forward by 8 and the slot just filled is returned; tmp is
    /// read before the advance. When end equals capacity, dry takes the current end offset and b
    /// and handles the append.
    /// </summary>
    internal static std.ais* dpv(std.ajc* a, std.ais* b)
    {
        var e = (std.ais**)((byte*)a + 4);
        uint n = unchecked((uint)*(int*)e);

        if (unchecked((int)n) != *(int*)((byte*)a + 8))
        {
            dtq(*e, b);

            var tmp = *e;

            *(int*)e = unchecked(*(int*)e + 8);
            return tmp;
        }

        int r = unchecked((int)n);
        return dry(a, r, b);
    }

    internal static std.ajq* dpw(std.ajq* a, std._Zero_then_variadic_args_t A_0)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        *(int*)((byte*)a + 8) = 0;
        return a;
    }

    internal static sbyte* dpx(sbyte* _Ptr) => _Ptr;

    internal static std.afo* dpy(std.afo* _Val) => _Val;

    /// <summary>
    /// Does the same for 48-byte elements: dsa appends in place when there is room, and dsb
    /// receives the end position when the storage is full.
    /// </summary>
    internal static std.acl* dqa(std.ack* a, std.acl* b)
    {
        uint e = unchecked((uint)*(int*)((byte*)a + 4));
        if (unchecked((int)e) != *(int*)((byte*)a + 8))
        {
            return dsa(a, b);
        }

        int h = unchecked((int)e);
        return dsb(a, h, b);
    }

    internal static std.aff* dqb(std.aff* _Arg) => _Arg;

    /// <summary>
    /// Swaps in the new value and returns the old one, leaving the caller to deal with what was
    /// replaced.
    /// </summary>
    internal static std.acl* dqc(std.acl** _Val, void** _New_val)
    {
        var tmp = *_Val;
        *(void**)_Val = *_New_val;

        return tmp;
    }

    /// <summary>
    /// Copies begin, end and capacity from three separate words; the tag and _Val1 play no part.
    /// </summary>
    internal static std.aem* dqd(std.aem* a, std._One_then_variadic_args_t __unnamed000, std.aff* _Val1, std.acl** b, std.acl** e, std.acl** h)
    {
        *(int*)a = *(int*)b;
        *(int*)((byte*)a + 4) = *(int*)e;
        *(int*)((byte*)a + 8) = *(int*)h;
        return a;
    }

    internal static std.aem* dqe(std.aem* a, std._One_then_variadic_args_t __unnamed000, std.aff* _Val1)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        *(int*)((byte*)a + 8) = 0;
        return a;
    }

    internal static std.aip* dqg(std.aip* _Ptr) => _Ptr;

    internal static std.ajr* dqh(std.ajr* _Val) => _Val;

    internal static sbyte* dqj(sbyte* _Ptr) => _Ptr;

    internal static std.dg* dqk(std.dg* _Val) => _Val;

    internal static void dql(std.im* _Left, std.im* _Right)
    {
        return;
    }

    /// <summary>
    /// Like dov: releases the second word when it is non-zero and leaves the pointer word
    /// unchanged.
    /// </summary>
    internal static void dqp(std.ajn* a)
    {
        uint b = unchecked((uint)*(int*)((byte*)a + 4));
        if (b != 0u)
            cnw(b);
    }

    internal static IXSScriptSvc.ExportScriptItem* dqq(std.ajn* a) => *(IXSScriptSvc.ExportScriptItem**)a;

    internal static void dqr(std.ajm* a)
    {
        uint b = unchecked((uint)*(int*)((byte*)a + 4));
        if (b != 0u)
            cnw(b);
    }

    internal static ITEMPROPERTY_SCRIPT_AUTOTRADE* dqs(std.ajm* a) => *(ITEMPROPERTY_SCRIPT_AUTOTRADE**)a;

    internal static void dqt(std.aiw* a)
    {
        uint b = unchecked((uint)*(int*)((byte*)a + 4));
        if (b != 0u)
            cnw(b);
    }

    internal static void dqu(std.aix* a, std.aix* _Right)
    {
    }

    internal static std.aix* dqv(std.aix* a, std.acl* _Parg, std._Container_base0* _Pvector)
    {
        *(std.acl**)a = _Parg;
        return a;
    }

    internal static std.aff* dqw(std.aff* a, std.aff* _Al) => a;

    internal static void dqx(std.adn* a)
    {
        uint b = unchecked((uint)*(int*)((byte*)a + 4));
        if (b != 0u)
            cnw(b);
    }

    internal static IXSBundleFile* dqy(std.adn* a) => *(IXSBundleFile**)a;

    /// <summary>
    /// Destroys a vector of 8-byte elements. It walks from begin to end and passes each non-zero
    /// second word to cnw, then hands begin and the capacity in bytes to csx and zeroes all three
    /// words. A null begin skips everything, so calling it twice is harmless. The
    /// &gt;&gt;3&lt;&lt;3 rounds the span down to a multiple of 8: capacity 0x1018 over begin
    /// 0x1000 gives 24 bytes, three elements.
    /// </summary>
    internal static void dra(std.ajc* a)
    {
        std.ais* b;
        uint e, h;
        std.ais* n;

        uint p = unchecked((uint)*(int*)a);
        if (p != 0u)
        {
            n = *(std.ais**)((byte*)a + 4);
            b = (std.ais*)p;
            if (b != n)
            {
                do
                {
                    h = unchecked((uint)*(int*)((byte*)b + 4));
                    if (h != 0u)
                    {
                        cnw(h);
                    }
                    b = (std.ais*)((byte*)b + 8);
                } while (b != n);
            }
            e = unchecked((uint)*(int*)a);
            csx((void*)e, unchecked((uint)((int)((uint)*(int*)((byte*)a + 8) - e) >> 3 << 3)));
            *(int*)a = 0;
            *(int*)((byte*)a + 4) = 0;
            *(int*)((byte*)a + 8) = 0;
        }
    }

    /// <summary>
    /// Gives capacity in elements, not size: (capacity - begin) &gt;&gt; 3. A 24-byte span yields
    /// 3.
    /// </summary>
    internal static uint drb(std.ajc* a) => unchecked((uint)(*(int*)((byte*)a + 8) - *(int*)a >> 3));

    /// <summary>
    /// 536870911 is 0x1FFFFFFF, the largest count whose byte size (count × 8) still fits in 32
    /// bits.
    /// </summary>
    internal static uint drc(std.ajc* a) => 536870911u;

    /// <summary>
    /// Moves the pair: the two words are copied and the source is zeroed. Only a then holds the
    /// second word, so releasing both objects releases it once.
    /// </summary>
    internal static std.ais* ftv(std.ais* a, std.ais* _Right)
    {
        *(int*)a = *(int*)_Right;
        *(int*)((byte*)a + 4) = *(int*)((byte*)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((byte*)_Right + 4) = 0;
        return a;
    }

    /// <summary>
    /// Releases a byte vector. Its elements are single bytes, so capacity - begin is already the
    /// byte size passed to csx. The words are zeroed only when storage existed.
    /// </summary>
    internal static void drd(std.aew* a)
    {
        var tmp = unchecked((uint)*(int*)a);
        if (tmp != 0u)
        {
            csx((void*)tmp, unchecked((uint)*(int*)((byte*)a + 8) - tmp));
            *(int*)a = 0;
            *(int*)((byte*)a + 4) = 0;
            *(int*)((byte*)a + 8) = 0;
        }
    }

    internal static void dre(std.aje* a, std.aje* _Right)
    {
        return;
    }

    internal static std.aje* drf(std.aje* a, std.aip* _Parg, std._Container_base0* _Pvector)
    {
        *(std.aip**)a = _Parg;
        return a;
    }

    /// <summary>
    /// Does the same teardown as dra for the other 8-byte pair vector: release each element, hand
    /// the block to csx and zero the three words.
    /// </summary>
    internal static void drg(std.ajf* a)
    {
        std.aip* b;
        uint e, h;
        std.aip* n;
        uint p = unchecked((uint)*(int*)a);

        if (p != 0u)
        {
            n = *(std.aip**)((byte*)a + 4);
            b = (std.aip*)p;

            if (b != n)
            {
                do
                {
                    h = unchecked((uint)*(int*)((byte*)b + 4));
                    if (h != 0u)
                    {
                        cnw(h);
                    }
                    b = (std.aip*)((byte*)b + 8);
                } while (b != n);
            }

            e = unchecked((uint)*(int*)a);
            csx((void*)e, unchecked((uint)((int)((uint)*(int*)((byte*)a + 8) - e) >> 3 << 3)));
            *(int*)a = 0;
            *(int*)((byte*)a + 4) = 0;
            *(int*)((byte*)a + 8) = 0;
        }
    }

    internal static void drh(std.ajh* a)
    {
        uint b = unchecked((uint)*(int*)((byte*)a + 4));
        if (b != 0u)
            cnw(b);
    }

    internal static std.aaf* dri(std.aaf* a, sbyte* _Parg, std._Container_base0* _Pstring)
    {
        *(sbyte**)a = _Parg;
        return a;
    }
    internal static sbyte* drj(std.aft* a) => *(sbyte**)a;

    [SpecialName]
    internal static std.aff* dhq(std.aff* a, std.aff* A_0) => a;

    internal static sbyte** dro(sbyte** _Arg) => _Arg;

    /// <summary>
    /// Copies the bytes with dtn and returns the destination position just past the copied range.
    /// </summary>
    internal static sbyte* drp(sbyte* _First, sbyte* _Last, sbyte* _Dest, std.im* _Al)
    {
        dtn(_First, _Last, _Dest);

        return unchecked(_Last - _First + _Dest);
    }
    internal static sbyte* drq(sbyte** _It) => *_It;
    internal static sbyte* drr(sbyte** _Se) => *_Se;
    internal static sbyte* drs(sbyte** _Val) => *_Val;

    /// <summary>
    /// Checks the requested count against the 0x1FFFFFFF limit, calling cmr when it is exceeded,
    /// and then asks cun for count × 8 bytes.
    /// </summary>
    internal static std.ais* drt(std.ajv* _Al, uint* _Count)
    {
        uint a = unchecked(*(uint*)_Count);
        if (a > 536870911u)
        {
            cmr();
        }
        return (std.ais*)cun(a << 3);
    }

    internal static std.ais* drv(std.ais** _It) => *_It;
    internal static std.ais* drw(std.ais* _Arg) => _Arg;

    /// <summary>
    /// Builds at end with no capacity check, so callers must have confirmed room first, as dpv does
    /// before taking its in-place path.
    /// </summary>
    internal static std.ais* drx(std.ajc* a, std.ais* b)
    {
        dtq(*(std.ais**)((byte*)a + 4), b);

        var e = *(std.ais**)((byte*)a + 4);
        var tmp = e;

        *(std.ais**)((byte*)a + 4) = (std.ais*)((byte*)e + 8);
        return tmp;
    }

    internal static std.acl* drz(std.acl* _Arg) => _Arg;

    /// <summary>
    /// Builds a 48-byte element at end with duy, advances end by 48 and returns the new element.
    /// </summary>
    internal static std.acl* dsa(std.ack* a, std.acl* b)
    {
        duy(*(std.acl**)((byte*)a + 4), b);

        var e = *(std.acl**)((byte*)a + 4);
        var tmp = e;

        *(std.acl**)((byte*)a + 4) = (std.acl*)((byte*)e + 48);
        return tmp;
    }

    internal static std.aff* dsc(std.aff* _Arg) => _Arg;

    internal static std.acl** dsd(std.acl** _Arg) => _Arg;
    internal static std.acl** dse(std.acl** _Arg) => _Arg;
    internal static std.acl* dsg(std.acl** _It) => *_It;
    internal static std.acl* dsh(std.acl** _Se) => *_Se;

    /// <summary>
    /// Destroys [_First, _Last) by visiting each element's second word. The cursor starts at _First
    /// + 4, and the loop stops when cursor - 4 reaches _Last. For _First 0x1000 and _Last 0x1010 it
    /// reads 0x1004 and 0x100C, then stops at 0x1014. _Last must lie a whole number of 8-byte steps
    /// after _First.
    /// </summary>
    internal static void dsk(std.ais* _First, std.ais* _Last, std.ajv* _Al)
    {
        if (_First != _Last)
        {
            var a = (std.ais*)((byte*)_First + 4);

            do
            {
                uint tmp = unchecked((uint)*(int*)a);
                if (tmp != 0u)
                {
                    cnw(tmp);
                }
                a = (std.ais*)((byte*)a + 8);
            } while ((byte*)a - 4 != (byte*)_Last);
        }
    }

    internal static std.ais* dsl(std.ais* _Arg) => _Arg;

    /// <summary>
    /// Moves the pair the same way ftv does, but returns nothing.
    /// </summary>
    internal static void dsm(std.ajn* a, std.ajn* _Right)
    {
        *(int*)a = *(int*)_Right;
        *(int*)((byte*)a + 4) = *(int*)((byte*)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((byte*)_Right + 4) = 0;
    }

    internal static void dsn(sbyte* _First, sbyte* _Last, std.im* _Al)
    {
    }

    internal static void dso(std.aip* _First, std.aip* _Last, std.ajw* _Al)
    {
        if (_First != _Last)
        {
            var a = (std.aip*)((byte*)_First + 4);

            do
            {
                uint tmp = unchecked((uint)*(int*)a);
                if (tmp != 0u)
                {
                    cnw(tmp);
                }
                a = (std.aip*)((byte*)a + 8);
            } while ((byte*)a - 4 != (byte*)_Last);
        }
    }

    internal static sbyte* dsp(sbyte* _Ptr) => _Ptr;

    /// <summary>
    /// Hands back the guard's block (offset 4) sized as the count at offset 8 × 8 bytes; no element
    /// is destroyed here. dsu below does the same with a 48-byte element size.
    /// </summary>
    internal static void dsr(std.ajc._Simple_reallocation_guard* a)
    {
        uint tmp = unchecked((uint)*(int*)((byte*)a + 4));
        if (tmp != 0u)
        {
            csx((void*)tmp, unchecked((uint)(*(int*)((byte*)a + 8) << 3)));
        }
    }

    internal static std.ajx* dss(std.ajx* a)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        *(int*)((byte*)a + 8) = 0;
        return a;
    }

    internal static uint dst(std.ajv* A_0) => 536870911u;

    internal static void dsu(std.ack._Simple_reallocation_guard* a)
    {
        uint tmp = unchecked((uint)*(int*)((byte*)a + 4));
        if (tmp != 0u)
        {
            csx((void*)tmp, unchecked((uint)(*(int*)((byte*)a + 8) * 48)));
        }
    }

    /// <summary>
    /// Sets all three vector words directly from the given positions.
    /// </summary>
    internal static std.afo* dhn(std.afo* a, std.acl* _First, std.acl* _Last, std.acl* _End)
    {
        *(std.acl**)a = _First;
        *(std.acl**)((byte*)a + 4) = _Last;
        *(std.acl**)((byte*)a + 8) = _End;
        return a;
    }

    internal static void dsv(std.ajz* a)
    {
        uint b = unchecked((uint)*(int*)a);
        if (b != 0u)
            dfv(b);
    }

    internal static std.afp* dsw(std.afp* a)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        *(int*)((byte*)a + 8) = 0;
        return a;
    }

    /// <summary>
    /// Tears down the byte vector pointed to by the first word, if that pointer is set.
    /// </summary>
    internal static void dsx(std.akd* a)
    {
        var b = *(std.aew**)a;
        if (b != null)
            drd(b);
    }

    internal static std.ajv* dsy(std.ajc* a) => (std.ajv*)a;
    internal static std.ajv* ftw(std.ajc* a) => (std.ajv*)a;

    /// <summary>
    /// Replaces a vector's buffer. Old elements and storage are torn down as in dra, then begin
    /// becomes _Newvec, end becomes _Newvec + size × 8 and capacity becomes _Newvec + capacity × 8.
    /// For _Newvec 0x3000, size 3 and capacity 4 this gives end 0x3018 and capacity 0x3020.
    /// Elements already moved out by dvh have a zeroed second word, so the loop passes nothing to
    /// cnw for them.
    /// </summary>
    internal static void dsz(std.ajc* a, std.ais* _Newvec, uint _Newsize, uint _Newcapacity)
    {
        std.ais* b;
        uint e, h;
        std.ais* n;

        uint p = unchecked((uint)*(int*)a);
        if (p != 0u)
        {
            n = *(std.ais**)((byte*)a + 4);
            b = (std.ais*)p;
            if (b != n)
            {
                do
                {
                    h = unchecked((uint)*(int*)((byte*)b + 4));
                    if (h != 0u)
                    {
                        cnw(h);
                    }
                    b = (std.ais*)((byte*)b + 8);
                } while (b != n);
            }
            e = unchecked((uint)*(int*)a);
            csx((void*)e, unchecked((uint)((int)((uint)*(int*)((byte*)a + 8) - e) >> 3 << 3)));
        }
        *(std.ais**)a = _Newvec;
        *(int*)((byte*)a + 4) = unchecked((int)_Newsize * 8 + (int)_Newvec);
        *(int*)((byte*)a + 8) = unchecked((int)_Newcapacity * 8 + (int)_Newvec);
    }

    internal static void dta(std.ajv* a, std.ais* _Ptr, uint _Count) => csx(_Ptr, unchecked(_Count << 3));

    internal static std.ajv* dtb(std.ajv* a) => a;

    internal static std.im* dtc(std.aew* a) => (std.im*)a;

    /// <summary>
    /// Calls dum when the capacity exceeds duo's limit of 2147483647 before dun allocates; dte
    /// below checks dju and calls djr before dup.
    /// </summary>
    internal static void dtd(std.aew* a, uint _Newcapacity)
    {
        if (_Newcapacity > duo(a))
        {
            dum();
        }
        dun(a, _Newcapacity);
    }

    internal static void dte(std.ack* a, uint _Newcapacity)
    {
        if (_Newcapacity > dju(a))
        {
            djr();
        }
        dup(a, _Newcapacity);
    }

    internal static std.ajw* dtf(std.ajf* a) => (std.ajw*)a;

    internal static void dtg(std.ajw* a, std.aip* _Ptr, uint _Count) => csx(_Ptr, unchecked(_Count << 3));

    internal static sbyte* dtm(sbyte* _Val) => _Val;
    /// <summary>
    /// memmove allows the source and destination to overlap. The returned pointer is _Dest plus the
    /// byte count.
    /// </summary>
    internal static sbyte* dtn(sbyte* _First, sbyte* _Last, sbyte* _Dest)
    {
        uint a = unchecked((uint)(_Last - _First));
        memmove(_Dest, _First, a);
        return unchecked(_Dest + (int)a);
    }

    /// <summary>
    /// Moves b into the slot at the record's cursor (offset 4) and advances the cursor by one
    /// 8-byte element. Offset 0 remembers where building started.
    /// </summary>
    internal static void dtp(std.akf* a, std.ais* b)
    {
        dvh(*(std.ais**)((byte*)a + 4), b);
        *(int*)((byte*)a + 4) = unchecked(*(int*)((byte*)a + 4) + 8);
    }

    internal static std.ais* dtr(std.ais* _Ptr) => _Ptr;

    internal static void dts(std.ajv* A_0, std.ais* _Ptr, std.ais* a) => dux(_Ptr, a);
    internal static void dtt(std.aff* A_0, std.acl* _Ptr, std.acl* a) => duy(_Ptr, a);

    internal static std.acl** dtu(std.acl** _Arg) => _Arg;

    /// <summary>
    /// Builds a 48-byte element at the cursor from b with dvi and advances the cursor by 48.
    /// </summary>
    internal static void dtv(std.agd* a, std.acl* b)
    {
        dvi(*(std.acl**)((byte*)a + 4), b);
        *(int*)((byte*)a + 4) = unchecked(*(int*)((byte*)a + 4) + 48);
    }

    internal static void dtw(std.ajv* A_0, std.ais* _Ptr)
    {
        uint a = unchecked((uint)*(int*)((byte*)_Ptr + 4));
        if (a != 0u)
            cnw(a);
    }

    internal static std.aip* dtx(std.aip* _Ptr) => _Ptr;

    internal static void dty(std.ajw* A_0, std.aip* _Ptr)
    {
        uint a = unchecked((uint)*(int*)((byte*)_Ptr + 4));
        if (a != 0u)
            cnw(a);
    }

    /// <summary>
    /// Commits the built range by moving the start word up to the cursor. After this, dua finds an
    /// empty range and destroys nothing; the new cursor is returned.
    /// </summary>
    internal static std.ais* dtz(std.akf* a)
    {
        var b = *(std.ais**)((byte*)a + 4);
        *(std.ais**)a = b;
        return b;
    }

    /// <summary>
    /// Destroys every element built between the start word and the cursor. Called without a prior
    /// dtz, it undoes all of them.
    /// </summary>
    internal static void dua(std.akf* a)
    {
        std.ais* b;
        uint e;
        var h = *(std.ais**)((byte*)a + 4);
        b = *(std.ais**)a;
        if (b != h)
        {
            do
            {
                e = unchecked((uint)*(int*)((byte*)b + 4));
                if (e != 0u)
                {
                    cnw(e);
                }
                b = (std.ais*)((byte*)b + 8);
            } while (b != h);
        }
    }

    /// <summary>
    /// A new cursor record begins with start and cursor both at _Dest, so nothing is built yet. due
    /// below does the same for byte ranges.
    /// </summary>
    internal static std.akf* dub(std.akf* a, std.ais* _Dest, std.ajv* _Al_)
    {
        *(std.ais**)a = _Dest;
        *(std.ais**)((byte*)a + 4) = _Dest;
        *(std.ajv**)((byte*)a + 8) = _Al_;
        return a;
    }

    /// <summary>
    /// Commits a byte range the same way dtz does; the byte version needs no per-element teardown,
    /// which is why dud is empty.
    /// </summary>
    internal static sbyte* duc(std.ake* a)
    {
        var b = *(sbyte**)((byte*)a + 4);
        *(sbyte**)a = b;
        return b;
    }

    internal static void dud(std.ake* a)
    {
    }

    internal static std.ake* due(std.ake* a, sbyte* _Dest, std.im* _Al_)
    {
        *(sbyte**)a = _Dest;
        *(sbyte**)((byte*)a + 4) = _Dest;
        *(std.im**)((byte*)a + 8) = _Al_;
        return a;
    }

    internal static std.ajv* duf(std.ajq* a) => (std.ajv*)a;
    internal static std.ajv* fty(std.ajq* a) => (std.ajv*)a;

    /// <summary>
    /// Does its work only when a block pointer is recorded at offset 4. It destroys the elements
    /// between offsets 12 and 16, then hands the block and the count at offset 8 × 8 bytes to csx.
    /// </summary>
    internal static void dug(std.ajc._Reallocation_guard* a)
    {
        if (*(int*)((byte*)a + 4) != 0)
        {
            std.ais* b;
            uint e;
            var h = *(std.ais**)((byte*)a + 16);
            b = *(std.ais**)((byte*)a + 12);
            if (b != h)
            {
                do
                {
                    e = unchecked((uint)*(int*)((byte*)b + 4));
                    if (e != 0u)
                    {
                        cnw(e);
                    }
                    b = (std.ais*)((byte*)b + 8);
                } while (b != h);
            }

            csx(*(void**)((byte*)a + 4), unchecked((uint)(*(int*)((byte*)a + 8) << 3)));
        }
    }

    internal static std.im* dui(std.ael* a) => (std.im*)a;

    internal static void duj(std.ajc* a, std.ais* A_0, std.ais* A_1)
    {
    }

    /// <summary>
    /// Picks a new capacity. With old capacity b and limit n, growth is b + b/2 unless that would
    /// pass n, in which case n is returned. Otherwise the larger of b + b/2 and _Newsize wins.
    /// Capacity 10 gives 15 for request 11 but 20 for request 20; capacity 0 with request 1 gives
    /// 1. drb gives the capacity, not the size.
    /// </summary>
    internal static uint duk(std.ajc* a, uint _Newsize)
    {
        uint b = drb(a);
        uint e, h;
        uint n = drc(a);
        h = b >> 1;
        if (b > n - h)
        {
            return n;
        }
        e = h + b;

        uint p;
        if (e >= _Newsize)
        {
            p = e;
        }
        else
        {
            p = _Newsize;
        }
        return p;
    }

    internal static std.ais* dul(std.ajv* a, uint _Count)
    {
        if (_Count > 536870911u)
        {
            cmr();
        }
        return (std.ais*)cun(_Count << 3);
    }

    /// <summary>
    /// Allocates exactly _Newcapacity bytes and leaves the vector empty: begin and end at the
    /// block, capacity at its end.
    /// </summary>
    internal static void dun(std.aew* a, uint _Newcapacity)
    {
        sbyte* b = (sbyte*)cun(_Newcapacity);
        *(sbyte**)a = b;
        *(sbyte**)((byte*)a + 4) = b;
        *(sbyte**)((byte*)a + 8) = unchecked(b + (int)_Newcapacity);
    }

    internal static uint duo(std.aew* a) => 2147483647u;

    /// <summary>
    /// 89478485 is the largest count whose product with 48 fits in 32 bits (89478485 × 48 =
    /// 4294967280). Begin and end start at the block, and capacity is placed e bytes further on.
    /// </summary>
    internal static void dup(std.ack* a, uint _Newcapacity)
    {
        int e;
        if (_Newcapacity > 89478485u)
        {
            cmr();
        }
        std.acl* b;
        e = unchecked((int)_Newcapacity * 48);

        b = (std.acl*)cun(unchecked((uint)e));
        *(std.acl**)a = b;
        *(std.acl**)((byte*)a + 4) = b;
        *(int*)((byte*)a + 8) = unchecked(e + (int)b);
    }

    internal static std.ajw* duq(std.akh* a) => (std.ajw*)a;

    /// <summary>
    /// Copies with memmove and returns _Dest plus the byte count; _Object_count is not used.
    /// </summary>
    internal static sbyte* dur(sbyte* _First_ch, sbyte* _Dest, uint _Byte_count, uint _Object_count)
    {
        memmove(_Dest, _First_ch, _Byte_count);

        return unchecked(_Dest + (int)_Byte_count);
    }

    internal static sbyte* dus(sbyte* _Arg) => _Arg;

    internal static void dut(std.im* A_0, sbyte* _Ptr, sbyte* a) => *_Ptr = *a;

    internal static std.ais* duu(std.ais* _Arg) => _Arg;

    internal static void duv(std.ajv* A_0, std.ais* _Ptr, std.ais* a) => dvh(_Ptr, a);

    internal static std.ais* duw(std.ais* _Val) => _Val;

    internal static std.acl* duz(std.acl* _Arg) => _Arg;
    internal static void dva(std.aff* A_0, std.acl* _Ptr, std.acl* a) => dvi(_Ptr, a);

    internal static void dvb(std.ais* _Location)
    {
        uint a = unchecked((uint)*(int*)((byte*)_Location + 4));
        if (a != 0u)
            cnw(a);
    }

    internal static void dvc(std.aip* _Location)
    {
        uint a = unchecked((uint)*(int*)((byte*)_Location + 4));
        if (a != 0u)
            cnw(a);
    }

    /// <summary>
    /// Converts an element count to bytes (× 8), checking the same 0x1FFFFFFF limit that drt and
    /// dul use.
    /// </summary>
    internal static uint dvd(uint _Count)
    {
        if (_Count > 536870911u)
        {
            cmr();
        }
        return _Count << 3;
    }

    internal static std.im* ftx(std.aew* a) => (std.im*)a;

    /// <summary>
    /// Releases the element's second word, then passes the object itself to delete with size 8 only
    /// when bit 0 of A_0 is set. The pointer is returned either way. dvf below behaves the same.
    /// </summary>
    internal static void* dve(std.ais* a, uint A_0)
    {
        uint b = unchecked((uint)*(int*)((byte*)a + 4));
        if (b != 0u)
            cnw(b);
        if ((A_0 & 1u) != 0u)
        {
            delete(a, 8u);
        }

        return a;
    }

    internal static void* dvf(std.aip* a, uint A_0)
    {
        uint b = unchecked((uint)*(int*)((byte*)a + 4));
        if (b != 0u)
            cnw(b);
        if ((A_0 & 1u) != 0u)
        {
            delete(a, 8u);
        }

        return a;
    }

    internal static sbyte* dvg(sbyte* _Location, sbyte* a)
    {
        *_Location = *a;
        return _Location;
    }

    /// <summary>
    /// Move-constructs: the two zero stores are overwritten at once by the copy. The source is then
    /// zeroed, so only _Location owns the second word.
    /// </summary>
    internal static std.ais* dvh(std.ais* _Location, std.ais* a)
    {
        *(int*)_Location = 0;
        *(int*)((byte*)_Location + 4) = 0;

        *(int*)_Location = *(int*)a;
        *(int*)((byte*)_Location + 4) = *(int*)((byte*)a + 4);
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;

        return _Location;
    }

    internal static std.im* ftz(std.ael* a) => (std.im*)a;

    /// <summary>
    /// Reads the word at offset 32 of a non-null a; a null a yields null.
    /// </summary>
    internal static HWND__* dvl(CWnd* a)
    {
        HWND__* b;
        if (a == null)
        {
            b = null;
        }
        else
        {
            b = *(HWND__**)((byte*)a + 32);
        }
        return b;
    }

    internal static int MessageBox(HWND__* hWnd, sbyte* lpText, sbyte* lpCaption, uint uType) => MessageBoxA(hWnd, lpText, lpCaption, uType);

    /// <summary>
    /// The placement form returns the given storage unchanged.
    /// </summary>
    internal static void* @new(uint __unnamed000, void* _Where, f.__clr_placement_new_t __unnamed002) => _Where;

    /// <summary>
    /// Passes fqo one less than _Value and adds one back to the result.
    /// </summary>
    internal static uint dvm(uint _Value)
    {
        return fqo(_Value - 1u) + 1u;
    }

    internal static boost.detail.shared_count* dwa(boost.detail.shared_count* a)
    {
        *(int*)a = 0;
        return a;
    }

    internal static void dwb(boost.detail.shared_count* a)
    {
        uint b = unchecked((uint)*(int*)a);
        if (b != 0u)
            dvw(b);
    }

    /// <summary>
    /// Swaps the single stored word between a and r; no count is changed.
    /// </summary>
    internal static void dwc(boost.detail.shared_count* a, boost.detail.shared_count* r)
    {
        boost.detail.sp_counted_base* tmp = *(boost.detail.sp_counted_base**)r;
        *(void**)r = *(void**)a;
        *(boost.detail.sp_counted_base**)a = tmp;
    }

    internal static void dwh(boost.detail.sp_any_pointer A_0, boost.detail.sp_any_pointer A_1, boost.detail.sp_any_pointer A_2)
    {
        return;
    }

    /// <summary>
    /// Sets the first byte to true.
    /// </summary>
    internal static void dwl(boost.signals2.detail.scope_guard_impl_base* a) => *(bool*)a = true;
}
