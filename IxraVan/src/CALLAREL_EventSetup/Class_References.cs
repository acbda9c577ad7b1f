/*
 * Holds static settings and the database references that the setup classes pass from one step to
 * the next.
 */
using System;
using System.Collections.Generic;

namespace DalbeNo
{
    class Class_References
    {
        /// <summary>
        /// Compared with "SQL" to pick SQL Server; any other value selects the Access database.
        /// </summary>
        public static string DB_Type { get; set; }
        public static string DB_Info_String { get; set; }

        public static string SQL_InstanceName { get; set; }
        public static string SQL_LoginName = "Solnovan";
        public static string SQL_Password = "<SQL_PASSWORD>";
        public static bool SQL_ConnectOK { get; set; }

        public static string PC_Name { get; set; }
        public static string PC_Reference { get; set; }
        public static int PC_Listen_Ref { get; set; }
        public static int PC_Send_Ref { get; set; }
        /// <summary>
        /// Each entry is a pair of strings; Install_ExtLink converts Item1 of the first entry to
        /// the PC number.
        /// </summary>
        public static List<Tuple<string, string>> PC_List = new List<Tuple<string, string>>();

        public static int Virtual_Reader_Ref { get; set; }

        /// <summary>
        /// Set by Setup_Event from the claimed EVENT rows and read by the later steps; they are 0
        /// until then.
        /// </summary>
        public static int Event_Ref_510 { get; set; }
        public static int Event_Ref_512 { get; set; }
        public static int Event_Ref_514 { get; set; }
        public static int Event_Ref_516 { get; set; }

        /// <summary>
        /// Set by Setup_Event_Trigger. Final_Event writes them into EV_ALGO, and Setup_Event_Event
        /// puts them after "~".
        /// </summary>
        public static int EventTrig_Ref_510 { get; set; }
        public static int EventTrig_Ref_512 { get; set; }
        public static int EventTrig_Ref_514 { get; set; }
        public static int EventTrig_Ref_516 { get; set; }
    }
}
