using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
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
            EdgeEnv.UseShipped();
            Process p = EdgeEnv.StartService(new StringBuilder());
            try
            {
                Assert.Equal(0u, EdgeEnv.Read("SERVICE.EgWebSvr.PageOpenCnt"));
                Assert.Equal((byte)eSTARTUP.RUNNING, EdgeEnv.Read("SERVICE.EgWebSvr.Status"));
                Assert.Equal(false, EdgeEnv.Read("SERVICE.EgWebSvr.Error"));
                uint live = (uint)EdgeEnv.Read("SERVICE.EgWebSvr.Live");
                Assert.True(EdgeEnv.WaitFor(() => (uint)EdgeEnv.Read("SERVICE.EgWebSvr.Live") > live));

                Assert.Equal(0, EgWeb_API.EgWebInit());
                Assert.Equal(new[] { "SERVICE.IoSmpl.IN.Int", "SERVICE.IoSmpl.IN.Double", "SERVICE.IoSmpl.IN.Float" },
                    EgWeb_API.tagRef_IN_List.ConvertAll(t => t.Name).ToArray());
                Assert.Equal(11, EgWeb_API.tagRef_IN_List[1].Type);
                Assert.Equal(5, EgWeb_API.tagRef_OUT_List.Count);
                Assert.Equal("SERVICE.IoSmpl.Connect", EgWeb_API.tagRef_OUT_List[0].Name);
                Assert.Equal(7, EgWeb_API.tagRef_CNTL_List.Count);
                Assert.Equal("SERVICE.EgWebSvr.PageOpenCnt", EgWeb_API.tagRef_CNTL_List[5].Name);
                Assert.Equal(4, EgWeb_API.tagRef_CNTL_List[5].Size);

                // The first client closed the pipe without "end"; the next one is served too.
                Assert.Equal(0, EgWeb_API.EgWebInit());
                Assert.Equal(6, EgWeb_API.tagRef_IN_List.Count);

                Assert.Equal(0, EgWeb_API.EgWebPageCount());
                Assert.Equal(1u, EdgeEnv.Read("SERVICE.EgWebSvr.PageOpenCnt"));
            }
            finally
            {
                EdgeEnv.Stop(p);
            }
        }

        [Fact]
        public void MessagesRunPauseDebugAndStopTheProgram()
        {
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

                api.EgMailboxSend("EgWebSvr", "Tester", (int)EGDEFINE.EGMSG.EM_DEBUG_WRITE_SERVICEOBJ, new string[] { });
                Assert.True(EdgeEnv.WaitFor(() => { lock (log) return log.ToString().Contains("END DEBUG WRITE"); }));
                Assert.Contains("# egTagRef IN    Count  : 3", log.ToString());
                Assert.Contains("Name[SERVICE.IoSmpl.OUT.ans], Size[8], Type[11]", log.ToString());

                api.EgMailboxSend("EgWebSvr", "Tester", (int)eREQCMD.RUN, new string[] { });
                Assert.True(EdgeEnv.WaitFor(() => true.Equals(EdgeEnv.Read("SERVICE.EgWebSvr.Run"))));
                api.EgMailboxSend("EgWebSvr", "Tester", (int)eREQCMD.STOP, new string[] { });
                Assert.True(p.WaitForExit(10000));
                Assert.Equal(false, EdgeEnv.Read("SERVICE.EgWebSvr.Run"));
            }
            finally
            {
                EdgeEnv.Stop(p);
            }
        }

        [Fact]
        public void MsgHandlerAnswersAnUnhandledNumberWithMinusOne()
        {
            Assert.Equal(-1, new EdgeService().MsgHandler("Tester", (int)EGDEFINE.EGMSG.EM_SERVICE_UPDATE, new byte[2048]));
        }
    }
}
