/*
 * Implements message handlers for a schedule dialog and its tree and list controls, plus container
 * helpers they use, all through raw offsets into the objects. Each CWnd keeps its window handle at
 * offset 32, so dialog+1368 is the handle of the list at 1336 and dialog+1232 that of the tree at
 * 1200. czy runs the setup routines in a fixed order, while daf and dai first empty the schedule
 * vector at 4064 or the map at 4056 and the matching control, then call further routines. The
 * tree, list and drop target keep a dialog pointer set by dci, dcw and ddj. The rest reads 32-bit
 * std::vector layouts (first, last, end words) and std::map layouts (head node pointer, then
 * size).
 */
using System.Runtime.InteropServices;
using CAssoc = rw.CAssoc;
using CPair = rw.CPair;

namespace MFCMIFC80;

internal partial class Module1
{
    /// <summary>
    /// Serializes nCount pointer-sized slots through the archive: bit 1 of the mode word at offset
    /// 24 clear means storing (eir writes), set means loading (eiq reads). A null array is rejected
    /// only when nCount is nonzero.
    /// </summary>
    internal static unsafe void cvu(CArchive* ar, CXTPImageManagerIcon** pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            uint remaining = (uint)nCount;
            CXTPImageManagerIcon** current = pElements;
            if (nCount != 0)
            {
                do
                {
                    uint chunk;
                    // Caps each pass at 0x1fffffff elements so chunk * 4 stays within a uint; for
                    // example 0x20000000 elements go as 0x1fffffff and then 1.
                    if (remaining >= 0x1fffffffu)
                    {
                        chunk = 0x1fffffffu;
                    }
                    else
                    {
                        chunk = remaining;
                    }
                    eir(ar, (void*)current, chunk * 4);
                    remaining -= chunk;
                    current = (CXTPImageManagerIcon**)((byte*)current + chunk * 4);
                }
                while (remaining > 0);
            }
        }
        else
        {
            uint remaining = (uint)nCount;
            CXTPImageManagerIcon** current = pElements;
            if (nCount != 0)
            {
                do
                {
                    uint chunk;
                    if (remaining >= 0x1fffffffu)
                    {
                        chunk = 0x1fffffffu;
                    }
                    else
                    {
                        chunk = remaining;
                    }
                    uint bytes = chunk * 4;
                    // On load, a short read of any chunk raises an end-of-file archive exception
                    // instead of leaving the array partly filled.
                    if (eiq(ar, (void*)current, bytes) != bytes)
                    {
                        AfxThrowArchiveException(CArchiveException.endOfFile, 0);
                        return;
                    }
                    remaining -= chunk;
                    current = (CXTPImageManagerIcon**)((byte*)current + chunk * 4);
                }
                while (remaining > 0);
            }
        }
    }

    /// <summary>
    /// Stores the key in the first int of the association and returns the same pointer, so calls
    /// can be chained.
    /// </summary>
    internal static unsafe CAssoc* cwa(CAssoc* assoc, uint key)
    {
        *(int*)assoc = (int)key;
        return assoc;
    }

    internal static unsafe CPair* cwb(CPair* pair, uint keyval)
    {
        *(int*)pair = (int)keyval;
        return pair;
    }

    /// <summary>
    /// Binds dialog controls to members: IDs 2 and 1 (the standard cancel and OK IDs) to the
    /// members at 168 and 296, and 18110 to the member at 424. Each member is a CWnd occupying 128
    /// bytes.
    /// </summary>
    internal static unsafe void cwg(CXSScheduleMessageDlg* dialog, CDataExchange* pDX)
    {
        DDX_Control(pDX, 2, (CWnd*)((byte*)dialog + 168));
        DDX_Control(pDX, 1, (CWnd*)((byte*)dialog + 296));
        DDX_Control(pDX, 18110, (CWnd*)((byte*)dialog + 424));
    }

    /// <summary>
    /// Converts a left, top, right, bottom rectangle into position plus size for the other cwk
    /// overload; left 10, top 20, right 110, bottom 70 becomes x 10, y 20, width 100, height 50.
    /// </summary>
    internal static unsafe void cwk(CWnd* wnd, tagRECT* lpRect, int bRepaint)
    {
        int top = *(int*)((byte*)lpRect + 4);
        int left = *(int*)lpRect;
        cwk(wnd, left, top, *(int*)((byte*)lpRect + 8) - left, *(int*)((byte*)lpRect + 12) - top, bRepaint);
    }

    internal static unsafe void cwl(CWnd* wnd, tagRECT* lpRect)
    {
        GetClientRect((HWND__*)*(int*)((byte*)wnd + 32), lpRect);
    }

    /// <summary>
    /// Releases the device context whose handle sits at offset 4 of the CDC, against this window's
    /// handle.
    /// </summary>
    internal static unsafe int cwm(CWnd* wnd, CDC* pDC) =>
        ReleaseDC((HWND__*)*(int*)((byte*)wnd + 32), (HDC__*)*(int*)((byte*)pDC + 4));

    /// <summary>
    /// Height of the rectangle: bottom (offset 12) minus top (offset 4).
    /// </summary>
    internal static unsafe int cwn(CRect* rect) =>
        *(int*)((byte*)rect + 12) - *(int*)((byte*)rect + 4);

    /// <summary>
    /// Width of the rectangle: right (offset 8) minus left (offset 0).
    /// </summary>
    internal static unsafe int cwo(CRect* rect) =>
        *(int*)((byte*)rect + 8) - *(int*)rect;

    /// <summary>
    /// CRect shares the RECT layout, so the pointer is reinterpreted without copying.
    /// </summary>
    internal static unsafe tagRECT* cwp(CRect* rect) =>
        (tagRECT*)rect;

    internal static unsafe void cwq(CWnd* wnd, tagRECT* lpRect)
    {
        GetWindowRect((HWND__*)*(int*)((byte*)wnd + 32), lpRect);
    }

    /// <summary>
    /// Gets the window's device context and wraps the raw handle through ejd.
    /// </summary>
    internal static unsafe CDC* cwt(CWnd* wnd) =>
        ejd(GetDC((HWND__*)*(int*)((byte*)wnd + 32)));

    /// <summary>
    /// Returns a pointer to the smaller value; on a tie _Left is returned.
    /// </summary>
    internal static unsafe uint* cxv(uint* _Left, uint* _Right)
    {
        uint* result = _Left;
        if (*_Right < *_Left)
        {
            result = _Right;
        }
        return result;
    }

    /// <summary>
    /// Copies two ints from source to target and returns target.
    /// </summary>
    internal static unsafe std.et* cyd(std.et* target, std.et* source)
    {
        *(int*)target = *(int*)source;
        *(int*)((byte*)target + 4) = *(int*)((byte*)source + 4);
        return target;
    }

    /// <summary>
    /// Returns a pointer to the larger value; on a tie _Left is returned.
    /// </summary>
    internal static unsafe uint* cye(uint* _Left, uint* _Right)
    {
        uint* result = _Right;
        if (*_Left >= *_Right)
        {
            result = _Left;
        }
        return result;
    }

    internal static unsafe XQSensorTriggerItem* cyf(XQSensorTriggerItem* item) =>
        item;

    internal static unsafe void cyg(XQSensorTriggerItem* pItem)
    {
    }

    internal static unsafe AFX_MSGMAP* cyz(CXSScheduleUIDlg* dialog) =>
        cza();

    internal static unsafe void cze(std.anx* map)
    {
        dfr((std.aoi*)map);
    }

    internal static unsafe void czf(std.any* map)
    {
        dfm((std.aoh*)map);
    }

    internal static unsafe void czn(MapSensor* sensor)
    {
        eii((ATL.dr*)sensor);
    }

    internal static unsafe void czp(CXSScheduleUIDlg* dialog, CDataExchange* pDX)
    {
    }

    /// <summary>
    /// Handles Enter (WM_KEYDOWN with key code 13) before normal dialog processing. Enter on the
    /// button at 1696 runs dbj; Enter on the tree or list is swallowed. Returning 1 marks the
    /// message handled, so elz never sees it; every other message goes to elz.
    /// </summary>
    internal static unsafe int czr(CXSScheduleUIDlg* dialog, tagMSG* pMsg)
    {
        if (*(int*)((byte*)pMsg + 4) == 0x100 && *(int*)((byte*)pMsg + 8) == 13)
        {
            uint target = (uint)*(int*)pMsg;
            CWnd* spectrumButton = (CWnd*)((byte*)dialog + 1696);
            // The member sits inside the dialog, so the null test only guards a null dialog; a
            // zero handle means the control has no window and cannot match a real target.
            int spectrumHandle = (spectrumButton == null) ? 0 : *(int*)((byte*)spectrumButton + 32);
            if (target == (uint)spectrumHandle)
            {
                dbj(dialog);
                return 1;
            }
            CWnd* tree = (CWnd*)((byte*)dialog + 1200);
            int treeHandle = (tree == null) ? 0 : *(int*)((byte*)tree + 32);
            CWnd* list = (CWnd*)((byte*)dialog + 1336);
            int listHandle = (list == null) ? 0 : *(int*)((byte*)list + 32);
            if ((int)target == treeHandle || (int)target == listHandle)
            {
                return 1;
            }
        }
        return elz((CDialog*)dialog, pMsg);
    }

    /// <summary>
    /// Vertical scroll handler for the scroll bar tied to the list. Line up (0) stops at 0, line
    /// down (1) stops at the list item count minus the int at 3920, page up and down (2, 3) move
    /// one step without bounds, and thumb position (4) takes nPos. Other codes go straight to elu
    /// without touching the list.
    /// </summary>
    internal static unsafe void czv(CXSScheduleUIDlg* dialog, uint nSBCode, uint nPos, CScrollBar* pScrollBar)
    {
        // Both reads return the same value; previous keeps the pre-move position so the direction
        // can be judged afterwards.
        int position = GetScrollPos((HWND__*)*(int*)((byte*)pScrollBar + 32), 2);
        int previous = GetScrollPos((HWND__*)*(int*)((byte*)pScrollBar + 32), 2);
        switch (nSBCode)
        {
            case 0:
                if (position > 0)
                {
                    position--;
                }
                break;

            case 1:
            {
                // LVM_GETITEMCOUNT on the list window.
                int count = SendMessageA((HWND__*)*(int*)((byte*)dialog + 1368), 0x1004, 0, 0);
                if (position < count - *(int*)((byte*)dialog + 3920))
                {
                    position++;
                }
                break;
            }
            case 2:
                position--;
                break;

            case 3:
                position++;
                break;

            case 4:
                position = (int)nPos;
                break;

            default:
                elu((CWnd*)dialog, nSBCode, nPos, pScrollBar);
                return;
        }
        // Moves the scroll bar thumb with redraw, then passes the new position to the list through
        // elt.
        SetScrollPos((HWND__*)*(int*)((byte*)pScrollBar + 32), 2, position, 1);
        elt((CWnd*)((byte*)dialog + 1336), 1, position, 1);
        // LVM_ENSUREVISIBLE: moving up reveals the new top row; otherwise it reveals the last row
        // of the window whose height is the int at 3920, for example position 5 with 10 rows
        // reveals row 14.
        if (position < previous)
        {
            SendMessageA((HWND__*)*(int*)((byte*)dialog + 1368), 0x1013, (uint)position, 1);
        }
        else
        {
            SendMessageA((HWND__*)*(int*)((byte*)dialog + 1368), 0x1013, (uint)(position + *(int*)((byte*)dialog + 3920) - 1), 1);
        }
        elu((CWnd*)dialog, nSBCode, nPos, pScrollBar);
    }

    /// <summary>
    /// List item-changed handler: reads the NMLISTVIEW fields uChanged (28), uOldState (24) and
    /// uNewState (20).
    /// </summary>
    internal static unsafe void czw(CXSScheduleUIDlg* dialog, tagNMHDR* pNMHDR, int* pResult)
    {
        // Acts only when the state mask bit (8) is among the changed fields.
        if ((*(int*)((byte*)pNMHDR + 28) & 8) != 0)
        {
            uint oldSelected = (uint)(*(int*)((byte*)pNMHDR + 24) & 2);
            bool newSelected = (*(int*)((byte*)pNMHDR + 20) & 2) != 0;
            // True exactly when the selected bit (2) differs between old and new state, so both
            // selecting and deselecting call daq while focus-only changes do not.
            if ((oldSelected != 0 && !newSelected) || (oldSelected == 0 && newSelected))
            {
                daq(dialog);
            }
        }
    }

    /// <summary>
    /// Dialog setup: calls dad, czz, dae, dac, daa and dab in that order and always reports
    /// success.
    /// </summary>
    internal static unsafe int czy(CXSScheduleUIDlg* dialog)
    {
        dad(dialog);
        czz(dialog);
        dae(dialog);
        dac(dialog);
        daa(dialog);
        dab(dialog);
        return 1;
    }

    /// <summary>
    /// Gives the tree the image list at 1192 as its normal list (type 0), applies the font at 2528
    /// with WM_SETFONT and repaint on, then refills via dai.
    /// </summary>
    internal static unsafe int daa(CXSScheduleUIDlg* dialog)
    {
        void* fontHandle = null;
        CTreeCtrl* tree = (CTreeCtrl*)((byte*)dialog + 1200);
        dwy(tree, (CImageList*)((byte*)dialog + 1192), 0);
        CFont* font = (CFont*)((byte*)dialog + 2528);
        if (font != null)
        {
            // A CFont keeps its GDI handle at offset 4; if the member pointer were null the tree
            // would get a null font, meaning the system default.
            fontHandle = (void*)*(int*)((byte*)font + 4);
        }
        SendMessageA((HWND__*)*(int*)((byte*)tree + 32), 0x30, (uint)fontHandle, 1);
        // dai as shown always returns 1, so this returns 1 as well.
        return (dai(dialog) != 0) ? 1 : 0;
    }

    /// <summary>
    /// Full reset: empties the schedule vector, shows the three controls handled by das, deletes
    /// all list items (LVM_DELETEALLITEMS), then calls dai, dag, dat and dak in turn.
    /// </summary>
    internal static unsafe int daf(CXSScheduleUIDlg* dialog)
    {
        dez((std.aog*)((byte*)dialog + 4064));
        das(dialog, true);
        SendMessageA((HWND__*)*(int*)((byte*)dialog + 1368), 0x1009, 0, 0);
        dai(dialog);
        dag(dialog);
        dat(dialog);
        dak(dialog);
        return 1;
    }

    /// <summary>
    /// Empties the map at 4056 and deletes every tree item (TVM_DELETEITEM with the root item
    /// value), then calls ddl, dal and dak.
    /// </summary>
    internal static unsafe int dai(CXSScheduleUIDlg* dialog)
    {
        dfh((std.aoh*)((byte*)dialog + 4056));
        SendMessageA((HWND__*)*(int*)((byte*)dialog + 1232), 0x1101, 0, -65536);
        ddl(dialog);
        dal(dialog);
        dak(dialog);
        return 1;
    }

    /// <summary>
    /// Deletes every item of the list control.
    /// </summary>
    internal static unsafe int daj(CXSScheduleUIDlg* dialog)
    {
        SendMessageA((HWND__*)*(int*)((byte*)dialog + 1368), 0x1009, 0, 0);
        return 1;
    }

    /// <summary>
    /// Applies bShow through ele to the five controls at 2536 to 3624, but only when all five have
    /// windows; if any lacks one, none changes.
    /// </summary>
    internal static unsafe void dar(CXSScheduleUIDlg* dialog, [MarshalAs(UnmanagedType.U1)] bool bShow)
    {
        CWnd* first = (CWnd*)((byte*)dialog + 2536);
        CWnd* second = (CWnd*)((byte*)dialog + 2808);
        CWnd* third = (CWnd*)((byte*)dialog + 3080);
        CWnd* fourth = (CWnd*)((byte*)dialog + 3352);
        CWnd* fifth = (CWnd*)((byte*)dialog + 3624);
        if (first != null && *(int*)((byte*)first + 32) != 0
            && second != null && *(int*)((byte*)second + 32) != 0
            && third != null && *(int*)((byte*)third + 32) != 0
            && fourth != null && *(int*)((byte*)fourth + 32) != 0
            && fifth != null && *(int*)((byte*)fifth + 32) != 0)
        {
            ele(first, bShow ? 1 : 0);
            ele(second, bShow ? 1 : 0);
            ele(third, bShow ? 1 : 0);
            ele(fourth, bShow ? 1 : 0);
            ele(fifth, bShow ? 1 : 0);
        }
    }

    /// <summary>
    /// Same all-or-nothing rule as dar for the three controls at 1696, 1824 and 2096.
    /// </summary>
    internal static unsafe void das(CXSScheduleUIDlg* dialog, [MarshalAs(UnmanagedType.U1)] bool bShow)
    {
        CWnd* first = (CWnd*)((byte*)dialog + 1696);
        CWnd* second = (CWnd*)((byte*)dialog + 1824);
        CWnd* third = (CWnd*)((byte*)dialog + 2096);
        if (first != null && *(int*)((byte*)first + 32) != 0
            && second != null && *(int*)((byte*)second + 32) != 0
            && third != null && *(int*)((byte*)third + 32) != 0)
        {
            ele(first, bShow ? 1 : 0);
            ele(second, bShow ? 1 : 0);
            ele(third, bShow ? 1 : 0);
        }
    }

    /// <summary>
    /// Moves the list to nPos. With bAssign it scrolls nPos into view and passes state 0 with mask
    /// 3 to ekx for every row; with bSelect it passes state 2 with mask 2 for nPos and sets it as
    /// the selection mark (LVM_SETSELECTIONMARK). eld is then called on the list.
    /// </summary>
    internal static unsafe void dbf(CXSScheduleUIDlg* dialog, int nPos, [MarshalAs(UnmanagedType.U1)] bool bSelect, [MarshalAs(UnmanagedType.U1)] bool bAssign)
    {
        CWnd* list = (CWnd*)((byte*)dialog + 1336);
        if (list != null && *(int*)((byte*)list + 32) != 0)
        {
            if (bAssign)
            {
                SendMessageA((HWND__*)*(int*)((byte*)dialog + 1368), 0x1013, (uint)nPos, 1);
                // The item count is re-read with LVM_GETITEMCOUNT on each pass of the loop.
                for (int i = 0; i < SendMessageA((HWND__*)*(int*)((byte*)dialog + 1368), 0x1004, 0, 0); i++)
                {
                    ekx((CListCtrl*)((byte*)dialog + 1336), i, 0, 3);
                }
            }
            if (bSelect)
            {
                ekx((CListCtrl*)((byte*)dialog + 1336), nPos, 2, 2);
                SendMessageA((HWND__*)*(int*)((byte*)dialog + 1368), 0x1043, 0, nPos);
            }
            eld(list, 1);
        }
    }

    /// <summary>
    /// Calls dat and then dak.
    /// </summary>
    internal static unsafe void dbl(CXSScheduleUIDlg* dialog)
    {
        dat(dialog);
        dak(dialog);
    }

    internal static unsafe AFX_MSGMAP* dbm(CFrameBackground* frame) =>
        dbn();

    internal static unsafe CObject* dbt()
    {
        CDropTreeCtrl* memory = (CDropTreeCtrl*)@new(136u);
        bool constructed = false;
        CDropTreeCtrl* result;
        try
        {
            result = (memory != null) ? dbz(memory) : null;
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                ___CxxCallUnwindDelDtor(&cjp, (void*)memory);
            }
        }
        return (CObject*)result;
    }

    internal static unsafe CRuntimeClass* dbu() =>
        ekp();

    internal static unsafe AFX_MSGMAP* dbx(CDropTreeCtrl* tree) =>
        dby();

    internal static unsafe void dcd(CDropTreeCtrl* tree, uint nFlags, CPoint point)
    {
    }

    internal static unsafe void dch(CDropTreeCtrl* tree)
    {
    }

    /// <summary>
    /// Stores the owning dialog at offset 128 of the tree.
    /// </summary>
    internal static unsafe void dci(CDropTreeCtrl* tree, CXSScheduleUIDlg* pXSScheduleDlg)
    {
        *(int*)((byte*)tree + 128) = (int)pXSScheduleDlg;
    }

    /// <summary>
    /// Places a copy of the sensor string on the data source as text (clipboard format 1). The text
    /// is copied into an eio buffer, then into a movable shared global block (flags 0x2002) sized
    /// by its length plus the terminator. Returns 1 once the block is handed to ekh, 0 if
    /// GlobalAlloc fails; the eio buffer is released by ehp in both cases.
    /// </summary>
    internal static unsafe int dcj(CDropTreeCtrl* tree, COleDataSource* pDataSource, ATL.dr* strSensor)
    {
        int result = 0;
        sbyte* copy = (sbyte*)eio((uint)(ejc((ATL.gc*)strSensor) + 1));
        sbyte* source = emx((ATL.gc*)strSensor);
        sbyte* destination = copy;
        sbyte current;
        // Copies byte by byte up to and including the terminating zero, which the buffer's
        // length-plus-one size leaves room for.
        do
        {
            current = *source;
            *destination = current;
            source++;
            destination++;
        }
        while (current != 0);
        void* global = GlobalAlloc(0x2002, (uint)(lstrlenA(copy) + 1));
        if (global != null)
        {
            lstrcpyA((sbyte*)GlobalLock(global), copy);
            GlobalUnlock(global);
            ekh(pDataSource, 1, global, null);
            result = 1;
        }
        ehp((void*)copy);
        return result;
    }

    /// <summary>
    /// Same create pattern as dbt for the list control: 360 bytes built by dcq, memory freed
    /// through the unwind helper if construction throws.
    /// </summary>
    internal static unsafe CObject* dck()
    {
        CAdjudtListCtrl* memory = (CAdjudtListCtrl*)@new(360u);
        bool constructed = false;
        CAdjudtListCtrl* result;
        try
        {
            result = (memory != null) ? dcq(memory) : null;
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                ___CxxCallUnwindDelDtor(&cjp, (void*)memory);
            }
        }
        return (CObject*)result;
    }

    internal static unsafe CRuntimeClass* dcl() =>
        ekg();

    internal static unsafe AFX_MSGMAP* dco(CAdjudtListCtrl* list) =>
        dcp();

    internal static unsafe void dct(CListDropTarget* target)
    {
        ekd((COleDropTarget*)target);
    }

    /// <summary>
    /// Stores the owning dialog at offsets 132 and 192 of the list; dde only acts once offset 132
    /// is nonzero.
    /// </summary>
    internal static unsafe void dcw(CAdjudtListCtrl* list, CXSScheduleUIDlg* pXSScheduleDlg)
    {
        *(int*)((byte*)list + 132) = (int)pXSScheduleDlg;
        *(int*)((byte*)list + 192) = (int)pXSScheduleDlg;
    }

    /// <summary>
    /// On resize, hides the horizontal (0) and vertical (1) scroll bars, then calls ely.
    /// </summary>
    internal static unsafe void ddb(CAdjudtListCtrl* list, uint nType, int cx, int cy)
    {
        ShowScrollBar((HWND__*)*(int*)((byte*)list + 32), 0, 0);
        ShowScrollBar((HWND__*)*(int*)((byte*)list + 32), 1, 0);
        ely((CWnd*)list);
    }

    /// <summary>
    /// Owner-draw measure: writes the stored height at offset 128 into the itemHeight field (offset
    /// 16) only when it is positive; zero or negative keeps the height already in the struct.
    /// </summary>
    internal static unsafe void ddd(CAdjudtListCtrl* list, tagMEASUREITEMSTRUCT* lpMeasureItemStruct)
    {
        int height = *(int*)((byte*)list + 128);
        if (height > 0)
        {
            *(int*)((byte*)lpMeasureItemStruct + 16) = height;
        }
    }

    /// <summary>
    /// Scroll handler that does nothing until the dialog pointer at 132 is set; it calls eld on the
    /// list, ignores page up and down (2, 3), and passes other codes to elu.
    /// </summary>
    internal static unsafe void dde(CAdjudtListCtrl* list, uint nSBCode, uint nPos, CScrollBar* pScrollBar)
    {
        if (*(int*)((byte*)list + 132) != 0)
        {
            eld((CWnd*)list, 1);
            switch (nSBCode)
            {
                case 0:
                    elu((CWnd*)list, 0, nPos, pScrollBar);
                    return;

                case 1:
                    // The item count is requested but its value is not used.
                    SendMessageA((HWND__*)*(int*)((byte*)list + 32), 0x1004, 0, 0);
                    elu((CWnd*)list, 1, nPos, pScrollBar);
                    return;

                case 2:
                case 3:
                    return;

                case 4:
                    elu((CWnd*)list, 4, nPos, pScrollBar);
                    return;
            }
            elu((CWnd*)list, nSBCode, nPos, pScrollBar);
        }
    }

    /// <summary>
    /// Drag-over result: move effect (2) when the data object offers text (format 1), otherwise no
    /// drop (0).
    /// </summary>
    internal static unsafe uint ddh(CListDropTarget* target, CWnd* pWnd, COleDataObject* pDataObject, uint dwKeyState, CPoint point)
    {
        return (ejv(pDataObject, 1, null) != 0) ? 2u : 0u;
    }

    /// <summary>
    /// Stores the owning dialog at offset 56 of the drop target.
    /// </summary>
    internal static unsafe void ddj(CListDropTarget* target, CXSScheduleUIDlg* pXSScheduleDlg)
    {
        *(int*)((byte*)target + 56) = (int)pXSScheduleDlg;
    }

    /// <summary>
    /// Copies the schedule at nIndex from the vector at 4064 into scheduleData. The unsigned
    /// compare also rejects negatives: -1 becomes 0xFFFFFFFF and fails; returns false without
    /// touching scheduleData.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ddn(CXSScheduleUIDlg* dialog, int nIndex, XSScheduleData* scheduleData)
    {
        std.ava* schedules = (std.ava*)((byte*)dialog + 4064);
        if ((uint)nIndex >= (uint)((*(int*)((byte*)schedules + 4) - *(int*)schedules) >> 5))
        {
            return false;
        }
        ddo(scheduleData, (XSScheduleData*)(nIndex * 32 + *(int*)schedules));
        return true;
    }

    /// <summary>
    /// Copies a 32-byte schedule: the fields at 0, 4, 16, 20 and 24 go through eig, while the ints
    /// at 8, 12 and 28 are copied directly.
    /// </summary>
    internal static unsafe XSScheduleData* ddo(XSScheduleData* target, XSScheduleData* source)
    {
        eig((ATL.dr*)target, (ATL.dr*)source);
        eig((ATL.dr*)((byte*)target + 4), (ATL.dr*)((byte*)source + 4));
        *(int*)((byte*)target + 8) = *(int*)((byte*)source + 8);
        *(int*)((byte*)target + 12) = *(int*)((byte*)source + 12);
        eig((ATL.dr*)((byte*)target + 16), (ATL.dr*)((byte*)source + 16));
        eig((ATL.dr*)((byte*)target + 20), (ATL.dr*)((byte*)source + 20));
        eig((ATL.dr*)((byte*)target + 24), (ATL.dr*)((byte*)source + 24));
        *(int*)((byte*)target + 28) = *(int*)((byte*)source + 28);
        return target;
    }

    /// <summary>
    /// Copies a sensor: the field at 0 through eig and three ints at 4, 8 and 12 directly.
    /// </summary>
    internal static unsafe MapSensor* ddr(MapSensor* target, MapSensor* source)
    {
        eig((ATL.dr*)target, (ATL.dr*)source);
        *(int*)((byte*)target + 4) = *(int*)((byte*)source + 4);
        *(int*)((byte*)target + 8) = *(int*)((byte*)source + 8);
        *(int*)((byte*)target + 12) = *(int*)((byte*)source + 12);
        return target;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool dds(CXSScheduleUIDlg* dialog)
    {
        dfh((std.aoh*)((byte*)dialog + 4056));
        return true;
    }

    /// <summary>
    /// Relays the message to the tooltip window (TTM_RELAYEVENT, handle at 232) when the tooltip at
    /// 200 exists, then calls emo.
    /// </summary>
    internal static unsafe int dee(CAdjudtListCtrl* list, tagMSG* pMsg)
    {
        CWnd* toolTip = (CWnd*)((byte*)list + 200);
        if (toolTip != null && *(int*)((byte*)toolTip + 32) != 0)
        {
            SendMessageA((HWND__*)*(int*)((byte*)list + 232), 0x407, 0, (int)pMsg);
        }
        return emo((CWnd*)list, pMsg);
    }

    /// <summary>
    /// Expands a tree item and all its descendants when ejq reports nonzero for it. Children are
    /// walked with TVM_GETNEXTITEM (first child 4, then next sibling 1), each handled recursively
    /// before the item itself is expanded with TVM_EXPAND (2), so the deepest items open first.
    /// </summary>
    internal static unsafe void deg(CDropTreeCtrl* tree, _TREEITEM* hTreeItem)
    {
        if (ejq((CTreeCtrl*)tree, hTreeItem) != 0)
        {
            _TREEITEM* item = (_TREEITEM*)SendMessageA((HWND__*)*(int*)((byte*)tree + 32), 0x110a, 4, (int)hTreeItem);
            if (item != null)
            {
                do
                {
                    deg(tree, item);
                    item = (_TREEITEM*)SendMessageA((HWND__*)*(int*)((byte*)tree + 32), 0x110a, 1, (int)item);
                }
                while (item != null);
            }
            SendMessageA((HWND__*)*(int*)((byte*)tree + 32), 0x1102, 2, (int)hTreeItem);
        }
    }

    internal static unsafe std.aob* deh(std.aob* iterator)
    {
        dhw((std.asu*)iterator);
        return iterator;
    }

    internal static unsafe std.aod* dej(std.aod* iterator)
    {
        dhx((std.asu*)iterator);
        return iterator;
    }

    /// <summary>
    /// A map node keeps its value at offset 16, after the left, parent and right links and the
    /// color and nil flag bytes.
    /// </summary>
    internal static unsafe std.aoc* dek(std.aod* iterator) =>
        (std.aoc*)(*(int*)iterator + 16);

    /// <summary>
    /// Iterators are equal exactly when they hold the same node pointer.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool del(std.aky* iterator, std.aky* _Right) =>
        *(int*)iterator == *(int*)_Right;

    internal static unsafe std.aoc* dem(std.aky* iterator) =>
        (std.aoc*)(*(int*)iterator + 16);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool den(std.aoe* iterator, std.aoe* _Right) =>
        *(int*)iterator == *(int*)_Right;

    /// <summary>
    /// Element pointer for 4-byte items; _Pos must be below dep, as nothing here checks it.
    /// </summary>
    internal static unsafe int* deo(std.anz* vector, uint _Pos)
    {
        return (int*)((int)(_Pos * 4) + *(int*)vector);
    }

    /// <summary>
    /// Element count: (last - first) / 4.
    /// </summary>
    internal static unsafe uint dep(std.anz* vector) =>
        (uint)((*(int*)((byte*)vector + 4) - *(int*)vector) >> 2);

    /// <summary>
    /// Empties the int vector by moving last back to first; the storage and capacity stay.
    /// </summary>
    internal static unsafe void deq(std.anz* vector)
    {
        uint first = (uint)*(int*)vector;
        if ((int)first != *(int*)((byte*)vector + 4))
        {
            *(int*)((byte*)vector + 4) = (int)first;
        }
    }

    internal static unsafe void der(std.anz* vector, int* _Val)
    {
        djo(vector, _Val);
    }

    internal static unsafe void des(std.anz* vector)
    {
        dgr(vector);
    }

    /// <summary>
    /// Sets first, last and end to null, giving an empty vector with no storage.
    /// </summary>
    internal static unsafe std.anz* det(std.anz* vector)
    {
        *(int*)vector = 0;
        *(int*)((byte*)vector + 4) = 0;
        *(int*)((byte*)vector + 8) = 0;
        return vector;
    }

    /// <summary>
    /// Address of element _Pos in a vector of 32-byte schedules; no range check is made.
    /// </summary>
    internal static unsafe XSScheduleData* dev(std.aog* vector, uint _Pos) =>
        (XSScheduleData*)((int)(_Pos * 32) + *(int*)vector);

    /// <summary>
    /// Schedule count: (last - first) / 32.
    /// </summary>
    internal static unsafe uint dew(std.aog* vector) =>
        (uint)((*(int*)((byte*)vector + 4) - *(int*)vector) >> 5);

    internal static unsafe std.aof* dex(std.aog* vector, std.aof* result)
    {
        *(int*)result = *(int*)vector;
        return result;
    }

    internal static unsafe std.aof* dey(std.aof* iterator, XSScheduleData* item, std._Container_base0* container)
    {
        *(int*)iterator = (int)item;
        return iterator;
    }

    /// <summary>
    /// Passes every 32-byte element from first up to last to dah, then sets last back to first; the
    /// storage stays allocated. An already empty vector is left as is.
    /// </summary>
    internal static unsafe void dez(std.aog* vector)
    {
        uint first = (uint)*(int*)vector;
        uint last = (uint)*(int*)((byte*)vector + 4);
        if (first != last)
        {
            XSScheduleData* item = (XSScheduleData*)first;
            do
            {
                dah(item);
                item = (XSScheduleData*)((byte*)item + 32);
            }
            while (item != (XSScheduleData*)last);
            *(int*)((byte*)vector + 4) = *(int*)vector;
        }
    }

    internal static unsafe std.aof* dfb(std.aog* vector, std.aof* result, std.akx _Where, XSScheduleData* _Val)
    {
        djw(vector, result, _Where, _Val);
        return result;
    }

    internal static unsafe void dfc(std.aog* vector)
    {
        dgw(vector);
    }

    internal static unsafe std.aog* dfd(std.aog* vector)
    {
        *(int*)vector = 0;
        *(int*)((byte*)vector + 4) = 0;
        *(int*)((byte*)vector + 8) = 0;
        return vector;
    }

    /// <summary>
    /// Clears the first two words before die sets the map up.
    /// </summary>
    internal static unsafe std.any* dff(std.any* map)
    {
        *(int*)map = 0;
        *(int*)((byte*)map + 4) = 0;
        die((std.aoh*)map);
        return map;
    }

    /// <summary>
    /// Stores the node that dka returns for the key into result.
    /// </summary>
    internal static unsafe std.aod* dfg(std.aoh* map, std.aod* result, std.aoa* _Keyval)
    {
        *(int*)result = (int)dka(map, _Keyval);
        return result;
    }

    /// <summary>
    /// Empties the map: the root sits at head+4, and each node at offset 13 carries a nil flag. dkb
    /// removes the right subtree, the node is freed with dnt after its left link is saved, and the
    /// walk continues left until the nil head is reached. The head's three links then point back to
    /// itself and the size at map+4 becomes 0.
    /// </summary>
    internal static unsafe void dfh(std.aoh* map)
    {
        std.asn* head = (std.asn*)*(int*)map;
        std.asn* node = (std.asn*)*(int*)((byte*)head + 4);
        while (*(sbyte*)((byte*)node + 13) == 0)
        {
            dkb((std.aso*)map, (std.asy*)map, (std.asn*)*(int*)((byte*)node + 8));
            std.asn* erased = node;
            node = (std.asn*)*(int*)node;
            dnt((std.asy*)map, erased);
        }
        *(int*)((byte*)head + 4) = (int)head;
        *(int*)head = (int)head;
        *(int*)((byte*)head + 8) = (int)head;
        *(int*)((byte*)map + 4) = 0;
    }

    /// <summary>
    /// Returns the head node as the iterator; that is the end position, past the last element.
    /// </summary>
    internal static unsafe std.aod* dfk(std.aoh* map, std.aod* result)
    {
        *(int*)result = *(int*)map;
        return result;
    }

    internal static unsafe void dfm(std.aoh* map)
    {
        dkc((std.aso*)map, (std.asy*)map);
    }

    internal static unsafe std.anx* dfn(std.anx* map)
    {
        *(int*)map = 0;
        *(int*)((byte*)map + 4) = 0;
        dig((std.aoi*)map);
        return map;
    }

    internal static unsafe std.aoe* dfo(std.aoi* map, std.aoe* result, ATL.dr* _Keyval)
    {
        *(int*)result = (int)dkd(map, _Keyval);
        return result;
    }

    /// <summary>
    /// Same clearing walk as dfh for the other map type, using dke and dny.
    /// </summary>
    internal static unsafe void dfp(std.aoi* map)
    {
        std.asp* head = (std.asp*)*(int*)map;
        std.asp* node = (std.asp*)*(int*)((byte*)head + 4);
        while (*(sbyte*)((byte*)node + 13) == 0)
        {
            dke((std.asq*)map, (std.ata*)map, (std.asp*)*(int*)((byte*)node + 8));
            std.asp* erased = node;
            node = (std.asp*)*(int*)node;
            dny((std.ata*)map, erased);
        }
        *(int*)((byte*)head + 4) = (int)head;
        *(int*)head = (int)head;
        *(int*)((byte*)head + 8) = (int)head;
        *(int*)((byte*)map + 4) = 0;
    }

    /// <summary>
    /// End iterator for this map type: the head node.
    /// </summary>
    internal static unsafe std.aoe* dfq(std.aoi* map, std.aoe* result)
    {
        *(int*)result = *(int*)map;
        return result;
    }

    internal static unsafe void dfr(std.aoi* map)
    {
        dkf((std.asq*)map, (std.ata*)map);
    }

    internal static unsafe void dft(std.aoj* map)
    {
        dhf(map);
    }

    /// <summary>
    /// Returns the pointer held in the second word of the pair; dfv returns the first.
    /// </summary>
    internal static unsafe ATL.dr* dfu(std.dz* pair) =>
        (ATL.dr*)*(int*)((byte*)pair + 4);

    internal static unsafe ATL.dr* dfv(std.dz* pair) =>
        (ATL.dr*)*(int*)pair;

    /// <summary>
    /// True when the capacity word at offset 20 exceeds 15, meaning the text no longer fits the
    /// inline 16-byte buffer.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool dfw(std.eo* text) =>
        (uint)*(int*)((byte*)text + 20) > 15u;

    internal static unsafe void dfy(std.el* value)
    {
    }

    internal static unsafe void dfz(std.em* value)
    {
    }

    internal static unsafe void dgc(std.en* value)
    {
    }

    internal static unsafe void dgd(std.eo* value)
    {
    }

    /// <summary>
    /// Wraps a node pointer as an iterator; the container argument is not used.
    /// </summary>
    internal static unsafe std.aod* dgf(std.aod* iterator, std.asn* node, std.aso* container)
    {
        *(int*)iterator = (int)node;
        return iterator;
    }

    internal static unsafe std.aoe* dgg(std.aoe* iterator, std.asp* node, std.asq* container)
    {
        *(int*)iterator = (int)node;
        return iterator;
    }

    internal static unsafe std.aky* dgh(std.aky* iterator, std.asn* node, std.aso* container)
    {
        *(int*)iterator = (int)node;
        return iterator;
    }

    internal static unsafe std.aoc* dgi(std.aoc* _Val) =>
        _Val;

    internal static unsafe std.aoc* dgk(std.aod* iterator) =>
        (std.aoc*)(*(int*)iterator + 16);

    internal static unsafe std.aky* dgl(std.aky* iterator)
    {
        dhw((std.asu*)iterator);
        return iterator;
    }

    internal static unsafe std.aky* dgm(std.aky* iterator)
    {
        dhx((std.asu*)iterator);
        return iterator;
    }

    internal static unsafe std.aoc* dgn(std.aky* iterator) =>
        (std.aoc*)(*(int*)iterator + 16);

    internal static unsafe std.asu* dgo(std.asu* iterator, std.asn* _Pnode, std.aso* _Plist)
    {
        *(int*)iterator = (int)_Pnode;
        return iterator;
    }

    internal static unsafe std.asv* dgp(std.asv* iterator, std.asp* _Pnode, std.asq* _Plist)
    {
        *(int*)iterator = (int)_Pnode;
        return iterator;
    }

    internal static unsafe std.asw* dgq(std.anz* vector) =>
        (std.asw*)vector;

    /// <summary>
    /// Frees the int vector's storage with its capacity in bytes, ((end - first) / 4) * 4, then
    /// nulls all three words; with no storage it does nothing.
    /// </summary>
    internal static unsafe void dgr(std.anz* vector)
    {
        uint first = (uint)*(int*)vector;
        if (first != 0)
        {
            cky((void*)first, (uint)(((int)((uint)*(int*)((byte*)vector + 8) - first) >> 2) << 2));
            *(int*)vector = 0;
            *(int*)((byte*)vector + 4) = 0;
            *(int*)((byte*)vector + 8) = 0;
        }
    }

    /// <summary>
    /// Moves the iterator by _Off schedules of 32 bytes each; a negative _Off moves backward.
    /// </summary>
    internal static unsafe std.aof* dgs(std.aof* iterator, int _Off)
    {
        *(int*)iterator = *(int*)iterator + _Off * 32;
        return iterator;
    }

    internal static unsafe std.akx* dgt(std.akx* iterator, XSScheduleData* _Parg, std._Container_base0* _Pvector)
    {
        *(int*)iterator = (int)_Parg;
        return iterator;
    }

    internal static unsafe std.asx* dgu(std.aog* vector) =>
        (std.asx*)vector;

    internal static unsafe void dgv(std.aog* vector, XSScheduleData* first, XSScheduleData* last)
    {
    }

    /// <summary>
    /// Passes each schedule to dah as dez does, then frees storage sized by capacity ((end - first)
    /// / 32 elements of 32 bytes) and nulls first, last and end. A vector with no storage is left
    /// untouched.
    /// </summary>
    internal static unsafe void dgw(std.aog* vector)
    {
        uint first = (uint)*(int*)vector;
        if (first != 0)
        {
            XSScheduleData* last = (XSScheduleData*)*(int*)((byte*)vector + 4);
            XSScheduleData* item = (XSScheduleData*)first;
            if (item != last)
            {
                do
                {
                    dah(item);
                    item = (XSScheduleData*)((byte*)item + 32);
                }
                while (item != last);
            }
            // first is read again before freeing, once every element has been passed to dah.
            first = (uint)*(int*)vector;
            cky((void*)first, (uint)((((int)((uint)*(int*)((byte*)vector + 8) - first)) >> 5) * 32));
            *(int*)vector = 0;
            *(int*)((byte*)vector + 4) = 0;
            *(int*)((byte*)vector + 8) = 0;
        }
    }

    internal static unsafe void dgx(std.aso* list, std.asn* _Ptr)
    {
    }
}
