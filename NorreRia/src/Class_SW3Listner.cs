using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LanbeVel
{
    /// <summary>
    /// WiFi listener - receives the ID scanners' messages, one line a message
    /// </summary>
    public static class Class_SW3Listner
    {
        /// <summary>
        /// A placeholder on port 0 so that Stop in stopConnection and Close_Program never meets
        /// null before MainListner replaces it.
        /// </summary>
        public static TcpListener listner = new TcpListener(IPAddress.Any, 0);
        /// <summary>
        /// Holds only the most recent connection. Earlier scanners remain in clients.
        /// </summary>
        public static TcpClient client;
        public static Thread t;
        public static bool connected = false;
        /// <summary>
        /// Every open scanner connection. Accept, read and stop run on different threads, so every
        /// access locks the list itself.
        /// </summary>
        private static readonly List<TcpClient> clients = new List<TcpClient>();
        /// <summary>
        /// Serialises Received across all scanner threads, because each message is staged in shared
        /// Class_References fields and its answer is read back from Response.
        /// </summary>
        private static readonly object Received_Lock = new object();

        public static event EventHandler SW3Trigger;
        public static event EventHandler BTrigger;
        public static event EventHandler Trig_Add_SN;
        public static event EventHandler Check_WiFi_true;
        public static event EventHandler Check_WiFi_false;
        public static event EventHandler Trig_Stop_connection;

        /// <summary>
        /// Listen on WiFi_IP : WiFi_Port and accept the scanners as they connect
        /// </summary>
        public static void MainListner()
        {
            TcpListener starting;
            try
            {
                // Parse throws for a malformed address, ToInt32 for a non-numeric port, and Start
                // for an address not on this machine or a port already in use. All of these end in
                // Check_WiFi_false.
                starting = new TcpListener(IPAddress.Parse(Class_References.WiFi_IP), Convert.ToInt32(Class_References.WiFi_Port));
                starting.Start();
            }
            catch
            {
                // not this computer's address, or the port is taken
                Check_WiFi_false?.Invoke();
                return;
            }

            // Replaced only after Start succeeds, so a failed attempt leaves the earlier listener
            // in place.
            listner = starting;
            Class_References.Connection_Status = "Stop";
            Check_WiFi_true?.Invoke();

            try
            {
                // The loop ends only when Stop makes AcceptTcpClient throw.
                while (true)
                {
                    client = listner.AcceptTcpClient();
                    lock (clients)
                    {
                        clients.Add(client);
                    }

                    connected = true;
                    // One background thread per scanner, so a silent scanner cannot hold up
                    // accepting others and no reader keeps the process alive.
                    t = new Thread(Read_Scanner);
                    t.IsBackground = true;
                    t.Start(client);
                }
            }
            catch (SocketException)
            {
                // listener stopped
            }
            catch (ObjectDisposedException)
            {
                // listener stopped
            }
        }

        /// <summary>
        /// Read one scanner's messages until it disconnects; a message that fails does not end the connection
        /// </summary>
        private static void Read_Scanner(object scanner)
        {
            TcpClient scannerClient = (TcpClient)scanner;
            try
            {
                NetworkStream stream = scannerClient.GetStream();
                // ReadLine strips the line end and returns null once the scanner closes its side.
                StreamReader reader = new StreamReader(stream);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    try
                    {
                        // Handlers run inside the lock. A slow database call or an open message
                        // box therefore holds up every scanner until it returns.
                        lock (Received_Lock)
                        {
                            // An exception from one message is swallowed here and the scanner gets
                            // no answer for that line.
                            Received(line, stream);
                        }
                    }
                    catch
                    {
                        // a message that could not be handled: read the next one
                    }
                }
            }
            catch
            {
                // connection closed
            }

            scannerClient.Close();
            lock (clients)
            {
                clients.Remove(scannerClient);
            }

            // Only the newest connection clears connected. Older connections that close leave it
            // unchanged.
            if (scanner == client)
            {
                connected = false;
            }
        }

        /// <summary>
        /// Button message BTn|serial, or a scan with nine fields split by ';'
        /// </summary>
        private static void Received(string line, Stream scanner)
        {
            Class_References.Inputdata = line;

            // Button lines are tested first, so any line starting with BT1, BT2 or BT3 is treated
            // as a button. Example: "BT2|SN9" gives Which_SN "SN9" and the label TrigName2.
            if (line.StartsWith("BT1") || line.StartsWith("BT2") || line.StartsWith("BT3"))
            {
                string[] button = line.Split('|');
                // A button line without '|' gives an empty serial instead of throwing.
                Class_References.Which_SN = button.Length > 1 ? button[1] : string.Empty;

                if (line.StartsWith("BT1"))
                {
                    Class_References.Which_TrigBTN = Class_References.TrigName1;
                }
                else if (line.StartsWith("BT2"))
                {
                    Class_References.Which_TrigBTN = Class_References.TrigName2;
                }
                else
                {
                    Class_References.Which_TrigBTN = Class_References.TrigName3;
                }

                BTrigger?.Invoke();
            }
            else if (Class_References.bool_ReadyToInsert)
            {
                // While a device is being added, every non-button line is taken as a scan and only
                // field 7 is kept. A line with fewer than eight fields throws and is dropped.
                Class_References.New_SN_ToInsert = line.Split(';')[7];
                Trig_Add_SN?.Invoke();
            }
            else
            {
                // MainWindow leaves the scan's answer in Response; it goes back to the scanner that sent it
                Class_References.Response = string.Empty;
                // Response is cleared first so an earlier answer is never resent. The handler
                // waits on the dispatcher, so Response is final when it returns. A path that sets
                // no Response sends nothing.
                SW3Trigger?.Invoke();
                if (!string.IsNullOrEmpty(Class_References.Response))
                {
                    // Response itself contains "\n", so one answer reaches the scanner as several
                    // lines, followed by a final line end.
                    byte[] answer = Encoding.UTF8.GetBytes(Class_References.Response + "\n");
                    scanner.Write(answer, 0, answer.Length);
                }
            }
        }

        /// <summary>
        /// Stop listening and close every scanner's connection
        /// </summary>
        public static void stopConnection()
        {
            // Stop comes first so no scanner is accepted while the others are being closed. The
            // accept loop then ends through its exception.
            listner.Stop();
            lock (clients)
            {
                // Closing a client makes its reader's ReadLine fail. The reader thread then waits
                // for this lock and removes itself from the list.
                clients.ForEach(scanner => scanner.Close());
            }

            connected = false;
            Class_References.Connection_Status = "Start";
            Check_WiFi_false?.Invoke();
            Trig_Stop_connection?.Invoke();
        }
    }
}
