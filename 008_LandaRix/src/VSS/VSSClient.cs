using System;
using System.Text;
using System.Net.Sockets;
using System.Net;

namespace LandaRix.VSS
{
    /// <summary>
    /// This class is used for clients that need access through a VSSServer. 
    /// Once this Class creates the VSSSnapshot on the server it is shared by every client,
    /// and can be opened by every through the files provdied by SnapShotDevice Property.
    /// </summary>
    public class VSSClient
    {
        private IPEndPoint serverEndPoint;
        private string myMessage = "";
        /// <summary>
        /// The constructor connects at once, so creating a VSSClient throws if no server is
        /// listening at the end point.
        /// </summary>
        private TcpClient client = new TcpClient();
        private string snapShotDevice;
        private bool debug = false;
        private bool snapshotMade = false;
        public WriteMessageDelegate writeMessageEvent;

        public string SnapShotDevice
        {
            get { return snapShotDevice; }
        }

        /// <summary>
        /// set in order to notify main form of debug needs for write message.
        /// </summary>
        public bool Debug
        {
            get { return debug; }
            set { debug = value; }
        }

        public VSSClient(IPAddress address, int port)
        {
            serverEndPoint = new IPEndPoint(address, port);
            client.Connect(serverEndPoint);
        }

        public void SendMessage(string msg)
        {
            //simple test of communcation with server
            NetworkStream clientStream = client.GetStream();
            ASCIIEncoding encoder = new ASCIIEncoding();
            byte[] buffer = encoder.GetBytes(msg);
            clientStream.Write(buffer, 0, buffer.Length);
            clientStream.Flush();
            byte[] message = new byte[4096];
            String data = String.Empty;
            int bytesRead;
            // One Read is taken as the whole reply, of at most 4096 bytes.
            bytesRead = clientStream.Read(message, 0, message.Length);
            data = Encoding.ASCII.GetString(message, 0, bytesRead);
            WriteMessage("From Server: " + data);

            SendToServer("ready.", encoder, clientStream);
            WriteMessage("to server: ready.");

        }

        private void WriteMessage(string msg)
        {
            // writeMessageEvent is called only while Debug is true, and must be attached then.
            if (debug)
                writeMessageEvent(DateTime.Now.ToString("* HH:mm:ss - ") + msg);
        }

        private void SendToServer(string msg, ASCIIEncoding encoder, NetworkStream clientStream)
        {

            byte[] buffer = encoder.GetBytes(msg);
            clientStream.Write(buffer, 0, buffer.Length);
            clientStream.Flush();
        }
        private string GetResponse(NetworkStream clientStream)
        {

            // creates a timeout of 5 seconds and creates a byte message buffer and reads the first incriming message
            byte[] message = new byte[4096];
            // If no reply arrives within 5000 ms, Read throws an IOException.
            clientStream.ReadTimeout = 5000;
            int bytesRead = clientStream.Read(message, 0, message.Length);

            //converts the message into an encoded string so it can be read
            return Encoding.ASCII.GetString(message, 0, bytesRead);
        }

        /// <summary>
        /// if a snapshot has been made with this instance of client it returns the snapshotdevice.
        /// </summary>
        /// <param name="drive"></param>
        /// <returns></returns>
        public string CreateSnapshot(string drive)
        {
            string myMessage;

            NetworkStream clientStream = client.GetStream();
            ASCIIEncoding encoder = new ASCIIEncoding();

            // The exchange is this command, then the server's prompt, then the drive, then a reply
            // holding either the snapshot device path or "failed.".
            string message = "command: create session"; //when createing a snapshot use this command

            //create snapshot request
            WriteMessage("Client: started creatin a VSS Snapshot.");
            SendToServer(message, encoder, clientStream);
            myMessage = GetResponse(clientStream);
            WriteMessage("From Server: " + myMessage);

            //create snapshot, send drive to program,
            SendToServer(drive, encoder, clientStream);
            WriteMessage("to server: " + drive);
            myMessage = GetResponse(clientStream);
            WriteMessage("From Server: " + myMessage);
            if (myMessage == "failed.")
                throw new InvalidOperationException("The shadow copy of " + drive + " could not be made.");

            // Any reply other than "failed." is taken as the device path, which CloseSnapshot
            // later sends back to name the snapshot.
            snapShotDevice = myMessage;
            snapshotMade = true;

            WriteMessage("Client: Finished creating a VSS Snapshot.");
            return snapShotDevice;
        }

        /// <summary>
        /// Close Snapshot is used by a client to close a shared vss snapshot in which server owns.
        /// </summary>
        /// <returns></returns>
        public bool CloseSnapshot()
        {
            // Sends "command: close session" and then the device path. The server answers with a
            // bool as text, and any reply TryParse rejects counts as failure.
            if (snapshotMade)
            {
                bool success = true;
                string myMessage;

                NetworkStream clientStream = client.GetStream();
                ASCIIEncoding encoder = new ASCIIEncoding();

                string message = "command: close session"; //when closing a snapshot use this session.

                //create snapshot request
                WriteMessage("Client: closing VSS Snapshot.");
                SendToServer(message, encoder, clientStream);
                myMessage = GetResponse(clientStream);
                WriteMessage("From Server: " + myMessage);

                //close snapshot, send snapshotDevice Name To Server.
                SendToServer(snapShotDevice, encoder, clientStream);
                WriteMessage("to server: " + snapShotDevice);
                myMessage = GetResponse(clientStream);
                WriteMessage("From Server: " + myMessage);

                if (Boolean.TryParse(myMessage, out success) == false)
                    success = false; //initializes success in case try parse fails.

                // This is cleared even when closing failed, so a later call returns true without
                // contacting the server.
                snapshotMade = false;
                WriteMessage("Client: Closed VSS SnapShot.");
                return success;

            }
            //if a snapshot was not made return true, as if it was made.
            return true;
        }

        public void CloseConnection()
        {
            client.Close();
            // Only the connection ends here; the server-side snapshot is closed only by
            // CloseSnapshot.
            snapShotDevice = "";
        }
    }
}
