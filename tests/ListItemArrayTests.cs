/*
 * Tests the array of 36-byte list items: serialization, bounds checks, removal, resizing and the
 * checked copy. Items fills each item with distinct bytes so any shift, loss or stray zero shows
 * when the raw buffer is compared. The array header holds the data pointer at offset 4, the item
 * count at 8 and a third field at 12.
 */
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
    static CArray<ListItemData>* Items(int size)
    {
        var array = (CArray<ListItemData>*)@new(20);
        SetSize(array, size, -1);
        // Byte i of the buffer gets i + 1, wrapping past 255, so neighbouring items differ.
        for (int i = 0; i < size * 36; i++)
        {
            ((byte*)ElementAt(array, i / 36))[i % 36] = (byte)(i + 1);
        }
        return array;
    }
    /// <summary>
    /// Reads the count times 36 bytes from the data pointer, so only live items are compared.
    /// </summary>
    static byte[] Bytes(CArray<ListItemData>* array) => new Span<byte>((void*)At(array, 4), At(array, 8) * 36).ToArray();

    [Fact]
    public void SerializeStoresAndLoadsTheItems()
    {
        var stored = Items(3);
        var file = new MemoryStream();
        Serialize(stored, OpenArchive(file, 0));
        var loaded = (CArray<ListItemData>*)@new(20);
        Serialize(loaded, OpenArchive(new MemoryStream(file.ToArray()), 1));
        Assert.Equal(3, At(loaded, 8));
        Assert.Equal(Bytes(stored), Bytes(loaded));
        var cut = OpenArchive(new MemoryStream(file.ToArray()[..50]), 1);
        // Loading from only the first 50 bytes of a three-item archive throws with cause 3.
        Assert.Equal(3, Assert.Throws<CArchiveException>(() => Serialize((CArray<ListItemData>*)@new(20), cut)).m_cause);
    }

    [Fact]
    public void ElementAtOutsideTheArrayThrows()
    {
        var array = Items(2);
        Assert.Throws<CInvalidArgException>(() => { ElementAt(array, -1); });
        Assert.Throws<CInvalidArgException>(() => { ElementAt(array, 2); });
    }

    [Fact]
    public void RemoveAtShiftsTheTailAndRejectsBadRanges()
    {
        var array = Items(4);
        byte[] before = Bytes(array);
        RemoveAt(array, 1, 1);
        // Removing item 1 of four leaves item 0 followed by items 2 and 3, the bytes from 72 on
        // moved down.
        Assert.Equal(before[..36].Concat(before[72..]), Bytes(array));
        Assert.Throws<CInvalidArgException>(() => RemoveAt(array, 2, 2));
        Assert.Throws<CInvalidArgException>(() => RemoveAt(array, -1, 1));
        // A count of int.MaxValue must be rejected rather than wrap to a small range.
        Assert.Throws<CInvalidArgException>(() => RemoveAt(array, 1, int.MaxValue));
    }

    [Fact]
    public void SetSizeKeepsItemsZeroFillsNewOnesAndRemoveAllFrees()
    {
        var array = Items(3);
        byte[] before = Bytes(array);
        SetSize(array, 40, -1);
        Assert.Equal(before, Bytes(array)[..108]);
        Assert.All(Bytes(array)[108..], b => Assert.Equal(0, b));
        SetSize(array, 2, -1);
        SetSize(array, 3, -1);
        // Shrinking to 2 then growing to 3 zeroes the third item instead of bringing back its old
        // bytes.
        Assert.All(Bytes(array)[72..], b => Assert.Equal(0, b));
        Assert.Throws<CInvalidArgException>(() => SetSize(array, -1, -1));
        RemoveAll(array);
        // RemoveAll clears the pointer, the count and the field at 12.
        Assert.Equal(new[] { 0, 0, 0 }, new[] { At(array, 4), At(array, 8), At(array, 12) });
    }

    [Fact]
    public void CopyFaultsThrowInvalidArgument()
    {
        var dest = @new(8);
        // Copying 16 bytes into an 8-byte destination, or from a null source, throws instead of
        // copying.
        Assert.Throws<CInvalidArgException>(() => CheckedMemcpy(dest, 8, @new(16), 16));
        Assert.Throws<CInvalidArgException>(() => CheckedMemcpy(dest, 8, null, 4));
    }
}
