/*
 * Holds the server's process-wide state in static members: database paths, connection settings,
 * values read from Devices.mdb, the fields of the last message received, and the device chosen on
 * the Devices page. The listener thread writes the message fields and the pages read and write the
 * rest. Values live until overwritten, and nothing here takes a lock. Decode turns a stored
 * registration key into text through HEX2ASCII, so a caller can compare it with a device serial.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace LanbeVel
{
    public static class Class_References
    {
        // Softwin3 databases
        public static string DBType { get; set; }
        /// <summary>
        /// Fixed default locations. These are plain public fields, so any code can point them
        /// elsewhere at run time.
        /// </summary>
        public static string SW3_Path_SW3Card_DB = @"c:\softwin3\database\card.mdb";
        public static string Path_Visitor_DB = @"c:\softwin3\database\visitor.mdb";
        public static string Path_Photo = @"c:\softwin3\photo";

        public static string SQL_InstanceName { get; set; }
        public static string SQL_LoginName { get; set; }
        public static string SQL_Password { get; set; }
        public static bool SQL_Connection_OK { get; set; }

        // Connections
        public static string WiFi_IP { get; set; }
        public static string WiFi_Port { get; set; }
        /// <summary>
        /// Starts as "Start". The listener sets it to "Stop" once it listens, and stopConnection
        /// sets it back to "Start"; a failed listen leaves it as it was.
        /// </summary>
        public static string Connection_Status = "Start";
        public static string Ext_IP { get; set; }
        public static string Ext_Port { get; set; }
        public static bool Connection_Status_Ext { get; set; }

        // Program
        public static bool DebugLog { get; set; }
        public static int LogCount { get; set; }
        public static bool Notify_Display { get; set; }
        public static bool update_OK { get; set; }

        // SW3 information from Devices.mdb
        public static int CardDB_StartXREF { get; set; }
        public static int CardDB_StopXREF { get; set; }
        public static int CardDB_AreaGRP { get; set; }
        public static int CardDB_BlockList { get; set; }
        public static string Device_PW { get; set; }

        // Registered scanners: DEVICE_REGNO, ENTRY_READERREF, EXIT_READERREF, DEVICE_VERIFY, VERIFY_REGIS
        public static List<Tuple<string, int, int, bool, bool>> list_All_items = new List<Tuple<string, int, int, bool, bool>>();

        // Reader outputs: REFERENCE, READER_XREF, READER_NAME, OUTPUT_XREF, OUTPUT_NAME, EVENT_TRIGGER
        public static List<Tuple<int, string, string, string, string, string>> list_ReaderOutput = new List<Tuple<int, string, string, string, string, string>>();

        // Scan received
        public static string Inputdata { get; set; }
        public static string[] words { get; set; }
        public static string data_Initials { get; set; }
        public static string data_Surname { get; set; }
        public static string data_IDnum { get; set; }
        public static string data_Expiry { get; set; }
        public static string data_Registration { get; set; }
        public static string data_DeviceName { get; set; }
        public static string data_DeviceNo { get; set; }
        public static string data_Serial { get; set; }
        public static string data_Direction { get; set; }
        public static string data_Email { get; set; }
        public static string data_PHcell { get; set; }
        /// <summary>
        /// The listener clears Response before raising SW3Trigger and sends it back with a trailing
        /// newline only when a handler has left it non-empty.
        /// </summary>
        public static string Response { get; set; }

        public static int Triggered_EntryExit { get; set; }
        public static int Triggered_ReaderRef { get; set; }
        public static bool Verify { get; set; }
        public static bool ChkRegis { get; set; }
        public static bool IsRegisterd { get; set; }
        public static bool ID_Exist { get; set; }
        public static int SW3_Vis_DB_Ref { get; set; }
        public static int SW3_CardDB_Used_Ref { get; set; }

        // Button triggers
        public static string Trigger1 { get; set; }
        public static string Trigger2 { get; set; }
        public static string Trigger3 { get; set; }
        public static string TrigName1 { get; set; }
        public static string TrigName2 { get; set; }
        public static string TrigName3 { get; set; }
        /// <summary>
        /// Which_SN gets the text after '|' of a BT1, BT2 or BT3 message, or empty when there is no
        /// '|'. Which_TrigBTN gets TrigName1, 2 or 3 to match that button.
        /// </summary>
        public static string Which_SN { get; set; }
        public static string Which_TrigBTN { get; set; }

        // Devices
        public static string Device_Name { get; set; }
        public static int Device_No { get; set; }
        public static string Device_Serial { get; set; }
        public static bool Device_Verify { get; set; }
        public static bool Device_CheckRegis { get; set; }
        public static int Entry_ReaderRef { get; set; }
        public static string Entry_Readername { get; set; }
        public static int Exit_ReaderRef { get; set; }
        public static string Exit_Readername { get; set; }
        /// <summary>
        /// While true, each line that is not a button message is taken as a scan. Its eighth ';'
        /// field (index 7) goes to New_SN_ToInsert and raises Trig_Add_SN instead of SW3Trigger.
        /// </summary>
        public static bool bool_ReadyToInsert { get; set; }
        public static string New_SN_ToInsert { get; set; }

        // Device selected on the Devices page
        public static string Device_Selected_Name { get; set; }
        /// <summary>
        /// Filled by the Devices page's Edit click. Device_Selected_No takes the row's DEVICE_XREF
        /// and Device_Selected_Xref its REFERENCE key. Verify and ChkRegis hold the "Yes"/"No" text
        /// shown in the list.
        /// </summary>
        public static int Device_Selected_No { get; set; }
        public static int Device_Selected_Xref { get; set; }
        public static string Device_Selected_Verify { get; set; }
        public static string Device_Selected_ChkRegis { get; set; }
        public static int Reader_Selected_EntryXref { get; set; }
        public static int Reader_Selected_ExitXref { get; set; }
        /// <summary>
        /// Serial of the row chosen with Register on the Devices page.
        /// </summary>
        public static string Device_SerialtoRegister { get; set; }

        /// <summary>
        /// Registration key to device serial: hex, Base64, XOR 176, UTF-8. "" when the key does not decode.
        /// </summary>
        public static string Decode(string key)
        {
            // Starts empty, so a key that fails before the Base64 step yields an empty string
            // rather than partly decoded bytes.
            byte[] data = new byte[0];
            try
            {
                // HEX2ASCII throws on null or odd-length input, and FromBase64String throws on
                // text that is not valid Base64. Both fall into the empty catch, and the XOR loop
                // then never runs.
                data = Convert.FromBase64String(HEX2ASCII(key));
                for (int idx = 0; idx < data.Length; idx++)
                    data[idx] = (byte)(data[idx] ^ 176);
            }
            catch
            {
            }

            // UTF8.GetString replaces invalid byte sequences with replacement characters instead
            // of throwing.
            return Encoding.UTF8.GetString(data);
        }

        /// <summary>
        /// Two hex digits to one character
        /// </summary>
        public static string HEX2ASCII(string hex)
        {
            // Reads two characters per step from index 0, so "4142" gives the bytes 0x41 and 0x42,
            // that is "AB". With an odd length, the last Substring runs past the end and throws; a
            // non-hex pair makes Convert.ToByte throw.
            StringBuilder ascii = new StringBuilder();
            for (int i = 0; i < hex.Length; i += 2)
            {
                // Each byte becomes the char with the same code (0 to 255), so the result is plain
                // ASCII only when every pair is below hex 80.
                ascii.Append((char)Convert.ToByte(hex.Substring(i, 2), 16));
            }

            return ascii.ToString();
        }
    }
}
