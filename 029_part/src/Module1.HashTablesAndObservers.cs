/*
 * Provides low-level helpers for native container and interop objects that are read through fixed
 * byte offsets. Hash-table helpers hash a string key with 32-bit FNV-1a (ekp, emc, eqs), mask the
 * hash to a bucket (ekk, enb) and size the bucket array from a float load factor (ekj, ena). Node
 * pointers link through a next word at offset 0 and a prev word at offset 4, with the payload at
 * offset 8, and ekb and emv splice ranges of these nodes. Allocation helpers cap element counts so
 * the byte size cannot wrap a uint, then request memory from cun and return it with csx. The last
 * group reaches a managed XQSymbolUtilWrapper through a GCHandle stored in native memory and turns
 * failed COM HRESULTs into _com_issue_error calls.
 */
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Zeroes the first two 32-bit words of self and returns self.
    /// </summary>
    internal unsafe static std.aoj* eit(std.aoj* self, std._One_then_variadic_args_t __unnamed000, std.anm* _Val1)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        return self;
    }

    /// <summary>
    /// Copies the second word into the first and returns that address, which leaves the two-word
    /// range empty. After eiw sets both words to _Dest and the second word advances past built
    /// elements, this hands back the end position.
    /// </summary>
    internal unsafe static int* eiu(std.aox* self)
    {
        int num;
        *(int*)self = num = *(int*)((nint)self + 4);
        return (int*)num;
    }

    internal unsafe static void eiv(std.aox* self)
    {
    }

    /// <summary>
    /// Starts the tracked range empty by storing _Dest at offsets 0 and 4, and keeps the allocator
    /// pointer at offset 8.
    /// </summary>
    internal unsafe static std.aox* eiw(std.aox* self, int* _Dest, std.jq* _Al_)
    {
        *(int*)self = (int)_Dest;
        *(int*)((nint)self + 4) = (int)_Dest;
        *(int*)((nint)self + 8) = (int)_Al_;
        return self;
    }

    internal unsafe static void* eix(boost.detail.apd* self)
    {
        return null;
    }

    internal unsafe static void* eiy(boost.detail.apd* self, type_info* A_0)
    {
        return null;
    }

    internal unsafe static void* eiz(boost.detail.apd* self, type_info* A_0)
    {
        return null;
    }

    /// <summary>
    /// Hands the pointer stored at offset 12 to delete, with 1 as the size argument.
    /// </summary>
    internal unsafe static void eja(boost.detail.apd* self)
    {
        delete((void*)*(int*)((nint)self + 12), 1u);
    }

    /// <summary>
    /// Releases the 40-byte block that ejd stores at offset 4, passing the same size to csx. A zero
    /// word is skipped, so this is harmless on an object that eje created but ejd never filled.
    /// </summary>
    internal unsafe static void ejc(std.aob* self)
    {
        uint num;
        if ((num = (uint)(*(int*)((nint)self + 4))) != 0)
        {
            csx((void*)num, 40u);
        }
    }

    /// <summary>
    /// Replaces the word at offset 4 with a fresh 40-byte block from cun. This is the size ejc
    /// passes back when it frees the block.
    /// </summary>
    internal unsafe static void ejd(std.aob* self)
    {
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 4) = (int)cun(40u);
    }

    /// <summary>
    /// Keeps the allocator pointer at offset 0 and clears the block word, so ejc does nothing until
    /// ejd has run.
    /// </summary>
    internal unsafe static std.aob* eje(std.aob* self, std.any* _Al_)
    {
        *(int*)self = (int)_Al_;
        *(int*)((nint)self + 4) = 0;
        return self;
    }

    internal unsafe static std.jq* ejf(std.ir* self)
    {
        return (std.jq*)self;
    }

    /// <summary>
    /// Counts the 4-byte elements between the begin word (offset 0) and the end word (offset 4).
    /// For example, 12 bytes apart gives 12 &gt;&gt; 2 = 3.
    /// </summary>
    internal unsafe static uint ejg(std.ama* self)
    {
        return (uint)((*(int*)((nint)self + 4) - *(int*)self) >> 2);
    }

    /// <summary>
    /// 1073741823 is the largest count whose byte size fits a uint: 1073741823 * 4 = 4294967292. A
    /// larger count would wrap under the shift and request a far smaller block, so it goes to cmr
    /// before cun is reached.
    /// </summary>
    internal unsafe static std.akx* ejh(std.aof* self, uint _Count)
    {
        if (_Count > 1073741823u)
        {
            cmr();
        }
        return (std.akx*)cun(_Count << 2);
    }

    internal unsafe static std.any* eji(std.apb* self)
    {
        return (std.any*)self;
    }

    internal unsafe static void ejj(std.any* _Al, std.amz* _Ptr, uint _Count)
    {
        csx((void*)_Ptr, _Count * 40u);
    }

    /// <summary>
    /// Largest count of 40-byte elements whose byte total fits a uint: 107374182 * 40 = 4294967280.
    /// Adding one more element would pass 4294967295.
    /// </summary>
    internal unsafe static uint ejl(std.ame* self)
    {
        return 107374182u;
    }

    /// <summary>
    /// Reads the float at offset 0, the same value ena divides by when it sizes buckets.
    /// </summary>
    internal unsafe static float ejo(std.alq* self)
    {
        return *(float*)self;
    }

    internal unsafe static uint ejp(std.alq* self)
    {
        return (uint)(*(int*)((nint)self + 28));
    }

    internal unsafe static uint ejq(std.amf* self)
    {
        return 1073741823u;
    }

    internal unsafe static uint ejr(std.amf* self)
    {
        return (uint)((*(int*)((nint)self + 4) - *(int*)self) >> 2);
    }

    /// <summary>
    /// Calls eni with the stored target only when the target is non-zero, so a guard whose target
    /// word is zero does nothing.
    /// </summary>
    internal unsafe static void ejs(std.alo._Clear_guard* self)
    {
        uint num = (uint)(*(int*)self);
        if (num != 0u)
        {
            eni(num);
        }
    }

    internal unsafe static std.alo._Clear_guard* ejt(std.alo._Clear_guard* self, std.alo* _Target_)
    {
        *(int*)self = (int)_Target_;
        return self;
    }

    internal unsafe static std.aky* eju(std.aoi* self, uint _Count)
    {
        if (_Count > 1073741823u)
        {
            cmr();
        }
        return (std.aky*)cun(_Count << 2);
    }

    /// <summary>
    /// Two positions are equal when they hold the same node address.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ejv(std.aok* self, std.aok* _Right)
    {
        return *(int*)self == *(int*)_Right;
    }


    /// <summary>
    /// Returns the payload, which starts 8 bytes into the node after the next and prev link words.
    /// </summary>
    internal unsafe static std.alr* ejy(std.aok* self)
    {
        return (std.alr*)(*(int*)self + 8);
    }

    internal unsafe static std.alr* eka(std.aky* self)
    {
        return (std.alr*)(*(int*)self + 8);
    }

    /// <summary>
    /// Moves the node range [_First, _Last) so that it sits just before _Before, and returns _Last.
    /// Each node keeps next at offset 0 and prev at offset 4. The three next links are rewritten
    /// first, then the three prev links are rotated. For example, with list A B C D and _First=B,
    /// _Last=C, _Before=A, the order becomes B A C D. _Before must not lie inside the moved range.
    /// </summary>
    internal unsafe static std.anb* ekb(std.anb* _Before, std.anb* _First, std.anb* _Last)
    {
        std.anb* firstPrev = (std.anb*)(*(int*)((nint)_First + 4));
        *(int*)firstPrev = (int)_Last;
        std.anb* lastPrev = (std.anb*)(*(int*)((nint)_Last + 4));
        *(int*)lastPrev = (int)_Before;
        std.anb* beforePrev = (std.anb*)(*(int*)((nint)_Before + 4));
        *(int*)beforePrev = (int)_First;
        *(int*)((nint)_Before + 4) = (int)lastPrev;
        *(int*)((nint)_Last + 4) = (int)firstPrev;
        *(int*)((nint)_First + 4) = (int)beforePrev;
        return _Last;
    }

    internal unsafe static void ekc(std.anq* self, std.anb* _Ptr)
    {
    }

    /// <summary>
    /// Largest count of 36-byte nodes whose byte size fits a uint: 119304647 * 36 = 4294967292.
    /// </summary>
    internal unsafe static uint ekd(std.amx* A_0)
    {
        return 119304647u;
    }

    internal unsafe static void eke(std.amx* _Al, std.anb* _Ptr, uint _Count)
    {
        csx((void*)_Ptr, _Count * 36u);
    }

    /// <summary>
    /// Uses the same overflow cap as ema before asking cun for _Count * 36 bytes.
    /// </summary>
    internal unsafe static std.anb* ekf(std.amx* self, uint _Count)
    {
        if (_Count > 119304647u)
        {
            cmr();
        }
        return (std.anb*)cun(_Count * 36u);
    }

    internal unsafe static void ekg(std.amx* self, std.anb* _Ptr, uint _Count)
    {
        csx((void*)_Ptr, _Count * 36u);
    }

    internal unsafe static std.amx* fua(std.amh* self)
    {
        return (std.amx*)self;
    }

    internal unsafe static std.ape* eki(std.aov* self)
    {
        return (std.ape*)self;
    }

    internal unsafe static float* fug(std.alo* self)
    {
        return (float*)self;
    }

    /// <summary>
    /// Computes how many buckets are needed so that the element count divided by buckets stays
    /// within the load factor at offset 0. With 10 elements and a factor of 0.75, 10 / 0.75 =
    /// 13.33, which rounds up to 14. With a factor of 1.0 the result is exactly 10.
    /// </summary>
    internal unsafe static uint ekj(std.alo* self, uint _For_size)
    {
        float num = *(float*)self;
        return (uint)Math.Ceiling((float)((double)_For_size / (double)num));
    }

    /// <summary>
    /// Picks the bucket by ANDing the key hash with the mask word at offset 24. With a mask of 7,
    /// only the low three bits survive, giving an index from 0 to 7.
    /// </summary>
    internal unsafe static uint ekk(std.alo* self, std.dg* _Keyval)
    {
        uint num = ekp(_Keyval);
        return (uint)(*(int*)((nint)self + 24)) & num;
    }

    /// <summary>
    /// Writes the word at offset 4 into the caller's result slot.
    /// </summary>
    internal unsafe static std.aky* ekl(std.alo* self, std.aky* result)
    {
        *(int*)result = *(int*)((nint)self + 4);
        return result;
    }

    internal unsafe static float* ekn(std.amu* self)
    {
        return (float*)self;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool eko(std.ape* self, std.dg* _Left, std.dg* _Right)
    {
        return eoh(_Left, _Right);
    }

    /// <summary>
    /// Computes the 32-bit FNV-1a hash of the key's bytes. The length comes from offset 16 and the
    /// characters from ftd. An empty key skips the loop and returns the starting value 2166136261
    /// unchanged.
    /// </summary>
    internal unsafe static uint ekp(std.dg* _Keyval)
    {
        uint index, hash;
        uint length = (uint)(*(int*)((nint)_Keyval + 16));
        sbyte* chars = ftd((std.gk*)_Keyval);
        hash = 2166136261u;
        index = 0u;
        if (0u < length)
        {
            do
            {
                // XORs the byte in before multiplying, which is the FNV-1a order. The multiply
                // relies on uint arithmetic wrapping modulo 2^32.
                hash = ((*(byte*)((nint)chars + (int)index)) ^ hash) * 16777619u;
                index = index + 1;
            }
            while (index < length);
        }
        return hash;
    }

    /// <summary>
    /// Allocates room for _Newcapacity 4-byte elements and sets begin and end to the new block, so
    /// the buffer starts empty. The third word is set to the end of capacity: a capacity of 3 gives
    /// 12 bytes, and that word becomes ptr + 12.
    /// </summary>
    internal unsafe static void ekr(std.jd* self, uint _Newcapacity)
    {
        if (_Newcapacity > 1073741823u)
        {
            cmr();
        }
        int num = (int)(_Newcapacity * 4);
        int* ptr = (int*)cun((uint)num);
        *(int*)self = (int)ptr;
        *(int*)((nint)self + 4) = (int)ptr;
        *(int*)((nint)self + 8) = (int)(num + (nint)ptr);
    }

    internal unsafe static uint eks(std.jd* self)
    {
        return 1073741823u;
    }

    internal unsafe static void* ekt(boost.detail.aligned_storage.apf* self)
    {
        return self;
    }

    internal unsafe static void* fui(boost.ano* self)
    {
        return self;
    }

    /// <summary>
    /// Stored values below zero encode an index as -1 - n, so -1 reads as 0 and -3 reads as 2.
    /// Values of zero or above are returned unchanged.
    /// </summary>
    internal unsafe static int eku(boost.ala* self)
    {
        int num = *(int*)self;
        if (num < 0)
        {
            return -1 - num;
        }
        return num;
    }

    /// <summary>
    /// Same decoding as eku for the boost.akz layout.
    /// </summary>
    internal unsafe static int ekv(boost.akz* self)
    {
        int num = *(int*)self;
        if (num < 0)
        {
            return -1 - num;
        }
        return num;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal unsafe static XQAppWrapper.ae.__l2.als* dxk(XQAppWrapper.ae.__l2.als* self, XQAppWrapper.ae.__l2.als* A_0)
    {
        *(int*)self = *(int*)A_0;
        return self;
    }

    /// <summary>
    /// Key equality used by the hash tables; it delegates to eoh, which compares length and then
    /// bytes.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ekz(std.dg* _Left, std.dg* _Right)
    {
        return eoh(_Left, _Right);
    }

    internal unsafe static std.aof* elb(std.aof* self, std.anl* A_0)
    {
        return self;
    }

    internal unsafe static std.aoi* elc(std.aoi* self, std.anm* A_0)
    {
        return self;
    }

    internal unsafe static std.any* eld(std.any* self, std.anl* A_0)
    {
        return self;
    }

    internal unsafe static std.amx* ele(std.amx* self, std.anm* A_0)
    {
        return self;
    }

    internal unsafe static std.anw* elf(std.anw* self, std._Exact_args_t __unnamed000, std.dg* _This_arg)
    {
        *(int*)self = (int)_This_arg;
        return self;
    }

    internal unsafe static int** eli(int** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Copies _Byte_count raw bytes and returns the address just past the last byte written, so
    /// calls can be chained.
    /// </summary>
    internal unsafe static int* elj(sbyte* _First_ch, int* _Dest, uint _Byte_count, uint _Object_count)
    {
        memmove((void*)_Dest, (void*)_First_ch, _Byte_count);
        return (int*)((nint)_Dest + (int)_Byte_count);
    }

    internal unsafe static int* elk(int** _Val)
    {
        return (int*)(*(int*)_Val);
    }

    internal unsafe static int* ell(int* _Arg)
    {
        return _Arg;
    }

    internal unsafe static void elm(std.jq* __unnamed000, int* _Ptr, int* source)
    {
        *_Ptr = *source;
    }

    /// <summary>
    /// Calls enm on the location with a zero second argument.
    /// </summary>
    internal unsafe static void eln(std.amd* _Location)
    {
        enm(_Location, 0u);
    }

    internal unsafe static XQAppWrapper.ae.__l2.als* elp(XQAppWrapper.ae.__l2.als* _Arg)
    {
        return _Arg;
    }

    internal unsafe static FieldPool.FieldDataUpdateArgs** elq(FieldPool.FieldDataUpdateArgs** _Arg)
    {
        return _Arg;
    }

    internal unsafe static std._Ref_count_base** elr(std._Ref_count_base** _Arg)
    {
        return _Arg;
    }

    internal unsafe static void els(std.akx** _First, std.akx** _Last)
    {
    }

    /// <summary>
    /// Constructs value through enu at the current end word (offset 4), then advances that word by
    /// one 4-byte slot. The end word only moves after enu returns.
    /// </summary>
    internal unsafe static void elt(std.apm* self, std.akx* value)
    {
        enu(*(int*)((nint)self + 4), value);
        *(int*)((nint)self + 4) = *(int*)((nint)self + 4) + 4;
    }

    internal unsafe static std.amz** elu(std.amz** _Val)
    {
        return _Val;
    }

    internal unsafe static std.amz** elv(std.amz** _Arg)
    {
        return _Arg;
    }

    internal unsafe static std.amz** elw(std.amz** _Location, std.amz** source)
    {
        *(int*)_Location = *(int*)source;
        return _Location;
    }

    internal unsafe static void elx(std.aky** _First, std.aky** _Last)
    {
    }

    /// <summary>
    /// Same as elt for aky elements, using enw at the end word before advancing 4 bytes.
    /// </summary>
    internal unsafe static void ely(std.apn* self, std.aky* value)
    {
        enw(*(int*)((nint)self + 4), value);
        *(int*)((nint)self + 4) = *(int*)((nint)self + 4) + 4;
    }

    internal unsafe static void elz(std.amz** _Obj, std.amz** source)
    {
        *(int*)_Obj = *(int*)source;
    }

    /// <summary>
    /// Returns the byte size of _Count 36-byte nodes after the overflow cap; for example, 10 nodes
    /// give 360 bytes.
    /// </summary>
    internal static uint ema(uint _Count)
    {
        if (_Count > 119304647u)
        {
            cmr();
        }
        return _Count * 36u;
    }

    internal unsafe static void emb(std.anb** _Obj, std.anb** source)
    {
        *(int*)_Obj = *(int*)source;
    }

    /// <summary>
    /// Same FNV-1a loop as ekp, but takes the byte pointer and count directly; a zero count returns
    /// 2166136261.
    /// </summary>
    internal unsafe static uint emc(sbyte* _First, uint _Count)
    {
        uint index, hash;
        hash = 2166136261u;
        index = 0u;
        if (0u < _Count)
        {
            do
            {
                hash = ((*(byte*)(index + (nint)_First)) ^ hash) * 16777619u;
                index = index + 1;
            }
            while (index < _Count);
        }
        return hash;
    }

    /// <summary>
    /// Reads the element count through the pointer, then applies the same 1073741823 cap and 4-byte
    /// sizing as eoi.
    /// </summary>
    internal unsafe static int* emd(std.jq* _Al, uint* _Count)
    {
        uint num;
        if ((num = (uint)(*(int*)_Count)) > 1073741823u)
        {
            cmr();
        }
        return (int*)cun(num << 2);
    }

    /// <summary>
    /// Moves the begin word up to the end word and returns the end, leaving an empty range; this is
    /// the apn counterpart of eiu.
    /// </summary>
    internal unsafe static std.aky* eme(std.apn* self)
    {
        int num;
        *(int*)self = num = *(int*)((nint)self + 4);
        return (std.aky*)num;
    }

    internal unsafe static void emf(std.apn* self)
    {
    }

    /// <summary>
    /// Points both words at _Dest so that ely can start appending there.
    /// </summary>
    internal unsafe static std.apn* emg(std.apn* self, std.aky* _Dest)
    {
        *(int*)self = (int)_Dest;
        *(int*)((nint)self + 4) = (int)_Dest;
        return self;
    }

    internal unsafe static std.akx* emh(std.apm* self)
    {
        int num;
        *(int*)self = num = *(int*)((nint)self + 4);
        return (std.akx*)num;
    }

    internal unsafe static void emi(std.apm* self)
    {
    }

    internal unsafe static std.apm* emj(std.apm* self, std.akx* _Dest)
    {
        *(int*)self = (int)_Dest;
        *(int*)((nint)self + 4) = (int)_Dest;
        return self;
    }

    internal unsafe static uint emk(std.jq* A_0)
    {
        return 1073741823u;
    }

    /// <summary>
    /// Zeroes three pointer-sized words, giving an empty range whose begin and end match.
    /// </summary>
    internal unsafe static std.apo* eml(std.apo* self)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        return self;
    }

    internal unsafe static uint emm(std.ama* self)
    {
        return 1073741823u;
    }

    /// <summary>
    /// Calls eoc with the stored target only when it is non-zero, the alq counterpart of ejs.
    /// </summary>
    internal unsafe static void emn(std.alq._Clear_guard* self)
    {
        uint num = (uint)(*(int*)self);
        if (num != 0u)
        {
            eoc(num);
        }
    }

    internal unsafe static std.alq._Clear_guard* emo(std.alq._Clear_guard* self, std.alq* _Target_)
    {
        *(int*)self = (int)_Target_;
        return self;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool emp(std.aog* self, std.aog* _Right)
    {
        return *(int*)self == *(int*)_Right;
    }


    /// <summary>
    /// The payload sits 8 bytes into the node, after its two link words.
    /// </summary>
    internal unsafe static std.amd* ems(std.aog* self)
    {
        return (std.amd*)(*(int*)self + 8);
    }

    internal unsafe static std.amd* emu(std.akx* self)
    {
        return (std.amd*)(*(int*)self + 8);
    }

    /// <summary>
    /// Uses the same six-link splice as ekb, applied to amz nodes: it moves [_First, _Last) before
    /// _Before and returns _Last.
    /// </summary>
    internal unsafe static std.amz* emv(std.amz* _Before, std.amz* _First, std.amz* _Last)
    {
        std.amz* firstPrev = (std.amz*)(*(int*)((nint)_First + 4));
        *(int*)firstPrev = (int)_Last;
        std.amz* lastPrev = (std.amz*)(*(int*)((nint)_Last + 4));
        *(int*)lastPrev = (int)_Before;
        std.amz* beforePrev = (std.amz*)(*(int*)((nint)_Before + 4));
        *(int*)beforePrev = (int)_First;
        *(int*)((nint)_Before + 4) = (int)lastPrev;
        *(int*)((nint)_Last + 4) = (int)firstPrev;
        *(int*)((nint)_First + 4) = (int)beforePrev;
        return _Last;
    }

    internal unsafe static std.anp* emw(std.anp* self)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        return self;
    }

    internal unsafe static uint emx(std.any* A_0)
    {
        return 107374182u;
    }

    /// <summary>
    /// Caps the count at 107374182 so that _Count * 40 cannot wrap before the request to cun.
    /// </summary>
    internal unsafe static std.amz* emy(std.any* self, uint _Count)
    {
        if (_Count > 107374182u)
        {
            cmr();
        }
        return (std.amz*)cun(_Count * 40u);
    }

    internal unsafe static void emz(std.any* self, std.amz* _Ptr, uint _Count)
    {
        csx((void*)_Ptr, _Count * 40u);
    }

    internal unsafe static std.any* fuc(std.ame* self)
    {
        return (std.any*)self;
    }

    internal unsafe static float* fud(std.alq* self)
    {
        return (float*)self;
    }

    /// <summary>
    /// Same bucket sizing as ekj: ceil(size / factor), with the factor read from offset 0 of the
    /// alq table.
    /// </summary>
    internal unsafe static uint ena(std.alq* self, uint _For_size)
    {
        float num = *(float*)self;
        return (uint)Math.Ceiling((float)((double)_For_size / (double)num));
    }

    /// <summary>
    /// Masks the ekp hash with the word at offset 24, as ekk does for alo.
    /// </summary>
    internal unsafe static uint enb(std.alq* self, std.dg* _Keyval)
    {
        uint num = ekp(_Keyval);
        return (uint)(*(int*)((nint)self + 24)) & num;
    }

    internal unsafe static std.akx* enc(std.alq* self, std.akx* result)
    {
        *(int*)result = *(int*)((nint)self + 4);
        return result;
    }

    internal unsafe static std.aoi* fue(std.aoh* self)
    {
        return (std.aoi*)self;
    }

    internal unsafe static std.app* ene(std.app* self)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        return self;
    }

    internal unsafe static uint enf(std.aoi* A_0)
    {
        return 1073741823u;
    }

    internal unsafe static std.amx* fuf(std.aoj* self)
    {
        return (std.amx*)self;
    }

    internal unsafe static std.anq* eng(std.anq* self)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        return self;
    }

    internal unsafe static float* ful(std.amu* self)
    {
        return (float*)self;
    }

    internal unsafe static std.jq* fuh(std.jd* self)
    {
        return (std.jq*)self;
    }

    /// <summary>
    /// True exactly when eku would take its negative branch and decode -1 - n.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool enj(boost.ala* self)
    {
        return *(int*)self < 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool enk(boost.akz* self)
    {
        return *(int*)self < 0;
    }

    internal unsafe static std.ep* enp(std.ep* self, std._Exact_args_t A_0)
    {
        return self;
    }

    internal unsafe static std.apu* enq(std.apu* self, std.dg* _Arg)
    {
        *(int*)self = (int)_Arg;
        return self;
    }

    internal unsafe static int* enr(int* _Val)
    {
        return _Val;
    }

    internal unsafe static int* ens(int* _Location, int* source)
    {
        *_Location = *source;
        return _Location;
    }

    internal unsafe static std.akx* ent(std.akx* _Arg)
    {
        return _Arg;
    }

    internal unsafe static std.aky* env(std.aky* _Arg)
    {
        return _Arg;
    }

    internal unsafe static std.amz** enx(std.amz** _Location, std.amz** source)
    {
        *(int*)_Location = *(int*)source;
        return _Location;
    }

    internal unsafe static std.anb** eny(std.anb** _Location, std.anb** source)
    {
        *(int*)_Location = *(int*)source;
        return _Location;
    }

    /// <summary>
    /// Returns _Count * 40 after the overflow cap; for example, 3 elements give 120 bytes.
    /// </summary>
    internal static uint enz(uint _Count)
    {
        if (_Count > 107374182u)
        {
            cmr();
        }
        return _Count * 40u;
    }

    internal unsafe static std.jq* fuj(std.ir* self)
    {
        return (std.jq*)self;
    }

    internal unsafe static std.aof* fub(std.aoe* self)
    {
        return (std.aof*)self;
    }

    internal unsafe static uint eoa(std.aof* A_0)
    {
        return 1073741823u;
    }

    internal unsafe static std.any* fuk(std.apb* self)
    {
        return (std.any*)self;
    }

    internal unsafe static boost.mpl.alb* eog(boost.apw* self)
    {
        return (boost.mpl.alb*)bzw;
    }

    /// <summary>
    /// Compares two keys by reading each length at offset 16 and each character pointer from ftd,
    /// then handing both to eor.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool eoh(std.dg* _Left, std.dg* _Right)
    {
        uint leftLength;
        sbyte* rightChars;
        uint rightLength = (uint)(*(int*)((nint)_Right + 16));
        rightChars = ftd((std.gk*)_Right);
        leftLength = (uint)(*(int*)((nint)_Left + 16));
        return eor(ftd((std.gk*)_Left), leftLength, rightChars, rightLength);
    }

    internal unsafe static int* eoi(std.jq* self, uint _Count)
    {
        if (_Count > 1073741823u)
        {
            cmr();
        }
        return (int*)cun(_Count << 2);
    }

    internal unsafe static std.dg* eok(std.anw* _Tuple)
    {
        return (std.dg*)(*(int*)_Tuple);
    }

    internal unsafe static std.alx* dyz(std.alx* self)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        return self;
    }

    internal static void eom()
    {
    }

    internal unsafe static std.akx* eon(std.akx* _Val)
    {
        return _Val;
    }

    internal unsafe static std.aky* eop(std.aky* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Keys of different lengths are never equal, and this check comes before any byte is read. Two
    /// zero-length keys compare equal without touching either pointer.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool eor(sbyte* _Left, uint _Left_size, sbyte* _Right, uint _Right_size)
    {
        if (_Left_size != _Right_size)
        {
            return false;
        }
        byte* left = (byte*)_Left;
        byte* right = (byte*)_Right;
        for (uint index = 0u; index < _Left_size; index++)
        {
            if (left[index] != right[index])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Records the list, the prev link of _First (offset 4) and _First itself. The node that
    /// precedes the range is therefore still known after the range is unlinked.
    /// </summary>
    internal unsafe static std.alo._Range_eraser* eow(std.alo._Range_eraser* self, std.amh* _List_, std.anb* _First_)
    {
        *(int*)self = (int)_List_;
        *(int*)((nint)self + 4) = *(int*)((nint)_First_ + 4);
        *(int*)((nint)self + 8) = (int)_First_;
        return self;
    }

    internal unsafe static void eox(std.anq* self)
    {
    }

    internal unsafe static std.anw* eoy(std.anw* _Arg)
    {
        return _Arg;
    }

    internal unsafe static boost.alf* eoz(void* storage)
    {
        return (boost.alf*)storage;
    }

    internal unsafe static boost.alj* epa(void* storage)
    {
        return (boost.alj*)storage;
    }

    internal unsafe static boost.signals2.detail.foreign_void_weak_ptr* epb(void* storage)
    {
        return (boost.signals2.detail.foreign_void_weak_ptr*)storage;
    }

    /// <summary>
    /// Same three-word record as eow for the alq list of amz nodes.
    /// </summary>
    internal unsafe static std.alq._Range_eraser* epe(std.alq._Range_eraser* self, std.ame* _List_, std.amz* _First_)
    {
        *(int*)self = (int)_List_;
        *(int*)((nint)self + 4) = *(int*)((nint)_First_ + 4);
        *(int*)((nint)self + 8) = (int)_First_;
        return self;
    }

    internal unsafe static void epf(std.anp* self)
    {
    }

    /// <summary>
    /// Compares bytes as unsigned, so 0x80 ranks above 0x7F even though it is negative as an sbyte.
    /// Returns 1 or -1 at the first differing byte, and 0 if the first _Count bytes match or _Count
    /// is 0.
    /// </summary>
    internal unsafe static int epi(sbyte* _First1, sbyte* _First2, uint _Count)
    {
        byte* left = (byte*)_First1;
        byte* right = (byte*)_First2;
        for (uint index = 0u; index < _Count; index++)
        {
            if (left[index] > right[index])
            {
                return 1;
            }
            if (left[index] < right[index])
            {
                return -1;
            }
        }
        return 0;
    }

    internal unsafe static void epr(int A_0, boost.detail.variant.copy_into* A_1, void* A_2, boost.detail.variant.apply_visitor_unrolled* A_3, boost.ala.has_fallback_type_ A_4, int A_5)
    {
        eom();
    }

    internal unsafe static void eps(int A_0, int A_1, boost.detail.variant.copy_into* A_2, void* A_3, boost.mpl.alb A_4, boost.ala.has_fallback_type_ A_5, boost.mpl.are* A_6, boost.detail.variant.apt* A_7)
    {
        eom();
    }

    internal unsafe static void epw(int A_0, boost.detail.variant.copy_into* A_1, void* A_2, boost.detail.variant.apply_visitor_unrolled* A_3, boost.akz.has_fallback_type_ A_4, int A_5)
    {
        eom();
    }

    internal unsafe static void epx(int A_0, int A_1, boost.detail.variant.copy_into* A_2, void* A_3, boost.mpl.alb A_4, boost.akz.has_fallback_type_ A_5, boost.mpl.are* A_6, boost.detail.variant.apt* A_7)
    {
        eom();
    }

    internal unsafe static boost.alg* eqd(void* storage)
    {
        return (boost.alg*)storage;
    }

    internal unsafe static boost.signals2.detail.foreign_void_shared_ptr* eqe(void* storage)
    {
        return (boost.signals2.detail.foreign_void_shared_ptr*)storage;
    }

    /// <summary>
    /// Continues an FNV-1a hash from the caller's _Val instead of the fixed start value. Hashing a
    /// buffer in two pieces, eqs(eqs(v, p, n), p + n, m), therefore gives the same result as one
    /// call over n + m bytes.
    /// </summary>
    internal unsafe static uint eqs(uint _Val, byte* _First, uint _Count)
    {
        uint num;
        num = 0u;
        if (0u < _Count)
        {
            do
            {
                _Val = ((*(byte*)(num + (nint)_First)) ^ _Val) * 16777619u;
                num++;
            }
            while (num < _Count);
        }
        return _Val;
    }

    internal static float ceilf(float _X)
    {
        return (float)Math.Ceiling(_X);
    }

    /// <summary>
    /// Placement form: returns _Where unchanged so that construction happens in storage the caller
    /// already owns.
    /// </summary>
    internal unsafe static void* @new(uint __unnamed000, void* _Where, k.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal unsafe static void eqw(XQAppWrapper.FilterStockResultObserverWrapper* self, ATL.dd* strStrategyID)
    {
    }

    internal unsafe static void eqx(XQAppWrapper.FilterStockResultObserverWrapper* self, ATL.dd* strStrategyID)
    {
    }

    internal unsafe static void eqy(XQAppWrapper.FilterStockResultObserverWrapper* self, ATL.dd* strStrategyID)
    {
    }

    /// <summary>
    /// Treats a negative HRESULT as failure and routes it to _com_issue_error; zero and positive
    /// codes pass through without any call.
    /// </summary>
    internal static void erd(int hr)
    {
        if (hr < 0)
        {
            _com_issue_error(hr);
        }
    }

    /// <summary>
    /// Initialises the destination as an empty VARIANT before VariantCopy, because VariantCopy
    /// clears its destination first and must not act on uninitialised memory. A failing copy code
    /// is routed to _com_issue_error.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal unsafe static _variant_t* erh(_variant_t* self, _variant_t* varSrc)
    {
        VariantInit((tagVARIANT*)self);
        int num;
        if ((num = VariantCopy((tagVARIANT*)self, (tagVARIANT*)varSrc)) < 0)
        {
            _com_issue_error(num);
        }
        return self;
    }

    internal unsafe static void ero(ImportFilterSetting* self)
    {
        dfy((std.ado*)self);
    }

    internal unsafe static std.fu* cov(std.fu* self)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        return self;
    }

    internal unsafe static void err(std.arl* self)
    {
        esh((std.art*)self);
    }

    internal unsafe static void eru(std.arm* self)
    {
        esw((std.atv*)self);
    }

    /// <summary>
    /// Looks up the managed wrapper through the GCHandle word at offset 4 of the native observer.
    /// It then copies the native strategy ID into a managed string and raises
    /// OnCloudFilterStockResult on the wrapper.
    /// </summary>
    internal unsafe static void ery(XQAppWrapper.CloudFilterStockResultObserverWrapper* self, ATL.dd* strStrategyID)
    {
        XQAppWrapper.XQSymbolUtilWrapper wrapper = etc((atz*)((nint)self + 4));
        string strategyId = new string(fpw((ATL.no*)strStrategyID));
        wrapper.OnCloudFilterStockResult(strategyId);
    }

    internal unsafe static symbolcache.CSymbol* erz(std.fu* self)
    {
        return (symbolcache.CSymbol*)(*(int*)self);
    }

    internal unsafe static std.dg* esa(std.ado* self, std.dg* result)
    {
        return euc(self, result);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool esb(std.arr* self, std.arr* _Right)
    {
        return *(int*)self == *(int*)_Right;
    }


    /// <summary>
    /// Advances the position by 20 bytes, the element stride of the ImportResult sequence that esd
    /// reads.
    /// </summary>
    internal unsafe static std.arr* esc(std.arr* self)
    {
        *(int*)self = *(int*)self + 20;
        return self;
    }

    internal unsafe static ImportResult* esd(std.arr* self)
    {
        return (ImportResult*)(*(int*)self);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ese(std.ars* self, std.ars* _Right)
    {
        return *(int*)self == *(int*)_Right;
    }


    /// <summary>
    /// Stores the node address that eud returns for _Keyval into the result position.
    /// </summary>
    internal unsafe static std.aru* esf(std.art* self, std.aru* result, std.dg* _Keyval)
    {
        *(int*)result = (int)eud(self, _Keyval);
        return result;
    }

    internal unsafe static std.aru* esg(std.art* self, std.aru* result)
    {
        *(int*)result = *(int*)self;
        return result;
    }

    internal unsafe static void esh(std.art* self)
    {
        eue((std.auf*)self, (std.auj*)self);
    }

    /// <summary>
    /// Zeroes the first two words before ewu runs on the same storage.
    /// </summary>
    internal unsafe static std.arl* esj(std.arl* self)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        ewu((std.art*)self);
        return self;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool esk(std.arv* self, std.arv* _Right)
    {
        return *(int*)self == *(int*)_Right;
    }


    /// <summary>
    /// Advances by 44 bytes, one CXQStrategyResultSymbol element, which esm then reads at the new
    /// position.
    /// </summary>
    internal unsafe static std.arv* esl(std.arv* self)
    {
        *(int*)self = *(int*)self + 44;
        return self;
    }

    internal unsafe static CXQStrategyResultSymbol* esm(std.arv* self)
    {
        return (CXQStrategyResultSymbol*)(*(int*)self);
    }

    /// <summary>
    /// Reports an empty range when the begin word equals the end word at offset 4.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool esn(std.arw* self)
    {
        return *(int*)self == *(int*)((nint)self + 4);
    }


    internal unsafe static std.arx* eso(std.arw* self, std.arx* result)
    {
        *(int*)result = *(int*)((nint)self + 4);
        return result;
    }

    internal unsafe static std.arx* esp(std.arx* self, CXQStrategyResultSymbol* symbol, std._Container_base0* A_1)
    {
        *(int*)self = (int)symbol;
        return self;
    }

    internal unsafe static std.arx* esq(std.arw* self, std.arx* result)
    {
        *(int*)result = *(int*)self;
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool esr(std.atu* self, std.atu* _Right)
    {
        return *(int*)self == *(int*)_Right;
    }


    internal unsafe static std.atu* ess(std.atu* self)
    {
        evd((std.aus*)self);
        return self;
    }

    /// <summary>
    /// Returns the payload, which sits 16 bytes into this node type.
    /// </summary>
    internal unsafe static std.arn* est(std.atu* self)
    {
        return (std.arn*)(*(int*)self + 16);
    }

    internal unsafe static std.atw* esu(std.atv* self, std.atw* result)
    {
        *(int*)result = *(int*)self;
        return result;
    }

    internal unsafe static void esw(std.atv* self)
    {
        eui((std.auh*)self, (std.aum*)self);
    }

    /// <summary>
    /// Zeroes the first two words before exa runs on the same storage, as esj does for arl.
    /// </summary>
    internal unsafe static std.arm* esx(std.arm* self)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        exa((std.atv*)self);
        return self;
    }

    /// <summary>
    /// Indexes 8-byte elements from the begin word; for example, position 3 lands 24 bytes past
    /// begin. The position is not checked against esz.
    /// </summary>
    internal unsafe static std.aty* esy(std.atx* self, uint _Pos)
    {
        return (std.aty*)((int)(_Pos * 8u) + *(int*)self);
    }

    /// <summary>
    /// Counts 8-byte elements between the begin and end words; 40 bytes apart gives 5.
    /// </summary>
    internal unsafe static uint esz(std.atx* self)
    {
        return (uint)((*(int*)((nint)self + 4) - *(int*)self) >> 3);
    }

    internal unsafe static void eta(std.atx* self)
    {
        evi(self);
    }

    internal unsafe static std.atx* etb(std.atx* self)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        return self;
    }

    /// <summary>
    /// Rebuilds a GCHandle from the 32-bit word at self and returns its target cast to
    /// XQSymbolUtilWrapper. The cast fails if the handle targets any other type.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal unsafe static XQAppWrapper.XQSymbolUtilWrapper etc(atz* self)
    {
        IntPtr value = new IntPtr(*(int*)self);
        GCHandle gCHandle = (GCHandle)value;
        return (XQAppWrapper.XQSymbolUtilWrapper)gCHandle.Target;
    }

    /// <summary>
    /// Replaces the target of the existing GCHandle stored at self with t. The handle word itself
    /// is left as it was, so other readers such as etc see the new target.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal unsafe static atz* etd(atz* self, XQAppWrapper.XQSymbolUtilWrapper t)
    {
        IntPtr value = new IntPtr(*(int*)self);
        GCHandle gCHandle = (GCHandle)value;
        gCHandle.Target = t;
        return self;
    }
}
