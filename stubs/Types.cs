// Stand-in for the MFC and Win32 types: opaque, read by byte offset, but for the message map.
struct CWnd { }
struct CDC { }
struct CRect { }
struct tagRECT { }
struct CBitmap { }
struct CGdiObject { }
struct CObject { }
struct CDocument { internal struct CDocumentAdapter { } }
namespace ATL { struct IDocument { } }
struct CRuntimeClass { }
struct CArchive { }
struct CListCtrl { }
struct CFont { }
struct CDataExchange { }
struct CDialog { }
struct CFileDialog { }
struct CWinApp { }
struct CWinAppEx { }
struct tagCREATESTRUCTA { }
struct tagMINMAXINFO { }
struct CFrameWndEx { }
struct CDockablePane { }
struct CPaneFrameWnd { }
struct CMFCPopupMenu { }
struct CPane { }
struct CMFCToolTipInfo { }
struct CDumpContext { }
struct CView { }
struct CArray<TYPE> { }
/// <summary>A class's message map: its base map's getter (or 0) and its entries.</summary>
unsafe struct AFX_MSGMAP { internal nint pfnGetBaseMap; internal AFX_MSGMAP_ENTRY* lpEntries; }
/// <summary>One entry; nSig says how pfn is called (Module1.AfxSig_*), and 0 ends the map.</summary>
struct AFX_MSGMAP_ENTRY { internal uint nMessage, nCode, nID, nLastID; internal nint nSig; internal nint pfn; }
