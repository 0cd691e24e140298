using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using PDFMerge;
unsafe partial class Module1
{
    /// <summary>The Convert dialog that is running, set by its OnInitDialog.</summary>
    internal static CDialogConvert* pDialog;
    static int busyTable, viewTable, frameTable;
    static AFX_MSGMAP* busyMessageMap, propertiesMessageMap, appMessageMap, viewMessageMap, frameMessageMap;

    /// <summary>
    /// A class's table, made once, that the object's first 4 bytes point at: [0] its GetMessageMap,
    /// [1] its PreSubclassWindow or 0.
    /// </summary>
    static int ClassTable(ref int table, nint getMessageMap, nint preSubclassWindow)
    {
        if (table == 0)
        {
            nint* entries = (nint*)@new(16);
            entries[0] = getMessageMap;
            entries[1] = preSubclassWindow;
            table = (int)entries;
        }
        return table;
    }
    /// <summary>
    /// The busy progress control's constructor: its table and its defaults, busy mode with the
    /// system colour as the background.
    /// </summary>
    internal static CKCBusyProgressCtrl* Construct(CKCBusyProgressCtrl* ctrl)
    {
        *(int*)ctrl = ClassTable(ref busyTable, (nint)(delegate*<CKCBusyProgressCtrl*, AFX_MSGMAP*>)&GetMessageMap, (nint)(delegate*<CKCBusyProgressCtrl*, void>)&PreSubclassWindow);
        *(int*)((byte*)ctrl + 116) = 10;
        *(int*)((byte*)ctrl + 120) = 1;
        *(int*)((byte*)ctrl + 124) = 0;
        *(int*)((byte*)ctrl + 144) = 1;
        *(int*)((byte*)ctrl + 176) = 100;
        *(int*)((byte*)ctrl + 180) = 1;
        *(int*)((byte*)ctrl + 184) = 0;
        *(int*)((byte*)ctrl + 188) = 100;
        *(bool*)((byte*)ctrl + 192) = true;
        *(int*)((byte*)ctrl + 212) = (int)GetSysColor(15);
        *(int*)((byte*)ctrl + 196) = 1;
        *(int*)((byte*)ctrl + 200) = 1;
        *(int*)((byte*)ctrl + 204) = 5;
        *(int*)((byte*)ctrl + 216) = 160 | 190 << 8 | 220 << 16;
        *(int*)((byte*)ctrl + 220) = 50 | 90 << 8 | 135 << 16;
        *(int*)((byte*)ctrl + 224) = 190 | 220 << 8 | 255 << 16;
        *(int*)((byte*)ctrl + 228) = 50 | 90 << 8 | 135 << 16;
        return ctrl;
    }
    internal static AFX_MSGMAP* GetBusyProgressCtrlMessageMap()
    {
        if (busyMessageMap == null)
        {
            delegate*<CKCBusyProgressCtrl*, uint, int, int>[] handlers =
            {
                &OnSetNumSteps, &OnSetCurPos, &OnSetIBPad, &OnSetSpeed, &OnSetRange,
                &OnSetMode, &OnStartBusy, &OnEndBusy, &OnStepIt, &OnSetBusyType,
                &OnSetBusyFill, &OnSetGranularity, &OnSetColBkg, &OnSetColBFace, &OnSetColBEdge,
                &OnSetColBFaceHi, &OnSetColBEdgeHi, &OnRecalc, &OnReset, &OnUseSysCol
            };
            var entries = new List<nint>();
            for (int i = 0; i < handlers.Length; i++)
            {
                entries.AddRange(new nint[] { 0x401 + i, AfxSig_lwl, (nint)handlers[i] });
            }
            entries.AddRange(new nint[] { 5, AfxSig_vwii, (nint)(delegate*<CKCBusyProgressCtrl*, uint, int, int, void>)&OnSize });
            entries.AddRange(new nint[] { 0x15, AfxSig_vv, (nint)(delegate*<CKCBusyProgressCtrl*, void>)&OnSysColorChange });
            busyMessageMap = BEGIN_MESSAGE_MAP(0, entries.ToArray());
        }
        return busyMessageMap;
    }
    /// <summary>
    /// An empty cached client rect is filled from the window first; each block is as high
    /// as the rect, and the blocks with their padding share its width.
    /// </summary>
    internal static void Recalc(CKCBusyProgressCtrl* ctrl)
    {
        int* rect = (int*)((byte*)ctrl + 128);
        if (rect[2] <= rect[0] || rect[3] <= rect[1])
        {
            GetClientRect(*(int*)((byte*)ctrl + 32), (tagRECT*)rect);
        }
        int blocks = *(int*)((byte*)ctrl + 116);
        *(double*)((byte*)ctrl + 160) = (double)(rect[2] - rect[0] - blocks * *(int*)((byte*)ctrl + 144)) / blocks;
        *(double*)((byte*)ctrl + 152) = rect[3] - rect[1];
    }
    /// <summary>
    /// In busy mode only, ends any running animation and starts BusyThreadProc on a new thread.
    /// </summary>
    internal static void StartBusy(CKCBusyProgressCtrl* ctrl)
    {
        if ((*(int*)((byte*)ctrl + 180) & 1) != 0)
        {
            if (*(int*)((byte*)ctrl + 168) != 0)
            {
                EndBusy(ctrl);
            }
            *(int*)((byte*)ctrl + 168) = (int)AfxBeginThread(&BusyThreadProc, ctrl);
        }
    }
    /// <summary>
    /// Clears the running flag so that BusyThreadProc leaves its loop, and waits at most two steps
    /// for it.
    /// </summary>
    internal static void EndBusy(CKCBusyProgressCtrl* ctrl)
    {
        byte* thread = (byte*)(uint)*(int*)((byte*)ctrl + 168);
        if (thread != null)
        {
            if (*((byte*)ctrl + 172) != 0)
            {
                *((byte*)ctrl + 172) = 0;
            }
            WaitForSingleObject(*(int*)(thread + 4), 2 * *(uint*)((byte*)ctrl + 176));
            *(int*)((byte*)ctrl + 168) = 0;
        }
    }
    /// <summary>The properties dialog's message map: no handlers of its own.</summary>
    internal static AFX_MSGMAP* GetDialogPDFPropertiesMessageMap()
    {
        if (propertiesMessageMap == null)
        {
            propertiesMessageMap = BEGIN_MESSAGE_MAP(0);
        }
        return propertiesMessageMap;
    }
    /// <summary>The Convert dialog's constructor: the busy bar at +200; the list control at +464
    /// stays zeroed.</summary>
    internal static CDialogConvert* Construct(CDialogConvert* dialog)
    {
        Construct((CKCBusyProgressCtrl*)((byte*)dialog + 200));
        return dialog;
    }
    /// <summary>The app's message map: no handlers of its own.</summary>
    internal static AFX_MSGMAP* GetAppMessageMap()
    {
        if (appMessageMap == null)
        {
            appMessageMap = BEGIN_MESSAGE_MAP(0);
        }
        return appMessageMap;
    }
    /// <summary>
    /// The app's own clean-up on exit. The app holds nothing beyond what the base ExitInstance
    /// releases, so there is nothing to do.
    /// </summary>
    internal static void CleanUp(CPDFMergeSplitApp* app)
    {
    }
    /// <summary>ListItemData's destructor: the records are raw bytes that own nothing.</summary>
    internal static void Destruct(ListItemData* item)
    {
    }
    /// <summary>The view's message map: no handlers of its own.</summary>
    internal static AFX_MSGMAP* GetViewMessageMap()
    {
        if (viewMessageMap == null)
        {
            viewMessageMap = BEGIN_MESSAGE_MAP(0);
        }
        return viewMessageMap;
    }
    internal static CPDFMergeSplitView* Construct(CPDFMergeSplitView* view)
    {
        *(int*)view = ClassTable(ref viewTable, (nint)(delegate*<CPDFMergeSplitView*, AFX_MSGMAP*>)&GetMessageMap, 0);
        return view;
    }
    /// <summary>
    /// SetSize, with CArray's rules: size 0 frees the buffer, a size within the capacity destroys or
    /// zero-fills items in place, and a larger one moves the items into a buffer grown by the
    /// grow-by (or size/8 within 4..1024 where that is 0).
    /// </summary>
    internal static void SetSize(CArray<ListItemData>* array, int nNewSize, int nGrowBy)
    {
        if (nNewSize < 0)
        {
            AfxThrowInvalidArgException();
        }
        if (nGrowBy >= 0)
        {
            *(int*)((byte*)array + 16) = nGrowBy;
        }
        int data = *(int*)((byte*)array + 4);
        int size = *(int*)((byte*)array + 8);
        int capacity = *(int*)((byte*)array + 12);
        if (nNewSize == 0)
        {
            if (data != 0)
            {
                for (int index = 0; index < size; index++)
                {
                    Destruct((ListItemData*)(data + index * 36));
                }
                free((uint)data);
                *(int*)((byte*)array + 4) = 0;
            }
            capacity = 0;
        }
        else if (data == 0)
        {
            capacity = Math.Max(nNewSize, *(int*)((byte*)array + 16));
            *(int*)((byte*)array + 4) = (int)@new((uint)(capacity * 36));
        }
        else if (nNewSize <= capacity)
        {
            if (nNewSize > size)
            {
                NativeMemory.Clear((void*)(data + size * 36), (nuint)((nNewSize - size) * 36));
            }
            for (int index = nNewSize; index < size; index++)
            {
                Destruct((ListItemData*)(data + index * 36));
            }
        }
        else
        {
            int growBy = *(int*)((byte*)array + 16);
            if (growBy == 0)
            {
                growBy = Math.Clamp(size / 8, 4, 1024);
            }
            capacity = Math.Max(nNewSize, capacity + growBy);
            void* newData = @new((uint)(capacity * 36));
            CheckedMemcpy(newData, (uint)(capacity * 36), (void*)data, (uint)(size * 36));
            free((uint)data);
            *(int*)((byte*)array + 4) = (int)newData;
        }
        *(int*)((byte*)array + 8) = nNewSize;
        *(int*)((byte*)array + 12) = capacity;
    }
    /// <summary>The main frame's message map: WM_GETMINMAXINFO to OnGetMinMaxInfo.</summary>
    internal static AFX_MSGMAP* GetMainFrameMessageMap()
    {
        if (frameMessageMap == null)
        {
            frameMessageMap = BEGIN_MESSAGE_MAP(0, 0x24, AfxSig_vMMI, (nint)(delegate*<CMainFrame*, tagMINMAXINFO*, void>)&OnGetMinMaxInfo);
        }
        return frameMessageMap;
    }
    internal static CMainFrame* Construct(CMainFrame* frame)
    {
        *(int*)frame = ClassTable(ref frameTable, (nint)(delegate*<CMainFrame*, AFX_MSGMAP*>)&GetMessageMap, 0);
        return frame;
    }
    /// <summary>
    /// The start, as Windows and MFC run the program: the app, the main frame and its view, a new
    /// document, then the Convert dialog with its busy bar until the user closes it (a line on
    /// standard input, or its end).
    /// </summary>
    internal static int Main()
    {
        var app = (CPDFMergeSplitApp*)@new(512);
        *(int*)((byte*)AfxGetModuleState() + 4) = (int)app;
        var frame = (CMainFrame*)CreateMainFrameObject();
        byte* cs = (byte*)@new(48);
        PreCreateWindow(frame, (tagCREATESTRUCTA*)cs);
        int frameWindow = CreateWindowExA(0, "AfxFrameOrView", "PDFMergeSplit", *(uint*)(cs + 32), 0, 0, 0, 0, 0, 0, null, frame);
        var view = (CPDFMergeSplitView*)CreateViewObject();
        // AFX_WS_DEFAULT_VIEW, in the pane AFX_IDW_PANE_FIRST.
        *(uint*)(cs + 32) = 0x50800000;
        PreCreateWindow(view, (tagCREATESTRUCTA*)cs);
        CreateWindowExA(0, "AfxFrameOrView", null, *(uint*)(cs + 32), 0, 0, 0, 0, frameWindow, 0xE900, null, view);
        OnNewDocument((CPDFMergeSplitDoc*)@new(128));
        var dialog = Construct((CDialogConvert*)@new(580));
        // There are no dialog templates here: the ID only names the dialog.
        Create((CDialog*)dialog, 130u, (CWnd*)frame);
        var exchange = (CDataExchange*)@new(8);
        *(int*)((byte*)exchange + 4) = (int)dialog;
        DoDataExchange(dialog, exchange);
        OnInitDialog(dialog);
        Console.ReadLine();
        SendMessageA(*(int*)((byte*)dialog + 232), 0x408, 0, 0);
        return ExitInstance(app);
    }
}
