using Xunit;
using static Module1;

// The window, GDI and thread tables of the stand-ins are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static unsafe class Fields
{
    /// <summary>The int at a byte offset of an object.</summary>
    internal static ref int At(void* obj, int offset) => ref *(int*)((byte*)obj + offset);

    /// <summary>A CDataExchange for the dialog, whose window is made with CDialog::Create first.</summary>
    internal static CDataExchange* Exchange(void* dialog)
    {
        Create((CDialog*)dialog, 130u, null);
        var exchange = (CDataExchange*)@new(8);
        At(exchange, 4) = (int)dialog;
        return exchange;
    }
}
