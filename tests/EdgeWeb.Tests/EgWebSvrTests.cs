/*
 * Run EgWebSvr end to end. The service is started as a separate process in a fresh store, and the
 * tests check the status tags it writes, read its tag lists over the EdgeWebPipe named pipe
 * through EgWeb_API, and drive it with mailbox messages. One test checks the client's reply
 * parsing against a local pipe server that splits every reply. The tests share process-wide state:
 * the environment variables EdgeEnv sets, EgWeb_API's static lists, and the single pipe name.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EgWebClr;
using EgWebSvr;
using RTedge;
using Xunit;

namespace EdgeWeb.Tests
{
    public class EgWebSvrTests
    {
        [Fact]
        public void StartupServesTheListsAndEgWebClrReadsThemAndCountsThePage()
        {
            // The variables are set before the start, so the child process inherits the fresh
            // store and the shipped definition.
            EdgeEnv.UseShipped();
            Process p = EdgeEnv.StartService(new StringBuilder());
            try
            {
                Assert.Equal(0u, EdgeEnv.Read("SERVICE.EgWebSvr.PageOpenCnt"));
                // Status is written just after Live in the same pass.
                Assert.True(EdgeEnv.WaitFor(() => ((byte)eSTARTUP.RUNNING).Equals(EdgeEnv.Read("SERVICE.EgWebSvr.Status"))));
                Assert.Equal(false, EdgeEnv.Read("SERVICE.EgWebSvr.Error"));
                // Reading Live twice proves the service keeps ticking after its first tick.
                uint live = (uint)EdgeEnv.Read("SERVICE.EgWebSvr.Live");
                Assert.True(EdgeEnv.WaitFor(() => (uint)EdgeEnv.Read("SERVICE.EgWebSvr.Live") > live));

                // EgWebInit fills the three static lists over the pipe.
                Assert.Equal(0, EgWeb_API.EgWebInit());
                Assert.Equal(new[] { "SERVICE.IoSmpl.IN.Int", "SERVICE.IoSmpl.IN.Double", "SERVICE.IoSmpl.IN.Float" },
                    EgWeb_API.tagRef_IN_List.ConvertAll(t => t.Name).ToArray());
                Assert.Equal(11, EgWeb_API.tagRef_IN_List[1].Type);
                Assert.Equal(5, EgWeb_API.tagRef_OUT_List.Count);
                Assert.Equal("SERVICE.IoSmpl.Connect", EgWeb_API.tagRef_OUT_List[0].Name);
                Assert.Equal(7, EgWeb_API.tagRef_CNTL_List.Count);
                Assert.Equal("SERVICE.EgWebSvr.PageOpenCnt", EgWeb_API.tagRef_CNTL_List[5].Name);
                Assert.Equal(4, EgWeb_API.tagRef_CNTL_List[5].Size);

                // A client that closes before the reply is written leaves the pipe served too.
                using (NamedPipeClientStream client = new NamedPipeClientStream(".", "EdgeWebPipe", PipeDirection.InOut))
                {
                    client.Connect(1000);
                    // The two-byte prefix 0x00 0x09 announces 9 payload bytes, but only the 6
                    // bytes of "TagRef" follow before the client disposes. The service therefore
                    // sees a short request from a client that has gone.
                    client.Write(Encoding.UTF8.GetBytes("\0\tTagRef"), 0, 8);
                }
                // Gives the service time to return to waiting on the pipe.
                Thread.Sleep(200);
                // A request that comes in two pieces is read whole.
                using (NamedPipeClientStream client = new NamedPipeClientStream(".", "EdgeWebPipe", PipeDirection.InOut))
                {
                    client.Connect(1000);
                    // The prefix and "Tag" go first and "Ref_IN" follows after a pause. Together
                    // they are the 9 bytes of "TagRef_IN".
                    client.Write(Encoding.UTF8.GetBytes("\0\tTag"), 0, 5);
                    client.Flush();
                    Thread.Sleep(200);
                    client.Write(Encoding.UTF8.GetBytes("Ref_IN"), 0, 6);
                    Assert.StartsWith("SERVICE.IoSmpl.IN.Int,", new EdgeService.StreamString(client).ReadString());
                }
                Thread.Sleep(200);

                // The first client closed the pipe without "end"; the next one is served too.
                Assert.Equal(0, EgWeb_API.EgWebInit());
                // EgWebInit appends to the lists without clearing them, so the 3 IN tags read
                // earlier plus 3 more make 6.
                Assert.Equal(6, EgWeb_API.tagRef_IN_List.Count);

                Assert.Equal(0, EgWeb_API.EgWebPageCount());
                // EgWebPageCount raised the service's counter from 0 to 1.
                Assert.Equal(1u, EdgeEnv.Read("SERVICE.EgWebSvr.PageOpenCnt"));
            }
            finally
            {
                EdgeEnv.Stop(p);
            }
        }

        [Fact]
        public void EgWebInitReadsRepliesThatComeInPieces()
        {
            // These static lists may hold entries from an earlier test, and EgWebInit appends to
            // them.
            EgWeb_API.tagRef_IN_List.Clear();
            EgWeb_API.tagRef_OUT_List.Clear();
            EgWeb_API.tagRef_CNTL_List.Clear();
            Task server = Task.Run(() =>
            {
                // This local server takes the pipe name itself, since no service runs in this
                // test.
                using (NamedPipeServerStream pipe = new NamedPipeServerStream("EdgeWebPipe", PipeDirection.InOut, 1))
                {
                    pipe.WaitForConnection();
                    EdgeService.StreamString requests = new EdgeService.StreamString(pipe);
                    // The replies answer, in order, the IN, OUT and CNTL requests, each in the
                    // form name,type,size,address. That is why A becomes an IN name, Y an OUT
                    // address, and 4 a CNTL size.
                    foreach (string reply in new[] { "A,1,1,X", "B,3,1,Y", "C,6,4," })
                    {
                        requests.ReadString();
                        byte[] bytes = Encoding.UTF8.GetBytes(reply);
                        // For "A,1,1,X" (7 bytes) the first piece is {0, 7, 'A', ','}. The
                        // remaining 5 bytes arrive 200 ms later, so the client must keep reading
                        // until all 7 bytes have arrived.
                        pipe.Write(new byte[] { 0, (byte)bytes.Length, bytes[0], bytes[1] }, 0, 4);
                        pipe.Flush();
                        Thread.Sleep(200);
                        pipe.Write(bytes, 2, bytes.Length - 2);
                        pipe.Flush();
                    }
                }
            });
            Assert.Equal(0, EgWeb_API.EgWebInit());
            Assert.True(server.Wait(5000));
            Assert.Equal("A", EgWeb_API.tagRef_IN_List[0].Name);
            Assert.Equal("Y", EgWeb_API.tagRef_OUT_List[0].Address);
            Assert.Equal(4, EgWeb_API.tagRef_CNTL_List[0].Size);
            EgWeb_API.tagRef_IN_List.Clear();
            EgWeb_API.tagRef_OUT_List.Clear();
            EgWeb_API.tagRef_CNTL_List.Clear();
        }

        [Fact]
        public void MessagesRunPauseDebugAndStopTheProgram()
        {
            // Collects the service's stderr, where the debug dump is written.
            StringBuilder log = new StringBuilder();
            EdgeEnv.UseShipped();
            Process p = EdgeEnv.StartService(log);
            edge_API api = new edge_API();
            try
            {
                api.EgMailboxSend("EgWebSvr", "Tester", (int)eREQCMD.RUN, new string[] { });
                Assert.True(EdgeEnv.WaitFor(() => true.Equals(EdgeEnv.Read("SERVICE.EgWebSvr.Run"))));
                api.EgMailboxSend("EgWebSvr", "Tester", (int)eREQCMD.PAUSE, new string[] { });
                Assert.True(EdgeEnv.WaitFor(() => false.Equals(EdgeEnv.Read("SERVICE.EgWebSvr.Run"))));

                // The debug message makes the service dump its objects to stderr. The dump ends
                // with "END DEBUG WRITE".
                api.EgMailboxSend("EgWebSvr", "Tester", (int)EGDEFINE.EGMSG.EM_DEBUG_WRITE_SERVICEOBJ, new string[] { });
                Assert.True(EdgeEnv.WaitFor(() => { lock (log) return log.ToString().Contains("END DEBUG WRITE"); }));
                Assert.Contains("# egTagRef IN    Count  : 3", log.ToString());
                Assert.Contains("Name[SERVICE.IoSmpl.OUT.ans], Size[8], Type[11]", log.ToString());

                api.EgMailboxSend("EgWebSvr", "Tester", (int)eREQCMD.RUN, new string[] { });
                Assert.True(EdgeEnv.WaitFor(() => true.Equals(EdgeEnv.Read("SERVICE.EgWebSvr.Run"))));
                // STOP makes the process exit by itself, and it leaves Run false.
                api.EgMailboxSend("EgWebSvr", "Tester", (int)eREQCMD.STOP, new string[] { });
                Assert.True(p.WaitForExit(10000));
                Assert.Equal(false, EdgeEnv.Read("SERVICE.EgWebSvr.Run"));
            }
            finally
            {
                // Stop checks HasExited, so it is harmless after STOP has already ended the
                // process.
                EdgeEnv.Stop(p);
            }
        }

        [Fact]
        public void MsgHandlerAnswersAnUnhandledNumberWithMinusOne()
        {
            // Called in-process with no service running. A message number the handler doesn't
            // handle is answered with -1.
            Assert.Equal(-1, new EdgeService().MsgHandler("Tester", (int)EGDEFINE.EGMSG.EM_SERVICE_UPDATE, new byte[2048]));
        }
    }
}
