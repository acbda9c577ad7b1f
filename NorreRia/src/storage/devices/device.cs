/*
 * Holds one row of device data: table reference, cross reference, name, entry and exit reader
 * names with their refs, serial, and verification and register settings.
 */
using System.Data.OleDb;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Schema;
using System.Data.SqlClient;

namespace LanbeVel
{
    #region classDevice

    // Device Class for connecting to device data

    public class device
    {
        /// <summary>
        /// Integer keys and reader refs are typed as int, while verify and register settings are
        /// kept as strings.
        /// </summary>
        public int tbl_ref { get; set; }
        public int xref { get; set; }
        public string name { get; set; }
        public string entryreader { get; set; }
        public int entryreaderRef { get; set; }
        public string exitreader { get; set; }
        public int exitreaderRef { get; set; }
        public string serial { get; set; }
        public string verify { get; set; }
        public string register { get; set; }
        public string SetVerify { get; set; }
        public string CheckRegis { get; set; }

    }

    #endregion
}
