/*
 * Runs a Windows service that hosts a VSSServer on a configured address and port and keeps a text
 * log. The constructor opens the log, OnStart creates the server and routes its messages into
 * WriteLog, and OnStop stops the server before closing the log.
 */
using System;
using System.IO;
using System.Net;
using System.ServiceProcess;
using LandaRix;
using LandaRix.VSS;

namespace SelveVelVSCService
{
    public partial class BelveMexVSC : ServiceBase
    {
        private VSSServer server;
        private IPAddress address;
        private int port;
        private StreamWriter writer;

        public BelveMexVSC(IPAddress inAddress, int inPort, string logFile)
        {
            this.address = inAddress;
            this.port = inPort;
            this.writer = new StreamWriter(logFile);
            // AutoFlush sends each line to the file as soon as it is written.
            this.writer.AutoFlush = true;

            this.WriteLog(string.Format("{0}VSC Service is loading. The logfile is: {1}", DateTime.Now.ToString("* HH:mm:ss - "), logFile));
            this.InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            this.WriteLog(DateTime.Now.ToString("* HH:mm:ss - ") + "VSS Service has started.");

            try
            {
                // If construction fails, only the exception message is logged and server stays
                // null, which is why OnStop checks it before calling Stop.
                this.server = new VSSServer(this.address, this.port);
                this.server.writeMessageEvent += new WriteMessageDelegate(this.WriteLog);
            }
            catch (Exception ex)
            {
                this.WriteLog(ex.Message);
            }
        }

        private void WriteLog(string msg)
        {
            // The lock keeps concurrent WriteLog calls from interleaving lines on the shared
            // writer.
            lock (this.writer)
                this.writer.WriteLine(msg);
        }

        protected override void OnStop()
        {
            if (this.server != null)
                this.server.Stop();
            this.writer.WriteLine(DateTime.Now.ToString("* HH:mm:ss - ") + "VSC service has closed.");
            this.writer.Close();
        }
    }
}
