/*
 * Exercises the busy and progress bar control through its window messages and direct calls, then
 * reads its state as ints, doubles and bytes at fixed offsets. Each test builds a fresh control
 * bound to a window, so the step count, position, direction, busy type and colour start from the
 * constructor's values. Animation tests depend on a background thread that invalidates the window,
 * so they sleep and count invalidations instead of reading frames.
 */
using System.Threading;
using PDFMerge;
using Xunit;
using static Fields;
using static Module1;

public unsafe class BusyProgressCtrlTests
{
    /// <summary>A control made by its constructor and attached to a 220 x 20 window by DDX_Control.</summary>
    static CKCBusyProgressCtrl* Control(out int hWnd)
    {
        var ctrl = Construct((CKCBusyProgressCtrl*)@new(264));
        DDX_Control(Exchange(@new(200)), 1001, (CWnd*)ctrl);
        // The window handle is only known after DDX_Control has attached a window, and is read
        // from offset 32.
        hWnd = At(ctrl, 32);
        return ctrl;
    }

    [Fact]
    public void SetNumStepsRecalculatesTheBlocks()
    {
        var ctrl = Control(out int hWnd);
        SendMessageA(hWnd, 0x401, 20, 0);
        Assert.Equal(20, At(ctrl, 116));
        // Twenty steps store the count at 116 and the two doubles checked here, 10.0 at 160 and
        // 20.0 at 152.
        Assert.Equal(10.0, *(double*)((byte*)ctrl + 160));
        Assert.Equal(20.0, *(double*)((byte*)ctrl + 152));
    }

    [Fact]
    public void StepItAdvancesFromTheSetPosition()
    {
        var ctrl = Control(out int hWnd);
        SendMessageA(hWnd, 0x402, 5, 0);
        SendMessageA(hWnd, 0x409, 0, 0);
        Assert.Equal(6, At(ctrl, 124));
    }

    [Theory]
    [InlineData(1, 1, 19, 18, -1)]
    [InlineData(2, 1, 19, 0, 1)]
    [InlineData(4, -1, 0, 19, -1)]
    public void StepItTurnsOrWrapsByBusyType(int type, int step, int position, int expected, int expectedStep)
    {
        var ctrl = Control(out int hWnd);
        SendMessageA(hWnd, 0x401, 20, 0);
        At(ctrl, 196) = type;
        At(ctrl, 120) = step;
        At(ctrl, 124) = position;
        StepIt(ctrl);
        Assert.Equal(expected, At(ctrl, 124));
        Assert.Equal(expectedStep, At(ctrl, 120));
    }

    [Fact]
    public void StartBusyAnimatesUntilEndBusy()
    {
        var ctrl = Control(out int hWnd);
        SendMessageA(hWnd, 0x401, 20, 0);
        var window = GetWindow(hWnd);
        int before = window.Invalidated;
        SendMessageA(hWnd, 0x407, 0, 0);
        // One second of animation must yield at least five invalidations, and the position must
        // stay strictly inside 1 to 19.
        Thread.Sleep(1000);
        int position = At(ctrl, 124);
        SendMessageA(hWnd, 0x408, 0, 0);
        Assert.InRange(position, 1, 19);
        Assert.True(window.Invalidated - before >= 5);
        Assert.Equal(0, *((byte*)ctrl + 172));
        Assert.Equal(0, At(ctrl, 168));
        int after = window.Invalidated;
        Thread.Sleep(300);
        // No invalidation in the next 300 ms shows the animation thread has stopped.
        Assert.Equal(after, window.Invalidated);
        // Called without a control, the thread procedure returns 0xFFFFFFFF.
        Assert.Equal(0xFFFFFFFFu, BusyThreadProc(null));
    }

    [Fact]
    public void SetModeEndsTheAnimationAndOnlyLeavesBusyOrProgress()
    {
        var ctrl = Control(out int hWnd);
        SendMessageA(hWnd, 0x407, 0, 0);
        Thread.Sleep(300);
        SendMessageA(hWnd, 0x406, 2, 0);
        Assert.Equal(0, *((byte*)ctrl + 172));
        Assert.Equal(0, At(ctrl, 168));
        Assert.Equal(2, At(ctrl, 180));
        // Type and fill keep the direction and the fill outside busy mode.
        SetBusyType(ctrl, 4);
        SetBusyFill(ctrl, 2);
        // Fill 2 is stored as 1 here and step stays 1, unlike the busy-mode case where type 4
        // turns the step to -1.
        Assert.Equal(new[] { 4, 1, 1 }, new[] { At(ctrl, 196), At(ctrl, 120), At(ctrl, 200) });
        At(ctrl, 180) = 3;
        SendMessageA(hWnd, 0x406, 1, 0);
        // A stored mode of 3 is not replaced when message 0x406 asks for mode 1.
        Assert.Equal(3, At(ctrl, 180));
    }

    [Fact]
    public void BusyTypeFourWithSmoothFillStartsAtTheEnd()
    {
        var ctrl = Control(out int hWnd);
        SendMessageA(hWnd, 0x401, 20, 0);
        SendMessageA(hWnd, 0x40A, 4, 0);
        Assert.Equal(-1, At(ctrl, 120));
        SendMessageA(hWnd, 0x40C, 5, 0);
        SendMessageA(hWnd, 0x40B, 2, 0);
        // With type 4 the step is -1, and smooth fill then sets both 208 and the position at 124
        // to 100.
        Assert.Equal(100, At(ctrl, 208));
        Assert.Equal(100, At(ctrl, 124));
        Assert.Equal(-1, At(ctrl, 120));
    }

    [Fact]
    public void SystemColourIsUsedOnlyWhileTheFlagIsOn()
    {
        var ctrl = Control(out int hWnd);
        SendMessageA(hWnd, 0x414, 0, 0);
        SendMessageA(hWnd, 0x40D, 0x123456, 0);
        SendMessageA(hWnd, 0x15, 0, 0);
        Assert.Equal(0x123456, At(ctrl, 212));
        SendMessageA(hWnd, 0x414, 1, 0);
        // Turning the flag on replaces the set colour 0x123456 with the system colour 0xF0F0F0.
        Assert.Equal(0xF0F0F0, At(ctrl, 212));
        At(ctrl, 212) = 0x123456;
        // 0x15 is WM_SYSCOLORCHANGE: it refreshes the colour only while the flag is on.
        SendMessageA(hWnd, 0x15, 0, 0);
        Assert.Equal(0xF0F0F0, At(ctrl, 212));
    }

    [Fact]
    public void ResizeRefreshesTheRectAndReleasesTheMemoryDC()
    {
        var ctrl = Control(out int hWnd);
        var oldBitmap = @new(8);
        At(oldBitmap, 4) = 31;
        At(ctrl, 236) = 32;
        At(ctrl, 252) = 33;
        // The old bitmap object holds handle 31 at offset 4, the handle put back into the memory
        // DC before it is released.
        At(ctrl, 256) = (int)oldBitmap;
        MoveWindow(hWnd, 0, 0, 300, 30, 1);
        Assert.Equal(new[] { 0, 0, 300, 30 }, new[] { At(ctrl, 128), At(ctrl, 132), At(ctrl, 136), At(ctrl, 140) });
        Assert.Equal(0, At(ctrl, 236));
        Assert.Equal(0, At(ctrl, 252));
        // After the resize both handle fields are zero and GDI object 32 no longer exists.
        Assert.False(gdiObjects.ContainsKey(32));
    }

    [Fact]
    public void DrawBackgroundFillsAndDrawBlockOutlines()
    {
        var ctrl = Control(out _);
        var dc = (CDC*)@new(16);
        At(dc, 4) = 41;
        var rect = (CRect*)@new(16);
        At(rect, 8) = 220;
        At(rect, 12) = 20;
        DrawBackground(ctrl, dc, rect);
        DrawBlock(ctrl, dc, rect);
        // The background fill uses 0xF0F0F0 over the whole 220 x 20 rect, and the block is drawn
        // as an outline with colour 0.
        Assert.Equal(new[] { ("fill", 0, 0, 220, 20, 0xF0F0F0u), ("rectangle", 0, 0, 220, 20, 0u) }, GetGdi(41).Drawn);
    }
}
