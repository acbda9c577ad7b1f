/*
 * Registers four events for the current PC in the Access EVENT table. It then creates or updates a
 * matching row for each of them in EVENT_TRIGGER and EVENT_EVENT, and saves a reader reference in
 * the registry. The methods pass references to each other through Class_References. Setup_Event
 * stores the four event REFERENCE values, Setup_Event_Trigger reads them and stores four trigger
 * references, and Final_Event and Setup_Event_Event read both sets. Until the earlier step has
 * run, the later steps see the default 0 for those values. Every method handles the events in the
 * fixed order 510, 512, 514, 516.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace DalbeNo
{
    class Class_EventsUpdate
    {
        /// <summary>
        /// These fields are shared by every method here. Each method replaces the connection and
        /// adapter with new objects and reuses the single table, so calls that overlap would step
        /// on each other's state.
        /// </summary>
        private static OleDbConnection OLEConnection_AccessDB = new OleDbConnection();
        /// <summary>
        /// Clear removes rows but keeps columns, so columns from an earlier fill of a different
        /// table stay in this table.
        /// </summary>
        private static DataTable TBL_AccessDB = new DataTable();
        private static OleDbDataAdapter Adapter_AccessDB = new OleDbDataAdapter();
        private static OleDbCommandBuilder Builder_AccessDB = new OleDbCommandBuilder();

        /// <summary>
        /// Loads the rows named for this PC's four events, plus any rows with no EV_ALGO, and
        /// claims the first four rows returned. Row 0 becomes the 510 event, row 1 the 512 event,
        /// and so on, by position and not by the name a row already carries. Each claimed row gets
        /// its name rewritten, its REFERENCE saved in Class_References, and an EV-5xx marker in
        /// EV_ALGO that Final_Event later looks for.
        /// </summary>
        public static void Setup_Event()
        {
            // OPEN THE DATABASE
            ////////////////////
            string myAccessDBName = @"c:\softwin3\database\Access.mdb";
            OLEConnection_AccessDB = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + myAccessDBName + ";Persist Security Info=False");
            // The connection is opened before Fill, and Fill and Update leave an already open
            // connection open, so it stays usable until the explicit Close at the end.
            OLEConnection_AccessDB.Open();

            // INSTALL EVENTS UPDATE INTO DATABASE
            /////////////////////////////////////
            TBL_AccessDB.Clear();
            
            // The four ? placeholders are bound by position, so the parameters below must be added
            // in this same order. The IS NULL clause also returns rows without an EV_ALGO, which
            // supply rows to claim when the named events do not exist yet.
            Adapter_AccessDB = new OleDbDataAdapter("SELECT * FROM EVENT WHERE EV_NAME = ? OR EV_NAME = ? OR EV_NAME = ? OR EV_NAME = ? OR EV_ALGO IS NULL", OLEConnection_AccessDB);
            // With PC_Name "PC1" the first value matched is "Face Add-PC1"; the same suffix is
            // used for all four names.
            Adapter_AccessDB.SelectCommand.Parameters.AddWithValue("@EV_ADD", "Face Add-" + Class_References.PC_Name);
            Adapter_AccessDB.SelectCommand.Parameters.AddWithValue("@EV_REMOVE", "Face Remove-" + Class_References.PC_Name);
            Adapter_AccessDB.SelectCommand.Parameters.AddWithValue("@EV_DOWNLOAD", "Face DB Download-" + Class_References.PC_Name);
            Adapter_AccessDB.SelectCommand.Parameters.AddWithValue("@EV_CLEAN", "Face DB Clean-" + Class_References.PC_Name);
            // Creating the builder attaches it to the adapter, and it generates the UPDATE command
            // that Adapter_AccessDB.Update uses. Without it, Update would have no command for the
            // modified rows.
            Builder_AccessDB = new OleDbCommandBuilder(Adapter_AccessDB);
            // Rows 0 to 3 are indexed directly below, so this query must return at least four
            // rows; with fewer, the indexing throws before anything is written.
            Adapter_AccessDB.Fill(TBL_AccessDB);

            // UPDATE EVENTS
            ////////////////
            Class_References.Event_Ref_510 = Convert.ToInt32(TBL_AccessDB.Rows[0]["REFERENCE"]);
            TBL_AccessDB.Rows[0]["EV_NAME"] = "Face Add-" + Class_References.PC_Name;
            // Final_Event selects rows by this exact marker and overwrites it with the trigger
            // reference.
            TBL_AccessDB.Rows[0]["EV_ALGO"] = "EV-510";

            Class_References.Event_Ref_512 = Convert.ToInt32(TBL_AccessDB.Rows[1]["REFERENCE"]);
            TBL_AccessDB.Rows[1]["EV_NAME"] = "Face Remove-" + Class_References.PC_Name;
            TBL_AccessDB.Rows[1]["EV_ALGO"] = "EV-512";

            Class_References.Event_Ref_514 = Convert.ToInt32(TBL_AccessDB.Rows[2]["REFERENCE"]);
            TBL_AccessDB.Rows[2]["EV_NAME"] = "Face DB Download-" + Class_References.PC_Name;
            TBL_AccessDB.Rows[2]["EV_ALGO"] = "EV-514";

            Class_References.Event_Ref_516 = Convert.ToInt32(TBL_AccessDB.Rows[3]["REFERENCE"]);
            TBL_AccessDB.Rows[3]["EV_NAME"] = "Face DB Clean-" + Class_References.PC_Name;
            TBL_AccessDB.Rows[3]["EV_ALGO"] = "EV-516";

            // Only the four modified rows are sent back; any further rows that were loaded stay as
            // they were.
            Adapter_AccessDB.Update(TBL_AccessDB);
            OLEConnection_AccessDB.Close();
        }

        /// <summary>
        /// For each event reference stored by Setup_Event, looks for an EVENT_TRIGGER row whose
        /// TR_EVENT equals it. If one is found it builds an UPDATE for that row, otherwise an
        /// INSERT with a new REFERENCE. All four SQL strings are built first, then the trigger
        /// references are published to Class_References, and then the statements run in the order
        /// 510, 512, 514, 516.
        /// </summary>
        public static void Setup_Event_Trigger()
        {
            // OPEN DATABASE
            ////////////////
            string myAccessDBName = @"c:\softwin3\database\Access.mdb";
            OLEConnection_AccessDB = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + myAccessDBName + ";Persist Security Info=False");
            OLEConnection_AccessDB.Open();

            // SETUP EVENT TRIGGER
            //////////////////////
            TBL_AccessDB.Clear();

            // FIND THE LAST REFERENCE
            //////////////////////////
            Adapter_AccessDB = new OleDbDataAdapter("SELECT * FROM EVENT_TRIGGER WHERE REFERENCE > 0", OLEConnection_AccessDB);
            Builder_AccessDB = new OleDbCommandBuilder(Adapter_AccessDB);
            // No Update is called on this adapter. The table is used only for the in-memory
            // lookups and to find the last reference.
            Adapter_AccessDB.Fill(TBL_AccessDB);

            // UPDATE OR INSERT EVENT TRIGGERS
            //////////////////////////////////
            int row_count = TBL_AccessDB.Rows.Count - 1;
            // The REFERENCE of the last row filled is the base for new rows, which get that value
            // plus 1, 2 and so on. An empty result makes row_count -1, and the indexing throws.
            int last_row_reference = Convert.ToInt32(TBL_AccessDB.Rows[row_count]["REFERENCE"]);
            Console.WriteLine(last_row_reference);
            string connect_ev_510;
            string connect_ev_512;
            string connect_ev_514;
            string connect_ev_516;
            // The counter advances only when a new row is planned, so inserted references stay
            // consecutive. Example: with base 40, where 510 and 514 have no trigger and 512 and
            // 516 do, 510 gets 41 and 514 gets 42.
            int mycounter = 1;

            int EventTrig_Ref_510;
            int EventTrig_Ref_512;
            int EventTrig_Ref_514;
            int EventTrig_Ref_516;
            

            // 510 
            DataRow[] myResultRows510;
            // DataTable.Select filters the loaded rows in memory. If several rows match, only the
            // first one's REFERENCE is used.
            myResultRows510 = TBL_AccessDB.Select("TR_EVENT = " + Class_References.Event_Ref_510.ToString() + "");
            // IF NOT FOUND, USE A NEW ROW
            if (myResultRows510.Length <= 0)
            {
                EventTrig_Ref_510 = last_row_reference + mycounter;
                // The columns get REFERENCE, ALARM 0, TR_EVENT set to the event reference, TR_STAT
                // set to the event number, TR_SYS 0, TR_TYPE 1, and 0 for the remaining four.
                connect_ev_510 = "INSERT INTO EVENT_TRIGGER(REFERENCE,ALARM,TR_EVENT,TR_STAT,TR_SYS,TR_TYPE,TR_VALUE,TR_XREF,PARAM1,PARAM2) VALUES('" + EventTrig_Ref_510.ToString() + "','0','" + Class_References.Event_Ref_510.ToString() + "','510','0','1','0','0','0','0')";
                mycounter = mycounter + 1;
            }
            else
            {
                EventTrig_Ref_510 = Convert.ToInt32(myResultRows510[0]["REFERENCE"]);
                // The existing row keeps every other column; only TR_STAT and TR_TYPE are
                // rewritten.
                connect_ev_510 = "UPDATE EVENT_TRIGGER SET [TR_STAT] = 510,[TR_TYPE] = 1 WHERE REFERENCE = " + EventTrig_Ref_510.ToString() + "";
            }

            // 512 
            DataRow[] myResultRows512;
            myResultRows512 = TBL_AccessDB.Select("TR_EVENT = " + Class_References.Event_Ref_512.ToString() + "");
            // IF NOT FOUND, USE A NEW ROW
            if (myResultRows512.Length <= 0)
            {
                EventTrig_Ref_512 = last_row_reference + mycounter;
                connect_ev_512 = "INSERT INTO EVENT_TRIGGER(REFERENCE,ALARM,TR_EVENT,TR_STAT,TR_SYS,TR_TYPE,TR_VALUE,TR_XREF,PARAM1,PARAM2) VALUES('" + EventTrig_Ref_512.ToString() + "','0','" + Class_References.Event_Ref_512.ToString() + "','512','0','1','0','0','0','0')";
                mycounter = mycounter + 1;
            }
            else
            {
                EventTrig_Ref_512 = Convert.ToInt32(myResultRows512[0]["REFERENCE"]);
                connect_ev_512 = "UPDATE EVENT_TRIGGER SET [TR_STAT] = 512,[TR_TYPE] = 1 WHERE REFERENCE = " + EventTrig_Ref_512.ToString() + "";
            }

            // 514 
            DataRow[] myResultRows514;
            myResultRows514 = TBL_AccessDB.Select("TR_EVENT = " + Class_References.Event_Ref_514.ToString() + "");
            // IF NOT FOUND, USE A NEW ROW
            if (myResultRows514.Length <= 0)
            {
                EventTrig_Ref_514 = last_row_reference + mycounter;
                connect_ev_514 = "INSERT INTO EVENT_TRIGGER(REFERENCE,ALARM,TR_EVENT,TR_STAT,TR_SYS,TR_TYPE,TR_VALUE,TR_XREF,PARAM1,PARAM2) VALUES('" + EventTrig_Ref_514.ToString() + "','0','" + Class_References.Event_Ref_514.ToString() + "','514','0','1','0','0','0','0')";
                mycounter = mycounter + 1;
            }
            else
            {
                EventTrig_Ref_514 = Convert.ToInt32(myResultRows514[0]["REFERENCE"]);
                connect_ev_514 = "UPDATE EVENT_TRIGGER SET [TR_STAT] = 514,[TR_TYPE] = 1 WHERE REFERENCE = " + EventTrig_Ref_514.ToString() + "";
            }

            // 516 
            DataRow[] myResultRows516;
            myResultRows516 = TBL_AccessDB.Select("TR_EVENT = " + Class_References.Event_Ref_516.ToString() + "");
            // IF NOT FOUND, USE A NEW ROW
            if (myResultRows516.Length <= 0)
            {
                EventTrig_Ref_516 = last_row_reference + mycounter;
                // This is the last of the four events, so the counter is not advanced after it.
                connect_ev_516 = "INSERT INTO EVENT_TRIGGER(REFERENCE,ALARM,TR_EVENT,TR_STAT,TR_SYS,TR_TYPE,TR_VALUE,TR_XREF,PARAM1,PARAM2) VALUES('" + EventTrig_Ref_516.ToString() + "','0','" + Class_References.Event_Ref_516.ToString() + "','516','0','1','0','0','0','0')";
            }
            else
            {
                EventTrig_Ref_516 = Convert.ToInt32(myResultRows516[0]["REFERENCE"]);
                connect_ev_516 = "UPDATE EVENT_TRIGGER SET [TR_STAT] = 516,[TR_TYPE] = 1 WHERE REFERENCE = " + EventTrig_Ref_516.ToString() + "";
            }

            // EXECUTE EVENTS
            /////////////////

            Class_References.EventTrig_Ref_510 = EventTrig_Ref_510;
            // These are assigned before any statement runs, so they hold the new references even
            // if an execution below fails.
            Class_References.EventTrig_Ref_512 = EventTrig_Ref_512;
            Class_References.EventTrig_Ref_514 = EventTrig_Ref_514;
            Class_References.EventTrig_Ref_516 = EventTrig_Ref_516;

            // Each statement runs on the same open connection without a transaction. An exception
            // stops the remaining statements and leaves the earlier ones applied.
            using (OleDbCommand mycommand1 = new OleDbCommand(connect_ev_510, OLEConnection_AccessDB))
            {
                mycommand1.ExecuteNonQuery();
            };

            using (OleDbCommand mycommand2 = new OleDbCommand(connect_ev_512, OLEConnection_AccessDB))
            {
                mycommand2.ExecuteNonQuery();
            };

            using (OleDbCommand mycommand3 = new OleDbCommand(connect_ev_514, OLEConnection_AccessDB))
            {
                mycommand3.ExecuteNonQuery();
            };

            using (OleDbCommand mycommand4 = new OleDbCommand(connect_ev_516, OLEConnection_AccessDB))
            {
                mycommand4.ExecuteNonQuery();
            };

            OLEConnection_AccessDB.Close();
        }

        /// <summary>
        /// Finds the EVENT rows that Setup_Event marked EV-510 to EV-516 and overwrites each marker
        /// with the trigger reference that Setup_Event_Trigger stored for it. Example: with
        /// EventTrig_Ref_512 at 42, a row holding EV-512 is saved with EV_ALGO 42. Rows that match
        /// the LIKE pattern but none of the four exact markers are left unchanged.
        /// </summary>
        public static void Final_Event()
        {
            // OPEN THE DATABASE
            ////////////////////
            string myAccessDBName = @"c:\softwin3\database\Access.mdb";
            OLEConnection_AccessDB = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + myAccessDBName + ";Persist Security Info=False");
            OLEConnection_AccessDB.Open();

            // INSTALL EVENTS UPDATE INTO DATABASE
            /////////////////////////////////////
            TBL_AccessDB.Clear();

            // The % wildcard matches any suffix, so other EV-51 values are returned as well, and
            // the loop skips them.
            Adapter_AccessDB = new OleDbDataAdapter("SELECT DISTINCT REFERENCE, EV_ALGO FROM EVENT WHERE EV_ALGO LIKE 'EV-51%'", OLEConnection_AccessDB);
            Builder_AccessDB = new OleDbCommandBuilder(Adapter_AccessDB);
            Adapter_AccessDB.Fill(TBL_AccessDB);

            Console.WriteLine("check rows");
            Console.WriteLine(TBL_AccessDB.Rows.Count.ToString());
            // UPDATE EVENTS
            ////////////////
            foreach (DataRow row in TBL_AccessDB.Rows)
            {
                // 510
                if (row["EV_ALGO"].ToString() == "EV-510")
                {
                    // row[0] is REFERENCE, the first column in the SELECT list.
                    Console.WriteLine(row[0].ToString());
                    row["EV_ALGO"] = Class_References.EventTrig_Ref_510;
                }

                // 512
                else if (row["EV_ALGO"].ToString() == "EV-512")
                {
                    Console.WriteLine(row[0].ToString());
                    row["EV_ALGO"] = Class_References.EventTrig_Ref_512;
                }

                // 514
                else if (row["EV_ALGO"].ToString() == "EV-514")
                {
                    Console.WriteLine(row[0].ToString());
                    row["EV_ALGO"] = Class_References.EventTrig_Ref_514;
                }

                // 516
                else if (row["EV_ALGO"].ToString() == "EV-516")
                {
                    Console.WriteLine(row[0].ToString());
                    row["EV_ALGO"] = Class_References.EventTrig_Ref_516;
                }
            }

            // Only rows whose marker was replaced count as modified, so only those are written
            // back.
            Adapter_AccessDB.Update(TBL_AccessDB);
            OLEConnection_AccessDB.Close();
        }

        /// <summary>
        /// Follows the same pattern as Setup_Event_Trigger, but for the EVENT_EVENT table, matching
        /// rows on EVENT_REF. Each row is tied to the event reference, the trigger reference,
        /// Virtual_Reader_Ref and PC_Reference from Class_References, which hold their defaults
        /// until the earlier steps have run. Unlike Setup_Event_Trigger, this method stores nothing
        /// back.
        /// </summary>
        public static void Setup_Event_Event()
        {
            // OPEN DATABASE
            ////////////////
            string myAccessDBName = @"c:\softwin3\database\Access.mdb";
            OLEConnection_AccessDB = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + myAccessDBName + ";Persist Security Info=False");
            OLEConnection_AccessDB.Open();

            // SETUP EVENT EVENT
            ////////////////////
            TBL_AccessDB.Clear();

            // FIND THE LAST REFERENCE
            //////////////////////////
            Adapter_AccessDB = new OleDbDataAdapter("SELECT * FROM EVENT_EVENT WHERE REFERENCE > 0", OLEConnection_AccessDB);
            Builder_AccessDB = new OleDbCommandBuilder(Adapter_AccessDB);
            Adapter_AccessDB.Fill(TBL_AccessDB);

            // UPDATE OR INSERT EVENT EVENTS
            ////////////////////////////////
            int row_count = TBL_AccessDB.Rows.Count - 1;
            // New rows use the same base-plus-counter numbering as Setup_Event_Trigger. An empty
            // table makes the index -1, and the indexing throws.
            int last_row_reference = Convert.ToInt32(TBL_AccessDB.Rows[row_count]["REFERENCE"]);
            string connect_ev_510;
            string connect_ev_512;
            string connect_ev_514;
            string connect_ev_516;
            int mycounter = 1;

            int EventEvent_Ref_510;
            int EventEvent_Ref_512;
            int EventEvent_Ref_514;
            int EventEvent_Ref_516;

            // 510 
            DataRow[] myResultRows510;
            myResultRows510 = TBL_AccessDB.Select("EVENT_REF = " + Class_References.Event_Ref_510.ToString() + "");
            // IF NOT FOUND, USE A NEW ROW
            if (myResultRows510.Length <= 0)
            {
                EventEvent_Ref_510 = last_row_reference + mycounter;
                // EEV_STAT is 47 here and for 514, and 48 for 512 and 516. EEV_SYS is the virtual
                // reader reference, and EEV_XREF is ~ followed by the trigger reference, e.g.
                // "~41" for trigger 41. The only ? stands for EEV_PC and is bound when the command
                // runs.
                connect_ev_510 = "INSERT INTO EVENT_EVENT(REFERENCE,ALARM,EEV_STAT,EEV_SYS,EEV_TYPE,EVENT_REF,EEV_APP,EEV_PC,EEV_VALUE,EEV_XREF,PARAM1,PARAM2,PARAM3) VALUES('" + EventEvent_Ref_510.ToString() + "','0','47','" + Class_References.Virtual_Reader_Ref.ToString() + "','1','" + Class_References.Event_Ref_510.ToString() + "','0',?,'0','~" + Class_References.EventTrig_Ref_510.ToString() + "','0','0','0')";
                mycounter = mycounter + 1;
            }
            else
            {
                EventEvent_Ref_510 = Convert.ToInt32(myResultRows510[0]["REFERENCE"]);
                // Rewrites the same fields on the existing row; EEV_PC again comes from the
                // positional parameter.
                connect_ev_510 = "UPDATE EVENT_EVENT SET [EEV_STAT] = 47,[EEV_SYS] = " + Class_References.Virtual_Reader_Ref.ToString() + ", [EEV_TYPE] = 1, [EVENT_REF] = " + Class_References.Event_Ref_510.ToString() + ", [EEV_PC] = ?, [EEV_VALUE] = 0, [EEV_XREF] = '~" + Class_References.EventTrig_Ref_510.ToString() + "' WHERE REFERENCE = " + EventEvent_Ref_510.ToString() + "";
            }

            // 512 
            DataRow[] myResultRows512;
            myResultRows512 = TBL_AccessDB.Select("EVENT_REF = " + Class_References.Event_Ref_512.ToString() + "");
            // IF NOT FOUND, USE A NEW ROW
            if (myResultRows512.Length <= 0)
            {
                EventEvent_Ref_512 = last_row_reference + mycounter;
                connect_ev_512 = "INSERT INTO EVENT_EVENT(REFERENCE,ALARM,EEV_STAT,EEV_SYS,EEV_TYPE,EVENT_REF,EEV_APP,EEV_PC,EEV_VALUE,EEV_XREF,PARAM1,PARAM2,PARAM3) VALUES('" + EventEvent_Ref_512.ToString() + "','0','48','" + Class_References.Virtual_Reader_Ref.ToString() + "','1','" + Class_References.Event_Ref_512.ToString() + "','0',?,'0','~" + Class_References.EventTrig_Ref_512.ToString() + "','0','0','0')";
                mycounter = mycounter + 1;
            }
            else
            {
                EventEvent_Ref_512 = Convert.ToInt32(myResultRows512[0]["REFERENCE"]);
                connect_ev_512 = "UPDATE EVENT_EVENT SET [EEV_STAT] = 48,[EEV_SYS] = " + Class_References.Virtual_Reader_Ref.ToString() + ", [EEV_TYPE] = 1, [EVENT_REF] = " + Class_References.Event_Ref_512.ToString() + ", [EEV_PC] = ?, [EEV_VALUE] = 0, [EEV_XREF] = '~" + Class_References.EventTrig_Ref_512.ToString() + "' WHERE REFERENCE = " + EventEvent_Ref_512.ToString() + "";
            }

            // 514 
            DataRow[] myResultRows514;
            myResultRows514 = TBL_AccessDB.Select("EVENT_REF = " + Class_References.Event_Ref_514.ToString() + "");
            // IF NOT FOUND, USE A NEW ROW
            if (myResultRows514.Length <= 0)
            {
                EventEvent_Ref_514 = last_row_reference + mycounter;
                // For 514 and 516, the ~ value goes into EEV_VALUE and EEV_XREF gets 0, both in
                // this INSERT and in the UPDATE below.
                connect_ev_514 = "INSERT INTO EVENT_EVENT(REFERENCE,ALARM,EEV_STAT,EEV_SYS,EEV_TYPE,EVENT_REF,EEV_APP,EEV_PC,EEV_VALUE,EEV_XREF,PARAM1,PARAM2,PARAM3) VALUES('" + EventEvent_Ref_514.ToString() + "','0','47','" + Class_References.Virtual_Reader_Ref.ToString() + "','1','" + Class_References.Event_Ref_514.ToString() + "','0',?,'~" + Class_References.EventTrig_Ref_514.ToString() + "','0','0','0','0')";
                mycounter = mycounter + 1;
            }
            else
            {
                EventEvent_Ref_514 = Convert.ToInt32(myResultRows514[0]["REFERENCE"]);
                connect_ev_514 = "UPDATE EVENT_EVENT SET [EEV_STAT] = 47,[EEV_SYS] = " + Class_References.Virtual_Reader_Ref.ToString() + ", [EEV_TYPE] = 1, [EVENT_REF] = " + Class_References.Event_Ref_514.ToString() + ", [EEV_PC] = ?, [EEV_XREF] = 0, [EEV_VALUE] = '~" + Class_References.EventTrig_Ref_514.ToString() + "' WHERE REFERENCE = " + EventEvent_Ref_514.ToString() + "";
            }

            // 516 
            DataRow[] myResultRows516;
            myResultRows516 = TBL_AccessDB.Select("EVENT_REF = " + Class_References.Event_Ref_516.ToString() + "");
            // IF NOT FOUND, USE A NEW ROW
            if (myResultRows516.Length <= 0)
            {
                EventEvent_Ref_516 = last_row_reference + mycounter;
                connect_ev_516 = "INSERT INTO EVENT_EVENT(REFERENCE,ALARM,EEV_STAT,EEV_SYS,EEV_TYPE,EVENT_REF,EEV_APP,EEV_PC,EEV_VALUE,EEV_XREF,PARAM1,PARAM2,PARAM3) VALUES('" + EventEvent_Ref_516.ToString() + "','0','48','" + Class_References.Virtual_Reader_Ref.ToString() + "','1','" + Class_References.Event_Ref_516.ToString() + "','0',?,'~" + Class_References.EventTrig_Ref_516.ToString() + "','0','0','0','0')";
            }
            else
            {
                EventEvent_Ref_516 = Convert.ToInt32(myResultRows516[0]["REFERENCE"]);
                connect_ev_516 = "UPDATE EVENT_EVENT SET [EEV_STAT] = 48,[EEV_SYS] = " + Class_References.Virtual_Reader_Ref.ToString() + ", [EEV_TYPE] = 1, [EVENT_REF] = " + Class_References.Event_Ref_516.ToString() + ", [EEV_PC] = ?, [EEV_XREF] = 0, [EEV_VALUE] = '~" + Class_References.EventTrig_Ref_516.ToString() + "' WHERE REFERENCE = " + EventEvent_Ref_516.ToString() + "";
            }
            
            // EXECUTE EVENTS
            /////////////////

            using (OleDbCommand mycommand1 = new OleDbCommand(connect_ev_510, OLEConnection_AccessDB))
            {
                // OleDb binds ? placeholders by position, so the parameter name is not matched. A
                // null PC_Reference is sent as an empty string.
                mycommand1.Parameters.AddWithValue("@EEV_PC", Class_References.PC_Reference ?? "");
                mycommand1.ExecuteNonQuery();
            };

            using (OleDbCommand mycommand2 = new OleDbCommand(connect_ev_512, OLEConnection_AccessDB))
            {
                mycommand2.Parameters.AddWithValue("@EEV_PC", Class_References.PC_Reference ?? "");
                mycommand2.ExecuteNonQuery();
            };

            using (OleDbCommand mycommand3 = new OleDbCommand(connect_ev_514, OLEConnection_AccessDB))
            {
                mycommand3.Parameters.AddWithValue("@EEV_PC", Class_References.PC_Reference ?? "");
                mycommand3.ExecuteNonQuery();
            };

            using (OleDbCommand mycommand4 = new OleDbCommand(connect_ev_516, OLEConnection_AccessDB))
            {
                mycommand4.Parameters.AddWithValue("@EEV_PC", Class_References.PC_Reference ?? "");
                mycommand4.ExecuteNonQuery();
            };

            OLEConnection_AccessDB.Close();
        }

        /// <summary>
        /// Writes Virtual_Reader_Ref under the current user's registry. CreateSubKey opens the key
        /// if it exists or creates it otherwise, and an int value is stored as a DWORD.
        /// </summary>
        public static void Set_VirtualReader_reg()
        {
            Microsoft.Win32.RegistryKey key;
            key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\SC_Modules\\SC_HIKFacial");
            key.SetValue("VirtualReader", Class_References.Virtual_Reader_Ref);
            key.Close();
        }
    }
}
