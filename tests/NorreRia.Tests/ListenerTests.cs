/*
 * Exercises Class_SW3Listner end to end over loopback TCP. Each test picks a free port, runs
 * MainListner on a background thread, connects as a scanner, and checks which event fires and what
 * Class_References holds afterwards. Because the listener and its state are static, parallel test
 * runs are switched off and Dispose stops the listener after each test. Each test attaches its own
 * handlers and removes them in finally so later tests do not see them.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LanbeVel;
using Xunit;
using EventHandler = LanbeVel.EventHandler;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorreRia.Tests
{
    /// <summary>
    /// The WiFi listener over 127.0.0.1, started on its own thread as MainWindow.Connect_WiFi starts it.
    /// </summary>
    public class ListenerTests : IDisposable
    {
        /// <summary>
        /// Upper bound for every wait on the listener thread; a passing test moves on as soon as
        /// the awaited event fires.
        /// </summary>
        private const int WaitMs = 5000;
        /// <summary>
        /// Nine fields split by ';'. Index 7 is SN-0042, the serial the ready-to-insert test
        /// expects.
        /// </summary>
        private const string Scan = "J;Smith;8001015009087;2026/12/10;CA 123-456;Gate scanner;1;SN-0042;0";

        /// <summary>
        /// Set by Check_WiFi_true, which MainListner raises only after Start succeeded, so tests
        /// connect only once the port accepts.
        /// </summary>
        private readonly ManualResetEvent listening = new ManualResetEvent(false);
        private readonly int port;

        public ListenerTests()
        {
            // Binding port 0 lets the system pick a free port. The number is read and the port
            // released, so MainListner can bind it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();

            Class_References.WiFi_IP = "127.0.0.1";
            Class_References.WiFi_Port = port.ToString();
            // Reset because the static flag may still be true from the ready-to-insert test.
            Class_References.bool_ReadyToInsert = false;
        }

        public void Dispose()
        {
            Class_SW3Listner.Check_WiFi_true -= Listening;
            // Stops the static listener and closes any scanners left connected, so the next test
            // can bind its own port.
            Class_SW3Listner.stopConnection();
        }

        private void Listening()
        {
            listening.Set();
        }

        private void Start_Listener()
        {
            Class_SW3Listner.Check_WiFi_true += Listening;
            // Runs on its own thread because MainListner loops on AcceptTcpClient until the
            // listener stops.
            Thread listener = new Thread(Class_SW3Listner.MainListner);
            listener.IsBackground = true;
            listener.Start();
            // Fails the test instead of hanging when the listener reports failure or never starts.
            Assert.True(listening.WaitOne(WaitMs), "listener did not start");
        }

        private TcpClient Send(string line)
        {
            // Each call opens a new connection, so the listener gives it its own reading thread.
            TcpClient scanner = new TcpClient("127.0.0.1", port);
            StreamWriter writer = new StreamWriter(scanner.GetStream());
            // The trailing \n ends the line that Read_Scanner's ReadLine waits for.
            writer.Write(line + "\n");
            writer.Flush();
            return scanner;
        }

        [Fact]
        public void Scan_raises_SW3Trigger_with_the_line_and_gets_its_answer_back()
        {
            string seen = null;
            string left = null;
            EventHandler handler = () =>
            {
                seen = Class_References.Inputdata;
                left = Class_References.Response;
                // The answer holds one inner newline and the listener adds another, so the scanner
                // reads it as two lines.
                Class_References.Response = "Entry Mode:\nAccess Granted Transaction";
            };
            Class_SW3Listner.SW3Trigger += handler;
            try
            {
                Start_Listener();
                Assert.Equal("Stop", Class_References.Connection_Status);
                // A stale value set before the scan shows, through left, that the listener empties
                // Response before raising SW3Trigger.
                Class_References.Response = "previous scan's answer";
                using (TcpClient scanner = Send(Scan))
                {
                    // Bounds the blocking ReadLine calls, so a missing answer fails the test
                    // instead of hanging.
                    scanner.ReceiveTimeout = WaitMs;
                    StreamReader answer = new StreamReader(scanner.GetStream());
                    Assert.Equal("Entry Mode:", answer.ReadLine());
                    Assert.Equal("Access Granted Transaction", answer.ReadLine());
                }

                // The answer is written only after the handler returned, so seen is already set
                // once both lines have been read.
                Assert.Equal(Scan, seen);
                Assert.Equal(string.Empty, left);
            }
            finally
            {
                Class_SW3Listner.SW3Trigger -= handler;
            }
        }

        [Fact]
        public void Scan_that_fails_leaves_the_connection_reading_the_next_scan()
        {
            int scans = 0;
            ManualResetEvent second = new ManualResetEvent(false);
            EventHandler handler = () =>
            {
                // The first scan throws inside the handler; reaching the second call proves that
                // Read_Scanner's per-line catch kept the connection reading.
                if (++scans == 1)
                {
                    throw new InvalidOperationException("database error");
                }

                second.Set();
            };
            Class_SW3Listner.SW3Trigger += handler;
            try
            {
                Start_Listener();
                // Send writes the first scan; the second goes over the same connection below.
                using (TcpClient scanner = Send(Scan))
                {
                    StreamWriter writer = new StreamWriter(scanner.GetStream());
                    writer.Write(Scan + "\n");
                    writer.Flush();
                    Assert.True(second.WaitOne(WaitMs));
                }
            }
            finally
            {
                Class_SW3Listner.SW3Trigger -= handler;
            }
        }

        [Fact]
        public void Button_message_raises_BTrigger_with_button_name_and_serial()
        {
            // Names set before the message, since Received copies the one for BT2 when the line
            // arrives.
            Class_References.TrigName1 = "Gate";
            Class_References.TrigName2 = "Boom";
            Class_References.TrigName3 = "Door";
            ManualResetEvent raised = new ManualResetEvent(false);
            EventHandler handler = () => raised.Set();
            Class_SW3Listner.BTrigger += handler;
            try
            {
                Start_Listener();
                using (Send("BT2|SN-0042"))
                {
                    Assert.True(raised.WaitOne(WaitMs));
                }

                // Checked after the event, since Received sets both values before raising
                // BTrigger.
                Assert.Equal("Boom", Class_References.Which_TrigBTN);
                Assert.Equal("SN-0042", Class_References.Which_SN);
            }
            finally
            {
                Class_SW3Listner.BTrigger -= handler;
            }
        }

        [Fact]
        public void Scan_while_ready_to_insert_gives_its_serial_to_Add_Device_only()
        {
            ManualResetEvent added = new ManualResetEvent(false);
            ManualResetEvent scanned = new ManualResetEvent(false);
            EventHandler addHandler = () => added.Set();
            EventHandler scanHandler = () => scanned.Set();
            Class_SW3Listner.Trig_Add_SN += addHandler;
            Class_SW3Listner.SW3Trigger += scanHandler;
            try
            {
                Start_Listener();
                // Set after the listener starts but before the scan is sent; Received reads the
                // flag for each line.
                Class_References.bool_ReadyToInsert = true;
                using (Send(Scan))
                {
                    Assert.True(added.WaitOne(WaitMs));
                }

                Assert.Equal("SN-0042", Class_References.New_SN_ToInsert);
                // A short wait showing SW3Trigger stays silent: with the flag on, scans go only to
                // Trig_Add_SN.
                Assert.False(scanned.WaitOne(200));
            }
            finally
            {
                Class_SW3Listner.Trig_Add_SN -= addHandler;
                Class_SW3Listner.SW3Trigger -= scanHandler;
            }
        }

        [Fact]
        public void Stop_closes_every_scanner_refuses_new_connections_and_resets_status()
        {
            bool stopped = false;
            int scans = 0;
            ManualResetEvent bothRead = new ManualResetEvent(false);
            EventHandler handler = () => stopped = true;
            EventHandler scanHandler = () =>
            {
                // Interlocked because each connection has its own reading thread. A count of 2
                // means both connections were accepted, added to the client list and read.
                if (Interlocked.Increment(ref scans) == 2)
                {
                    bothRead.Set();
                }
            };
            Class_SW3Listner.Trig_Stop_connection += handler;
            Class_SW3Listner.SW3Trigger += scanHandler;
            try
            {
                Start_Listener();
                using (TcpClient first = Send(Scan))
                using (TcpClient second = Send(Scan))
                {
                    Assert.True(bothRead.WaitOne(WaitMs));
                    // Stopping only after both scans were handled makes sure both clients are in
                    // the list that stopConnection closes.
                    Class_SW3Listner.stopConnection();

                    // the server closes both connections: each scanner reads the end of its stream
                    first.ReceiveTimeout = WaitMs;
                    second.ReceiveTimeout = WaitMs;
                    // A read of 0 bytes means the server closed the connection; ReceiveTimeout
                    // turns a missing close into an exception instead of a hang.
                    Assert.Equal(0, first.GetStream().Read(new byte[1], 0, 1));
                    Assert.Equal(0, second.GetStream().Read(new byte[1], 0, 1));
                }

                Assert.Equal("Start", Class_References.Connection_Status);
                Assert.True(stopped);
                // The listener is stopped, so a new connection to the port is refused.
                Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", port));
            }
            finally
            {
                Class_SW3Listner.Trig_Stop_connection -= handler;
                Class_SW3Listner.SW3Trigger -= scanHandler;
            }
        }

        [Fact]
        public void Port_held_by_another_listener_reports_not_listening()
        {
            // Holding the port first makes MainListner's Start throw, which takes the
            // Check_WiFi_false path.
            TcpListener other = new TcpListener(IPAddress.Loopback, port);
            other.Start();
            ManualResetEvent failed = new ManualResetEvent(false);
            EventHandler handler = () => failed.Set();
            Class_SW3Listner.Check_WiFi_false += handler;
            try
            {
                // Set beforehand so the check below shows the failure path leaves the status as it
                // was rather than setting "Stop".
                Class_References.Connection_Status = "Start";
                Thread listener = new Thread(Class_SW3Listner.MainListner);
                listener.IsBackground = true;
                listener.Start();

                Assert.True(failed.WaitOne(WaitMs));
                Assert.Equal("Start", Class_References.Connection_Status);
            }
            finally
            {
                Class_SW3Listner.Check_WiFi_false -= handler;
                // Released only after the checks, so the port stays taken for the whole attempt.
                other.Stop();
            }
        }
    }
}
