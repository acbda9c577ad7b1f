/*
 * Shows scanned and button-triggered activity as rows in a list view. The constructor subscribes
 * to two static MainWindow events. Each handler builds an ActivityFilter from values held in the
 * static Class_References and appends it to the list. Those values must therefore be set before
 * the event is raised.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Windows;
using System.Windows.Controls;

namespace LanbeVel
{
    /// <summary>
    /// Interaction logic for Page_Activity.xaml
    /// </summary>
    public partial class Page_Activity : Page
    {
        private bool IsRegisterd = false;
        private OleDbConnection OLEConnection_Device = new OleDbConnection();
        private DataTable TBL_Device = new DataTable();
        private OleDbDataAdapter Adapter_Device = new OleDbDataAdapter();
        private OleDbCommandBuilder Builder_Device = new OleDbCommandBuilder();

        public Page_Activity()
        {
            // Static events keep a reference to this page, and every constructed instance
            // subscribes its own pair of handlers.
            MainWindow.Trigger_Activity += Show_ScanActivity;
            MainWindow.Trigger_BTActivity += Show_BTActivity;
            InitializeComponent();
        }
        private void Show_BTActivity()
        {
            // Button rows record only the trigger time, the serial and the button direction; the
            // person and vehicle columns are left empty.
            lv_list_data.Items.Add(new ActivityFilter
            {
                dt = DateTime.Now.ToString(),
                init = "",
                surname = "",
                id = "",
                reg = "",
                no = "",
                device = "Button Trigger",
                serial = Class_References.Which_SN,
                direction = Class_References.Which_TrigBTN
            });
            lv_list_data.UpdateLayout();
        }
        private void Show_ScanActivity()
        {
            IsRegisterd = false;
            // Every column comes from the last scan stored in Class_References; the date column
            // takes data_Expiry rather than the current time.
            lv_list_data.Items.Add(new ActivityFilter
            {
                dt = Class_References.data_Expiry,
                init = Class_References.data_Initials,
                surname = Class_References.data_Surname,
                id = Class_References.data_IDnum,
                reg = Class_References.data_Registration,
                no = Class_References.data_DeviceNo,
                device = Class_References.data_DeviceName,
                serial = Class_References.data_Serial,
                direction = Class_References.data_Direction
            });
            lv_list_data.UpdateLayout();
        }
    }

    /// <summary>
    /// Plain holder for one list row; every value, the date included, is kept as text.
    /// </summary>
    public class ActivityFilter
    {
        public string init { get; set; }
        public string surname { get; set; }
        public string id { get; set; }
        public string dt { get; set; }
        public string reg { get; set; }
        public string device { get; set; }
        public string no { get; set; }
        public string serial { get; set; }
        public string direction { get; set; }
    }
}
