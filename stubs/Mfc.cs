// Stand-in for the MFC base classes that the program derives from (CWinApp, CDocument, CView,
// CFrameWndEx, CDialog, CFileDialog with the common file dialog), CArchive, OLE and the module
// state. Only what the program calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

unsafe partial class Module1
{
    static readonly Dictionary<string, nint> runtimeClasses = new();
    static readonly List<Stream> archiveFiles = new();
    static void* moduleState;
    static uint commDlgError;
    /// <summary>The paths that the user picks in the next common file dialog; null for Cancel.</summary>
    internal static string[] fileDialogSelection;

    /// <summary>RUNTIME_CLASS: one record a class, the class name's address at +0.</summary>
    static CRuntimeClass* RuntimeClass(string name)
    {
        lock (runtimeClasses)
        {
            if (!runtimeClasses.TryGetValue(name, out nint record))
            {
                byte* text = (byte*)@new((uint)name.Length + 1);
                Encoding.ASCII.GetBytes(name, new Span<byte>(text, name.Length));
                record = (nint)@new(24);
                *(int*)record = (int)text;
                runtimeClasses[name] = record;
            }
            return (CRuntimeClass*)record;
        }
    }
    internal static CRuntimeClass* GetDialogClass() => RuntimeClass("CDialog");
    internal static CRuntimeClass* GetFileDialogClass() => RuntimeClass("CFileDialog");
    internal static CRuntimeClass* GetDocumentClass() => RuntimeClass("CDocument");
    internal static CRuntimeClass* GetViewClass() => RuntimeClass("CView");
    internal static CRuntimeClass* GetFrameWndExClass() => RuntimeClass("CFrameWndEx");
    internal static void* AfxGetModuleState()
    {
        if (moduleState == null)
        {
            moduleState = @new(64);
        }
        return moduleState;
    }
    /// <summary>No OLE here: nothing to shut down.</summary>
    internal static void AfxOleTerm(int bJustRevoke)
    {
    }
    /// <summary>CWinApp::ExitInstance: the exit code that the message loop ended with, 0 here.</summary>
    internal static int ExitInstance(CWinAppEx* app) => 0;
    /// <summary>CDocument::OnNewDocument: a new document is not modified.</summary>
    internal static int OnNewDocument(CDocument* document)
    {
        *(int*)((byte*)document + 72) = 0;
        return 1;
    }
    internal static int PreCreateWindow(CView* view, tagCREATESTRUCTA* cs) => 1;
    internal static int PreCreateWindow(CFrameWndEx* frame, tagCREATESTRUCTA* cs) => 1;
    internal static void OnGetMinMaxInfo(CFrameWndEx* frame, tagMINMAXINFO* lpMMI)
    {
    }
    internal static int InterlockedIncrement(int* lpAddend) => Interlocked.Increment(ref *lpAddend);
    /// <summary>CDialog::OnInitDialog.</summary>
    internal static int OnInitDialog(CDialog* dialog) => 1;
    /// <summary>CDialog::Create by template name: the dialog's window, a child of the parent's.</summary>
    internal static int Create(CDialog* dialog, ushort lpszTemplateName, CWnd* pParentWnd)
    {
        int parent = pParentWnd == null ? 0 : *(int*)((byte*)pParentWnd + 32);
        CreateWindowExA(0, "#32770", null, 0x40000000, 0, 0, 0, 0, parent, 0, null, dialog);
        return 1;
    }
    /// <summary>CFileDialog::GetOFN: the OPENFILENAME inside the dialog object.</summary>
    internal static void* GetOFN(CFileDialog* dialog) => (byte*)dialog + 120;
    internal static uint CommDlgExtendedError() => commDlgError;
    /// <summary>CFileDialog::DoModal: writes fileDialogSelection at lpstrFile in the explorer
    /// multi-select form when it fits in nMaxFile characters.</summary>
    internal static int DoModal(CFileDialog* dialog)
    {
        commDlgError = 0;
        if (fileDialogSelection == null || fileDialogSelection.Length == 0)
        {
            return 2;
        }
        var parts = new List<string> { fileDialogSelection[0] };
        if (fileDialogSelection.Length > 1)
        {
            parts[0] = Path.GetDirectoryName(fileDialogSelection[0]);
            foreach (string path in fileDialogSelection)
            {
                parts.Add(Path.GetFileName(path));
            }
        }
        byte[] text = Encoding.Default.GetBytes(string.Join("\0", parts) + "\0\0");
        byte* ofn = (byte*)GetOFN(dialog);
        if (text.Length > *(int*)(ofn + 32))
        {
            commDlgError = 12291;
            return 2;
        }
        text.CopyTo(new Span<byte>((void*)(uint)*(int*)(ofn + 28), text.Length));
        return 1;
    }
    /// <summary>The CArchive constructor: an archive over the stream, storing (nMode 0) or loading (1).</summary>
    internal static CArchive* OpenArchive(Stream file, uint nMode)
    {
        byte* archive = (byte*)@new(64);
        lock (archiveFiles)
        {
            archiveFiles.Add(file);
            *(int*)(archive + 4) = archiveFiles.Count - 1;
        }
        *(uint*)(archive + 24) = nMode;
        return (CArchive*)archive;
    }
    static Stream ArchiveFile(CArchive* ar)
    {
        lock (archiveFiles)
        {
            return archiveFiles[*(int*)((byte*)ar + 4)];
        }
    }
    /// <summary>CArchive::Write.</summary>
    internal static void Write(CArchive* ar, void* lpBuf, uint nMax)
    {
        ArchiveFile(ar).Write(new ReadOnlySpan<byte>(lpBuf, (int)nMax));
    }
    /// <summary>CArchive::Read: the bytes read, fewer at the end of the file.</summary>
    internal static uint Read(CArchive* ar, void* lpBuf, uint nMax)
    {
        return (uint)ArchiveFile(ar).ReadAtLeast(new Span<byte>(lpBuf, (int)nMax), (int)nMax, false);
    }
    /// <summary>CArchive::WriteCount: below 0xFFFF in 2 bytes, else 0xFFFF and 4 bytes.</summary>
    internal static void WriteCount(CArchive* ar, uint dwCount)
    {
        ushort escape = 0xFFFF;
        if (dwCount < escape)
        {
            escape = (ushort)dwCount;
        }
        Write(ar, &escape, 2);
        if (escape == 0xFFFF)
        {
            Write(ar, &dwCount, 4);
        }
    }
    /// <summary>CArchive::ReadCount; a file that ends first throws CArchiveException endOfFile (3).</summary>
    internal static uint ReadCount(CArchive* ar)
    {
        ushort count = 0;
        uint wideCount = 0;
        if (Read(ar, &count, 2) != 2 || count == 0xFFFF && Read(ar, &wideCount, 4) != 4)
        {
            AfxThrowArchiveException(3, 0);
        }
        return count == 0xFFFF ? wideCount : count;
    }
}
