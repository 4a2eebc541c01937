using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net;

using System.Threading;

namespace LandaRix.VSS
{
    /// <summary>
    /// This class should be run as the service version
    /// of the program. Since it's function is to wait 
    /// a command from the tcpClient on the same machine.
    /// 
    /// the command will be the drive letter that needs a 
    /// VSS snapshot made of it and returns the file directory name
    /// of the snapshot to the client, for the client to be able
    /// to access files as read only.
    /// </summary>
    public class VSSServer
    {
        /// <summary>
        /// Clients are served one at a time. HandleClientComm runs on the listen thread, so the
        /// next client is accepted only after the current one disconnects.
        /// </summary>
        TcpListener tcpListener;
        Thread listenThread;
        bool run = true;
        int connectedClients = 0;
        List<VSSSnapshot> snapShotList;
        public WriteMessageDelegate writeMessageEvent;

        public VSSServer(IPAddress address, int port)
        {
            tcpListener = new TcpListener(address, port); //stays with IP address on local computer.
            listenThread = new Thread(new ThreadStart(ListenForClients));
            listenThread.Start();
            snapShotList = new List<VSSSnapshot>();
        }

        private void ListenForClients()
        {
            try
            {
                // WriteMessage calls writeMessageEvent without a null check, so it must be
                // attached within this delay after construction or the thread fails at once.
                Thread.Sleep(500);
                WriteMessage("Server has started.");

                this.tcpListener.Start();

                while (run)
                {
                    WriteMessage("Waiting for client to connect.");

                    // Blocks until a client connects. Stop makes it throw, which ends the loop
                    // through the catch below.
                    TcpClient client = this.tcpListener.AcceptTcpClient();
                    connectedClients++;

                    WriteMessage("Client connected");

                    //handle communication with connected client
                    HandleClientComm(client);

                }
            }
            catch (Exception e)
            {
                WriteMessage("Server crashed. " + e.Message);
            }

        }

        /// <summary>
        /// stops the listening thread of the server.
        /// </summary>
        public void Stop()
        {
            tcpListener.Stop(); // releases the port and wakes the thread from waiting for a client
            listenThread.Abort();
            WriteMessage("Server has stopped.");
        }

        private void HandleClientComm(TcpClient tcpClient)
        {
            NetworkStream clientStream = tcpClient.GetStream();
            string message, command, operationType;
            VSSSnapshot snapShot;

            byte[] buffer = new byte[4096];

            while (true)
            {
                int bytesRead = 0;

                try
                {
                    WriteMessage("Server: Waiting for message from client.");
                    // A failed read leaves the loop without decrementing connectedClients; only a
                    // clean close (zero bytes) does that.
                    bytesRead = clientStream.Read(buffer, 0, 4096);
                }
                catch
                {
                    //socket error probably
                    break;
                }

                if (bytesRead == 0)
                {
                    //client has disconnected
                    connectedClients--;
                    WriteMessage("Server: Client has closed connection.");
                    break;
                }

                //message has succesfully been received.
                ASCIIEncoding encoder = new ASCIIEncoding();
                message = encoder.GetString(buffer, 0, bytesRead);
                // Splits at the first colon and skips the one character after it, so "command:
                // create session" gives "command:" and "create session". Without a colon,
                // operationType is empty and the outer default answers.
                operationType = message.Substring(0, message.IndexOf(":")+1); // operation type should be command or message. command should also be followed by instruction.
                command = message.Substring(Math.Min(message.IndexOf(":") + 2, message.Length));

                //process command
                WriteMessage("Client: " + message);
                // Both levels compare lowercased text, so commands are case-insensitive.
                switch (operationType.ToLower())
                {
                    case "command:":                        
                        
                        switch (command.ToLower())
                        {
                            case "create session":
                                SendToClient("operation type is command. Creating Session. Send drive.", encoder, clientStream);
                                WriteMessage("Server to Client: operation type is command. Creating Session. Send drive.");

                                // The next Read is taken whole as the volume to snapshot.
                                message = GetResponse(clientStream);
                                string drive = message;

                                WriteMessage("Server is creating snapshot.");
                                snapShot = new VSSSnapshot();
                                snapShot.writeMessageEvent += new WriteMessageDelegate(HandleMessage);
                                WriteMessage("Server has create snapshot object.");
                                // Returns the device path or "failed."; either one is sent to the
                                // client as is.
                                string snapShotDevice = snapShot.CreateSnapshot(drive);
                                WriteMessage("Server has snapshot id: " + snapShotDevice + "of drive:" + drive);
                                // A snapshot that failed is not kept.
                                if (snapShot.SnapShotDevice != null) snapShotList.Add(snapShot);
                                WriteMessage("Server created snapshot.");
                                
                                SendToClient(snapShotDevice, encoder, clientStream);
                                WriteMessage("Server to Client: " + snapShotDevice);
                                break;
                            case "close session":                                
                                bool success = true;

                                SendToClient("operation type is command. Closing Session. Send snapShotDevice.", encoder, clientStream);
                                WriteMessage("Server to Client: operation type is command. Closing Session. Send snapShotDevice.");

                                message = GetResponse(clientStream);
                                string tempSnapShotName = message;
                                WriteMessage("Client: " + message);
                                
                                snapShot = null;
                                // The last match wins. When no snapshot matches, success stays
                                // true and the client is told True.
                                foreach (VSSSnapshot snap in snapShotList)
                                {
                                    if (snap.SnapShotDevice == tempSnapShotName)
                                        snapShot = snap;
                                }
                                if (snapShot != null)
                                {
                                    success = snapShot.CloseSnapShot();
                                    // The snapshot is removed even when CloseSnapShot returned
                                    // false, so that name cannot be closed again.
                                    snapShotList.Remove(snapShot); //remove snapshot from list of snapshots being tracked.
                                }
                                // bool.ToString gives "True" or "False", which the client reads
                                // with Boolean.TryParse.
                                SendToClient(success.ToString(), encoder, clientStream);
                                WriteMessage("Server to client: " + success.ToString());
                                break;
                            default:
                                WriteMessage("Server to Client: operation type is command. unknown command.");
                                SendToClient("operation type is command. Unknown command.", encoder, clientStream);
                                break;
                        }
                        break;

                    default:
                        WriteMessage("Server to Client: unknown operation type.");
                        SendToClient("unknown operation type.", encoder, clientStream);

                        break;
                }
            }

            tcpClient.Close();
        }

        /// <summary>
        /// Attached to each VSSSnapshot so its WriteMessage has a target; the messages are dropped.
        /// </summary>
        private void HandleMessage(string msg)
        {

        }
        private string GetResponse(NetworkStream clientStream)
        {
            byte[] message = new byte[4096];
            // No timeout is set, so this blocks until the client sends.
            int bytesRead = clientStream.Read(message, 0, message.Length);
            return Encoding.ASCII.GetString(message, 0, bytesRead);
        }

        /// <summary>
        /// this handles writing messages back to calling class
        /// </summary>
        /// <param name="msg"></param>
        private void WriteMessage(string msg)
        {
            writeMessageEvent(DateTime.Now.ToString("* HH:mm:ss - ") + msg);
        }

        private void SendToClient(string msg, ASCIIEncoding encoder, NetworkStream clientStream)
        {

            byte[] buffer = encoder.GetBytes(msg);
            clientStream.Write(buffer, 0, buffer.Length);
            clientStream.Flush();
        }
    }
}
