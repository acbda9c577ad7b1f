// REPLACEMENT of ExternalLinkInterface, the external-link interface library that comes with
// Softwin3 (by Solnovan). It is not part of this project and can't be had here, so this small
// working replacement does what the scan server calls of it, and nothing more: it listens on
// ListenIP : ListenPort for the Softwin3 server's connection and sends the server's messages
// (T2100[...], T3000[...]) over it, one ASCII line a message.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class ExternalLinkInterface
{
    private const int AnswerWaitMs = 500;

    private readonly object sync = new object();
    private TcpListener listener;
    private TcpClient server;

    /// <summary> Address the interface listens on for the Softwin3 server </summary>
    public IPAddress ListenIP { get; set; }

    /// <summary> Port the interface listens on for the Softwin3 server </summary>
    public int ListenPort { get; set; }

    /// <summary> True while a Softwin3 server connection is up </summary>
    public bool IsConnected
    {
        get
        {
            lock (this.sync)
            {
                return this.server != null && this.server.Connected;
            }
        }
    }

    /// <summary>
    /// Start listening and accept the Softwin3 server's connection in the background; called
    /// again, it closes the previous listener and connection first, so a new address is used.
    /// Throws when it can not listen on ListenIP : ListenPort.
    /// </summary>
    public void InitializeInterface()
    {
        this.FinalizeInterface();

        TcpListener newListener = new TcpListener(this.ListenIP, this.ListenPort);
        newListener.Start();
        this.listener = newListener;

        Thread accept = new Thread(() => this.AcceptServer(newListener));
        accept.IsBackground = true;
        accept.Start();
    }

    private void AcceptServer(TcpListener from)
    {
        try
        {
            while (true)
            {
                TcpClient accepted = from.AcceptTcpClient();
                lock (this.sync)
                {
                    if (this.server != null)
                    {
                        this.server.Close();
                    }

                    this.server = accepted;
                }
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
    /// Send one message to the Softwin3 server and return its answer, empty when it answers
    /// nothing in time. Returns the reason as text when the message can not be sent.
    /// </summary>
    public string TransmitMessage(string message)
    {
        lock (this.sync)
        {
            if (this.server == null || !this.server.Connected)
            {
                return "No connection with the Softwin3 server";
            }

            try
            {
                Socket socket = this.server.Client;
                byte[] data = Encoding.ASCII.GetBytes(message + "\r\n");
                socket.Send(data);

                StringBuilder answer = new StringBuilder();
                byte[] one = new byte[1];
                while (socket.Poll(AnswerWaitMs * 1000, SelectMode.SelectRead))
                {
                    if (socket.Receive(one) == 0)
                    {
                        this.server.Close();
                        this.server = null;
                        return "Connection with the Softwin3 server closed";
                    }

                    if (one[0] == '\n')
                    {
                        break;
                    }

                    answer.Append((char)one[0]);
                }

                return answer.ToString().TrimEnd('\r');
            }
            catch (Exception ex)
            {
                return "Send failed: " + ex.Message;
            }
        }
    }

    /// <summary> Close the Softwin3 server connection and stop listening </summary>
    public void FinalizeInterface()
    {
        lock (this.sync)
        {
            if (this.server != null)
            {
                this.server.Close();
                this.server = null;
            }
        }

        if (this.listener != null)
        {
            this.listener.Stop();
            this.listener = null;
        }
    }
}
