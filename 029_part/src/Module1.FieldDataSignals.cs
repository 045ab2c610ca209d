/*
 * Helpers that read, write, swap and clear fixed-offset slots in native memory owned by the
 * caller, laid out with 4-byte pointers. No managed statics are kept, so all shared state lives in
 * the structures passed in. Three-slot blocks keep a begin pointer at offset 0 and further
 * pointers at 4 and 8. Counts come from pointer differences shifted right by 2, and release hands
 * the block and its byte size to csx. Hashed structures keep a float at offset 0, a count at 8 and
 * a divisor at 28. Node holders pair a slot at 0 with a 36-byte block at 4. GCHandle slots must be
 * created by dys before dyq or dyp touch them, and freed last by dyr.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
    /// <summary>
    /// Binds to the C runtime memmove with cdecl. It copies p2 bytes from p1 to p0 and is correct
    /// even when the ranges overlap. It returns p0.
    /// </summary>
    [DllImport("msvcrt.dll", EntryPoint = "memmove", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* memmove(
        void*  p0,
        void*  p1,
        uint  @p2);

    /// <summary>
    /// Sized overload with an unmanaged implementation. Callers pass the byte size with the
    /// pointer: 100 from dwx, 8 from eei and 1 from egv.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(
        void*  p0,
        uint  @p1);

    /// <summary>
    /// Unsized overload with an unmanaged implementation, taking only the pointer.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(
        void*  @p0);

    /// <summary>
    /// Moves a one-byte flag from other to a, then sets other's byte to 1. Example: if other's byte
    /// is 0, a becomes 0 and other becomes 1. If other already holds 1, both end up as 1.
    /// </summary>
    [SpecialName]
    internal static unsafe boost.signals2.detail.scope_guard_impl_base* dwm(
        boost.signals2.detail.scope_guard_impl_base*  a,
        boost.signals2.detail.scope_guard_impl_base*  other)
    {
        *(byte*) a = *(byte*) other;
        *(byte*) other = 1;
        return a;
    }

    /// <summary>
    /// Stores the storage pointer in a's first slot without copying what it points to.
    /// </summary>
    internal static unsafe boost.detail.variant.copy_into* dwq(
        boost.detail.variant.copy_into*  a,
        void*  storage)
    {
        *(void**) a = storage;
        return a;
    }

    /// <summary>
    /// Reads the 32-bit value at offset 4. It is passed to dvw only when it is nonzero, so a zeroed
    /// slot is skipped.
    /// </summary>
    internal static unsafe void dwu(
        boost.ali*  a)
    {
        uint  _Pi = (uint) *(int*) ((nint) a + 4);
        if (_Pi != 0U)
        {
            dvw(_Pi);
        }
    }

    /// <summary>
    /// Runs dxd on a first, then checks bit 0 of A_0. Only when that bit is set is the 100-byte
    /// block passed to delete. Example: A_0 = 1 or 3 deletes, while A_0 = 0 or 2 leaves the memory
    /// alone. The pointer is returned either way, so callers must not use it after a delete.
    /// </summary>
    internal static unsafe void* dwx(
        XQAppWrapper.FieldDataAdapterWrapper*  a,
        uint  @A_0)
    {
        dxd(a);
        if ((@A_0 & 1) != 0)
        {
            delete((void*) a, 100U);
        }
        return (void*) a;
    }

    /// <summary>
    /// Two values are equal when the first 32-bit slots match, that is, when both hold the same
    /// address.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool dxi(
        std.alu*  a,
        std.alu*  _Right)
    {
        return *(int*) a == *(int*) _Right;
    }

    internal static unsafe void dxj(
        std.alu*  a,
        std.alu*  _Right)
    {
    }

    /// <summary>
    /// Records _This in the first slot and returns a, so the call can be chained.
    /// </summary>
    internal static unsafe XQAppWrapper.ae.__l2.als* dxk(
        XQAppWrapper.ae.__l2.als*  a,
        XQAppWrapper.FieldDataAdapterWrapper*  _This)
    {
        *(void**) a = _This;
        return a;
    }

    /// <summary>
    /// Reinterprets the pointer and forwards to ebb, the same routine dxs uses.
    /// </summary>
    internal static unsafe void dxl(
        std.alv*  a)
    {
        ebb((std.alz*) a);
    }

    /// <summary>
    /// Reads the first slot of a as a FieldDataUpdateArgs pointer. ebf reads the same slot the same
    /// way.
    /// </summary>
    internal static unsafe FieldPool.FieldDataUpdateArgs* dxp(
        std.alx*  a)
    {
        return *(FieldPool.FieldDataUpdateArgs**) a;
    }

    internal static unsafe void dxs(
        std.alz*  a)
    {
        ebb(a);
    }

    /// <summary>
    /// Advances the 32-bit value stored at a by 8 bytes in place. Example: an address 0x1000
    /// becomes 0x1008. No bound is checked.
    /// </summary>
    internal static unsafe std.alu* dxt(
        std.alu*  a)
    {
        *(int*) a += 8;
        return a;
    }

    /// <summary>
    /// Returns the first slot of a as an alx pointer. ebd writes the same slot.
    /// </summary>
    internal static unsafe std.alx* dxu(std.alu*  a)
    {
        return *(std.alx**) a;
    }

    /// <summary>
    /// Stores the begin pointer at offset 0 and the end pointer at offset 4. ebg, ebh and ebi read
    /// these slots back.
    /// </summary>
    internal static unsafe std.akv* dxv(
        std.akv*  a,
        int*  _First_arg,
        int*  _Last_arg)
    {
        *(void**) a = _First_arg;
        *(void**) ((nint) a + unchecked ((nint) 4)) = _Last_arg;
        return a;
    }

    internal static unsafe void dxw(std.ama* a)
    {
        ebj(a);
    }

    /// <summary>
    /// Equality is decided by the first 32-bit slot, the same test used by dxi and dyf.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool dxx(
        std.amb*  a,
        std.amb*  _Right)
    {
        return *(int*) a == *(int*) _Right;
    }

    /// <summary>
    /// Returns the address held in a plus 8 bytes, treated as an amd pointer. Example: 0x2000
    /// yields 0x2008. ebk and efh compute the same value.
    /// </summary>
    internal static unsafe std.amd* dxy(std.amc*  a)
    {
        return (std.amd*) (*(int*) a + 8);
    }

    internal static unsafe void dxz(std.ame*  a)
    {
        ebl(a);
    }

    /// <summary>
    /// Copies the pointer at offset 4 of a into b and returns b. The object a is not modified.
    /// </summary>
    internal static unsafe std.amc* dyb(std.alq*  a, std.amc*  b)
    {
        *(void**) b = *(void**) ((nint) a + unchecked ((nint) 4));
        return b;
    }

    internal static unsafe void dye(std.amf*  a)
    {
        ebq(a);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool dyf(
        std.amg*  a,
        std.amg*  _Right)
    {
        return *(int*) a == *(int*) _Right;
    }

    /// <summary>
    /// Returns the stored address plus 8 bytes, as an alr pointer.
    /// </summary>
    internal static unsafe std.alr* dyh(std.amg*  a)
    {
        return (std.alr*) (*(int*) a + 8);
    }

    internal static unsafe void dyi(std.amh*  a)
    {
        ebs(a);
    }

    /// <summary>
    /// Forwards the key to dzx together with a, and returns dzx's 32-bit result unchanged.
    /// </summary>
    internal static unsafe uint dyk(
        std.alo*  a,
        std.dg*  _Keyval)
    {
        return dzx(a, _Keyval);
    }

    /// <summary>
    /// Copies the offset-4 pointer of a into b, as dyb and dyv do for their types.
    /// </summary>
    internal static unsafe std.ami* dyl(
        std.alo*  a,
        std.ami*  b)
    {
        *(void**) b = *(void**) ((nint) a + unchecked ((nint) 4));
        return b;
    }

    /// <summary>
    /// The first slot holds a GCHandle in IntPtr form, which is turned back into a handle to fetch
    /// its target. The slot must have been filled by dys and not yet cleared by dyr. The target is
    /// null until dyq assigns one.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe XQAppWrapper.XQStockkeyWrapper dyp(
        amj*  a)
    {
        nint num = new IntPtr(*(void**) a);
        GCHandle gcHandle = (GCHandle) num;
        return (XQAppWrapper.XQStockkeyWrapper) gcHandle.Target;
    }

    /// <summary>
    /// Replaces the target of the existing handle in place. The handle value in a stays the same,
    /// so other copies of the slot see the new object.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe amj* dyq(
        amj*  a,
        XQAppWrapper.XQStockkeyWrapper  t)
    {
        nint num = new IntPtr(*(void**) a);
        GCHandle gcHandle = (GCHandle) num;
        gcHandle.Target = t;
        return a;
    }

    /// <summary>
    /// Frees the handle, then writes 0 into the slot. Calling dyp or dyq on a cleared slot is not
    /// valid; dys must run again first.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void dyr(
        amj*  a)
    {
        nint num = new IntPtr(*(void**) a);
        GCHandle gcHandle = (GCHandle) num;
        gcHandle.Free();
        *(int*) a = 0;
    }

    /// <summary>
    /// Allocates a normal GCHandle with a null target and stores its pointer form in the first
    /// slot. Every dys needs a matching dyr, or the handle is never freed.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe amj* dys(
        amj*  a)
    {
        IntPtr intPtr = (nint) GCHandle.Alloc((object) null);
        *(void**) a = intPtr.ToPointer();
        return a;
    }

    /// <summary>
    /// Forwards to ecd, which releases the block and resets the slots.
    /// </summary>
    internal static unsafe void dyt(std.jd*  a)
    {
        ecd(a);
    }

    /// <summary>
    /// Copies the slot at offset 4 of a into b.
    /// </summary>
    internal static unsafe std.alu* dyv(std.alt*  a, std.alu*  b)
    {
        *(void**) b = *(void**) ((nint) a + unchecked ((nint) 4));
        return b;
    }

    /// <summary>
    /// Copies the slot at offset 0 of a into b.
    /// </summary>
    internal static unsafe std.alu* dyw(std.alt*  a, std.alu*  b)
    {
        *(void**) b = *(void**) a;
        return b;
    }

    /// <summary>
    /// Same pattern as dwu: the value at offset 4 goes to cnw only when it is nonzero.
    /// </summary>
    internal static unsafe void dyy(
        std.alx*  a)
    {
        uint  _Ptr = (uint) *(int*) ((nint) a + unchecked ((nint) 4));
        if (_Ptr != 0U)
        {
            cnw(_Ptr);
        }
    }

    /// <summary>
    /// Returns the pointer held in a's first slot. dzd writes that same slot.
    /// </summary>
    internal static unsafe boost.signals2.detail.foreign_weak_ptr_impl_base* dzb(
        boost.alw*  a)
    {
        return *(boost.signals2.detail.foreign_weak_ptr_impl_base**) a;
    }

    internal static unsafe boost.alw* dzd(
        boost.alw*  a,
        boost.signals2.detail.foreign_weak_ptr_impl_base*  p)
    {
        *(void**) a = p;
        return a;
    }

    /// <summary>
    /// Reads a's first slot as an error_info_container pointer.
    /// </summary>
    internal static unsafe boost.exception_detail.error_info_container* dze(
        boost.exception_detail.amp*  a)
    {
        return *(boost.exception_detail.error_info_container**) a;
    }

    /// <summary>
    /// Passes a together with the container pointer held in x's first slot to eci. This function
    /// itself does not change x.
    /// </summary>
    internal static unsafe boost.exception_detail.amp* dzf(
        boost.exception_detail.amp*  a,
        boost.exception_detail.amp*  x)
    {
        eci(a, *(boost.exception_detail.error_info_container**) x);
        return a;
    }

    /// <summary>
    /// Nulls a's only slot, so dze will then return null.
    /// </summary>
    internal static unsafe boost.exception_detail.amp* dzh(
        boost.exception_detail.amp*  a)
    {
        *(void**) a = null;
        return a;
    }

    internal static unsafe std.jq* dzi(std.jq*  a)
    {
        return a;
    }

    /// <summary>
    /// Nulls both pointer slots at offsets 0 and 4. ebe then sees 0 at offset 4 and skips cnw.
    /// </summary>
    internal static unsafe std.amt* dzt(std.amt*  a)
    {
        *(void**) a = null;
        *(void**) ((nint) a + unchecked ((nint) 4)) = null;
        return a;
    }

    /// <summary>
    /// Ignores a and returns ekp's value for the key, the same result egc gives.
    /// </summary>
    internal static unsafe uint dzy(
        std.amu*  a,
        std.dg*  _Keyval)
    {
        return ekp(_Keyval);
    }

    internal static unsafe XQAppWrapper.ae.__l2.als* eaa(
        XQAppWrapper.ae.__l2.als*  _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.dg* ead(
        std.dg*  _Arg)
    {
        return _Arg;
    }

    internal static unsafe uint* eae(
        uint*  _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Reinterprets the alr pointer as a dg pointer without adjusting the address.
    /// </summary>
    internal static unsafe std.dg* eag(std.alr* _Val)
    {
        return (std.dg*) _Val;
    }

    /// <summary>
    /// Nulls three consecutive pointer slots at offsets 0, 4 and 8. The tag and _Val1 are not
    /// stored.
    /// </summary>
    internal static unsafe std.ir* eam(
        std.ir*  a,
        std._One_then_variadic_args_t  __unnamed000,
        std.jq*  _Val1)
    {
        *(void**) a = null;
        *(void**) ((nint) a + unchecked ((nint) 4)) = null;
        *(void**) ((nint) a + unchecked ((nint) 8)) = null;
        return a;
    }

    internal static unsafe std.ane* eao(std.ane*  _Val)
    {
        return _Val;
    }

    internal static unsafe std.amd* ear(std.amd*  _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Takes the pointer at offset 4 and nulls that slot, so ownership moves to the caller. A
    /// following eeo then finds null and does not pass the block to csx.
    /// </summary>
    internal static unsafe std.anb* eas(std.anj*  a)
    {
        std.anb*  _Ptr = *(std.anb**) ((nint) a + unchecked ((nint) 4));
        *(void**) ((nint) a + unchecked ((nint) 4)) = null;
        return _Ptr;
    }

    /// <summary>
    /// The second argument is ignored and _Val is returned unchanged.
    /// </summary>
    internal static unsafe std.dg* eat(std.dg*  _Val, uint*  __unnamed001)
    {
        return _Val;
    }

    /// <summary>
    /// Nulls the pointer at offset 36. eex will then report true and eew false.
    /// </summary>
    internal static unsafe std.alz* ebc(std.alz*  a)
    {
        *(void**) ((nint) a + unchecked ((nint) 36)) = null;
        return a;
    }

    /// <summary>
    /// Stores only _Parg; _Pvector is not recorded.
    /// </summary>
    internal static unsafe std.alu* ebd(
        std.alu*  a,
        std.alx*  _Parg,
        std._Container_base0*  _Pvector)
    {
        *(void**) a = _Parg;
        return a;
    }

    /// <summary>
    /// Reads the slot at offset 4 and calls cnw only when it is nonzero. dzt sets this slot to null
    /// beforehand.
    /// </summary>
    internal static unsafe void ebe(std.amt* a)
    {
        uint  _Ptr = (uint) *(int*) ((nint) a + unchecked ((nint) 4));
        if (_Ptr != 0U)
        {
            cnw(_Ptr);
        }
    }

    internal static unsafe FieldPool.FieldDataUpdateArgs* ebf(std.amt*  a)
    {
        return *(FieldPool.FieldDataUpdateArgs**) a;
    }

    /// <summary>
    /// Counts 4-byte elements between the begin pointer at offset 0 and the pointer at offset 4.
    /// Example: 0x1000 and 0x1010 give 16 bytes, so 4 is returned.
    /// </summary>
    internal static unsafe uint ebg(std.akv*  a)
    {
        return (uint) unchecked (*(int*) ((nint) a + unchecked ((nint) 4)) - *(int*) a >> 2);
    }

    internal static unsafe int* ebh(std.akv*  a)
    {
        return *(int**) ((nint) a + unchecked ((nint) 4));
    }

    internal static unsafe int* ebi(std.akv*  a)
    {
        return *(int**) a;
    }

    /// <summary>
    /// Runs only when the begin pointer is nonzero. It hands csx the block and the span to offset
    /// 8, in bytes, rounded down to a multiple of 4. Example: 0x3000 to 0x3018 gives 24. All three
    /// slots are then nulled, so a second call does nothing.
    /// </summary>
    internal static unsafe void ebj(std.ama*  a)
    {
        uint  _First = (uint) *(int*) a;
        if (_First != 0U)
        {
            csx((void*) _First, (uint) ((int) ((uint) *(int*) ((nint) a + unchecked ((nint) 8)) - _First) >> 2 << 2));
            *(void**) a = null;
            *(void**) ((nint) a + unchecked ((nint) 4)) = null;
            *(void**) ((nint) a + unchecked ((nint) 8)) = null;
        }
    }

    /// <summary>
    /// Returns the stored address plus 8, like dxy.
    /// </summary>
    internal static unsafe std.amd* ebk(std.amc*  a)
    {
        return (std.amd*) (*(int*) a + 8);
    }

    /// <summary>
    /// Writes _Where into b; a itself is not read.
    /// </summary>
    internal static unsafe std.amc* ebm(
        std.ame*  a,
        std.amc*  b,
        std.amz*  _Where)
    {
        *(void**) b = _Where;
        return b;
    }

    internal static unsafe std.amc* ebn(
        std.ame*  a,
        std.amc*  b)
    {
        *(void**) b = *(void**) a;
        return b;
    }

    internal static unsafe std.anl* ebp(std.anl*  a)
    {
        return a;
    }

    /// <summary>
    /// Same release sequence as ebj: csx receives the begin pointer and the byte span to offset 8,
    /// then all three slots are nulled.
    /// </summary>
    internal static unsafe void ebq(std.amf*  a)
    {
        uint  _First = (uint) *(int*) a;
        if (_First != 0U)
        {
            csx((void*) _First, (uint) ((int) ((uint) *(int*) ((nint) a + unchecked ((nint) 8)) - _First) >> 2 << 2));
            *(void**) a = null;
            *(void**) ((nint) a + unchecked ((nint) 4)) = null;
            *(void**) ((nint) a + unchecked ((nint) 8)) = null;
        }
    }

    internal static unsafe std.amx* ebr(std.amh*  a)
    {
        return (std.amx*) a;
    }

    /// <summary>
    /// Stores _Where in b and ignores a.
    /// </summary>
    internal static unsafe std.ami* ebt(
        std.amh*  a,
        std.ami*  b,
        std.anb*  _Where)
    {
        *(void**) b = _Where;
        return b;
    }

    internal static unsafe std.ami* ebu(
        std.amh*  a,
        std.ami*  b)
    {
        *(void**) b = *(void**) a;
        return b;
    }

    /// <summary>
    /// Uses the count at offset 8 plus one. egf computes a value from it, and ege applies that
    /// value to a.
    /// </summary>
    internal static unsafe void ebw(
        std.alo*  a)
    {
        uint  _Count = (uint) (*(int*) ((nint) a + unchecked ((nint) 8)) + 1);
        ege(a, egf(a, _Count));
    }

    /// <summary>
    /// Returns true when (count at offset 8 + 1) divided by the divisor at offset 28 exceeds the
    /// float at offset 0. Example: float 1.0, count 7 and divisor 8 give 8/8 = 1.0, so false; a
    /// count of 8 gives 1.125, so true. A zero divisor produces infinity, so any finite stored
    /// float gives true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ebx(std.alo*  a)
    {
        return *(float*) a < (double) (float) (uint) (*(int*) ((nint) a + unchecked ((nint) 8)) + 1) / (float) (uint) *(int*) ((nint) a + unchecked ((nint) 28));
    }

    /// <summary>
    /// Sets the float in the first four bytes to 0 and returns a.
    /// </summary>
    internal static unsafe std.amu* ecb(std.amu*  a)
    {
        *(float*) a = 0.0f;
        return a;
    }

    internal static unsafe std.anm* ecc(std.anm*  a)
    {
        return a;
    }

    /// <summary>
    /// Same release sequence as ebj, applied to a jd. It only runs when the begin pointer is
    /// nonzero, and it leaves all three slots null.
    /// </summary>
    internal static unsafe void ecd(std.jd*  a)
    {
        uint  _First = (uint) *(int*) a;
        if (_First != 0U)
        {
            csx((void*) _First, (uint) ((int) ((uint) *(int*) ((nint) a + unchecked ((nint) 8)) - _First) >> 2 << 2));
            *(void**) a = null;
            *(void**) ((nint) a + unchecked ((nint) 4)) = null;
            *(void**) ((nint) a + unchecked ((nint) 8)) = null;
        }
    }

    /// <summary>
    /// Reinterprets both objects and calls eey, which swaps both of their pointer slots.
    /// </summary>
    internal static unsafe void ece(std.alx*  a, std.alx*  _Other)
    {
        eey((std.amt*) a, (std.amt*) _Other);
    }

    internal static unsafe void ecf(boost.ano*  a)
    {
    }

    internal static unsafe boost.ano* ecg(boost.ano*  a)
    {
        return a;
    }

    /// <summary>
    /// Returns a without reading or copying A_0.
    /// </summary>
    [SpecialName]
    internal static unsafe std.jq* dzi(std.jq*  a, std.jq*  A_0)
    {
        return a;
    }

    /// <summary>
    /// Returns a; A_0 is not read.
    /// </summary>
    [SpecialName]
    internal static unsafe std.anf* ecj(std.anf*  a, std.anf*  A_0)
    {
        return a;
    }

    /// <summary>
    /// Stores the node pointer A_0 and ignores A_1. ecl, ecm, ecn, egs and egt follow the same
    /// pattern for other types.
    /// </summary>
    internal static unsafe std.amc* eck(
        std.amc*  a,
        std.amz*  A_0,
        std.anp*  A_1)
    {
        *(void**) a = A_0;
        return a;
    }

    internal static unsafe std.ami* ecl(
        std.ami*  a,
        std.anb*  A_0,
        std.anq*  A_1)
    {
        *(void**) a = A_0;
        return a;
    }

    internal static unsafe std.amb* ecm(
        std.amb*  a,
        std.amz*  A_0,
        std.anp*  A_1)
    {
        *(void**) a = A_0;
        return a;
    }

    internal static unsafe std.amg* ecn(
        std.amg*  a,
        std.anb*  A_0,
        std.anq*  A_1)
    {
        *(void**) a = A_0;
        return a;
    }

    /// <summary>
    /// Returns the negation of eoh for the two keys, so true means eoh reported false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool eco(std.amu*  a, std.dg*  _Keyval1, std.dg*  _Keyval2)
    {
        return !eoh(_Keyval1, _Keyval2);
    }

    /// <summary>
    /// Returns a unchanged; nothing is stored from A_0.
    /// </summary>
    internal static unsafe boost.detail.sp_any_pointer* ecq(
        boost.detail.sp_any_pointer*  a,
        boost.ali*  A_0)
    {
        return a;
    }

    internal static unsafe boost.detail.sp_any_pointer* ecr(
        boost.detail.sp_any_pointer*  a,
        boost.signals2.detail.trackable_pointee*  A_0)
    {
        return a;
    }

    /// <summary>
    /// Returns true for every argument.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ecs(XQAppWrapper.ae.__l2.als*  _Arg)
    {
        return true;
    }

    internal static unsafe std.alr* ecu(std.alr*  _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Forwards the pointer, key and value to egw; the first argument is unused.
    /// </summary>
    internal static unsafe void ecv(
        std.amx*  __unnamed000,
        std.alr*  _Ptr,
        std.dg*  a,
        uint*  b)
    {
        egw(_Ptr, a, b);
    }

    internal static unsafe std.ami* ecw(std.ami*  _Arg)
    {
        return _Arg;
    }

    internal static unsafe bool* ecx(bool* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Records the key pointer b in a's first slot.
    /// </summary>
    internal static unsafe std.anw* ecz(
        std.anw*  a,
        std.dg*  b)
    {
        *(void**) a = b;
        return a;
    }

    internal static unsafe std.ep* eda(std.ep*  a)
    {
        return a;
    }

    /// <summary>
    /// Reinterprets the amd pointer as a dg pointer with no offset.
    /// </summary>
    internal static unsafe std.dg* edc(std.amd*  _Val)
    {
        return (std.dg*) _Val;
    }

    /// <summary>
    /// Copies the pointer held in *_Val1 to offset 0 and the bool byte to offset 4, forming a
    /// pointer and flag pair. ede, edg and edh lay out their pairs identically.
    /// </summary>
    internal static unsafe std.ana* edd(
        std.ana*  a,
        std.amz**  _Val1,
        bool*  _Val2)
    {
        *(void**) a = *(void**) _Val1;
        *(byte*) ((nint) a + unchecked ((nint) 4)) = *(byte*) _Val2;
        return a;
    }

    internal static unsafe std.ana* ede(
        std.ana*  a,
        std.amz**  _Val1,
        bool*  _Val2)
    {
        *(void**) a = *(void**) _Val1;
        *(byte*) ((nint) a + unchecked ((nint) 4)) = *(byte*) _Val2;
        return a;
    }

    internal static unsafe std.anc* edg(
        std.anc*  a,
        std.anb**  _Val1,
        bool*  _Val2)
    {
        *(void**) a = *(void**) _Val1;
        *(byte*) ((nint) a + unchecked ((nint) 4)) = *(byte*) _Val2;
        return a;
    }

    internal static unsafe std.anc* edh(
        std.anc*  a,
        std.anb**  _Val1,
        bool*  _Val2)
    {
        *(void**) a = *(void**) _Val1;
        *(byte*) ((nint) a + unchecked ((nint) 4)) = *(byte*) _Val2;
        return a;
    }

    internal static unsafe std.jq* edi(std.jq*  _Arg)
    {
        return _Arg;
    }

    internal static unsafe int** edj(int**  _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Copies the range with ehk, then computes the destination end from the element count.
    /// Example: 0x100 to 0x10C is 3 elements, so dest + 12 is returned. The allocator argument is
    /// not used.
    /// </summary>
    internal static unsafe int* edk(
        int*  _First,
        int*  _Last,
        int*  _Dest,
        std.jq*  _Al)
    {
        ehk(_First, _Last, _Dest);
        return (int*) ((((nint) _Last - (nint) _First) >> 2) * 4 + (nint) _Dest);
    }

    internal static unsafe int* edl(int**  _It)
    {
        return *_It;
    }

    internal static unsafe int* edm(int**  _Se)
    {
        return *_Se;
    }

    internal static unsafe int* edn(int**  _Val)
    {
        return *_Val;
    }

    internal static unsafe std.amd* edo(std.amd*  _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Exchange: the slot gets the new pointer and the previous pointer is returned to the caller.
    /// </summary>
    internal static unsafe std.anb* edp(std.anb**  _Val, void**  _New_val)
    {
        std.anb*  _Ptr = *_Val;
        *(void**) _Val = *_New_val;
        return _Ptr;
    }

    internal static unsafe void edr(
        std.akx*  _First,
        std.akx*  _Last)
    {
    }

    /// <summary>
    /// Passes the node to csx with a fixed size of 40 bytes, without calling enm first as ehn does.
    /// </summary>
    internal static unsafe void edt(std.any* _Al, std.amz*  _Ptr)
    {
        csx((void*) _Ptr, 40U);
    }

    internal static unsafe std.anp* edu(std.anp*  _Val)
    {
        return _Val;
    }

    internal static unsafe std.anp* edv(std.anp*  _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Nulls all three slots, putting the block in the empty state that ebj checks for.
    /// </summary>
    internal static unsafe std.ama* edw(
        std.ama*  a,
        std.anl*  _Al)
    {
        *(void**) a = null;
        *(void**) ((nint) a + unchecked ((nint) 4)) = null;
        *(void**) ((nint) a + unchecked ((nint) 8)) = null;
        return a;
    }

    internal static unsafe void edx(
        std.aky*  _First,
        std.aky*  _Last)
    {
    }

    /// <summary>
    /// Passes the node to csx with a size of 36 bytes, matching the blocks allocated in eep.
    /// </summary>
    internal static unsafe void edz(std.amx* _Al, std.anb*  _Ptr)
    {
        csx((void*) _Ptr, 36U);
    }

    internal static unsafe std.anq* eea(std.anq*  _Val)
    {
        return _Val;
    }

    internal static unsafe std.anq* eeb(std.anq*  _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Copies one pointer from *a into *_Obj.
    /// </summary>
    internal static unsafe void eec(
        std.anb**  _Obj,
        std.anb**  a)
    {
        *(void**) _Obj = *(void**) a;
    }

    /// <summary>
    /// Nulls the three slots, leaving an empty state that ebq skips.
    /// </summary>
    internal static unsafe std.amf* eed(
        std.amf*  a,
        std.anm*  _Al)
    {
        *(void**) a = null;
        *(void**) ((nint) a + unchecked ((nint) 4)) = null;
        *(void**) ((nint) a + unchecked ((nint) 8)) = null;
        return a;
    }

    /// <summary>
    /// Copies only the float from e into a's first four bytes; the tag arguments are ignored.
    /// </summary>
    internal static unsafe std.aoa* eee(
        std.aoa*  a,
        std._Zero_then_variadic_args_t  __unnamed000,
        std._Zero_then_variadic_args_t*  b,
        float*  e)
    {
        *(float*) a = *e;
        return a;
    }

    internal static unsafe void eef(
        int*  _First,
        int*  _Last,
        std.jq*  _Al)
    {
    }

    /// <summary>
    /// Takes the pointer at offset 4, nulls that slot and returns the pointer, just as eas does for
    /// its type.
    /// </summary>
    internal static unsafe std.amz* eeg(std.aob*  a)
    {
        std.amz*  _Ptr = *(std.amz**) ((nint) a + unchecked ((nint) 4));
        *(void**) ((nint) a + unchecked ((nint) 4)) = null;
        return _Ptr;
    }

    /// <summary>
    /// Passes the 8-byte block to delete only when _Dealloc is true. No cleanup runs first.
    /// </summary>
    internal static unsafe void eei(std.ant*  a, [MarshalAs(UnmanagedType.U1)] bool  _Dealloc)
    {
        if (_Dealloc)
        {
            delete((void*) a, 8U);
        }
    }

    /// <summary>
    /// Returns the address 4 bytes into a. eel operates on the object at this same address.
    /// </summary>
    internal static unsafe void* eej(std.ant*  a)
    {
        return (void*) ((nint) a + unchecked ((nint) 4));
    }

    /// <summary>
    /// Calls dxh on the object at a + 4, passing the NotifyState value read from b, together with e
    /// and h.
    /// </summary>
    internal static unsafe void eel(
        std.ant*  a,
        FieldPool.NotifyState*  b,
        ATL.dd*  e,
        std.alt*  h)
    {
        dxh((XQAppWrapper.ae.__l2.als*) ((nint) a + unchecked ((nint) 4)), *b, e, h);
    }

    /// <summary>
    /// When the slot at offset 4 is nonzero, hands that block to csx with size 36. It does not null
    /// the slot, so a second call would hand the same block over again.
    /// </summary>
    internal static unsafe void eeo(std.anj*  a)
    {
        uint  _First = (uint) *(int*) ((nint) a + unchecked ((nint) 4));
        if (_First != 0U)
        {
            csx((void*) _First, 36U);
        }
    }

    /// <summary>
    /// The offset-4 slot is set to null before cun runs, then receives the 36-byte block that cun
    /// returns. eeq must have run first to set up the allocator slot.
    /// </summary>
    internal static unsafe void eep(std.anj*  a)
    {
        *(void**) ((nint) a + unchecked ((nint) 4)) = null;
        *(void**) ((nint) a + unchecked ((nint) 4)) = (void*) cun(36U);
    }

    /// <summary>
    /// Stores the allocator at offset 0 and nulls the node slot at offset 4, which is the starting
    /// state expected by eep, eas and eeo.
    /// </summary>
    internal static unsafe std.anj* eeq(std.anj*  a, std.amx*  _Al_)
    {
        *(void**) a = _Al_;
        *(void**) ((nint) a + unchecked ((nint) 4)) = null;
        return a;
    }

    internal static unsafe void eeu(std.alz*  a, std.aoc*  _Ptr)
    {
        *(void**) ((nint) a + unchecked ((nint) 36)) = (void*) _Ptr;
    }

    /// <summary>
    /// Returns the pointer at offset 36, the slot that eeu writes and ebc clears.
    /// </summary>
    internal static unsafe std.aoc* eev(std.alz*  a)
    {
        return *(std.aoc**) ((nint) a + unchecked ((nint) 36));
    }

    /// <summary>
    /// True when the pointer at offset 36 points back at a itself.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool eew(std.alz*  a)
    {
        return *(void**) ((nint) a + unchecked ((nint) 36)) == (void*) a;
    }

    /// <summary>
    /// True when the offset-36 pointer is null, the state that ebc leaves behind.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool eex(std.alz*  a)
    {
        return *(void**) ((nint) a + unchecked ((nint) 36)) == null;
    }

    /// <summary>
    /// Swaps both slots of the two objects. Offset 0 holds the FieldDataUpdateArgs pointer and
    /// offset 4 holds the _Ref_count_base pointer. Nothing is released and no count changes; the
    /// two pairs simply change places.
    /// </summary>
    internal static unsafe void eey(std.amt* a, std.amt* _Right)
    {
        std._Ref_count_base*  _Cr;
        FieldPool.FieldDataUpdateArgs*  _Ptr = *(FieldPool.FieldDataUpdateArgs**) a;
        *(void**) a = *(void**) _Right;
        *(void**) _Right = (void*) _Ptr;
        _Cr = *(std._Ref_count_base**) ((nint) a + unchecked ((nint) 4));
        *(void**) ((nint) a + unchecked ((nint) 4)) = *(void**) ((nint) _Right + unchecked ((nint) 4));
        *(void**) ((nint) _Right + unchecked ((nint) 4)) = (void*) _Cr;
    }

    /// <summary>
    /// Nulls all three pointer slots.
    /// </summary>
    internal static unsafe std.ka* efa(std.ka*  a)
    {
        *(void**) a = null;
        *(void**) ((nint) a + unchecked ((nint) 4)) = null;
        *(void**) ((nint) a + unchecked ((nint) 8)) = null;
        return a;
    }

    /// <summary>
    /// Calls ecd only when the held jd pointer is non-null, so a null holder does nothing.
    /// </summary>
    internal static unsafe void efb(std.aod* a)
    {
        std.jd*  _Ptr = *(std.jd**) a;
        if (_Ptr != null)
        {
            ecd(_Ptr);
        }
    }

    internal static unsafe std.aof* efc(std.aoe*  a)
    {
        return (std.aof*) a;
    }

    /// <summary>
    /// Counts 4-byte slots from the begin pointer to offset 8. ebg stops at offset 4 instead.
    /// Example: 0x1000 to 0x1020 gives 8.
    /// </summary>
    internal static unsafe uint efe(std.ama*  a)
    {
        return (uint) unchecked (*(int*) ((nint) a + unchecked ((nint) 8)) - *(int*) a >> 2);
    }

    /// <summary>
    /// Converts the element count to bytes before calling csx. Example: a count of 5 gives 20
    /// bytes.
    /// </summary>
    internal static unsafe void eff(std.aof*  a, std.akx*  _Ptr, uint  _Count)
    {
        csx((void*) _Ptr, _Count << 2);
    }

    internal static unsafe std.aog* efg(
        std.aog*  a,
        std.amz*  _Pnode,
        std.anp*  _Plist)
    {
        *(void**) a = (void*) _Pnode;
        return a;
    }

    internal static unsafe std.amd* efh(std.amb*  a)
    {
        return (std.amd*) (*(int*) a + 8);
    }

    internal static unsafe std.any* efi(std.ame* a)
    {
        return (std.any*) a;
    }

    internal static unsafe std.akx* efj(std.ame*  a, std.akx*  b)
    {
        *(void**) b = *(void**) a;
        return b;
    }

    /// <summary>
    /// Nulls both pointer slots, then hands a to ejk for further setup.
    /// </summary>
    internal static unsafe std.ame* efk(std.ame*  a, std.anl*  _Al)
    {
        *(void**) a = null;
        *(void**) ((nint) a + unchecked ((nint) 4)) = null;
        ejk(a);
        return a;
    }

    internal static unsafe float* efl(std.alq*  a)
    {
        return (float*) a;
    }

    /// <summary>
    /// Same pattern as ebw, using ejn and ejm: the count at offset 8 plus one is processed by ejn
    /// and applied by ejm.
    /// </summary>
    internal static unsafe void efm(std.alq*  a)
    {
        uint  _Count = (uint) (*(int*) ((nint) a + unchecked ((nint) 8)) + 1);
        ejm(a, ejn(a, _Count));
    }

    /// <summary>
    /// Uses the same test as ebx: true when (count at offset 8 + 1) divided by the divisor at
    /// offset 28 exceeds the float at offset 0.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool efn(std.alq*  a)
    {
        return *(float*) a < (double) (float) (uint) (*(int*) ((nint) a + unchecked ((nint) 8)) + 1) / (float) (uint) *(int*) ((nint) a + unchecked ((nint) 28));
    }

    internal static unsafe std.aoi* efr(std.aoh*  a)
    {
        return (std.aoi*) a;
    }

    /// <summary>
    /// Same calculation as efe: the number of 4-byte slots between offset 0 and offset 8.
    /// </summary>
    internal static unsafe uint eft(std.amf*  a)
    {
        return (uint) unchecked (*(int*) ((nint) a + unchecked ((nint) 8)) - *(int*) a >> 2);
    }

    /// <summary>
    /// Converts the element count to bytes before calling csx, as eff does.
    /// </summary>
    internal static unsafe void efu(std.aoi*  a, std.aky*  _Ptr, uint  _Count)
    {
        csx((void*) _Ptr, _Count << 2);
    }

    internal static unsafe std.amx* efv(std.aoj*  a)
    {
        return (std.amx*) a;
    }

    internal static unsafe std.aok* efw(
        std.aok*  a,
        std.anb*  _Pnode,
        std.anq*  _Plist)
    {
        *(void**) a = (void*) _Pnode;
        return a;
    }

    /// <summary>
    /// Returns a fixed constant regardless of a.
    /// </summary>
    internal static unsafe uint efy(std.amh*  a)
    {
        return 119304647U;
    }

    internal static unsafe std.aky* efz(std.amh*  a, std.aky*  b)
    {
        *(void**) b = *(void**) a;
        return b;
    }

    /// <summary>
    /// Nulls both slots, then calls ekh with a.
    /// </summary>
    internal static unsafe std.amh* ega(std.amh*  a, std.anm*  _Al)
    {
        *(void**) a = null;
        *(void**) ((nint) a + unchecked ((nint) 4)) = null;
        ekh(a);
        return a;
    }

    internal static unsafe std.aol* egb(std.aoa* a)
    {
        return (std.aol*) a;
    }

    /// <summary>
    /// Forwards the key to ekp and returns ekp's value.
    /// </summary>
    internal static unsafe uint egc(std.dg*  _Keyval)
    {
        return ekp(_Keyval);
    }

    internal static unsafe float* egd(std.alo*  a)
    {
        return (float*) a;
    }

    /// <summary>
    /// Reads the float at offset 0, the value compared in ebx.
    /// </summary>
    internal static unsafe float egh(std.alo*  a)
    {
        return *(float*) a;
    }

    /// <summary>
    /// Reads the divisor at offset 28 used by ebx.
    /// </summary>
    internal static unsafe uint egi(std.alo*  a)
    {
        return (uint) *(int*) ((nint) a + unchecked ((nint) 28));
    }

    internal static unsafe std.jq* egk(std.jd*  a)
    {
        return (std.jq*) a;
    }

    /// <summary>
    /// Calls ekq only when the requested capacity exceeds the value that eks reports. ekr then runs
    /// with the new capacity whenever ekq returns.
    /// </summary>
    internal static unsafe void egl(std.jd*  a, uint  _Newcapacity)
    {
        uint  _Capacity = eks(a);
        if (_Newcapacity > _Capacity)
        {
            ekq();
        }
        ekr(a, _Newcapacity);
    }

    internal static unsafe void* egm(boost.ano*  a)
    {
        return (void*) a;
    }

    /// <summary>
    /// Writes which_arg into the first four bytes of a. ego does the same for its type.
    /// </summary>
    internal static unsafe void egn(boost.ala*  a, int  which_arg)
    {
        *(int*) a = which_arg;
    }

    internal static unsafe void ego(boost.akz*  a, int  which_arg)
    {
        *(int*) a = which_arg;
    }

    /// <summary>
    /// Passes the block to csx with the byte size, which is _Count × 4.
    /// </summary>
    internal static unsafe void egq(std.jq*  a, int*  _Ptr, uint  _Count)
    {
        csx((void*) _Ptr, _Count << 2);
    }

    internal static unsafe std.aoc* egr(std.aoc*  a)
    {
        return a;
    }

    internal static unsafe std.akx* egs(
        std.akx*  a,
        std.amz*  A_0,
        std.anp*  A_1)
    {
        *(void**) a = A_0;
        return a;
    }

    internal static unsafe std.aky* egt(
        std.aky*  a,
        std.anb*  A_0,
        std.anq*  A_1)
    {
        *(void**) a = A_0;
        return a;
    }

    /// <summary>
    /// Copies the float from b into a's first four bytes.
    /// </summary>
    internal static unsafe std.aov* egu(
        std.aov*  a,
        std._Zero_then_variadic_args_t  __unnamed000,
        float*  b)
    {
        *(float*) a = *b;
        return a;
    }

    /// <summary>
    /// Passes the object to delete with a size of 1 byte and runs no cleanup first.
    /// </summary>
    internal static unsafe void egv(boost.signals2.detail.trackable_pointee* x)
    {
        delete((void*) x, 1U);
    }

    internal static unsafe std.anw* egx(std.anw*  a, std.dg*  _This_arg)
    {
        *(void**) a = (void*) _This_arg;
        return a;
    }

    internal static unsafe std.piecewise_construct_t* egy(std.piecewise_construct_t*  _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.anw* egz(std.anw*  _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.ep* eha(std.ep*  _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Forwards everything except the first argument to elg.
    /// </summary>
    internal static unsafe void ehb(
        std.any*  __unnamed000,
        std.amd*  _Ptr,
        std.piecewise_construct_t*  a,
        std.anw*  b,
        std.ep*  e)
    {
        elg(_Ptr, a, b, e);
    }

    internal static unsafe std.amz** ehc(std.amz**  _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.amz** ehd(std.amz**  _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Forwards everything except the first argument to elh.
    /// </summary>
    internal static unsafe void ehe(
        std.amx*  __unnamed000,
        std.alr*  _Ptr,
        std.piecewise_construct_t*  a,
        std.anw*  b,
        std.ep*  e)
    {
        elh(_Ptr, a, b, e);
    }

    internal static unsafe std.anb** ehf(std.anb**  _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.anb** ehg(std.anb**  _Arg)
    {
        return _Arg;
    }

    internal static unsafe int** ehh(int**  _Arg)
    {
        return _Arg;
    }

    internal static unsafe int* ehi(int*  _Val)
    {
        return _Val;
    }

    internal static unsafe int* ehj(int*  _Ptr)
    {
        return _Ptr;
    }

    /// <summary>
    /// Copies (last - first) bytes from first to dest with memmove, so overlapping ranges are safe.
    /// It returns dest plus that byte count. An empty range copies nothing and returns dest.
    /// </summary>
    internal static unsafe int* ehk(int*  _First, int*  _Last, int*  _Dest)
    {
        uint  _Count = (uint) (int) ((nint) _Last - (nint) _First);
        memmove((void*) _Dest, (void*) _First, _Count);
        return (int*) ((int) _Count + (nint) _Dest);
    }

    /// <summary>
    /// First calls enm on the part of the node that starts 8 bytes in, then hands the whole 40-byte
    /// node to csx. The order matters because the node memory is handed over last.
    /// </summary>
    internal static unsafe void ehn(std.any* _Al, std.amz*  _Ptr)
    {
        enm((std.amd*) ((nint) _Ptr + unchecked ((nint) 8)), 0U);
        csx((void*) _Ptr, 40U);
    }

    internal static unsafe void eho(std.amz**  _Obj)
    {
    }

    internal static unsafe std.anl* ehp(std.anl*  _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Nulls three slots, leaving _Val1 unrecorded.
    /// </summary>
    internal static unsafe std.aoe* ehq(
        std.aoe*  a,
        std._One_then_variadic_args_t  __unnamed000,
        std.anl*  _Val1)
    {
        *(void**) a = null;
        *(void**) ((nint) a + unchecked ((nint) 4)) = null;
        *(void**) ((nint) a + unchecked ((nint) 8)) = null;
        return a;
    }

    internal static unsafe void ehs(std.anb**  _Obj)
    {
    }

    internal static unsafe std.anb** eht(std.anb**  _Val)
    {
        return _Val;
    }

    internal static unsafe std.anb** ehu(std.anb**  _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Copies the pointer from *a into *_Location and returns _Location.
    /// </summary>
    internal static unsafe std.anb** ehv(std.anb**  _Location, std.anb**  a)
    {
        *(void**) _Location = *(void**) a;
        return _Location;
    }

    internal static unsafe std.anm* ehw(std.anm*  _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Nulls the three slots at offsets 0, 4 and 8.
    /// </summary>
    internal static unsafe std.aoh* ehx(
        std.aoh*  a,
        std._One_then_variadic_args_t  __unnamed000,
        std.anm*  _Val1)
    {
        *(void**) a = null;
        *(void**) ((nint) a + unchecked ((nint) 4)) = null;
        *(void**) ((nint) a + unchecked ((nint) 8)) = null;
        return a;
    }

    internal static unsafe std._Zero_then_variadic_args_t* ehy(std._Zero_then_variadic_args_t*  _Arg)
    {
        return _Arg;
    }

    internal static unsafe float* ehz(float* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Exchange: stores *_New_val and returns the previous node pointer.
    /// </summary>
    internal static unsafe std.amz* eia(std.amz**  _Val, void**  _New_val)
    {
        std.amz*  _Ptr = *_Val;
        *(void**) _Val = *_New_val;
        return _Ptr;
    }

    /// <summary>
    /// Calls enm with 0 on _Ptr; _Al is not used.
    /// </summary>
    internal static unsafe void eib(std.any* _Al, std.amd*  _Ptr)
    {
        enm(_Ptr, 0U);
    }

    internal static unsafe XQAppWrapper.ae.__l2.als* eid(XQAppWrapper.ae.__l2.als*  _Val)
    {
        return _Val;
    }

    internal static unsafe FieldPool.NotifyState* eie(FieldPool.NotifyState*  _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.alt* eif(std.alt*  _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Calls dxh on _Obj directly, with the NotifyState value copied from _Arg1. eel makes the same
    /// call with an object located 4 bytes into its holder.
    /// </summary>
    internal static unsafe void eig(
        XQAppWrapper.ae.__l2.als*  _Obj,
        FieldPool.NotifyState*  _Arg1,
        ATL.dd*  a,
        std.alt*  b)
    {
        dxh(_Obj, *_Arg1, a, b);
    }

    internal static unsafe XQAppWrapper.ae.__l2.als* eih(XQAppWrapper.ae.__l2.als*  _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Swaps the two FieldDataUpdateArgs pointers; neither object is touched.
    /// </summary>
    internal static unsafe void eij(
        FieldPool.FieldDataUpdateArgs**  _Left,
        FieldPool.FieldDataUpdateArgs**  _Right)
    {
        FieldPool.FieldDataUpdateArgs*  _Ptr = *_Left;
        *(void**) _Left = *(void**) _Right;
        *(void**) _Right = (void*) _Ptr;
    }

    /// <summary>
    /// Swaps the two _Ref_count_base pointers without touching any count. Together with eij this
    /// matches the two-slot exchange done by eey.
    /// </summary>
    internal static unsafe void eik(
        std._Ref_count_base**  _Left,
        std._Ref_count_base**  _Right)
    {
        std._Ref_count_base*  _Cr = *_Left;
        *(void**) _Left = *(void**) _Right;
        *(void**) _Right = (void*) _Cr;
    }

    /// <summary>
    /// Dereferences once and returns the pointer stored at _It.
    /// </summary>
    internal static unsafe std.akx* eim(std.akx**  _It)
    {
        return *_It;
    }

    /// <summary>
    /// Nulls the two slots; _Val1 is not stored.
    /// </summary>
    internal static unsafe std.apb* eio(
        std.apb*  a,
        std._One_then_variadic_args_t  __unnamed000,
        std.anl*  _Val1)
    {
        *(void**) a = null;
        *(void**) ((nint) a + unchecked ((nint) 4)) = null;
        return a;
    }

    /// <summary>
    /// Copies the node pointer from *a into *_Obj.
    /// </summary>
    internal static unsafe void eip(std.amz**  _Obj, std.amz**  a)
    {
        *(void**) _Obj = *(void**) a;
    }

    /// <summary>
    /// Returns the pointer stored at _It.
    /// </summary>
    internal static unsafe std.aky* eir(std.aky**  _It)
    {
        return *_It;
    }
}
