/*
 * Makes sure the local Access database Devices.mdb exists before the application starts. On
 * startup it looks for the file in the current working directory. When the file is missing, it
 * creates an empty Access file through the ADOX COM catalog, then runs the table definitions and
 * the seed inserts over an OleDb connection that uses the same Jet connection string.
 */
using System;
using System.Data.OleDb;
using System.IO;
using System.Reflection;
using System.Windows;

namespace LanbeVel
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // The path follows the current working directory, not the executable's folder, so
            // starting the program from another folder looks for, and may create, a different
            // file.
            string scandb = Directory.GetCurrentDirectory() + "\\Devices.mdb";
            if (!File.Exists(scandb))
            {
                Create_DevicesDB(scandb);
            }

            // Creation runs before the base call raises the Startup event, so code run from that
            // event finds the file in place.
            base.OnStartup(e);
        }

        /// <summary>
        /// Create the server's own database Devices.mdb with its tables and the rows the start reads
        /// </summary>
        private static void Create_DevicesDB(string scandb)
        {
            string connect = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + scandb + ";Persist Security Info=False";

            // ADOX.Catalog creates the Access file
            Type catalogType = Type.GetTypeFromProgID("ADOX.Catalog");
            // Late binding by ProgID: the catalog is created and called through reflection, so no
            // compiled reference to ADOX is needed.
            object catalog = Activator.CreateInstance(catalogType);
            object created = catalogType.InvokeMember("Create", BindingFlags.InvokeMethod, null, catalog, new object[] { connect });
            // Create returns the connection it used; it is closed here, before the OleDb
            // connection below opens the same file.
            created.GetType().InvokeMember("Close", BindingFlags.InvokeMethod, null, created, null);

            // Tables are created before the two inserts that seed the single REFERENCE 1 rows of
            // SW3 and BUTTON_TRIGGERS. SCANNERS and READER_TRIGGERS use COUNTER keys that the
            // database numbers itself, while the other two tables take the key given.
            string[] commands =
            {
                "CREATE TABLE SCANNERS (REFERENCE COUNTER PRIMARY KEY, DEVICE_XREF INTEGER, DEVICE_NAME TEXT(255), DEVICE_SERIAL TEXT(255), DEVICE_REGNO TEXT(255), " +
                    "ENTRY_READERNAME TEXT(255), ENTRY_READERREF INTEGER, EXIT_READERNAME TEXT(255), EXIT_READERREF INTEGER, DEVICE_VERIFY YESNO, VERIFY_REGIS YESNO)",
                "CREATE TABLE READER_TRIGGERS (REFERENCE COUNTER PRIMARY KEY, READER_XREF TEXT(255), READER_NAME TEXT(255), OUTPUT_XREF TEXT(255), OUTPUT_NAME TEXT(255), EVENT_TRIGGER TEXT(255))",
                "CREATE TABLE SW3 (REFERENCE INTEGER PRIMARY KEY, CARD_START INTEGER, CARD_STOP INTEGER, AREA_GRP INTEGER, BLOCKLIST INTEGER, DEVICE_PW TEXT(255))",
                "CREATE TABLE BUTTON_TRIGGERS (REFERENCE INTEGER PRIMARY KEY, TRIGGER1 TEXT(255), TRIGGER2 TEXT(255), TRIGGER3 TEXT(255))",
                "INSERT INTO SW3 (REFERENCE, CARD_START, CARD_STOP, AREA_GRP, BLOCKLIST) VALUES (1, 0, 0, 0, 0)",
                "INSERT INTO BUTTON_TRIGGERS (REFERENCE) VALUES (1)"
            };

            using (OleDbConnection connection = new OleDbConnection(connect))
            {
                connection.Open();
                // Commands run one at a time on one open connection. An exception from any of them
                // ends the loop and leaves the tables made before it in place.
                foreach (string command in commands)
                {
                    using (OleDbCommand cmd = new OleDbCommand(command, connection))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }
    }
}
