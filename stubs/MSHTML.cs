// Stands in for the MSHTML interop assembly (Microsoft.mshtml), which no package serves: the
// browser's COM document as LoginWindow reads it, (web.Document as HTMLDocument).body.innerHTML.
// Both are late-bound (IDispatch) declarations of IHTMLDocument2 and IHTMLElement, so only the
// members used are declared. Compiled into ElriRia.exe.
using System.Runtime.InteropServices;

namespace MSHTML
{
    [ComImport, Guid("332C4425-26CB-11D0-B483-00C04FD90119"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface HTMLDocument
    {
        [DispId(1004)]
        IHTMLElement body { get; }
    }

    [ComImport, Guid("3050F1FF-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLElement
    {
        [DispId(-2147417086)]
        string innerHTML { get; set; }
    }
}
