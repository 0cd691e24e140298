/*
 * Checks dialog set-up, control binding and the file dialog by creating each dialog window,
 * running its data exchange and reading bound control ids and state at byte offsets. The convert
 * dialog embeds the busy bar at offset 200 and starts its animation in OnInitDialog, so that test
 * must stop it with the end message before finishing.
 */
using System.Runtime.InteropServices;
using System.Threading;
using PDFMerge;
using Xunit;
using static Fields;
using static Module1;

public unsafe class DialogTests
{
    [Fact]
    public void ConvertDialogSetsUpAndStartsItsBusyBar()
    {
        var dialog = Construct((CDialogConvert*)@new(580));
        DoDataExchange(dialog, Exchange(dialog));
        byte* busy = (byte*)dialog + 200;
        Assert.Equal(1001, GetWindow(At(busy, 32)).Id);
        // A second control 464 bytes into the dialog is bound to id 1000.
        Assert.Equal(1000, GetWindow(At(dialog, 464 + 32)).Id);
        Assert.Equal(1, OnInitDialog(dialog));
        // OnInitDialog publishes the dialog in the shared pDialog, which Main and the app tests
        // read.
        Assert.True(pDialog == dialog);
        Assert.Equal(new[] { 250, -100, 100, 1, 20, 5, 1, 1 },
            new[] { At(busy, 176), At(busy, 184), At(busy, 188), At(busy, 144), At(busy, 116), At(busy, 204), At(busy, 200), At(busy, 196) });
        // At least two invalidations within 700 ms show OnInitDialog started the animation.
        Thread.Sleep(700);
        Assert.True(GetWindow(At(busy, 32)).Invalidated >= 2);
        SendMessageA(At(busy, 32), 0x408, 0, 0);
        Assert.Equal(0, At(busy, 168));
    }

    [Fact]
    public void PropertiesDialogBindsItsFiveControls()
    {
        var dialog = (CDialogPDFProperties*)@new(764);
        DoDataExchange(dialog, Exchange(dialog));
        int[] ids = { 1020, 1021, 1022, 1023, 1012 }, offsets = { 184, 300, 416, 532, 648 };
        for (int i = 0; i < ids.Length; i++)
        {
            Assert.Equal(ids[i], GetWindow(At(dialog, offsets[i] + 32)).Id);
        }
        // A signature of 0 in the first entry is the end marker, so the properties dialog maps no
        // messages.
        Assert.Equal(0, GetMessageMap(dialog)->lpEntries->nSig);
    }

    [Fact]
    public void FileDialogReturnsTheSelectionOrCancels()
    {
        var dialog = (CFECFileDialog*)@new(532);
        At(dialog, 520) = (int)@new(16);
        At(dialog, 524) = (int)@new(16);
        var buffer = (byte*)@new(65535);
        At(dialog, 528) = (int)buffer;
        fileDialogSelection = new[] { "/pdf/a.pdf", "/pdf/b.pdf" };
        Assert.Equal(1, DoModal(dialog));
        Assert.Equal(new[] { 0, 0, (int)buffer, 65535 },
            new[] { At(dialog, 520), At(dialog, 524), At(GetOFN((CFileDialog*)dialog), 28), At(GetOFN((CFileDialog*)dialog), 32) });
        // A multiple selection is written as the folder, then each file name, each
        // null-terminated, with a second null at the end.
        Assert.Equal("/pdf\0a.pdf\0b.pdf\0\0", Marshal.PtrToStringAnsi((nint)buffer, 18));
        fileDialogSelection = null;
        Assert.Equal(2, DoModal(dialog));
        fileDialogSelection = new[] { "/pdf/" + new string('x', 70000) };
        Assert.Equal(2, DoModal(dialog));
        // A selection longer than the 65535-byte buffer cancels, and 12291 is the common-dialog
        // error for a buffer too small.
        Assert.Equal(12291u, CommDlgExtendedError());
    }

    [Fact]
    public void WindowHelpersReachTheirWindow()
    {
        var list = (CListCtrl*)@new(116);
        var window = GetWindow(CreateWindowExA(0, "SysListView32", null, 0x50000000, 0, 0, 80, 60, 0, 0, null, list));
        SetColumnWidth(list, 0, 70000);
        // Only the low 16 bits of the width reach the column, so 70000 becomes 4464.
        Assert.Equal(70000 & 0xFFFF, window.ColumnWidths[0]);
        window.Font = 5;
        SetFont((CWnd*)list, null, 1);
        Assert.Equal(0, window.Font);
        DisableWindow((CWnd*)list);
        Assert.Equal(0, window.Enabled);
        EnableWindow((CWnd*)list);
        Assert.Equal(1, window.Enabled);
        window.ItemCount = 3;
        Assert.Equal(3, GetItemCount(list));
    }
}
