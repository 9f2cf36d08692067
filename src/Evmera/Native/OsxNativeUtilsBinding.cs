using System.Runtime.InteropServices;

namespace Evmera.Native
{
    /// <summary>
    /// Binding to the macOS utilities bundle.
    /// </summary>
    internal class OsxNativeUtilsBinding : IOsxNativeUtils
    {
        private const string LIBRARY = "EvmeraNativeUtils";

        [DllImport(LIBRARY)] private static extern string GetSystemLocale();

        string IOsxNativeUtils.GetSystemLocale() => GetSystemLocale();
    }
}
