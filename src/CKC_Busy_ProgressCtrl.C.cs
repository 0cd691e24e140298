/*
 * Implements an animated busy bar whose settings live at fixed offsets in the control object,
 * along with small MFC overrides for two dialogs, the application, document, view and main frame,
 * and a growable array of 36-byte list items. The OnSet handlers mostly store one field and then
 * repaint, call Recalc, or call Reset. StepIt and BusyThreadProc share the position at 124 and the
 * step at 120, moving the position by the step and bouncing or wrapping it against a limit chosen
 * by the fill mode at 200. BusyThreadProc loops while the byte at 172 is non-zero, sleeping for
 * the delay at 176 between steps, and rereads the fields the handlers change. The convert dialog's
 * OnInitDialog shows the set-up order: range, padding and block count with Recalc, then
 * granularity, fill and type, and StartBusy last.
 */
using System;
using PDFMerge;
unsafe partial class Module1
{
    internal static AFX_MSGMAP* GetMessageMap(CKCBusyProgressCtrl* ctrl)
    {
        // Returns the shared busy-bar message map; the control pointer is not read.
        return GetBusyProgressCtrlMessageMap();
    }
    internal static void PreSubclassWindow(CKCBusyProgressCtrl* ctrl)
    {
        GetStyle((CWnd*)ctrl);
        PreSubclassWindow((CWnd*)ctrl);
        // Recalc runs after the base class has handled the subclass step, so derived drawing
        // values are built once the control is attached.
        Recalc(ctrl);
    }
    internal static void DrawBackground(CKCBusyProgressCtrl* ctrl, CDC* dc, CRect* rect)
    {
        // Fills the whole rectangle with the background colour at 212, which OnSetColBkg,
        // OnUseSysCol and OnSysColorChange write.
        FillSolidRect(dc, (tagRECT*)rect, (uint)*(int*)((byte*)ctrl + 212));
    }
    internal static void DrawBlock(CKCBusyProgressCtrl* ctrl, CDC* dc, CRect* rect)
    {
        // Passes the DC handle at offset 4 of the CDC and the rectangle's left, top, right and
        // bottom to GDI Rectangle, which outlines with the selected pen and fills with the
        // selected brush, so the colours come from whatever the caller selected beforehand.
        Rectangle(*(int*)((byte*)dc + 4), *(int*)rect, *(int*)((byte*)rect + 4), *(int*)((byte*)rect + 8), *(int*)((byte*)rect + 12));
    }
    internal static void OnSize(CKCBusyProgressCtrl* ctrl, uint nType, int cx, int cy)
    {
        OnSize((CWnd*)ctrl);
        // Refreshes the cached client rectangle at 128 to the new size before the off-screen
        // resources are dropped.
        GetClientRect(*(int*)((byte*)ctrl + 32), (tagRECT*)((byte*)ctrl + 128));
        void* handle;
        CBitmap* bitmap;
        // The CDC object at 232 keeps its DC handle at 236; a zero handle means no memory DC
        // exists and nothing is released.
        uint memoryDC = *(uint*)((byte*)ctrl + 236);
        if (memoryDC != 0)
        {
            bitmap = (CBitmap*)*(int*)((byte*)ctrl + 256);
            if (bitmap == null)
            {
                handle = null;
            }
            else
            {
                handle = (void*)*(int*)((byte*)bitmap + 4);
            }
            // The bitmap pointer at 256 is selected back (a null pointer selects a null handle)
            // before the bitmap at 248 and the DC are deleted, because GDI does not delete an
            // object still selected into a DC.
            SelectObject(memoryDC, handle);
            DeleteObject((CGdiObject*)((byte*)ctrl + 248));
            DeleteDC((CDC*)((byte*)ctrl + 232));
        }
    }
    /// <summary>
    /// Advances the animation one step. In state 1 the position is first kept inside [0, limit-1].
    /// Fill mode 1 uses the number of blocks at 116 as the limit, fill mode 2 uses the product kept
    /// at 208, and any other mode leaves the limit at 0.
    /// </summary>
    internal static void StepIt(CKCBusyProgressCtrl* ctrl)
    {
        int limit = 0;
        // Bit 1 of the state at 180 enables edge handling; with it clear the position just moves
        // by the step at 120 with no limit.
        if ((*(int*)((byte*)ctrl + 180) & 1) != 0)
        {
            int mode;
            int position;
            mode = *(int*)((byte*)ctrl + 200);
            if (mode != 1)
            {
                if (mode == 2)
                {
                    limit = *(int*)((byte*)ctrl + 208);
                }
            }
            else
            {
                limit = *(int*)((byte*)ctrl + 116);
            }
            // The type at 196 picks the edge rule. Example with 20 blocks in fill mode 1, so limit
            // 20: type 1 turns the step to -1 at position 19 and to +1 at 0, a bounce; type 2 sets
            // 19 to -1 so the add below gives 0, a wrap; type 4 sets 0 to 20 so a step of -1 gives
            // 19.
            mode = *(int*)((byte*)ctrl + 196);
            switch (mode)
            {
            case 1:
                position = *(int*)((byte*)ctrl + 124);
                if (position >= limit - 1)
                {
                    *(int*)((byte*)ctrl + 120) = -1;
                }
                if (position <= 0)
                {
                    *(int*)((byte*)ctrl + 120) = 1;
                }
                break;
            case 2:
                if (*(int*)((byte*)ctrl + 124) == limit - 1)
                {
                    *(int*)((byte*)ctrl + 124) = -1;
                }
                break;
            case 4:
                if (*(int*)((byte*)ctrl + 124) == 0)
                {
                    *(int*)((byte*)ctrl + 124) = limit;
                }
                break;
            }
        }
        *(int*)((byte*)ctrl + 124) += *(int*)((byte*)ctrl + 120);
        // The step has already been added to the position at 124; the whole client area is then
        // invalidated with erase so the next paint shows the moved block.
        InvalidateRect(*(int*)((byte*)ctrl + 32), null, 1);
    }
    internal static uint BusyThreadProc(void* pParam)
    {
        // A null parameter returns uint.MaxValue at once, before any field is touched.
        if (pParam == null)
        {
            return uint.MaxValue;
        }
        int limit;
        int controlType;
        void* delay;
        // The byte at 172 is the run flag. If it is already set, this thread sleeps in steps of
        // the delay at 176 until it is cleared, then claims it by setting it to 1.
        if (*(byte*)((byte*)pParam + 172) != 0)
        {
            delay = (byte*)pParam + 176;
            do
            {
                Sleep(*(uint*)delay);
            }
            while (*(byte*)((byte*)pParam + 172) != 0);
        }
        *((byte*)pParam + 172) = 1;
        int position;
        int fillMode;
        void* window;
        // These pointers hold field addresses of the control passed as pParam, so every pass
        // rereads the flags, delay and window handle and sees changes made by the message
        // handlers.
        void* flags = (byte*)pParam + 180;
        window = (byte*)pParam + 32;
        delay = (byte*)pParam + 176;
        // Each pass does the same step-and-bounce as StepIt, asks for a repaint, then sleeps for the
        // delay. A delay of zero makes the loop spin without pausing.
        do
        {
            // The limit is recomputed each pass, so a fill-mode, block-count or granularity change
            // made while the thread runs applies to the next step.
            limit = 0;
            if ((*(int*)flags & 1) != 0)
            {
                fillMode = *(int*)((byte*)pParam + 200);
                if (fillMode != 1)
                {
                    if (fillMode == 2)
                    {
                        limit = *(int*)((byte*)pParam + 208);
                    }
                }
                else
                {
                    limit = *(int*)((byte*)pParam + 116);
                }
                controlType = *(int*)((byte*)pParam + 196);
                switch (controlType)
                {
                case 1:
                    position = *(int*)((byte*)pParam + 124);
                    if (position >= limit - 1)
                    {
                        *(int*)((byte*)pParam + 120) = -1;
                    }
                    if (position <= 0)
                    {
                        *(int*)((byte*)pParam + 120) = 1;
                    }
                    break;
                case 2:
                    if (*(int*)((byte*)pParam + 124) == limit - 1)
                    {
                        *(int*)((byte*)pParam + 124) = -1;
                    }
                    break;
                case 4:
                    if (*(int*)((byte*)pParam + 124) == 0)
                    {
                        *(int*)((byte*)pParam + 124) = limit;
                    }
                    break;
                }
            }
            *(int*)((byte*)pParam + 124) += *(int*)((byte*)pParam + 120);
            InvalidateRect(*(int*)window, null, 1);
            Sleep(*(uint*)delay);
        }
        while (*(byte*)((byte*)pParam + 172) != 0);
        *((byte*)pParam + 172) = 0;
        // The loop ends only once another caller sets the byte at 172 to zero; the flag is then
        // cleared again and the thread returns 0.
        return 0;
    }
    internal static void Reset(CKCBusyProgressCtrl* ctrl)
    {
        // Only a state equal to 1 picks the start by type; every other state restarts at position
        // 0 with a step of +1.
        if (*(int*)((byte*)ctrl + 180) == 1)
        {
            int position;
            int controlType = *(int*)((byte*)ctrl + 196);
            // Types other than 4 start at the low end. Type 4 runs downward, so it starts at the
            // limit StepIt uses: the block count, or granularity times blocks in fill mode 2.
            if (controlType != 4)
            {
                position = 0;
            }
            else
            {
                if (*(int*)((byte*)ctrl + 200) != 2)
                {
                    position = *(int*)((byte*)ctrl + 116);
                }
                else
                {
                    // Fill mode 2 starts at granularity * blocks. For example, 5 * 20 gives 100.
                    position = *(int*)((byte*)ctrl + 204) * *(int*)((byte*)ctrl + 116);
                }
            }
            *(int*)((byte*)ctrl + 124) = position;
            // Type 4 gets a step of -1 and every other type +1, matching the direction its start
            // position needs.
            int step = 1;
            if (controlType == 4)
            {
                step = -step;
            }
            *(int*)((byte*)ctrl + 120) = step;
        }
        else
        {
            *(int*)((byte*)ctrl + 124) = 0;
            *(int*)((byte*)ctrl + 120) = 1;
        }
    }
    /// <summary>
    /// The number of blocks and the padding at 144 both go through Recalc so that dependent drawing
    /// state is rebuilt before the repaint.
    /// </summary>
    internal static int OnSetNumSteps(CKCBusyProgressCtrl* ctrl, uint wParam, int lParam)
    {
        *(int*)((byte*)ctrl + 116) = (int)wParam;
        // Recalc runs before the repaint. The product at 208 is not recomputed here, so in fill
        // mode 2 StepIt keeps the old limit until fill or granularity is set again.
        Recalc(ctrl);
        InvalidateRect(*(int*)((byte*)ctrl + 32), null, 1);
        return 0;
    }
    internal static int OnSetCurPos(CKCBusyProgressCtrl* ctrl, uint wParam, int lParam)
    {
        *(int*)((byte*)ctrl + 124) = (int)wParam;
        // The position is stored as given, with no check against the block count.
        InvalidateRect(*(int*)((byte*)ctrl + 32), null, 1);
        InvalidateRect(*(int*)((byte*)ctrl + 32), null, 1);
        return 0;
    }
    internal static int OnSetIBPad(CKCBusyProgressCtrl* ctrl, uint wParam, int lParam)
    {
        *(int*)((byte*)ctrl + 144) = (int)wParam;
        Recalc(ctrl);
        InvalidateRect(*(int*)((byte*)ctrl + 32), null, 1);
        return 0;
    }
    internal static int OnSetSpeed(CKCBusyProgressCtrl* ctrl, uint wParam, int lParam)
    {
        *(int*)((byte*)ctrl + 176) = (int)wParam;
        // Only stores the delay at 176; a running BusyThreadProc uses it at its next Sleep, and no
        // repaint follows.
        return 0;
    }
    internal static int OnSetRange(CKCBusyProgressCtrl* ctrl, uint wParam, int lParam)
    {
        *(uint*)((byte*)ctrl + 184) = wParam;
        *(int*)((byte*)ctrl + 188) = lParam;
        // Stores the low and high ends at 184 and 188 without Recalc or a repaint; OnInitDialog
        // writes the same fields directly as -100 and 100.
        return 0;
    }
    internal static int OnSetMode(CKCBusyProgressCtrl* ctrl, uint wParam, int lParam)
    {
        // Busy animation is ended first. The new state is stored only when the current one is 1 or
        // 2, and switching to 2 also sets the step to +1; any other current state ignores the
        // request.
        EndBusy(ctrl);
        int state = *(int*)((byte*)ctrl + 180);
        if (state >= 1 && state <= 2)
        {
            *(int*)((byte*)ctrl + 180) = (int)wParam;
            if (wParam == 2)
            {
                *(int*)((byte*)ctrl + 120) = 1;
            }
        }
        return 0;
    }
    internal static int OnStartBusy(CKCBusyProgressCtrl* ctrl, uint wParam, int lParam)
    {
        StartBusy(ctrl);
        return 0;
    }
    internal static int OnEndBusy(CKCBusyProgressCtrl* ctrl, uint wParam, int lParam)
    {
        EndBusy(ctrl);
        return 0;
    }
    internal static int OnStepIt(CKCBusyProgressCtrl* ctrl, uint wParam, int lParam)
    {
        StepIt(ctrl);
        InvalidateRect(*(int*)((byte*)ctrl + 32), null, 1);
        return 0;
    }
    internal static int OnSetBusyType(CKCBusyProgressCtrl* ctrl, uint wParam, int lParam)
    {
        *(int*)((byte*)ctrl + 196) = (int)wParam;
        // The type is always stored, but the step changes only in state 1: type 2 forces +1, type
        // 4 forces -1, and type 1 keeps the current direction for its bounce.
        if (*(int*)((byte*)ctrl + 180) == 1)
        {
            if (wParam != 2)
            {
                if (wParam == 4)
                {
                    *(int*)((byte*)ctrl + 120) = -1;
                }
            }
            else
            {
                *(int*)((byte*)ctrl + 120) = 1;
            }
        }
        return 0;
    }
    /// <summary>
    /// Fill mode changes apply only in state 1. The position is reset each time, and mode 2 also
    /// recomputes granularity * blocks.
    /// </summary>
    internal static int OnSetBusyFill(CKCBusyProgressCtrl* ctrl, uint wParam, int lParam)
    {
        if (*(int*)((byte*)ctrl + 180) == 1)
        {
            *(int*)((byte*)ctrl + 200) = (int)wParam;
            // Reset runs before the product is stored, so Reset reads 204 and 116 directly rather
            // than the value at 208.
            if (wParam != 2)
            {
                Reset(ctrl);
            }
            else
            {
                Reset(ctrl);
                *(int*)((byte*)ctrl + 208) = *(int*)((byte*)ctrl + 204) * *(int*)((byte*)ctrl + 116);
            }
        }
        return 0;
    }
    internal static int OnSetGranularity(CKCBusyProgressCtrl* ctrl, uint wParam, int lParam)
    {
        *(int*)((byte*)ctrl + 204) = (int)wParam;
        int fillMode = *(int*)((byte*)ctrl + 200);
        // Unlike the fill setter, granularity is stored in any state; only in state 1 does it
        // reset the position and, in fill mode 2, refresh 208, for example granularity 4 and 20
        // blocks give 80.
        if (*(int*)((byte*)ctrl + 180) == 1)
        {
            if (fillMode != 2)
            {
                Reset(ctrl);
            }
            else
            {
                Reset(ctrl);
                *(int*)((byte*)ctrl + 208) = *(int*)((byte*)ctrl + 116) * *(int*)((byte*)ctrl + 204);
            }
        }
        return 0;
    }
    internal static int OnSetColBkg(CKCBusyProgressCtrl* ctrl, uint wParam, int lParam)
    {
        *(int*)((byte*)ctrl + 212) = (int)wParam;
        // Each colour setter stores its value at its own offset, 212 to 228, and repaints the
        // whole control.
        InvalidateRect(*(int*)((byte*)ctrl + 32), null, 1);
        return 0;
    }
    internal static int OnSetColBFace(CKCBusyProgressCtrl* ctrl, uint wParam, int lParam)
    {
        *(int*)((byte*)ctrl + 216) = (int)wParam;
        InvalidateRect(*(int*)((byte*)ctrl + 32), null, 1);
        return 0;
    }
    internal static int OnSetColBEdge(CKCBusyProgressCtrl* ctrl, uint wParam, int lParam)
    {
        *(int*)((byte*)ctrl + 220) = (int)wParam;
        InvalidateRect(*(int*)((byte*)ctrl + 32), null, 1);
        return 0;
    }
    internal static int OnSetColBFaceHi(CKCBusyProgressCtrl* ctrl, uint wParam, int lParam)
    {
        *(int*)((byte*)ctrl + 224) = (int)wParam;
        InvalidateRect(*(int*)((byte*)ctrl + 32), null, 1);
        return 0;
    }
    internal static int OnSetColBEdgeHi(CKCBusyProgressCtrl* ctrl, uint wParam, int lParam)
    {
        *(int*)((byte*)ctrl + 228) = (int)wParam;
        InvalidateRect(*(int*)((byte*)ctrl + 32), null, 1);
        return 0;
    }
    internal static int OnRecalc(CKCBusyProgressCtrl* ctrl, uint wParam, int lParam)
    {
        Recalc(ctrl);
        return 0;
    }
    internal static int OnReset(CKCBusyProgressCtrl* ctrl, uint wParam, int lParam)
    {
        Reset(ctrl);
        return 0;
    }
    internal static int OnUseSysCol(CKCBusyProgressCtrl* ctrl, uint wParam, int lParam)
    {
        // The flag at 192 makes OnSysColorChange keep the background in step with the system
        // colour. Turning it off leaves the last copied colour in place until OnSetColBkg changes
        // it.
        bool useSystemColor = wParam != 0;
        *(bool*)((byte*)ctrl + 192) = useSystemColor;
        if (useSystemColor)
        {
            *(int*)((byte*)ctrl + 212) = (int)GetSysColor(15);
        }
        InvalidateRect(*(int*)((byte*)ctrl + 32), null, 1);
        return 0;
    }
    internal static void OnSysColorChange(CKCBusyProgressCtrl* ctrl)
    {
        OnSysColorChange((CWnd*)ctrl);
        // The background is refreshed and repainted only while the flag is set, so a colour set
        // explicitly survives system colour changes.
        if (*(byte*)((byte*)ctrl + 192) != 0)
        {
            *(int*)((byte*)ctrl + 212) = (int)GetSysColor(15);
            InvalidateRect(*(int*)((byte*)ctrl + 32), null, 1);
        }
    }
    /// <summary>
    /// Same rules as OnSetBusyType, for direct calls such as those in OnInitDialog.
    /// </summary>
    internal static void SetBusyType(CKCBusyProgressCtrl* ctrl, int nType)
    {
        *(int*)((byte*)ctrl + 196) = nType;
        if (*(int*)((byte*)ctrl + 180) == 1)
        {
            if (nType != 2)
            {
                if (nType == 4)
                {
                    *(int*)((byte*)ctrl + 120) = -1;
                }
            }
            else
            {
                *(int*)((byte*)ctrl + 120) = 1;
            }
        }
    }
    /// <summary>
    /// Same as OnSetBusyFill without the message arguments; in any state other than 1 it does
    /// nothing.
    /// </summary>
    internal static void SetBusyFill(CKCBusyProgressCtrl* ctrl, int nFill)
    {
        if (*(int*)((byte*)ctrl + 180) == 1)
        {
            *(int*)((byte*)ctrl + 200) = nFill;
            if (nFill != 2)
            {
                Reset(ctrl);
            }
            else
            {
                Reset(ctrl);
                *(int*)((byte*)ctrl + 208) = *(int*)((byte*)ctrl + 204) * *(int*)((byte*)ctrl + 116);
            }
        }
    }
    internal static int Width(CRect* rect)
    {
        // Right minus left; left 10 and right 110 give 100, and a rectangle with right before left
        // gives a negative width.
        return *(int*)((byte*)rect + 8) - *(int*)rect;
    }
    internal static void Serialize(CObject* obj, CArchive* ar)
    {
    }
    internal static void AssertValid(CObject* obj)
    {
    }
    internal static void Dump(CObject* obj, CDumpContext* dc)
    {
    }
    internal static void DoDataExchange(CWnd* window, CDataExchange* pDX)
    {
    }
    internal static void DisableWindow(CWnd* window)
    {
        // Uses the window handle at offset 32 of the CWnd, the same field the busy bar passes to
        // InvalidateRect.
        EnableWindow(*(int*)((byte*)window + 32), 0);
    }
    internal static void EnableWindow(CWnd* window)
    {
        EnableWindow(*(int*)((byte*)window + 32), 1);
    }
    internal static CRuntimeClass* GetDialogPDFPropertiesBaseClass()
    {
        return GetDialogClass();
    }
    internal static void DoDataExchange(CDialogPDFProperties* dialog, CDataExchange* pDX)
    {
        // Binds five dialog items to control members spaced 116 bytes apart from offset 184,
        // attaching each member to its item.
        DDX_Control(pDX, 1020, (CWnd*)((byte*)dialog + 184));
        DDX_Control(pDX, 1021, (CWnd*)((byte*)dialog + 300));
        DDX_Control(pDX, 1022, (CWnd*)((byte*)dialog + 416));
        DDX_Control(pDX, 1023, (CWnd*)((byte*)dialog + 532));
        DDX_Control(pDX, 1012, (CWnd*)((byte*)dialog + 648));
    }
    internal static AFX_MSGMAP* GetMessageMap(CDialogPDFProperties* dialog)
    {
        return GetDialogPDFPropertiesMessageMap();
    }
    internal static int Create(CDialog* dialog, uint nIDTemplate, CWnd* pParentWnd)
    {
        // The template ID is narrowed to ushort, so only its low 16 bits reach the resource
        // lookup; 65536 would become 0.
        return Create(dialog, (ushort)nIDTemplate, pParentWnd);
    }
    internal static AFX_MSGMAP* GetMessageMap(CPDFMergeSplitApp* app)
    {
        return GetAppMessageMap();
    }
    internal static int ExitInstance(CPDFMergeSplitApp* app)
    {
        // OLE is shut down and CleanUp runs before the base ExitInstance, whose return value is
        // passed back unchanged.
        AfxOleTerm(0);
        CleanUp(app);
        return ExitInstance((CWinAppEx*)app);
    }
    internal static void asi(CPDFMergeSplitApp* app)
    {
    }
    internal static void asj(CPDFMergeSplitApp* app)
    {
    }
    internal static void ask(CPDFMergeSplitApp* app)
    {
    }
    internal static void asp(CWinAppEx* app)
    {
    }
    internal static int OnWorkspaceIdle(CWinAppEx* app, CWnd* window)
    {
        return 0;
    }
    internal static uint GetApplicationRecoveryPingInterval(CWinApp* app)
    {
        return 5000;
    }
    internal static void* GetApplicationRecoveryParameter(CWinApp* app)
    {
        return null;
    }
    internal static uint GetApplicationRestartFlags(CWinApp* app)
    {
        return 0;
    }
    internal static int RestoreAutosavedFilesAtRestart(CWinApp* app)
    {
        // Each recovery query masks one bit of the flags at 172 and returns the bit itself, not 1;
        // with flags 48 this returns 32 and ReopenPreviousFilesAtRestart returns 16, both non-zero
        // for callers testing truth.
        return *(int*)((byte*)app + 172) & 32;
    }
    internal static int ReopenPreviousFilesAtRestart(CWinApp* app)
    {
        return *(int*)((byte*)app + 172) & 16;
    }
    internal static int SupportsAutosaveAtInterval(CWinApp* app)
    {
        return *(int*)((byte*)app + 172) & 8;
    }
    internal static int SupportsAutosaveAtRestart(CWinApp* app)
    {
        return *(int*)((byte*)app + 172) & 4;
    }
    internal static int SupportsApplicationRecovery(CWinApp* app)
    {
        return *(int*)((byte*)app + 172) & 2;
    }
    internal static int SupportsRestartManager(CWinApp* app)
    {
        return *(int*)((byte*)app + 172) & 1;
    }
    /// <summary>
    /// Fills the thirteen int fields with fixed defaults and returns the same pointer so the call
    /// can be used inside an expression.
    /// </summary>
    internal static CMFCToolTipInfo* Construct(CMFCToolTipInfo* info)
    {
        *(int*)info = 0;
        *(int*)((byte*)info + 4) = 1;
        *(int*)((byte*)info + 8) = 1;
        *(int*)((byte*)info + 12) = 0;
        *(int*)((byte*)info + 16) = 1;
        *(int*)((byte*)info + 20) = 1;
        *(int*)((byte*)info + 24) = 0;
        *(int*)((byte*)info + 28) = 200;
        *(int*)((byte*)info + 32) = -1;
        *(int*)((byte*)info + 36) = -1;
        *(int*)((byte*)info + 40) = -1;
        *(int*)((byte*)info + 44) = -1;
        *(int*)((byte*)info + 48) = -1;
        return info;
    }
    internal static void delete(void* p)
    {
        // Frees with the C runtime free, so only memory from the matching allocator may be passed;
        // free accepts null.
        free(p);
    }
    internal static CRuntimeClass* GetDocBaseClass()
    {
        return GetDocumentClass();
    }
    internal static int OnNewDocument(CPDFMergeSplitDoc* document)
    {
        int result;
        // Maps any non-zero base result to exactly 1 and zero to 0.
        if (OnNewDocument((CDocument*)document) != 0)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return result;
    }
    internal static void Serialize(CPDFMergeSplitDoc* document, CArchive* ar)
    {
    }
    internal static void atm(CDocument* document)
    {
    }
    internal static void atn(CDocument* document)
    {
    }
    internal static void ato(CDocument* document)
    {
    }
    internal static void atp(CDocument* document)
    {
    }
    internal static void atq(CDocument* document)
    {
    }
    internal static void SetModifiedFlag(CDocument* document, int bModified)
    {
        *(int*)((byte*)document + 72) = bModified;
    }
    internal static int IsModified(CDocument* document)
    {
        // Returns the stored int unchanged, so a caller that passed 5 to SetModifiedFlag gets 5
        // back, not 1.
        return *(int*)((byte*)document + 72);
    }
    internal static void atz(CDocument* document)
    {
    }
    internal static void* aui(CDocument.CDocumentAdapter* adapter)
    {
        // Returns the pointer stored at offset 8 of the adapter.
        return (void*)*(int*)((byte*)adapter + 8);
    }
    internal static int AddRef(ATL.IDocument* document)
    {
        // Atomically increments the count at offset 4, so concurrent AddRef calls each get a
        // distinct new count, which is returned.
        return InterlockedIncrement((int*)((byte*)document + 4));
    }
    internal static CObject* CreateViewObject()
    {
        // Allocates 188 bytes and constructs in place; if construction throws, the finally block
        // frees the memory through the unwind helper, and a null allocation yields a null view
        // without constructing.
        CPDFMergeSplitView* memory = (CPDFMergeSplitView*)@new(188);
        bool constructed = false;
        CPDFMergeSplitView* view;
        try
        {
            if (memory != null)
            {
                view = Construct(memory);
            }
            else
            {
                view = null;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                ___CxxCallUnwindDelDtor((delegate*<void*, void>)&delete, memory);
            }
        }
        return (CObject*)view;
    }
    internal static CRuntimeClass* GetViewBaseClass()
    {
        return GetViewClass();
    }
    internal static AFX_MSGMAP* GetMessageMap(CPDFMergeSplitView* view)
    {
        return GetViewMessageMap();
    }
    internal static int PreCreateWindow(CPDFMergeSplitView* view, tagCREATESTRUCTA* cs)
    {
        return PreCreateWindow((CView*)view, cs);
    }
    internal static void OnDraw(CPDFMergeSplitView* view, CDC* pDC)
    {
    }
    internal static void RemoveAll(CArray<ListItemData>* array)
    {
        // The element buffer pointer is at 4 and the element count at 8; each 36-byte element is
        // destructed before the block is freed.
        if (*(int*)((byte*)array + 4) != 0)
        {
            int offset;
            int index;
            index = 0;
            if (0 < *(int*)((byte*)array + 8))
            {
                offset = 0;
                do
                {
                    Destruct((ListItemData*)(*(int*)((byte*)array + 4) + offset));
                    index = index + 1;
                    offset = offset + 36;
                } while (index < *(int*)((byte*)array + 8));
            }
            // The buffer is freed once after all destructors; the pointer and both counts are then
            // zeroed, so a second call finds a null pointer and only rezeroes the counts.
            free((uint)*(int*)((byte*)array + 4));
            *(int*)((byte*)array + 4) = 0;
        }
        *(int*)((byte*)array + 12) = 0;
        *(int*)((byte*)array + 8) = 0;
    }
    internal static ListItemData* ElementAt(CArray<ListItemData>* array, int nIndex)
    {
        if (nIndex >= 0 && nIndex < *(int*)((byte*)array + 8))
        {
            // The address is data plus index times 36; index 2 with data at 1000 gives 1072. Any
            // index outside [0, count) throws instead.
            return (ListItemData*)(nIndex * 36 + *(int*)((byte*)array + 4));
        }
        AfxThrowInvalidArgException();
        return null;
    }
    internal static void RemoveAt(CArray<ListItemData>* array, int nIndex, int nCount)
    {
        // The sum can wrap when both arguments are large; the end >= nIndex and end >= nCount
        // checks below reject a wrapped value.
        int end = nIndex + nCount;
        bool removed = false;
        if (nIndex >= 0 && nCount >= 0)
        {
            int remaining, offset, data;
            uint bytes;
            int moveCount;
            int size = *(int*)((byte*)array + 8);
            // Example: count 10, nIndex 3, nCount 2 gives end 5; elements 3 and 4 are destructed,
            // the 5 trailing elements (180 bytes) move down to index 3, and the count becomes 8.
            if (end <= size && end >= nIndex && end >= nCount)
            {
                moveCount = size - end;
                if (0 < nCount)
                {
                    offset = nIndex * 36;
                    remaining = nCount;
                    do
                    {
                        Destruct((ListItemData*)(*(int*)((byte*)array + 4) + offset));
                        offset = offset + 36;
                        remaining = remaining - 1;
                    } while ((uint)remaining > 0u);
                }
                if (moveCount != 0)
                {
                    bytes = (uint)(moveCount * 36);
                    data = *(int*)((byte*)array + 4);
                    // A move rather than a copy is needed because source and destination overlap
                    // when fewer elements are removed than follow them.
                    CheckedMemmove((void*)(nIndex * 36 + data), bytes, (void*)(end * 36 + data), bytes);
                }
                *(int*)((byte*)array + 8) -= nCount;
                removed = true;
            }
        }
        if (!removed)
        {
            // Any rejected argument, including a negative index or count, throws rather than
            // returning.
            AfxThrowInvalidArgException();
        }
    }
    internal static void Serialize(CArray<ListItemData>* array, CArchive* archive)
    {
        // Bit 1 of the archive flags at 24 is clear when storing: the count is written, then the
        // elements. When loading, the count read back resizes the array through SetSize before the
        // raw bytes are read into it.
        if ((*(int*)((byte*)archive + 24) & 1) == 0)
        {
            WriteCount(archive, (uint)*(int*)((byte*)array + 8));
        }
        else
        {
            uint count = ReadCount(archive);
            SetSize(array, (int)count, -1);
        }
        SerializeElements(archive, (ListItemData*)*(int*)((byte*)array + 4), *(int*)((byte*)array + 8));
    }
    internal static void SerializeElements(CArchive* ar, ListItemData* pElements, int nCount)
    {
        // A null element pointer is allowed only with a count of zero.
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        uint remaining;
        uint chunk;
        uint bytes;
        ListItemData* current;
        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            remaining = (uint)nCount;
            current = pElements;
            if ((uint)nCount > 0u)
            {
                do
                {
                    // Each Write or Read covers at most 59652323 elements; times 36 that is
                    // 2,147,483,628 bytes, just below int.MaxValue. A smaller remainder goes in a
                    // single call.
                    if (remaining < 59652323u)
                    {
                        chunk = remaining;
                    }
                    else
                    {
                        chunk = 59652323u;
                    }
                    bytes = chunk * 36u;
                    Write(ar, (void*)current, bytes);
                    remaining -= chunk;
                    current = (ListItemData*)((byte*)current + bytes);
                } while (remaining > 0u);
            }
        }
        else
        {
            remaining = (uint)nCount;
            current = pElements;
            if ((uint)nCount > 0u)
            {
                do
                {
                    if (remaining < 59652323u)
                    {
                        chunk = remaining;
                    }
                    else
                    {
                        chunk = 59652323u;
                    }
                    bytes = chunk * 36u;
                    // Elements move as raw bytes with no per-field conversion; a read that returns
                    // fewer bytes than asked throws an archive exception.
                    if (Read(ar, (void*)current, bytes) != bytes)
                    {
                        AfxThrowArchiveException(3, 0);
                        break;
                    }
                    remaining -= chunk;
                    current = (ListItemData*)((byte*)current + bytes);
                } while (remaining > 0u);
            }
        }
    }
    internal static void CheckedMemcpy(void* _S1, uint _S1max, void* _S2, uint _N)
    {
        // Results 0 and 80 are both accepted; 12 becomes a memory exception and any other non-zero
        // result an invalid-argument exception.
        switch (memcpy_s(_S1, _S1max, _S2, _N))
        {
        case 0:
        case 80:
            break;
        case 12:
            AfxThrowMemoryException();
            break;
        default:
            AfxThrowInvalidArgException();
            break;
        }
    }
    /// <summary>
    /// Does nothing; the placement form owns no memory.
    /// </summary>
    internal static void delete(void* pointer, void* place)
    {
    }
    /// <summary>
    /// The same error mapping as CheckedMemcpy, but for memmove_s, which allows overlapping ranges.
    /// </summary>
    internal static void CheckedMemmove(void* _S1, uint _S1max, void* _S2, uint _N)
    {
        switch (memmove_s(_S1, _S1max, _S2, _N))
        {
        case 0:
        case 80:
            break;
        case 12:
            AfxThrowMemoryException();
            break;
        default:
            AfxThrowInvalidArgException();
            break;
        }
    }
    internal static int GetItemCount(CListCtrl* list)
    {
        // Sends message 4100 to the list's handle at offset 32 and returns the control's reply as
        // the count.
        return SendMessageA(*(int*)((byte*)list + 32), 4100, 0, 0);
    }
    internal static int SetColumnWidth(CListCtrl* list, int nCol, int cx)
    {
        // The width is narrowed to ushort before sending, so only its low 16 bits reach the
        // control; -1 arrives as 65535.
        return SendMessageA(*(int*)((byte*)list + 32), 4126, (uint)nCol, (ushort)cx);
    }
    internal static void SetFont(CWnd* window, CFont* pFont, int bRedraw)
    {
        void* handle;
        // A null font sends a null handle; otherwise the handle at offset 4 of the CFont is sent,
        // with bRedraw as the second argument.
        if (pFont == null)
        {
            handle = null;
        }
        else
        {
            handle = (void*)*(int*)((byte*)pFont + 4);
        }
        SendMessageA(*(int*)((byte*)window + 32), 48, handle, bRedraw);
    }
    internal static CRuntimeClass* GetDialogConvertBaseClass()
    {
        return GetDialogClass();
    }
    internal static void DoDataExchange(CDialogConvert* dialog, CDataExchange* pDX)
    {
        DDX_Control(pDX, 1000, (CWnd*)((byte*)dialog + 464));
        // The member at 200 is the busy bar that OnInitDialog configures, so this binding must
        // run, through the base OnInitDialog, before that set-up.
        DDX_Control(pDX, 1001, (CWnd*)((byte*)dialog + 200));
    }
    internal static void awh(CDialogConvert* dialog)
    {
    }
    internal static void awi(CDialogConvert* dialog)
    {
    }
    /// <summary>
    /// Sets up the convert dialog's busy bar. The order matters: range and count are set before the
    /// fill mode so that SetBusyFill can compute the product at 208.
    /// </summary>
    internal static int OnInitDialog(CDialogConvert* dialog)
    {
        OnInitDialog((CDialog*)dialog);
        // The global pDialog is set to this dialog, and 250 is stored at 376, before the bar is
        // configured.
        pDialog = dialog;
        *(int*)((byte*)dialog + 376) = 250;
        // Fields are written directly rather than through the message handlers: range -100 to 100,
        // padding 1 and then 20 blocks, each followed by Recalc as the OnSet handlers do.
        CKCBusyProgressCtrl* progress = (CKCBusyProgressCtrl*)((byte*)dialog + 200);
        *(int*)((byte*)progress + 184) = -100;
        *(int*)((byte*)progress + 188) = 100;
        *(int*)((byte*)progress + 144) = 1;
        Recalc(progress);
        *(int*)((byte*)progress + 116) = 20;
        Recalc(progress);
        *(int*)((byte*)progress + 204) = 5;
        // Re-applying the current fill mode resets the position and, if that mode is 2, stores 5 *
        // 20 = 100 at 208 before the switch to mode 1.
        SetBusyFill(progress, *(int*)((byte*)progress + 200));
        // SetBusyFill only applies in state 1. In any other state these calls leave the fill and type
        // unchanged.
        SetBusyFill(progress, 1);
        SetBusyType(progress, 1);
        // StartBusy comes last, once type, fill and position are set, so the first step uses the
        // final set-up.
        StartBusy(progress);
        return 1;
    }
    internal static CRuntimeClass* GetFECFileDialogBaseClass()
    {
        return GetFileDialogClass();
    }
    internal static int OnInitDialog(CFECFileDialog* dialog)
    {
        return OnInitDialog((CDialog*)dialog);
    }
    internal static int DoModal(CFECFileDialog* dialog)
    {
        int result;
        // If the buffer at 524 is set from an earlier run, it and the buffer at 520 are freed and
        // both fields zeroed before the next run.
        uint buffer = *(uint*)((byte*)dialog + 524);
        if (buffer != 0)
        {
            free(buffer);
            *(int*)((byte*)dialog + 524) = 0;
            free(*(uint*)((byte*)dialog + 520));
            *(int*)((byte*)dialog + 520) = 0;
        }
        *(int*)((byte*)GetOFN((CFileDialog*)dialog) + 28) = *(int*)((byte*)dialog + 528);
        *(int*)((byte*)GetOFN((CFileDialog*)dialog) + 32) = 65535;
        // The two OPENFILENAME fields at 28 and 32 were just set: the first from the member at
        // 528, the second to 65535.
        result = DoModal((CFileDialog*)dialog);
        // A result of 2 becomes 1 only when the extended error is 12291 and the buffer at 524 was
        // set during the run; every other result passes through.
        if (result == 2 && CommDlgExtendedError() == 12291 && *(int*)((byte*)dialog + 524) != 0)
        {
            result = 1;
        }
        return result;
    }
    internal static CWinApp* AfxGetApp()
    {
        // Reads the application pointer stored at offset 4 of the current module state.
        return (CWinApp*)*(int*)((byte*)AfxGetModuleState() + 4);
    }
    /// <summary>
    /// The same allocate-then-construct pattern as CreateViewObject. Memory is freed only when
    /// construction does not finish.
    /// </summary>
    internal static CObject* CreateMainFrameObject()
    {
        CMainFrame* memory = (CMainFrame*)@new(7048);
        bool constructed = false;
        CMainFrame* frame;
        try
        {
            if (memory != null)
            {
                frame = Construct(memory);
            }
            else
            {
                frame = null;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                ___CxxCallUnwindDelDtor((delegate*<void*, void>)&delete, memory);
            }
        }
        return (CObject*)frame;
    }
    internal static CRuntimeClass* GetMainFrameBaseClass()
    {
        return GetFrameWndExClass();
    }
    internal static AFX_MSGMAP* GetMessageMap(CMainFrame* frame)
    {
        return GetMainFrameMessageMap();
    }
    internal static int PreCreateWindow(CMainFrame* frame, tagCREATESTRUCTA* cs)
    {
        // If the base refuses, 0 is returned at once; otherwise the style field at offset 32 is
        // replaced whole, discarding any bits the base set.
        if (PreCreateWindow((CFrameWndEx*)frame, cs) == 0)
        {
            return 0;
        }
        *(int*)((byte*)cs + 32) = 13565968;
        return 1;
    }
    internal static void OnGetMinMaxInfo(CMainFrame* frame, tagMINMAXINFO* lpMMI)
    {
        *(int*)((byte*)lpMMI + 24) = 900;
        *(int*)((byte*)lpMMI + 28) = 600;
        // The minimum tracking size is set to 900 by 600 before the base handler runs, so the
        // window cannot be dragged smaller unless the base changes it.
        OnGetMinMaxInfo((CFrameWndEx*)frame, lpMMI);
    }
    internal static int OnCloseDockingPane(CFrameWndEx* frame, CDockablePane* pane)
    {
        // Returns 1 for every pane, allowing each close; mini frames and tear-off menus below are
        // handled the same way.
        return 1;
    }
    internal static int OnCloseMiniFrame(CFrameWndEx* frame, CPaneFrameWnd* paneFrame)
    {
        return 1;
    }
    internal static int OnTearOffMenu(CFrameWndEx* frame, CMFCPopupMenu* menu, CPane* pane)
    {
        return 1;
    }
}
