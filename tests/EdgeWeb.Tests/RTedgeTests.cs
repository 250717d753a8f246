/*
 * Test the RTedge wrapper in-process against a small definition. The tests cover EgInit's parsing
 * into EGFW's lists, the create/write/read/property round trips and their error returns, mailbox
 * delivery to a handler and to the debug function, and the egCommonFunc byte and text conversions.
 * Each test calls EdgeEnv.Use for a fresh store, so tag values never carry over between tests.
 * Parallel runs are turned off for the whole assembly because the environment variables and the
 * static pipe lists are process-wide.
 */
using System;
using System.Collections.Generic;
using RTedge;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EdgeWeb.Tests
{
    public class RTedgeTests
    {
        /// <summary>
        /// Tag lines read name,type,size,address,comment. A service line opens a section that the
        /// following in, out, ref, collector and mailbox lines belong to. The collector's fourth
        /// field, 20, is the row size that EgInit reports.
        /// </summary>
        const string Definition =
            "tag,T.In,6,4,D100,input\n" +
            "tag,T.Out,11,8,D200,output\n" +
            "tag,T.Flag,1,1,,flag\n" +
            "service,Svc\n" +
            "in,T.In\n" +
            "out,T.Out\n" +
            "ref,T.Flag\n" +
            "collector,Clct1,DSet1,10,20\n" +
            "mailbox,Svc,2048,16\n" +
            "service,Other\n" +
            "mailbox,Other,2048,16\n";

        [Fact]
        public void EgInitFillsListsAndServiceNameFromTheDefinition()
        {
            EdgeEnv.Use(Definition, "Svc");
            edge_API api = new edge_API();

            // The default configuration reads this definition for the service named by
            // EGHG_SERVICE.
            Assert.Equal(0, api.EgInit(api.EDGE_CONFIG_DEFAULT));
            try
            {
                Assert.Equal("Svc", api.EGFW.ServiceName);
                Assert.Equal("T.In", api.EGFW.tagRef_IN_List[0].Name);
                Assert.Equal("D100", api.EGFW.tagRef_IN_List[0].Address);
                Assert.Equal(11, api.EGFW.tagRef_OUT_List[0].Type);
                Assert.Equal(8, api.EGFW.tagRef_OUT_List[0].Size);
                Assert.Equal("T.Flag", api.EGFW.tagRefList[0].Name);
                Assert.Equal("DSet1", api.EGFW.clctRefList[0].DatasetName);
                Assert.Equal(20u, api.EGFW.clctRefList[0].RowSize);
                // Only the mailbox in Svc's own section is listed; Other's is skipped.
                Assert.Single(api.EGFW.mailBoxList);
                Assert.Equal("Svc", api.EGFW.mailBoxList[0].Name);

                // the service's tags are created, zeroed
                object value = null;
                Assert.Equal(0, api.EgTagRead("T.Out", ref value, false));
                // T.Out has type 11, so its zeroed value reads back as a double 0.0.
                Assert.Equal(0.0, value);
            }
            finally
            {
                api.EgFinalize();
            }
        }

        [Fact]
        public void EgInitFailsForAServiceTheDefinitionLacksButKeepsEGFW()
        {
            EdgeEnv.Use(Definition, "Nobody");
            edge_API api = new edge_API();

            // "Nobody" has no section, so init fails. EGFW is nevertheless set, and its lists stay
            // empty.
            Assert.NotEqual(0, api.EgInit(api.EDGE_CONFIG_DEFAULT));
            Assert.NotNull(api.EGFW);
            Assert.Empty(api.EGFW.tagRef_IN_List);
        }

        [Fact]
        public void TagRoundTripThroughCreateWriteReadAndProperties()
        {
            EdgeEnv.Use(Definition, "Svc");
            edge_API api = new edge_API();
            object value = null;

            // A size of 0 lets the native side take the size of the type.
            Assert.Equal(0, api.EgTagCreate("T.Cnt", (UInt16)eEGELEMENTARY.UDINT, 0, "", "counter"));
            Assert.Equal(0, api.EgTagRead("T.Cnt", ref value, false));
            Assert.Equal(0u, value);
            // 41u + 1 is the uint 42. It is written as the text "42" and parsed for the tag's
            // type.
            Assert.Equal(0, api.EgTagWrite("T.Cnt", 41u + 1));
            Assert.Equal(0, api.EgTagRead("T.Cnt", ref value, false));
            Assert.Equal(42u, value);

            Assert.Equal(0, api.EgTagGetProperty("T.Cnt", "Type", ref value));
            // The type comes back as a boxed UInt16, so the test compares its text.
            Assert.Equal("7", value.ToString());
            Assert.Equal(0, api.EgTagGetProperty("T.Cnt", "Comment", ref value));
            Assert.Equal("counter", value);

            Assert.Equal(0, api.EgTagCreate("T.Bool", 1, 1, "", ""));
            Assert.Equal(0, api.EgTagWrite("T.Bool", true));
            Assert.Equal(0, api.EgTagRead("T.Bool", ref value, false));
            Assert.Equal(true, value);

            Assert.Equal(0, api.EgTagCreate("T.Str", 12, 16, "", ""));
            Assert.Equal(0, api.EgTagWrite("T.Str", "abc"));
            Assert.Equal(0, api.EgTagRead("T.Str", ref value, false));
            Assert.Equal("abc", value);
        }

        [Fact]
        public void TagErrorsForAnUnknownTagAndAValueThatDoesNotParse()
        {
            EdgeEnv.Use(Definition, "Svc");
            edge_API api = new edge_API();
            // The preset value shows that failed calls leave the ref argument alone.
            object value = "unchanged";

            Assert.NotEqual(0, api.EgTagRead("T.None", ref value, false));
            Assert.NotEqual(0, api.EgTagWrite("T.None", 1));
            Assert.NotEqual(0, api.EgTagGetProperty("T.None", "Type", ref value));
            Assert.Equal("unchanged", value);

            Assert.Equal(0, api.EgTagCreate("T.Int", 6, 4, "", ""));
            // Creating the same name twice fails.
            Assert.NotEqual(0, api.EgTagCreate("T.Int", 6, 4, "", ""));
            // "abc" fails to parse as an int before anything is written, so the tag keeps 0.
            Assert.NotEqual(0, api.EgTagWrite("T.Int", "abc"));
            Assert.Equal(0, api.EgTagRead("T.Int", ref value, false));
            Assert.Equal(0, value);
        }

        [Fact]
        public void MailboxSendReachesTheHandlerAndDebugNumberReachesDebugFunc()
        {
            EdgeEnv.Use(Definition, "Svc");
            edge_API api = new edge_API();
            List<string> got = new List<string>();
            edge_API.EDGECONFIG config = api.EDGE_CONFIG_DEFAULT;
            // The handler reads the data as the two-string layout, which is what a send with two
            // strings packs.
            config.mInstMessFunc = (sender, no, data) =>
            {
                object text = new EGDEFINE.RGMSPRAMTSTRING2();
                egCommonFunc.fnByToObj(data, ref text);
                lock (got) got.Add(sender + ":" + no + ":" + ((EGDEFINE.RGMSPRAMTSTRING2)text).stParam2);
                return 0;
            };
            Assert.Equal(0, api.EgInit(config));
            bool debugged = false;
            edge_FW.InstanceDebugFunc dump = edge_FW.mInstDebugFunc;
            // Wraps the static debug function so the original dump still runs and the call is
            // recorded.
            edge_FW.mInstDebugFunc = () => { dump(); debugged = true; };
            try
            {
                // A separate instance that never ran EgInit can still send, since sends need only
                // the native side.
                Assert.Equal(0, new edge_API().EgMailboxSend("Svc", "Tester", 102, new string[] { "a", "b" }));
                Assert.True(EdgeEnv.WaitFor(() => { lock (got) return got.Count == 1; }));
                Assert.Equal("Tester:102:b", got[0]);

                // The debug number reaches the debug function rather than the handler, so got
                // still holds one entry.
                Assert.Equal(0, api.EgMailboxSend("Svc", "Tester", (int)EGDEFINE.EGMSG.EM_DEBUG_WRITE_SERVICEOBJ, new string[] { }));
                Assert.True(EdgeEnv.WaitFor(() => debugged));
                Assert.Single(got);

                Assert.NotEqual(0, api.EgMailboxSend("NoBox", "Tester", 102, new string[] { }));
            }
            finally
            {
                Assert.Equal(0, api.EgFinalize());
            }

            // after EgFinalize nothing is delivered
            Assert.Equal(0, api.EgMailboxSend("Svc", "Tester", 103, new string[] { "x" }));
            System.Threading.Thread.Sleep(300);
            Assert.Single(got);
        }

        [Fact]
        public void CommonFuncConversions()
        {
            byte[] bytes = new byte[4];
            // -2 fills the 4 bytes. They read back as Int32 -2, and their first byte alone reads
            // as SByte -2.
            Assert.Equal(0, egCommonFunc.fnObjToBy(-2, ref bytes));
            Assert.Equal(-2, egCommonFunc.GetTagAnyData(bytes, EGDEFINE.egTagDataType.Int32));
            Assert.Equal((sbyte)-2, egCommonFunc.GetTagAnyData(bytes, EGDEFINE.egTagDataType.SByte));
            // 0x05 has bit 2 set, so bit number 2 reads as true.
            Assert.Equal(true, egCommonFunc.GetTagAnyData(new byte[] { 0x05 }, EGDEFINE.egTagDataType.Boolean, 2));
            // Text stops at the first zero byte, so the trailing 0x63 is ignored.
            Assert.Equal("ab", egCommonFunc.GetTagAnyData(new byte[] { 0x61, 0x62, 0, 0x63 }, EGDEFINE.egTagDataType.String));

            Assert.Equal(true, egCommonFunc.GetTagAnyDataFromString("TRUE", EGDEFINE.egTagDataType.Boolean));
            Assert.Equal(false, egCommonFunc.GetTagAnyDataFromString("0", EGDEFINE.egTagDataType.Boolean));
            Assert.Equal((ushort)7, egCommonFunc.GetTagAnyDataFromString("7", EGDEFINE.egTagDataType.UInt16));
            // The é cannot be represented in the target encoding and comes out as the replacement
            // byte 0x3F.
            Assert.Equal(new byte[] { 0x41, 0x3F }, egCommonFunc.GetTagAnyDataFromString("A\u00e9", EGDEFINE.egTagDataType.ByteString));
        }

        [Fact]
        public void CommonFuncErrorPaths()
        {
            // a bit number above 7 reads as false, a short buffer and a bad text as null
            Assert.Equal(false, egCommonFunc.GetTagAnyData(new byte[] { 0xFF }, EGDEFINE.egTagDataType.Boolean, 8));
            // Two bytes are too few for an Int32.
            Assert.Null(egCommonFunc.GetTagAnyData(new byte[2], EGDEFINE.egTagDataType.Int32));
            Assert.Null(egCommonFunc.GetTagAnyData(new byte[4], EGDEFINE.egTagDataType.UNDEFINE));
            Assert.Null(egCommonFunc.GetTagAnyDataFromString("yes", EGDEFINE.egTagDataType.Boolean));
            // 300 is above the range of a Byte, so parsing yields null.
            Assert.Null(egCommonFunc.GetTagAnyDataFromString("300", EGDEFINE.egTagDataType.Byte));

            byte[] shortBuf = new byte[2];
            // A long needs 8 bytes and the buffer has 2, so conversion fails in both directions.
            Assert.Equal(-1, egCommonFunc.fnObjToBy(12345678L, ref shortBuf));
            object longValue = 0L;
            Assert.Equal(-1, egCommonFunc.fnByToObj(shortBuf, ref longValue));
        }
    }
}
