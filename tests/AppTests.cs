/*
 * Checks the program's start-up path, the application lookup, new-document state and main-frame
 * sizing by calling library functions on raw memory blocks and reading ints at fixed byte offsets.
 */
using System;
using System.IO;
using PDFMerge;
using Xunit;
using static Fields;
using static Module1;

public unsafe class AppTests
{
    [Fact]
    public void StartRunsTheBusyBarUntilTheInputLine()
    {
        // One newline supplies the input line Main waits for, so the test does not block on the
        // console.
        Console.SetIn(new StringReader("\n"));
        Assert.Equal(0, Main());
        Assert.True(AfxGetApp() != null);
        // The busy bar lies 200 bytes into the dialog, and zero at its offset 168 is what the
        // busy-bar tests read once the animation has ended.
        Assert.Equal(0, At((byte*)pDialog + 200, 168));
    }

    [Fact]
    public void AfxGetAppIsTheAppAndExitInstanceReturnsTheExitCode()
    {
        var app = (CPDFMergeSplitApp*)@new(512);
        // Storing the app pointer at offset 4 of the module state is what AfxGetApp then returns.
        At(AfxGetModuleState(), 4) = (int)app;
        Assert.True(AfxGetApp() == (CWinApp*)app);
        Assert.Equal(0, ExitInstance(app));
    }

    [Fact]
    public void NewDocumentIsNotModified()
    {
        var document = (CPDFMergeSplitDoc*)@new(128);
        SetModifiedFlag((CDocument*)document, 1);
        Assert.Equal(1, OnNewDocument(document));
        Assert.Equal(0, IsModified((CDocument*)document));
    }

    [Fact]
    public void MainFrameSetsItsStyleAndMinimumSizeThroughItsMap()
    {
        var frame = (CMainFrame*)CreateMainFrameObject();
        var cs = (tagCREATESTRUCTA*)@new(48);
        Assert.Equal(1, PreCreateWindow(frame, cs));
        Assert.Equal(0x00CF0010, At(cs, 32));
        int hWnd = CreateWindowExA(0, null, null, 0x00CF0010, 0, 0, 0, 0, 0, 0, null, frame);
        var info = @new(40);
        // 0x24 is WM_GETMINMAXINFO, and offsets 24 and 28 of the 40-byte MINMAXINFO hold the
        // minimum tracking size.
        SendMessageA(hWnd, 0x24, 0, (int)info);
        Assert.Equal(new[] { 900, 600 }, new[] { At(info, 24), At(info, 28) });
    }
}
