// Stand-in for Excel interop (Microsoft.Office.Interop.Excel): the enums the project calls, with Excel's values. Written for this project; not the host's code.
namespace Microsoft.Office.Interop.Excel;

public enum XlFileFormat { xlWorkbookNormal = -4143, xlOpenXMLWorkbook = 51 }
public enum XlSaveAsAccessMode { xlExclusive = 3 }
public enum XlPlatform { xlWindows = 2 }
public enum XlSearchOrder { xlByRows = 1, xlByColumns = 2 }
public enum XlSearchDirection { xlPrevious = 2 }
public enum XlVAlign { xlVAlignCenter = -4108 }
