/*
 * Asks the Windows InternetGetConnectedState function whether the machine reports a connection,
 * and ignores the returned connection flags.
 */
using System.Runtime.InteropServices;

namespace Quavevia.Revit.DB
{
    public class McInternet
    {
        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int Description, int ReservedValue);

        public static bool IsConnectedToInternet()
        {
            int desc;
            return InternetGetConnectedState(out desc, 0);
        }
    }
}
