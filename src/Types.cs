namespace PDFMerge
{
    // The program's own classes. The code reads each of them by byte offset, so they stay opaque.
    struct CKCBusyProgressCtrl { }
    struct CDialogConvert { }
    struct CDialogPDFProperties { }
    struct CFECFileDialog { }
    struct CPDFMergeSplitApp { }
    struct CPDFMergeSplitDoc { }
    struct CPDFMergeSplitView { }
    struct CMainFrame { }
    struct ListItemData { }
}
