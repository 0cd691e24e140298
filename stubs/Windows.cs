// Stand-in for the Windows window manager, GDI and threads, and for MFC's message dispatch and the
// CWnd base members that the program calls. Windows, DCs and GDI objects live in tables here;
// their handles are small positive ints.
using System;
using System.Collections.Generic;
using System.Threading;

unsafe partial class Module1
{
    internal class Window
    {
        internal int Parent, Id, Width, Height, Enabled = 1, Font, ItemCount, Invalidated;
        internal uint Style;
        internal nint Object;
        internal readonly Dictionary<int, int> ColumnWidths = new();
    }
    /// <summary>What was drawn on a DC (Kind "fill" or "rectangle") and what is selected into it.</summary>
    internal class Gdi
    {
        internal readonly List<(string Kind, int Left, int Top, int Right, int Bottom, uint Color)> Drawn = new();
        internal int Selected;
    }
    internal static readonly List<Window> windows = new() { null };
    internal static readonly Dictionary<int, Gdi> gdiObjects = new();
    static readonly List<Thread> threads = new() { null };
    // How a message-map entry's pfn is called.
    internal const int AfxSig_lwl = 1, AfxSig_vwii = 2, AfxSig_vv = 3, AfxSig_vMMI = 4;

    internal static Window GetWindow(int hWnd)
    {
        lock (windows)
        {
            return hWnd > 0 && hWnd < windows.Count ? windows[hWnd] : null;
        }
    }
    internal static Gdi GetGdi(int handle)
    {
        if (!gdiObjects.TryGetValue(handle, out var gdi))
        {
            gdiObjects[handle] = gdi = new Gdi();
        }
        return gdi;
    }
    /// <summary>BEGIN_MESSAGE_MAP .. END_MESSAGE_MAP: a map in unmanaged memory with the entries
    /// given as (message, signature, handler) and the closing entry.</summary>
    internal static AFX_MSGMAP* BEGIN_MESSAGE_MAP(nint pfnGetBaseMap, params nint[] entries)
    {
        int count = entries.Length / 3;
        var map = (AFX_MSGMAP*)@new((uint)(sizeof(AFX_MSGMAP) + (count + 1) * sizeof(AFX_MSGMAP_ENTRY)));
        map->pfnGetBaseMap = pfnGetBaseMap;
        map->lpEntries = (AFX_MSGMAP_ENTRY*)(map + 1);
        for (int i = 0; i < count; i++)
        {
            map->lpEntries[i].nMessage = (uint)entries[3 * i];
            map->lpEntries[i].nSig = entries[3 * i + 1];
            map->lpEntries[i].pfn = entries[3 * i + 2];
        }
        return map;
    }
    /// <summary>CWnd::OnWndMsg: finds the message in the object's map, then in its base maps. The
    /// object's first 4 bytes point at its table: [0] GetMessageMap, [1] PreSubclassWindow.</summary>
    static bool OnWndMsg(nint target, uint message, uint wParam, int lParam, out int result)
    {
        result = 0;
        if (target == 0 || *(int*)target == 0)
        {
            return false;
        }
        void* obj = (void*)target;
        nint* table = (nint*)(uint)*(int*)target;
        for (AFX_MSGMAP* map = ((delegate*<void*, AFX_MSGMAP*>)table[0])(obj); map != null;
             map = map->pfnGetBaseMap == 0 ? null : ((delegate*<AFX_MSGMAP*>)map->pfnGetBaseMap)())
        {
            for (AFX_MSGMAP_ENTRY* entry = map->lpEntries; entry->nSig != 0; entry++)
            {
                if (entry->nMessage != message)
                {
                    continue;
                }
                switch (entry->nSig)
                {
                case AfxSig_lwl:
                    result = ((delegate*<void*, uint, int, int>)entry->pfn)(obj, wParam, lParam);
                    break;
                case AfxSig_vwii:
                    ((delegate*<void*, uint, int, int, void>)entry->pfn)(obj, wParam, (ushort)lParam, (ushort)(lParam >> 16));
                    break;
                case AfxSig_vv:
                    ((delegate*<void*, void>)entry->pfn)(obj);
                    break;
                case AfxSig_vMMI:
                    ((delegate*<void*, void*, void>)entry->pfn)(obj, (void*)(uint)lParam);
                    break;
                }
                return true;
            }
        }
        return false;
    }
    internal static int CreateWindowExA(uint dwExStyle, string lpClassName, string lpWindowName, uint dwStyle, int X, int Y,
        int nWidth, int nHeight, int hWndParent, int hMenu, void* hInstance, void* lpParam)
    {
        var window = new Window { Parent = hWndParent, Id = hMenu, Style = dwStyle, Width = nWidth, Height = nHeight, Object = (nint)lpParam };
        int hWnd;
        lock (windows)
        {
            windows.Add(window);
            hWnd = windows.Count - 1;
        }
        if (lpParam != null)
        {
            *(int*)((byte*)lpParam + 32) = hWnd;
        }
        string line = $"CreateWindowExA: hwnd {hWnd} style 0x{dwStyle:X8}";
        if (hWndParent == 0)
        {
            byte* info = (byte*)@new(40);
            if (OnWndMsg(window.Object, 0x24, 0, (int)info, out _))
            {
                line += $" min {*(int*)(info + 24)} x {*(int*)(info + 28)}";
            }
            free(info);
        }
        Console.WriteLine(line);
        return hWnd;
    }
    internal static int SendMessageA(int hWnd, uint Msg, uint wParam, int lParam)
    {
        var window = GetWindow(hWnd);
        int result = 0;
        if (window == null || OnWndMsg(window.Object, Msg, wParam, lParam, out result))
        {
            return result;
        }
        switch (Msg)
        {
        case 4100:
            return window.ItemCount;
        case 4126:
            window.ColumnWidths[(int)wParam] = lParam;
            return 1;
        case 48:
            window.Font = (int)wParam;
            break;
        }
        return 0;
    }
    internal static int SendMessageA(int hWnd, uint Msg, void* wParam, int lParam)
    {
        return SendMessageA(hWnd, Msg, (uint)wParam, lParam);
    }
    internal static int MoveWindow(int hWnd, int X, int Y, int nWidth, int nHeight, int bRepaint)
    {
        var window = GetWindow(hWnd);
        window.Width = nWidth;
        window.Height = nHeight;
        SendMessageA(hWnd, 5, 0, nHeight << 16 | (ushort)nWidth);
        return 1;
    }
    internal static int InvalidateRect(int hWnd, void* lpRect, int bErase)
    {
        var window = GetWindow(hWnd);
        if (window == null)
        {
            return 0;
        }
        Console.WriteLine($"InvalidateRect: hwnd {hWnd} count {Interlocked.Increment(ref window.Invalidated)}");
        return 1;
    }
    internal static int GetClientRect(int hWnd, tagRECT* lpRect)
    {
        var window = GetWindow(hWnd);
        int* rect = (int*)lpRect;
        rect[0] = rect[1] = 0;
        rect[2] = window?.Width ?? 0;
        rect[3] = window?.Height ?? 0;
        return window == null ? 0 : 1;
    }
    internal static int EnableWindow(int hWnd, int bEnable)
    {
        var window = GetWindow(hWnd);
        int wasDisabled = window.Enabled == 0 ? 1 : 0;
        window.Enabled = bEnable != 0 ? 1 : 0;
        return wasDisabled;
    }
    internal static uint GetSysColor(int nIndex)
    {
        return nIndex == 15 ? 0xF0F0F0u : 0u;
    }
    internal static void Sleep(uint dwMilliseconds)
    {
        Thread.Sleep((int)dwMilliseconds);
    }
    /// <summary>CWnd::GetStyle.</summary>
    internal static uint GetStyle(CWnd* window)
    {
        return GetWindow(*(int*)((byte*)window + 32))?.Style ?? 0;
    }
    /// <summary>CStatic::PreSubclassWindow: nothing to do here.</summary>
    internal static void PreSubclassWindow(CWnd* window)
    {
    }
    /// <summary>CWnd::OnSize: the default handling does nothing here.</summary>
    internal static void OnSize(CWnd* window)
    {
    }
    /// <summary>CWnd::OnSysColorChange: the default handling does nothing here.</summary>
    internal static void OnSysColorChange(CWnd* window)
    {
    }
    /// <summary>CDC::FillSolidRect, on the DC's handle at +4.</summary>
    internal static void FillSolidRect(CDC* dc, tagRECT* lpRect, uint clr)
    {
        int* rect = (int*)lpRect;
        GetGdi(*(int*)((byte*)dc + 4)).Drawn.Add(("fill", rect[0], rect[1], rect[2], rect[3], clr));
    }
    internal static int Rectangle(int hdc, int left, int top, int right, int bottom)
    {
        var gdi = GetGdi(hdc);
        gdi.Drawn.Add(("rectangle", left, top, right, bottom, (uint)gdi.Selected));
        return 1;
    }
    /// <summary>SelectObject: selects h into the DC and returns what was selected.</summary>
    internal static void* SelectObject(uint hdc, void* h)
    {
        var gdi = GetGdi((int)hdc);
        int old = gdi.Selected;
        gdi.Selected = (int)h;
        return (void*)old;
    }
    /// <summary>CGdiObject::DeleteObject: releases the handle at +4.</summary>
    internal static int DeleteObject(CGdiObject* obj)
    {
        int handle = *(int*)((byte*)obj + 4);
        *(int*)((byte*)obj + 4) = 0;
        return handle != 0 && gdiObjects.Remove(handle) ? 1 : 0;
    }
    /// <summary>CDC::DeleteDC: releases the DC at +4.</summary>
    internal static int DeleteDC(CDC* dc)
    {
        return DeleteObject((CGdiObject*)dc);
    }
    /// <summary>Runs proc(param) on a new thread; the CWinThread holds the thread's handle at +4.</summary>
    internal static void* AfxBeginThread(delegate*<void*, uint> pfnThreadProc, void* pParam)
    {
        var thread = new Thread(() => pfnThreadProc(pParam)) { IsBackground = true };
        byte* winThread = (byte*)@new(64);
        lock (threads)
        {
            threads.Add(thread);
            *(int*)(winThread + 4) = threads.Count - 1;
        }
        thread.Start();
        return winThread;
    }
    /// <summary>0 when the thread has ended, WAIT_TIMEOUT (258) when it is still running.</summary>
    internal static uint WaitForSingleObject(int hHandle, uint dwMilliseconds)
    {
        Thread thread;
        lock (threads)
        {
            thread = threads[hHandle];
        }
        return thread.Join((int)dwMilliseconds) ? 0u : 258u;
    }
    /// <summary>Attaches the dialog's child with the ID to the control, making it at a default size
    /// where there is none (no dialog templates here), then calls the control's PreSubclassWindow.
    /// The CDataExchange holds the dialog at +4.</summary>
    internal static void DDX_Control(CDataExchange* pDX, int nIDC, CWnd* rControl)
    {
        int parent = *(int*)((byte*)(uint)*(int*)((byte*)pDX + 4) + 32);
        int child = 0;
        lock (windows)
        {
            child = windows.FindIndex(w => w != null && w.Parent == parent && w.Id == nIDC);
        }
        if (child > 0)
        {
            GetWindow(child).Object = (nint)rControl;
            *(int*)((byte*)rControl + 32) = child;
        }
        else
        {
            CreateWindowExA(0, null, null, 0x50000000, 0, 0, 220, 20, parent, nIDC, null, rControl);
        }
        nint* table = (nint*)(uint)*(int*)rControl;
        if (table != null && table[1] != 0)
        {
            ((delegate*<CWnd*, void>)table[1])(rControl);
        }
    }
}
