// Stand-in for the C runtime heap (operator new, free), the unwind helper, memcpy_s and
// memmove_s, and MFC's exception throwers. Blocks come from one region below 2 GB so that the
// program's 32-bit int slots can hold their addresses.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

class CInvalidArgException : Exception { }
class CMemoryException : Exception { }
class CArchiveException : Exception
{
    internal readonly int m_cause;
    internal CArchiveException(int cause) : base("archive exception, cause " + cause) { m_cause = cause; }
}

unsafe partial class Module1
{
    [DllImport("libc.so.6")]
    static extern nint mmap(nint addr, nuint length, int prot, int flags, int fd, nint offset);
    const uint HeapSize = 256 << 20;
    static byte* heapNext, heapEnd;
    static readonly Dictionary<uint, Stack<nint>> freeBlocks = new();

    /// <summary>operator new: a zero-filled block below 2 GB, or null when the region is used up.</summary>
    internal static void* @new(uint size)
    {
        size = (size + 15) & ~15u;
        lock (freeBlocks)
        {
            byte* block;
            if (freeBlocks.TryGetValue(size, out var reuse) && reuse.Count > 0)
            {
                block = (byte*)reuse.Pop();
                NativeMemory.Clear(block, size);
                return block;
            }
            if (heapNext == null)
            {
                // PROT_READ|PROT_WRITE, MAP_PRIVATE|MAP_ANONYMOUS|MAP_FIXED_NOREPLACE.
                for (nint hint = 0x10000000; heapNext == null && hint < 0x70000000; hint += 0x10000000)
                {
                    nint region = mmap(hint, HeapSize, 3, 0x100022, -1, 0);
                    if (region != -1 && region + HeapSize <= 0x80000000)
                    {
                        heapNext = (byte*)region;
                    }
                }
                if (heapNext == null)
                {
                    Console.Error.WriteLine("@new: no region below 2 GB could be mapped for the 32-bit slots");
                    Environment.Exit(3);
                }
                heapEnd = heapNext + HeapSize;
            }
            if (heapEnd - heapNext < size + 16)
            {
                return null;
            }
            *(uint*)heapNext = size;
            block = heapNext + 16;
            heapNext = block + size;
            return block;
        }
    }
    /// <summary>free: gives a block from @new back for reuse.</summary>
    internal static void free(void* pointer)
    {
        if (pointer == null)
        {
            return;
        }
        lock (freeBlocks)
        {
            uint size = *(uint*)((byte*)pointer - 16);
            if (!freeBlocks.TryGetValue(size, out var blocks))
            {
                freeBlocks[size] = blocks = new Stack<nint>();
            }
            blocks.Push((nint)pointer);
        }
    }
    /// <summary>free, for a block whose address is kept in an int slot.</summary>
    internal static void free(uint block)
    {
        free((void*)block);
    }
    internal static void ___CxxCallUnwindDelDtor(delegate*<void*, void> destructor, void* pointer)
    {
        destructor(pointer);
    }
    internal static void AfxThrowInvalidArgException() => throw new CInvalidArgException();
    internal static void AfxThrowMemoryException() => throw new CMemoryException();
    internal static void AfxThrowArchiveException(int cause, int lpszArchiveName) => throw new CArchiveException(cause);
    internal static int memcpy_s(void* dest, uint destSize, void* src, uint count)
    {
        return memmove_s(dest, destSize, src, count);
    }
    /// <summary>The C runtime's checks: EINVAL (22) for a null pointer, ERANGE (34) for a count
    /// larger than the destination; the destination is zeroed where the source was the fault.</summary>
    internal static int memmove_s(void* dest, uint destSize, void* src, uint count)
    {
        if (count == 0)
        {
            return 0;
        }
        if (dest == null)
        {
            return 22;
        }
        if (src == null || count > destSize)
        {
            NativeMemory.Clear(dest, destSize);
            return src == null ? 22 : 34;
        }
        Buffer.MemoryCopy(src, dest, destSize, count);
        return 0;
    }
}
