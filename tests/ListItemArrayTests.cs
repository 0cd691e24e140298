using System;
using System.IO;
using System.Linq;
using PDFMerge;
using Xunit;
using static Fields;
using static Module1;

public unsafe class ListItemArrayTests
{
    /// <summary>An array of the size whose items have distinct bytes.</summary>
    static bw* Items(int size)
    {
        var array = (bw*)@new(20);
        avr(array, size, -1);
        for (int i = 0; i < size * 36; i++)
        {
            ((byte*)avl(array, i / 36))[i % 36] = (byte)(i + 1);
        }
        return array;
    }
    static byte[] Bytes(bw* array) => new Span<byte>((void*)At(array, 4), At(array, 8) * 36).ToArray();

    [Fact]
    public void SerializeStoresAndLoadsTheItems()
    {
        var stored = Items(3);
        var file = new MemoryStream();
        avp(stored, OpenArchive(file, 0));
        var loaded = (bw*)@new(20);
        avp(loaded, OpenArchive(new MemoryStream(file.ToArray()), 1));
        Assert.Equal(3, At(loaded, 8));
        Assert.Equal(Bytes(stored), Bytes(loaded));
        var cut = OpenArchive(new MemoryStream(file.ToArray()[..50]), 1);
        Assert.Equal(3, Assert.Throws<CArchiveException>(() => avp((bw*)@new(20), cut)).m_cause);
    }

    [Fact]
    public void ElementAtOutsideTheArrayThrows()
    {
        var array = Items(2);
        Assert.Throws<CInvalidArgException>(() => { avl(array, -1); });
        Assert.Throws<CInvalidArgException>(() => { avl(array, 2); });
    }

    [Fact]
    public void RemoveAtShiftsTheTailAndRejectsBadRanges()
    {
        var array = Items(4);
        byte[] before = Bytes(array);
        avn(array, 1, 1);
        Assert.Equal(before[..36].Concat(before[72..]), Bytes(array));
        Assert.Throws<CInvalidArgException>(() => avn(array, 2, 2));
        Assert.Throws<CInvalidArgException>(() => avn(array, -1, 1));
        Assert.Throws<CInvalidArgException>(() => avn(array, 1, int.MaxValue));
    }

    [Fact]
    public void SetSizeKeepsItemsZeroFillsNewOnesAndRemoveAllFrees()
    {
        var array = Items(3);
        byte[] before = Bytes(array);
        avr(array, 40, -1);
        Assert.Equal(before, Bytes(array)[..108]);
        Assert.All(Bytes(array)[108..], b => Assert.Equal(0, b));
        avr(array, 2, -1);
        avr(array, 3, -1);
        Assert.All(Bytes(array)[72..], b => Assert.Equal(0, b));
        Assert.Throws<CInvalidArgException>(() => avr(array, -1, -1));
        avk(array);
        Assert.Equal(new[] { 0, 0, 0 }, new[] { At(array, 4), At(array, 8), At(array, 12) });
    }

    [Fact]
    public void CopyFaultsThrowInvalidArgument()
    {
        var dest = @new(8);
        Assert.Throws<CInvalidArgException>(() => avt(dest, 8, @new(16), 16));
        Assert.Throws<CInvalidArgException>(() => avt(dest, 8, null, 4));
    }
}
