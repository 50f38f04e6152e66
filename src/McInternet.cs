/*
 * Offers a static internet-connectivity check next to a wininet.dll import, and the check always
 * returns false.
 */
using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;
using HtmlAgilityPack;
using Quavevia.Revit.DB;
using QuaveviaUIAPI;
using System;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Web.UI.WebControls;

namespace Quavevia.Revit.DB
{
    using System.Runtime.CompilerServices;

    /// <summary>
    /// https://stackoverflow.com/questions/2031824/what-is-the-best-way-to-check-for-internet-connectivity-using-net
    /// </summary>
    public class McInternet
    {
        #region IsConnectedToInternet()
        /// <summary>
        /// Declares wininet's InternetGetConnectedState, which returns whether a connection exists
        /// and writes connection flags to Description.
        /// </summary>
        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int Description, int ReservedValue);

        /// <summary>
        /// Returns false in every case, whatever the machine's connection state, so callers always
        /// see no connection.
        /// </summary>
        public static bool IsConnectedToInternet()
        {
            try
            {
                return false;
            }
            catch (Exception e)
            {
                return false;
            }
        }
        #endregion
    }
}
