/*
 * Thin helpers sit between container code and the window and graphics layer. The first group works
 * on raw memory. It bounds element counts before sizing allocations, copies int ranges, builds and
 * tears down ranges of 32-byte XSScheduleData records, and hands out 32-byte-aligned blocks. The
 * second group works on MFC-style objects. It reads a native handle at a fixed offset (32 for
 * windows, 4 for GDI, menu and image-list objects) and passes it to Win32 calls or SendMessageA.
 * The last method filters a key message for a dialog before normal dialog handling.
 */
using System.Runtime.InteropServices;

namespace MFCMIFC80
{
    internal static unsafe partial class Module1
    {
        /// <summary>
        /// Returns the constant 214748364 whatever self points to; dqn returns the same constant
        /// for its own argument type.
        /// </summary>
        internal static uint dql(std.aoi *self)
        {
            return 214748364;
        }

        /// <summary>
        /// Releases the block through cky with a byte size of _Count * 20, so _Count counts 20-byte
        /// elements; for example, 3 elements release 60 bytes.
        /// </summary>
        internal static void dqm(std.ata *self, std.asp *_Ptr, uint _Count)
        {
            cky(_Ptr, _Count * 20);
        }

        /// <summary>
        /// Pure pointer reinterpretation: the same address comes back under another type, with no
        /// offset added; eok, eog and eom work the same way.
        /// </summary>
        internal static std.asw *eoj(std.atq *self)
        {
            return (std.asw *)self;
        }

        internal static std.asx *eok(std.atr *self)
        {
            return (std.asx *)self;
        }

        internal static std.ata *eog(std.aoi *self)
        {
            return (std.ata *)self;
        }

        internal static uint dqn(std.ata *A_0)
        {
            return 214748364;
        }

        internal static std.ata *eom(std.att *self)
        {
            return (std.ata *)self;
        }

        /// <summary>
        /// Fills a two-field record: the 32-bit pointer value from *_Val1 at offset 0 and the
        /// single byte from *_Val2 at offset 4. dqq is identical.
        /// </summary>
        internal static std.awd *dqp(std.awd *self, std.asp **_Val1, bool *_Val2)
        {
            *(int *)self = *(int *)_Val1;
            *(byte *)((int)self + 4) = *(byte *)_Val2;
            return self;
        }

        internal static std.awd *dqq(std.awd *self, std.asp **_Val1, bool *_Val2)
        {
            *(int *)self = *(int *)_Val1;
            *(byte *)((int)self + 4) = *(byte *)_Val2;
            return self;
        }

        /// <summary>
        /// Returns its argument unchanged, as do the other one-argument pass-through helpers here
        /// such as dqs, dqv, drj and dtz.
        /// </summary>
        internal static std.aoe *dqr(std.aoe *_Arg)
        {
            return _Arg;
        }

        internal static bool *dqs(bool *_Arg)
        {
            return _Arg;
        }

        /// <summary>
        /// Copies one int by value; dqw, dty, dtd and dug perform the same store, and dtd and dug
        /// also return the destination.
        /// </summary>
        internal static void dqt(int *_Obj, int *value)
        {
            *_Obj = *value;
        }

        /// <summary>
        /// 1073741823 is the largest count whose byte size, count &lt;&lt; 2, still fits in 32
        /// bits, so larger counts go to dul before dov is asked for memory; for example, a count of
        /// 10 requests 40 bytes.
        /// </summary>
        internal static int *dqu(std.asw *_Al, uint *_Count)
        {
            uint count = (uint)*(int *)_Count;
            if (count > 1073741823)
                dul();
            return (int *)dov(count << 2);
        }

        internal static int *dqv(int *_Ptr)
        {
            return _Ptr;
        }

        internal static void dqw(std.asw *__unnamed000, int *_Ptr, int *value)
        {
            *_Ptr = *value;
        }

        /// <summary>
        /// Copies with dte, then recomputes the end of the copy from the element count; for
        /// example, _First 0x100 and _Last 0x10C give 3 ints, so the result is _Dest + 12.
        /// </summary>
        internal static int *dqx(int *_First, int *_Last, int *_Dest, std.asw *_Al)
        {
            dte(_First, _Last, _Dest);
            return (int *)(((int)_Last - (int)_First >> 2) * 4 + (int)_Dest);
        }

        internal static int *dqy(int **_It)
        {
            return *_It;
        }

        /// <summary>
        /// Constructs the record at _Location from value through eop and returns what eop returns.
        /// </summary>
        internal static XSScheduleData *dqz(XSScheduleData *_Location, XSScheduleData *value)
        {
            return eop(_Location, value);
        }

        /// <summary>
        /// Each XSScheduleData occupies 32 bytes here, and 134217727 is the largest count for which
        /// count * 32 fits in a uint; for example, 4 records request 128 bytes.
        /// </summary>
        internal static XSScheduleData *dra(std.asx *_Al, uint *_Count)
        {
            uint count = (uint)*(int *)_Count;
            if (count > 134217727)
                dul();
            return (XSScheduleData *)dov(count * 32);
        }

        internal static XSScheduleData *drc(XSScheduleData **_It)
        {
            return *_It;
        }

        internal static XSScheduleData *drd(XSScheduleData **_Se)
        {
            return *_Se;
        }

        internal static XSScheduleData *drf(XSScheduleData **_It)
        {
            return *_It;
        }

        internal static std.aoa *drg(std.aoc *_Val)
        {
            return (std.aoa *)_Val;
        }

        /// <summary>
        /// Stores the pointer in the first word of the wrapper; due later reads it back from that
        /// word, and dtk and dub store it the same way.
        /// </summary>
        internal static std.awf *dri(std.awf *self, std.aoa *_This_arg)
        {
            *(std.aoa **)self = _This_arg;
            return self;
        }

        internal static std.piecewise_construct_t *drj(std.piecewise_construct_t *_Arg)
        {
            return _Arg;
        }

        internal static std.awf *drk(std.awf *_Arg)
        {
            return _Arg;
        }

        internal static std.ld *drl(std.ld *_Arg)
        {
            return _Arg;
        }

        /// <summary>
        /// Forwards the piecewise construction of the element at _Ptr to dtl; the allocator
        /// argument is ignored.
        /// </summary>
        internal static void drm(std.asy *__unnamed000, std.aoc *_Ptr, std.piecewise_construct_t *construct, std.awf *first, std.ld *second)
        {
            dtl(_Ptr, construct, first, second);
        }

        /// <summary>
        /// Copies the 32-bit pointer value from value into _Obj; the drw, dsa, dsc, dsf, dtn and
        /// dtw variants also return the destination.
        /// </summary>
        internal static void drn(std.asn **_Obj, std.asn **value)
        {
            *(int *)_Obj = *(int *)value;
        }

        internal static std.asn **dro(std.asn **_Arg)
        {
            return _Arg;
        }

        internal static std.asn **drp(std.asn **_Arg)
        {
            return _Arg;
        }

        internal static ATL.dr *drq(ATL.dr *_Val)
        {
            return _Val;
        }

        /// <summary>
        /// Ignores the allocator argument and passes _Ptr to eii.
        /// </summary>
        internal static void drr(std.ata *__unnamed000, ATL.dr *_Ptr)
        {
            eii(_Ptr);
        }

        internal static void drs(std.asp **_Obj)
        {
        }

        /// <summary>
        /// Chars are 2 bytes, so 2147483647 is the largest count whose count &lt;&lt; 1 still fits
        /// in 32 bits.
        /// </summary>
        internal static char *drt(std.eu *_Al, uint *_Count)
        {
            uint count = (uint)*(int *)_Count;
            if (count > 2147483647)
                dul();
            return (char *)dov(count << 1);
        }

        internal static char **drv(char **_Arg)
        {
            return _Arg;
        }

        internal static char **drw(char **_Location, char **value)
        {
            *(int *)_Location = *(int *)value;
            return _Location;
        }

        /// <summary>
        /// One byte per element, so the count is passed straight to dov with no range check.
        /// </summary>
        internal static sbyte *drx(std.ev *_Al, uint *_Count)
        {
            return (sbyte *)dov((uint)*(int *)_Count);
        }

        internal static sbyte **drz(sbyte **_Arg)
        {
            return _Arg;
        }

        internal static sbyte **dsa(sbyte **_Location, sbyte **value)
        {
            *(int *)_Location = *(int *)value;
            return _Location;
        }

        internal static std.asn **dsb(std.asn **_Val)
        {
            return _Val;
        }

        internal static std.asn **dsc(std.asn **_Location, std.asn **value)
        {
            *(int *)_Location = *(int *)value;
            return _Location;
        }

        internal static std.asp **dsd(std.asp **_Val)
        {
            return _Val;
        }

        internal static std.asp **dse(std.asp **_Arg)
        {
            return _Arg;
        }

        internal static std.asp **dsf(std.asp **_Location, std.asp **value)
        {
            *(int *)_Location = *(int *)value;
            return _Location;
        }

        /// <summary>
        /// Passes 0 as the second argument of dsk.
        /// </summary>
        internal static void dsg(std.aoc *_Location)
        {
            dsk(_Location, 0);
        }

        internal static void *dsi(uint _Bytes)
        {
            // The 35 extra bytes cover up to 31 bytes of alignment slack plus 4 bytes for the
            // saved address; if adding them wraps past 2^32, size ends up no larger than _Bytes
            // and dul is called.
            uint size = _Bytes + 35;
            if (size <= _Bytes)
            {
                dul();
            }

            uint allocated = (uint)@new(size);
            if (allocated != 0)
            {
                // Rounding allocated + 35 down to a multiple of 32 always leaves aligned at least
                // 4 bytes past allocated. For example, allocated 0x1004 gives 0x1027, which rounds
                // down to 0x1020, so the word at 0x101C lies inside the block and holds 0x1004.
                void *aligned = (void *)((allocated + 35) & 0xFFFFFFE0);
                *(int *)((int)aligned - 4) = unchecked((int)allocated);
                return aligned;
            }

            // Reached only when @new returned 0.
            _invalid_parameter_noinfo_noreturn();
            return null;
        }

        /// <summary>
        /// Exchanges the pointer: the old value is returned, and the new one is written over it.
        /// </summary>
        internal static std.asp *dsj(std.asp **_Val, void **_New_val)
        {
            std.asp *old = *_Val;
            *(int *)_Val = *(int *)_New_val;
            return old;
        }

        /// <summary>
        /// Moves the first-pointer up to the current end, so a later dsm call walks an empty range
        /// and destroys nothing; the end address is returned.
        /// </summary>
        internal static XSScheduleData *dsl(std.awx *self)
        {
            XSScheduleData *last = *(XSScheduleData **)((int)self + 4);
            *(XSScheduleData **)self = last;
            return last;
        }

        /// <summary>
        /// Destroys each 32-byte record, through dah, from the first-pointer at offset 0 up to the
        /// end-pointer at offset 4.
        /// </summary>
        internal static void dsm(std.awx *self)
        {
            XSScheduleData *last = *(XSScheduleData **)((int)self + 4);
            for (XSScheduleData *item = *(XSScheduleData **)self; item != last; item = (XSScheduleData *)((int)item + 32))
            {
                dah(item);
            }
        }

        /// <summary>
        /// Sets up the range object: first and end both start at _Dest, with the allocator at
        /// offset 8, so the range starts empty. dti and dtj then append to it.
        /// </summary>
        internal static std.awx *dsn(std.awx *self, XSScheduleData *_Dest, std.asx *_Al_)
        {
            *(XSScheduleData **)self = _Dest;
            *(XSScheduleData **)((int)self + 4) = _Dest;
            *(std.asx **)((int)self + 8) = _Al_;
            return self;
        }

        /// <summary>
        /// Same as dsl for an int range: the first-pointer is set to the end, and the end is
        /// returned.
        /// </summary>
        internal static int *dso(std.awy *self)
        {
            int *last = *(int **)((int)self + 4);
            *(int **)self = last;
            return last;
        }

        /// <summary>
        /// Has no body, because ints need no destruction; dsm is the XSScheduleData counterpart
        /// that does destroy records.
        /// </summary>
        internal static void dsp(std.awy *self)
        {
        }

        /// <summary>
        /// Same layout as dsn: first and end at _Dest, with the allocator at offset 8.
        /// </summary>
        internal static std.awy *dsq(std.awy *self, int *_Dest, std.asw *_Al_)
        {
            *(int **)self = _Dest;
            *(int **)((int)self + 4) = _Dest;
            *(std.asw **)((int)self + 8) = _Al_;
            return self;
        }

        /// <summary>
        /// These allocator members bound the count exactly like dqu, dra, drt and drx, but take the
        /// count by value instead of through a pointer.
        /// </summary>
        internal static int *dss(std.asw *self, uint _Count)
        {
            if (_Count > 1073741823)
            {
                dul();
            }

            return (int *)dov(_Count << 2);
        }

        internal static XSScheduleData *dst(std.asx *self, uint _Count)
        {
            if (_Count > 134217727)
            {
                dul();
            }

            return (XSScheduleData *)dov(_Count * 32);
        }

        internal static char *dsu(std.eu *self, uint _Count)
        {
            if (_Count > 2147483647)
            {
                dul();
            }

            return (char *)dov(_Count << 1);
        }

        internal static sbyte *dsv(std.ev *self, uint _Count)
        {
            return (sbyte *)dov(_Count);
        }

        /// <summary>
        /// Clears the word at offset 4, then stores a fresh 20-byte block from dov there.
        /// </summary>
        internal static void dsw(std.awo *self)
        {
            *(int *)((int)self + 4) = 0;
            *(int *)((int)self + 4) = (int)dov(20);
        }

        /// <summary>
        /// Records the allocator at offset 0 and zeroes the word at offset 4; dsw fills that word
        /// afterwards.
        /// </summary>
        internal static std.awo *dsx(std.awo *self, std.ata *_Al_)
        {
            *(std.ata **)self = _Al_;
            *(int *)((int)self + 4) = 0;
            return self;
        }

        /// <summary>
        /// Constructs the string at _Ptr from value through eie, ignoring the allocator.
        /// </summary>
        internal static void dsy(std.ata *__unnamed000, ATL.dr *_Ptr, ATL.dr *value)
        {
            eie(_Ptr, value);
        }

        internal static void dsz(std.asp **_Obj, std.asp **value)
        {
            *(int *)_Obj = *(int *)value;
        }

        internal static std.asp **dta(std.asp **_Arg)
        {
            return _Arg;
        }

        internal static std.asp **dtb(std.asp **_Arg)
        {
            return _Arg;
        }

        internal static int *dtc(int *_Val)
        {
            return _Val;
        }

        internal static int *dtd(int *_Location, int *value)
        {
            *_Location = *value;
            return _Location;
        }

        /// <summary>
        /// Uses memmove, so the source and destination ranges may overlap; it returns _Dest plus
        /// the byte count, which is the end of the copied data.
        /// </summary>
        internal static int *dte(int *_First, int *_Last, int *_Dest)
        {
            uint byteCount = (uint)((int)_Last - (int)_First);
            memmove((void *)_Dest, (void *)_First, byteCount);
            return (int *)((int)byteCount + (int)_Dest);
        }

        internal static int *dtf(int **_Val)
        {
            return *_Val;
        }

        internal static XSScheduleData **dth(XSScheduleData **_Arg)
        {
            return _Arg;
        }

        /// <summary>
        /// Constructs the record at the current end with cyo, then advances the end by 32 bytes. A
        /// failure inside cyo leaves the end unmoved, so dsm only destroys records that were
        /// completed.
        /// </summary>
        internal static void dti(std.awx *self, XSScheduleData *item)
        {
            cyo(*(XSScheduleData **)((int)self + 4), item);
            *(int *)((int)self + 4) = *(int *)((int)self + 4) + 32;
        }

        /// <summary>
        /// Same as dti, but it builds the record with eop instead of cyo.
        /// </summary>
        internal static void dtj(std.awx *self, XSScheduleData *item)
        {
            eop(*(XSScheduleData **)((int)self + 4), item);
            *(int *)((int)self + 4) = *(int *)((int)self + 4) + 32;
        }

        internal static std.awf *dtk(std.awf *self, std._Exact_args_t __unnamed000, std.aoa *_This_arg)
        {
            *(std.aoa **)self = _This_arg;
            return self;
        }

        internal static std.asn **dtm(std.asn **_Arg)
        {
            return _Arg;
        }

        internal static std.asn **dtn(std.asn **_Location, std.asn **value)
        {
            *(int *)_Location = *(int *)value;
            return _Location;
        }

        /// <summary>
        /// Turns an int count into a byte size, with the same 1073741823 bound as dqu; dtp (32-byte
        /// records) and dtq (2-byte chars) follow the same pattern.
        /// </summary>
        internal static uint dto(uint _Count)
        {
            if (_Count > 1073741823)
            {
                dul();
            }

            return _Count << 2;
        }

        internal static uint dtp(uint _Count)
        {
            if (_Count > 134217727)
            {
                dul();
            }

            return _Count * 32;
        }

        internal static uint dtq(uint _Count)
        {
            if (_Count > 2147483647)
            {
                dul();
            }

            return _Count << 1;
        }

        /// <summary>
        /// For byte elements the byte size equals the count, so no check is needed.
        /// </summary>
        internal static uint dtr(uint _Count)
        {
            return _Count;
        }

        internal static std.ld *dtu(std.ld *self, std._Exact_args_t A_0)
        {
            return self;
        }

        /// <summary>
        /// Builds the string at _Location from value through eie and returns eie's result.
        /// </summary>
        internal static ATL.dr *dtv(ATL.dr *_Location, ATL.dr *value)
        {
            return eie(_Location, value);
        }

        internal static std.asp **dtw(std.asp **_Location, std.asp **value)
        {
            *(int *)_Location = *(int *)value;
            return _Location;
        }

        internal static int *dtx(int *_Val)
        {
            return _Val;
        }

        internal static void dty(std.asw *__unnamed000, int *_Ptr, int *value)
        {
            *_Ptr = *value;
        }

        internal static XSScheduleData *dtz(XSScheduleData *_Arg)
        {
            return _Arg;
        }

        /// <summary>
        /// Copy-constructs the record at _Ptr through cyo, ignoring the allocator.
        /// </summary>
        internal static void dua(std.asx *__unnamed000, XSScheduleData *_Ptr, XSScheduleData *value)
        {
            cyo(_Ptr, value);
        }

        internal static std.axb *dub(std.axb *self, std.aoa *_Arg)
        {
            *(std.aoa **)self = _Arg;
            return self;
        }

        internal static std.aoa *due(std.awf *_Tuple)
        {
            return *(std.aoa **)_Tuple;
        }

        internal static int *dug(int *_Location, int *value)
        {
            *_Location = *value;
            return _Location;
        }

        internal static XSScheduleData *duh(XSScheduleData *_Location, XSScheduleData *value)
        {
            return cyo(_Location, value);
        }

        internal static std.awf *dui(std.awf *_Arg)
        {
            return _Arg;
        }

        internal static void *duk(uint _Bytes)
        {
            return @new(_Bytes);
        }

        /// <summary>
        /// These tag-type members (dum, dun, duo, dup) have empty bodies; dun returns self
        /// unchanged.
        /// </summary>
        internal static void dum(std._Fake_proxy_ptr_impl *self)
        {
        }

        internal static std._Fake_proxy_ptr_impl *dun(std._Fake_proxy_ptr_impl *self, std._Fake_allocator *A_0, std._Container_base0 *A_1)
        {
            return self;
        }

        internal static void duo(std._Iterator_base0 *self, void *A_0)
        {
        }

        internal static void dup(std._Container_base0 *self, std._Container_base0 *A_0)
        {
        }

        /// <summary>
        /// Like every CWnd-derived wrapper here, it reads the control's window handle from offset
        /// 32 and sends message 1031 with the message record in lParam.
        /// </summary>
        internal static void duq(CToolTipCtrl *self, tagMSG *lpMsg)
        {
            SendMessageA(*(HWND__ **)((int)self + 32), 1031, 0, (int)lpMsg);
        }

        /// <summary>
        /// Message 4362 with wParam 3 and the item; dwa, dwp and dwo send the same message with
        /// wParam 0, 4 or a caller-chosen code.
        /// </summary>
        internal static _TREEITEM *dur(CTreeCtrl *self, _TREEITEM *hItem)
        {
            return (_TREEITEM *)SendMessageA(*(HWND__ **)((int)self + 32), 4362, 3, (int)hItem);
        }

        /// <summary>
        /// Forwards to ejs with mask 34, the two image indices, and zeros for the remaining fields.
        /// </summary>
        internal static int dus(CTreeCtrl *self, _TREEITEM *hItem, int nImage, int nSelectedImage)
        {
            return ejs(self, hItem, 34, 0, nImage, nSelectedImage, 0, 0, 0);
        }

        /// <summary>
        /// Ignores the flags and point and only calls ely; dva, dvc, dvd, dvh, dvi and dxk forward
        /// the same way.
        /// </summary>
        internal static void dut(CWnd *self, uint nFlags, CPoint point)
        {
            ely(self);
        }

        internal static int duu(CListCtrl *self, tagLVHITTESTINFO *pInfo)
        {
            return SendMessageA(*(HWND__ **)((int)self + 32), 4153, 0, (int)pInfo);
        }

        /// <summary>
        /// The image list handle is at offset 4 of the CImageList object; the icon is requested
        /// with flags 0.
        /// </summary>
        internal static HICON__ *duv(CImageList *self, int nImage)
        {
            return ImageList_GetIcon(*(_IMAGELIST **)((int)self + 4), nImage, 0);
        }

        /// <summary>
        /// The raw handle returned by the list control is wrapped into a CImageList through elq.
        /// </summary>
        internal static CImageList *duw(CListCtrl *self, int nImageList)
        {
            return elq((_IMAGELIST *)SendMessageA(*(HWND__ **)((int)self + 32), 4098, (uint)nImageList, 0));
        }

        internal static int dux(CHeaderCtrl *self)
        {
            return SendMessageA(*(HWND__ **)((int)self + 32), 4608, 0, 0);
        }

        /// <summary>
        /// Copies the four edges of srcRect into self; this works because a CRect is used here
        /// directly as a tagRECT.
        /// </summary>
        internal static CRect *cqe(CRect *self, tagRECT *srcRect)
        {
            CopyRect((tagRECT *)self, srcRect);
            return self;
        }

        /// <summary>
        /// Wraps the focused window handle as a CWnd through emd.
        /// </summary>
        internal static CWnd *duy()
        {
            return emd(GetFocus());
        }

        internal static int duz(CListCtrl *self, tagLVITEMA *pItem)
        {
            return SendMessageA(*(HWND__ **)((int)self + 32), 4101, 0, (int)pItem);
        }

        internal static void dva(CWnd *self, uint nType, int cx, int cy)
        {
            ely(self);
        }

        internal static void dvb(CWnd *self, uint nBar, int bShow)
        {
            ShowScrollBar(*(HWND__ **)((int)self + 32), (int)nBar, bShow);
        }

        internal static void dvc(CWnd *self, uint nChar, uint nRepCnt, uint nFlags)
        {
            ely(self);
        }

        internal static void dvd(CWnd *self, uint nFlags, CPoint point)
        {
            ely(self);
        }

        /// <summary>
        /// Sends message 1025 with bActivate in wParam to the tooltip.
        /// </summary>
        internal static void dve(CToolTipCtrl *self, int bActivate)
        {
            SendMessageA(*(HWND__ **)((int)self + 32), 1025, (uint)bActivate, 0);
        }

        internal static void dvh(CWnd *self, uint nFlags, CPoint point)
        {
            ely(self);
        }

        internal static void dvi(CWnd *self, uint nFlags, CPoint point)
        {
            ely(self);
        }

        /// <summary>
        /// Message 4363 with wParam 9 and the item handle in lParam.
        /// </summary>
        internal static int dvk(CTreeCtrl *self, _TREEITEM *hItem)
        {
            return SendMessageA(*(HWND__ **)((int)self + 32), 4363, 9, (int)hItem);
        }

        internal static void dvl(CWnd *self, tagPOINT *lpPoint)
        {
            ClientToScreen(*(HWND__ **)((int)self + 32), lpPoint);
        }

        internal static void dvm(CWnd *self, tagPOINT *lpPoint)
        {
            ScreenToClient(*(HWND__ **)((int)self + 32), lpPoint);
        }

        /// <summary>
        /// A null source DC is passed as a null handle; otherwise its HDC is read from offset 4.
        /// </summary>
        internal static int dvq(CDC *self, int x, int y, int nWidth, int nHeight, CDC *pSrcDC, int xSrc, int ySrc, uint dwRop)
        {
            return BitBlt(*(HDC__ **)((int)self + 4), x, y, nWidth, nHeight, (pSrcDC == null) ? null : *(HDC__ **)((int)pSrcDC + 4), xSrc, ySrc, dwRop);
        }

        /// <summary>
        /// Null-safe handle getter: a null object yields null instead of reading offset 4; dyi,
        /// dyj, dwx and dxn follow the same rule.
        /// </summary>
        internal static void *dvr(CGdiObject *self)
        {
            return (self == null) ? null : *(void **)((int)self + 4);
        }

        /// <summary>
        /// Creates a memory DC compatible with pDC, or with no DC when pDC is null, and attaches it
        /// to self through ekr.
        /// </summary>
        internal static int dvt(CDC *self, CDC *pDC)
        {
            return ekr(self, CreateCompatibleDC((pDC == null) ? null : *(HDC__ **)((int)pDC + 4)));
        }

        /// <summary>
        /// A null brush passes a null brush handle to FrameRect; dvv does the same for FillRect.
        /// </summary>
        internal static void dvu(CDC *self, tagRECT *lpRect, CBrush *pBrush)
        {
            FrameRect(*(HDC__ **)((int)self + 4), lpRect, (pBrush == null) ? null : *(HBRUSH__ **)((int)pBrush + 4));
        }

        internal static void dvv(CDC *self, tagRECT *lpRect, CBrush *pBrush)
        {
            FillRect(*(HDC__ **)((int)self + 4), lpRect, (pBrush == null) ? null : *(HBRUSH__ **)((int)pBrush + 4));
        }

        /// <summary>
        /// The new brush handle is attached to the CBrush through els, which supplies the return
        /// value.
        /// </summary>
        internal static int dvw(CBrush *self, uint crColor)
        {
            return els((CGdiObject *)self, (void *)CreateSolidBrush(crColor));
        }

        internal static _TREEITEM *dwa(CTreeCtrl *self)
        {
            return (_TREEITEM *)SendMessageA(*(HWND__ **)((int)self + 32), 4362, 0, 0);
        }

        internal static int dwb(CListCtrl *self, int iIndex)
        {
            return SendMessageA(*(HWND__ **)((int)self + 32), 4163, 0, iIndex);
        }

        internal static int dwc(CListCtrl *self)
        {
            return SendMessageA(*(HWND__ **)((int)self + 32), 4162, 0, 0);
        }

        internal static int dwd(CListCtrl *self, int nItem)
        {
            return SendMessageA(*(HWND__ **)((int)self + 32), 4104, (uint)nItem, 0);
        }

        /// <summary>
        /// Either bitmap may be null, which passes a null handle for that state.
        /// </summary>
        internal static int dwe(CMenu *self, uint nPosition, uint nFlags, CBitmap *pBmpUnchecked, CBitmap *pBmpChecked)
        {
            return SetMenuItemBitmaps(*(HMENU__ **)((int)self + 4), nPosition, nFlags, (pBmpUnchecked == null) ? null : *(HBITMAP__ **)((int)pBmpUnchecked + 4), (pBmpChecked == null) ? null : *(HBITMAP__ **)((int)pBmpChecked + 4));
        }

        internal static CMenu *dwf(CMenu *self, int nPos)
        {
            return ela(GetSubMenu(*(HMENU__ **)((int)self + 4), nPos));
        }

        /// <summary>
        /// The resource ID is cut to its low 16 bits, and that same value both selects the module
        /// through AfxFindResourceHandle and names the menu; the loaded menu is then attached
        /// through elb.
        /// </summary>
        internal static int dwg(CMenu *self, uint nIDResource)
        {
            ushort resourceId = unchecked((ushort)nIDResource);
            return elb(self, LoadMenuW(AfxFindResourceHandle(resourceId, 4), resourceId));
        }

        /// <summary>
        /// The position holds item index + 1, so a position of 0 differs from item 0. The current
        /// index is taken out, the next matching item is searched for from it, and the result + 1
        /// is stored back. For example, position 1 gives index 0, and a result of 4 stores 5; a
        /// result of -1 stores 0.
        /// </summary>
        internal static int dwk(CListCtrl *self, __POSITION **pos)
        {
            uint index = (uint)*(int *)pos - 1;
            HWND__ *hwnd = *(HWND__ **)((int)self + 32);
            *(int *)pos = SendMessageA(hwnd, 4108, index, 2) + 1;
            return unchecked((int)index);
        }

        /// <summary>
        /// Only the low 16 bits of nFlags reach lParam.
        /// </summary>
        internal static int dwl(CListCtrl *self, int nItem, int nFlags)
        {
            return SendMessageA(*(HWND__ **)((int)self + 32), 4108, (uint)nItem, (ushort)nFlags);
        }

        /// <summary>
        /// Starts the search from uint.MaxValue, that is index -1, and applies the same +1 encoding
        /// that dwk uses.
        /// </summary>
        internal static __POSITION *dwm(CListCtrl *self)
        {
            return (__POSITION *)(SendMessageA(*(HWND__ **)((int)self + 32), 4108, uint.MaxValue, 2) + 1);
        }

        /// <summary>
        /// True only when emv reports 0 for the two strings; the second string is first passed
        /// through eih.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool dwn(ATL.dr *str1, ATL.dr *str2)
        {
            return (emv(str1, eih((ATL.gc *)str2)) == 0) ? true : false;
        }

        internal static _TREEITEM *dwo(CTreeCtrl *self, _TREEITEM *hItem, uint nCode)
        {
            return (_TREEITEM *)SendMessageA(*(HWND__ **)((int)self + 32), 4362, nCode, (int)hItem);
        }

        internal static _TREEITEM *dwp(CTreeCtrl *self, _TREEITEM *hItem)
        {
            return (_TREEITEM *)SendMessageA(*(HWND__ **)((int)self + 32), 4362, 4, (int)hItem);
        }

        internal static int dwq(CTreeCtrl *self, _TREEITEM *hItem, uint nCode)
        {
            return SendMessageA(*(HWND__ **)((int)self + 32), 4354, nCode, (int)hItem);
        }

        internal static void delete(void *pointer, void *where, j.__clr_placement_new_t placement)
        {
        }

        /// <summary>
        /// Forwards to the longer dwr overload with mask 35 and zero state, state mask and lParam.
        /// </summary>
        internal static _TREEITEM *dwr(CTreeCtrl *self, sbyte *lpszItem, int nImage, int nSelectedImage, _TREEITEM *hParent, _TREEITEM *hInsertAfter)
        {
            return dwr(self, 35, lpszItem, nImage, nSelectedImage, 0, 0, 0, hParent, hInsertAfter);
        }

        /// <summary>
        /// Forwards to the longer dws overload with mask 3 and zeros for state, state mask and
        /// lParam.
        /// </summary>
        internal static int dws(CListCtrl *self, int nItem, sbyte *lpszItem, int nImage)
        {
            return dws(self, 3, nItem, lpszItem, 0, 0, nImage, unchecked(0));
        }

        internal static int dwt(CWnd *self, int nSBFlags, uint nArrowFlags)
        {
            return EnableScrollBar(*(HWND__ **)((int)self + 32), (uint)nSBFlags, nArrowFlags);
        }

        /// <summary>
        /// A null image list passes handle 0; the previous list returned by the control is wrapped
        /// through elq.
        /// </summary>
        internal static CImageList *dwu(CListCtrl *self, CImageList *pImageList, int nImageList)
        {
            return elq((_IMAGELIST *)SendMessageA(*(HWND__ **)((int)self + 32), 4099, (uint)nImageList, (pImageList == null) ? 0 : *(int *)((int)pImageList + 4)));
        }

        /// <summary>
        /// Passes bar code 2 to elp together with the scroll info; dww, dxh and dxj use the same
        /// bar code 2 for the range and position calls.
        /// </summary>
        internal static int dwv(CScrollBar *self, tagSCROLLINFO *lpScrollInfo, int bRedraw)
        {
            return elp((CWnd *)self, 2, lpScrollInfo, bRedraw);
        }

        internal static void dww(CScrollBar *self, int nMinPos, int nMaxPos, int bRedraw)
        {
            SetScrollRange(*(HWND__ **)((int)self + 32), 2, nMinPos, nMaxPos, bRedraw);
        }

        internal static _IMAGELIST *dwx(CImageList *self)
        {
            return (self == null) ? null : *(_IMAGELIST **)((int)self + 4);
        }

        internal static CImageList *dwy(CTreeCtrl *self, CImageList *pImageList, int nImageList)
        {
            return elq((_IMAGELIST *)SendMessageA(*(HWND__ **)((int)self + 32), 4361, (uint)nImageList, (pImageList == null) ? 0 : *(int *)((int)pImageList + 4)));
        }

        internal static int dwz(CImageList *self, CBitmap *pbmImage, uint crMask)
        {
            return ImageList_AddMasked(*(_IMAGELIST **)((int)self + 4), (pbmImage == null) ? null : *(HBITMAP__ **)((int)pbmImage + 4), crMask);
        }

        /// <summary>
        /// Like dwg, the 16-bit resource ID both finds the module and names the bitmap; the handle
        /// is attached through els.
        /// </summary>
        internal static int dxa(CBitmap *self, uint nIDResource)
        {
            ushort resourceId = unchecked((ushort)nIDResource);
            return els((CGdiObject *)self, (void *)LoadBitmapW(AfxFindResourceHandle(resourceId, 2), resourceId));
        }

        /// <summary>
        /// A null font sends handle 0; bRedraw is passed in lParam.
        /// </summary>
        internal static void dxe(CWnd *self, CFont *pFont, int bRedraw)
        {
            SendMessageA(*(HWND__ **)((int)self + 32), 48, (pFont == null) ? 0u : *(uint *)((int)pFont + 4), bRedraw);
        }

        internal static int dxf(CFont *self, int nHeight, int nWidth, int nEscapement, int nOrientation, int nWeight, byte bItalic, byte bUnderline, byte cStrikeOut, byte nCharSet, byte nOutPrecision, byte nClipPrecision, byte nQuality, byte nPitchAndFamily, sbyte *lpszFacename)
        {
            return els((CGdiObject *)self, (void *)CreateFontA(nHeight, nWidth, nEscapement, nOrientation, nWeight, bItalic, bUnderline, cStrikeOut, nCharSet, nOutPrecision, nClipPrecision, nQuality, nPitchAndFamily, lpszFacename));
        }

        /// <summary>
        /// As in dwl, only the low 16 bits of bPartialOK are sent.
        /// </summary>
        internal static int dxg(CListCtrl *self, int nItem, int bPartialOK)
        {
            return SendMessageA(*(HWND__ **)((int)self + 32), 4115, (uint)nItem, (ushort)bPartialOK);
        }

        internal static int dxh(CScrollBar *self, int nPos, int bRedraw)
        {
            return SetScrollPos(*(HWND__ **)((int)self + 32), 2, nPos, bRedraw);
        }

        internal static int dxi(CListCtrl *self)
        {
            return SendMessageA(*(HWND__ **)((int)self + 32), 4100, 0, 0);
        }

        internal static int dxj(CScrollBar *self)
        {
            return GetScrollPos(*(HWND__ **)((int)self + 32), 2);
        }

        internal static void dxk(CWnd *self)
        {
            ely(self);
        }

        internal static void dxl(CRect *self, int x1, int y1, int x2, int y2)
        {
            SetRect((tagRECT *)self, x1, y1, x2, y2);
        }

        /// <summary>
        /// Writes left, top, right and bottom at offsets 0, 4, 8 and 12 and returns the rectangle
        /// for chaining.
        /// </summary>
        internal static CRect *cqe(CRect *rect, int l, int t, int r, int b)
        {
            *(int *)rect = l;
            *(int *)((int)rect + 4) = t;
            *(int *)((int)rect + 8) = r;
            *(int *)((int)rect + 12) = b;
            return rect;
        }

        /// <summary>
        /// The creation data is ignored, and ely's result is returned.
        /// </summary>
        internal static int dxm(CWnd *self, tagCREATESTRUCTA *lpCreateStruct)
        {
            return ely(self);
        }

        internal static HWND__ *dxn(CWnd *self)
        {
            return (self == null) ? null : *(HWND__ **)((int)self + 32);
        }

        /// <summary>
        /// bBigIcon goes in wParam and the icon in lParam; the previous icon handle is returned.
        /// </summary>
        internal static HICON__ *dxo(CWnd *self, HICON__ *hIcon, int bBigIcon)
        {
            return (HICON__ *)SendMessageA(*(HWND__ **)((int)self + 32), 128, (uint)bBigIcon, (int)hIcon);
        }

        /// <summary>
        /// Reads the application pointer from offset 4 of the module state.
        /// </summary>
        internal static CWinApp *AfxGetApp()
        {
            return *(CWinApp **)((int)AfxGetModuleState() + 4);
        }

        /// <summary>
        /// Uses the same 16-bit truncation as dwg and dxa, with resource type 14.
        /// </summary>
        internal static HICON__ *dxp(CWinApp *self, uint nIDResource)
        {
            ushort resourceId = unchecked((ushort)nIDResource);
            return LoadIconW(AfxFindResourceHandle(resourceId, 14), resourceId);
        }

        internal static int CreateDirectory(sbyte *lpPathName, _SECURITY_ATTRIBUTES *lpSecurityAttributes)
        {
            return CreateDirectoryA(lpPathName, lpSecurityAttributes);
        }

        internal static CWnd *dxq(CWnd *self)
        {
            return emd(SetActiveWindow(*(HWND__ **)((int)self + 32)));
        }

        /// <summary>
        /// dxr and dxs are identical and send any message to the window at offset 32.
        /// </summary>
        internal static int dxr(CWnd *self, uint message, uint wParam, int lParam)
        {
            return SendMessageA(*(HWND__ **)((int)self + 32), message, wParam, lParam);
        }

        internal static int dxs(CWnd *self, uint message, uint wParam, int lParam)
        {
            return SendMessageA(*(HWND__ **)((int)self + 32), message, wParam, lParam);
        }

        internal static int dxt(CListCtrl *self)
        {
            return SendMessageA(*(HWND__ **)((int)self + 32), 4105, 0, 0);
        }

        internal static int dxu(CTreeCtrl *self)
        {
            // Sends message 4353 with lParam -65536 (0xFFFF0000).
            return SendMessageA(*(HWND__ **)((int)self + 32), 4353, 0, -65536);
        }

        internal static void *dxv(uint nSize)
        {
            return @new(nSize);
        }

        internal static void dyg(CWnd *self, int bErase)
        {
            InvalidateRect(*(HWND__ **)((int)self + 32), null, bErase);
        }

        /// <summary>
        /// Calls emr with 0 and -1 on the string array.
        /// </summary>
        internal static void dyh(CStringArray *self)
        {
            emr(self, 0, -1);
        }

        internal static void *dyi(CGdiObject *self)
        {
            return (self == null) ? null : *(void **)((int)self + 4);
        }

        internal static HDC__ *dyj(CDC *self)
        {
            return (self == null) ? null : *(HDC__ **)((int)self + 4);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool dwn(ATL.dr *str1, sbyte *psz2)
        {
            return (emv(str1, psz2) == 0) ? true : false;
        }

        /// <summary>
        /// Placement form: returns _Where without allocating, and the matching delete above does
        /// nothing.
        /// </summary>
        internal static void *@new(uint __unnamed000, void *_Where, j.__clr_placement_new_t __unnamed002)
        {
            return _Where;
        }

        /// <summary>
        /// Stores the icon font size at offset 360 of the list control.
        /// </summary>
        internal static void dym(CAdjudtListCtrl2 *self, int nIconFontSize)
        {
            *(int *)((int)self + 360) = nIconFontSize;
        }

        internal static AFX_MSGMAP *dyn(CXSScheduleUIDlg2 *self)
        {
            return dyo();
        }

        internal static void dyz(CXSScheduleUIDlg2 *self, CDataExchange *pDX)
        {
        }

        /// <summary>
        /// Reacts only when the message field at offset 4 is 256 and the wParam at offset 8 is 13;
        /// every other message goes to elz.
        /// </summary>
        internal static int dzb(CXSScheduleUIDlg2 *self, tagMSG *pMsg)
        {
            if (*(int *)((int)pMsg + 4) == 256 && *(int *)((int)pMsg + 8) == 13)
            {
                // Child controls are embedded in the dialog object at fixed offsets (1040, 888 and
                // 176), and each window handle is read at offset 32 of its control.
                CWnd *enterControl = (CWnd *)((int)self + 1040);
                HWND__ *enterHwnd = (enterControl == null) ? null : *(HWND__ **)((int)enterControl + 32);
                HWND__ *target = *(HWND__ **)pMsg;
                if (target == enterHwnd)
                {
                    // The first control triggers eaq and returns 1, so elz never sees that key.
                    eaq(self);
                    return 1;
                }
                CWnd *secondControl = (CWnd *)((int)self + 888);
                HWND__ *secondHwnd = (secondControl == null) ? null : *(HWND__ **)((int)secondControl + 32);
                // The second and third controls only return 1, so the key is consumed without any
                // action.
                if (target == secondHwnd)
                    return 1;
                CWnd *thirdControl = (CWnd *)((int)self + 176);
                HWND__ *thirdHwnd = (thirdControl == null) ? null : *(HWND__ **)((int)thirdControl + 32);
                if (target == thirdHwnd)
                    return 1;
            }
            return elz((CDialog *)self, pMsg);
        }
    }
}
