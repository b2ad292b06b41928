/*
 * Stand-in for CefSharp (embedded Chromium, packages CefSharp.Common and CefSharp.WinForms),
 * which is not served here. Two of Form1's files and MainWorker import the namespaces CefSharp and
 * CefSharp.WinForms but name none of their types, so the stand-in only declares the two
 * namespaces; the pictures and maps use the WinForms WebBrowser and System.Drawing instead.
 */
namespace CefSharp
{
}

namespace CefSharp.WinForms
{
}
