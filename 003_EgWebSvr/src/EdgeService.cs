/*
 * Runs an edge service that registers with the RTedge framework, keeps heartbeat and status tags
 * up to date, and serves tag definitions over a named pipe. Startup initializes the API with
 * MsgHandler as the message callback and creates the page counter tag. It then flattens the
 * configured input and output tag references into comma-separated strings and starts a one-second
 * Live timer and the pipe server task. The pipe server answers each length-prefixed UTF-8 query
 * with one of three strings fixed at startup, so the lists are not rebuilt while it runs.
 * MsgHandler maps run, pause and stop requests onto the Run tag, and stop also calls Cleanup,
 * which halts the timer and finalizes the API.
 */
using System;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;
using System.Diagnostics;
using System.Timers;
using System.IO;
using RTedge;
using System.IO.Pipes;
using System.Text;
using System.Threading.Tasks;

namespace EgWebSvr
{
    public class EdgeService
    {
        /// <summary>
        /// Created in Startup, and every tag read, write and create in this class goes through it,
        /// so Startup must run before any property setter or list builder is used.
        /// </summary>
        public RTedge.edge_API EGAPI;
        private System.Timers.Timer ServiceIndLiveTimer;

        /// <summary>
        /// Set to 1 by the list builders when a tag name contains a comma or a tag lookup throws;
        /// nothing in this class resets it.
        /// </summary>
        public int GB_err;

        #region 使用タグ設定
        // サービス基準情報のタグ設定
        public const string stTG_Base = "SERVICE.EgWebSvr,6,4,";
        public string stTG_AutoRun = "SERVICE.EgWebSvr.AutoRun,1,2,";
        #endregion

        /// <summary>
        /// These entries, together with stTG_Base and stTG_AutoRun, make up the TagRef_SYS reply
        /// built in Startup; the fields after each name are passed through unchanged.
        /// </summary>
        public const string stTG_Status = "SERVICE.EgWebSvr.Status,3,1,";
        public const string stTG_Error = "SERVICE.EgWebSvr.Error,1,1,";
        public const string stTG_Run = "SERVICE.EgWebSvr.Run,1,1,";
        public const string stTG_Live = "SERVICE.EgWebSvr.Live,7,4,";
        public const string stTG_PageOpenCnt = "SERVICE.EgWebSvr.PageOpenCnt,7,4,";

        public string ServiceRealName = "EgWebSvr";

        /// <summary>
        /// Passed as the maximum number of server instances, so one pipe client is served at a
        /// time, and a new instance is created only after the previous one is closed.
        /// </summary>
        private static int numThreads = 1;

        public EdgeService() { }

        // ストリーム接続を処理する。 
        // Use to read/write on pipe ---------------------------------------------------------------

        public class StreamString
        {
            private Stream ioStream;
            private UTF8Encoding streamEncoding;

            RTedge.edge_API EGAPI = new RTedge.edge_API();
            
            /// <summary>
            /// Wraps a stream that is already connected and never closes it; the pipe loop owns the
            /// stream's lifetime. Framing in both directions is a two-byte big-endian length
            /// followed by that many UTF-8 bytes.
            /// </summary>
            public StreamString(Stream ioStream)
            {
                this.ioStream = ioStream;
                streamEncoding = new UTF8Encoding();
            }

            public string ReadString()
            {
                int len = 0;

                // If the stream has ended, ReadByte returns -1, so the length becomes negative and
                // the byte array allocation throws an OverflowException (an OutOfMemoryException
                // on Mono), which the pipe loop catches.
                len = ioStream.ReadByte() * 256;
                // The second byte is the low half of the length, so a header of 0x01 then 0x02
                // gives 1*256 + 2 = 258 bytes.
                len += ioStream.ReadByte();
                byte[] inBuffer = new byte[len];
                // A pipe may hand the message over in pieces, so read until len bytes have come.
                int readLen = 0;
                int n;
                // If the stream ends early, Read returns 0 and the loop stops, leaving the
                // unfilled tail as zero bytes, which decode as NUL characters.
                while (readLen < len && (n = ioStream.Read(inBuffer, readLen, len - readLen)) > 0)
                {
                    readLen += n;
                }

                return streamEncoding.GetString(inBuffer);
            }

            public int WriteString(string outString)
            {
                byte[] outBuffer = streamEncoding.GetBytes(outString);
                int len = outBuffer.Length;
                // Lengths above 65535 are clamped so the header fits in two bytes, and only the
                // first 65535 encoded bytes are sent.
                if (len > UInt16.MaxValue)
                {
                    len = UInt16.MaxValue;
                }
                // The header goes out high byte first to match ReadString, so a 300-byte message
                // is sent as 0x01 then 0x2C.
                ioStream.WriteByte((byte)(len / 256));
                ioStream.WriteByte((byte)(len & 255));
                ioStream.Write(outBuffer, 0, len);
                // Flushing pushes the whole message to the client before the server blocks on its
                // next ReadString.
                ioStream.Flush();

                // Returns the full encoded length plus the two header bytes, for example 5 for
                // "abc".
                return outBuffer.Length + 2;
            }
        }

        // Use to read/write on pipe ---------------------------------------------------------------

        public static Task CreatePipeServerTask(string pipeName, string stin, string stout, string stsys)
        {
            // Runs forever on a thread-pool thread. Each pass of the outer loop serves one client,
            // from the moment it connects until it sends end or the pipe fails.
            return Task.Run(() =>
            {
                NamedPipeServerStream pipeServer = null;
                // Declared outside both loops, so a query that matches none of the three names
                // gets the previous reply again, or an empty string if nothing has matched yet on
                // this task.
                string reply = "";

                while (true)
                {
                    // The three caught exception types cover a client that disconnects or sends a
                    // truncated header; the outer loop then waits for the next client. Any other
                    // exception type leaves the loop and faults the returned task.
                    try
                    {
                        // A fresh server instance is created for each connection, because a closed
                        // instance cannot be reused.
                        pipeServer = new NamedPipeServerStream(pipeName, PipeDirection.InOut, numThreads);
                        pipeServer.WaitForConnection();
                        StreamString ss = new StreamString(pipeServer);
                        string query;
                        while(true)
                        {
                            query = ss.ReadString();
                            if(query ==  "TagRef_IN")
                            {
                                reply = stin;
                            }
                            if (query == "TagRef_OUT")
                            {
                                reply = stout;
                            }
                            if (query == "TagRef_SYS")
                            {
                                reply = stsys;
                            }
                            // Every query gets a reply, end included, before the loop checks for
                            // end.
                            ss.WriteString(reply);
                            // Signal the client to shut down.
                            if (query == "end") break;
                        }
                    }
                    catch(System.OverflowException)
                    {
                    }
                    catch(System.OutOfMemoryException)
                    {
                    }
                    catch(System.IO.IOException)
                    {
                    }
                    finally
                    {
                        // Runs after a normal end and after a caught failure, releasing the pipe
                        // name so the next instance can be created with it.
                        if(pipeServer != null)
                        {
                            pipeServer.Close();
                        }
                    }
                }
            });
        }

        // 使用する入力バッファリスト
        private string TargetPlcInputListup()
        {
            // Builds a flat comma-separated list with four fields per usable input tag: name,
            // type, size and address, so two tags give eight fields. A tag is left out when
            // EgTagRead returns nonzero or its name contains a comma. An exception on one tag is
            // logged, and the loop moves on to the next tag.
            object value = new object();
            string buff = "";

            string msAddr;

            for (int i = 0; i < EGAPI.EGFW.tagRef_IN_List.Count; i++)
            {
                RTedge.EgHgTagRef tagInfo = EGAPI.EGFW.tagRef_IN_List[i];
                try
                {
                    // The value that is read is discarded, since the call only decides whether the
                    // tag is listed; a nonzero result is logged as a missing name and the tag is
                    // skipped.
                    if (EGAPI.EgTagRead(tagInfo.Name, ref value, false) == 0)
                    {
                        // IndexOf returns -1 when there is no comma, so the sum is 0 only for
                        // names without one; a comma inside a name would shift every later field
                        // of the list.
                        if (tagInfo.Name.IndexOf(",") + 1 == 0)
                        {
                            // The first entry gets no leading comma.
                            if (buff == "") buff = tagInfo.Name;
                            else buff = buff + "," + tagInfo.Name;

                            buff = buff + "," + tagInfo.Type.ToString();
                            buff = buff + "," + tagInfo.Size.ToString();


                            // An address that contains commas is still listed with its commas
                            // removed, and a warning is logged for it.
                            if (tagInfo.Address.IndexOf(",") + 1 == 0)
                            {
                                buff = buff + "," + tagInfo.Address;
                            }
                            else
                            {
                                buff = buff + "," + tagInfo.Address.Replace(",", "");
                                msAddr = tagInfo.Address.Replace(",", "");
                                // In the text passed to the log call, commas are stripped and each
                                // % is doubled.
                                msAddr = msAddr.Replace("%", "%%");
                                edge_FW._PrintSysLog(ServiceRealName, "WARN", string.Format("TagRefs_IN Address='{0}' is not exist, Ignored", msAddr));
                            }
                        }
                        else
                        {
                            msAddr = tagInfo.Name.Replace(",", "");
                            msAddr = msAddr.Replace("%", "%%");
                            edge_FW._PrintSysLog(GetServiceName(), "ERR", "tagRef_IN name err " + msAddr);
                            // A name with a comma is not listed and sets GB_err.
                            GB_err = 1;
                        }
                    }
                    else
                    {
                        msAddr = tagInfo.Name.Replace(",", "");
                        msAddr = msAddr.Replace("%", "%%");
                        edge_FW._PrintSysLog(GetServiceName(), "WARN", string.Format("TagRefs_IN Name='{0}' is not exist, Ignored", msAddr));
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and marks GB_err, and the loop goes on with the next
                    // tag.
                    edge_FW._PrintSysLog(GetServiceName(), "ERR", "tagRef_IN name err " + ex.ToString());
                    GB_err = 1;
                }
            }

            return buff;
        }

        // 使用する出力バッファリスト
        private string TargetPlcOutputListup()
        {
            // Applies the same rules as TargetPlcInputListup to tagRef_OUT_List; the result
            // becomes the TagRef_OUT pipe reply.
            object value = new object();
            string buff = "";
            string msAddr;

            for (int i = 0; i < EGAPI.EGFW.tagRef_OUT_List.Count; i++)
            {
                RTedge.EgHgTagRef tagInfo = EGAPI.EGFW.tagRef_OUT_List[i];
                try
                {
                    if (EGAPI.EgTagRead(tagInfo.Name, ref value, false) == 0)
                    {
                        if (tagInfo.Name.IndexOf(",") + 1 == 0)
                        {
                            if (buff == "") buff = tagInfo.Name;
                            else buff = buff + "," + tagInfo.Name;

                            buff = buff + "," + tagInfo.Type.ToString();
                            buff = buff + "," + tagInfo.Size.ToString();


                            if (tagInfo.Address.IndexOf(",") + 1 == 0)
                            {
                                buff = buff + "," + tagInfo.Address;
                            }
                            else
                            {
                                buff = buff + "," + tagInfo.Address.Replace(",", "");
                                msAddr = tagInfo.Address.Replace(",", "");
                                msAddr = msAddr.Replace("%", "%%");
                                edge_FW._PrintSysLog(GetServiceName(), "WARN", string.Format("TagRefs_OUT Address='{0}' is not exist, Ignored", msAddr));
                            }
                        }
                        else
                        {
                            msAddr = tagInfo.Name.Replace(",", "");
                            msAddr = msAddr.Replace("%", "%%");
                            edge_FW._PrintSysLog(GetServiceName(), "ERR", "tagRef_OUT name err " + msAddr);
                            GB_err = 1;
                        }
                    }
                    else
                    {
                        msAddr = tagInfo.Name.Replace(",", "");
                        msAddr = msAddr.Replace("%", "%%");
                        edge_FW._PrintSysLog(GetServiceName(), "WARN", string.Format("TagRefs_OUT Name='{0}' is not exist, Ignored", msAddr));
                    }
                }
                catch (Exception ex)
                {
                    edge_FW._PrintSysLog(GetServiceName(), "ERR", "tagRef_OUT name err " + ex.ToString());
                    GB_err = 1;
                }
            }

            return buff;
        }

        #region メンバ
        private bool _ServiceIndRun;
        private byte _ServiceIndStatus;
        private bool _ServiceIndError;
        private UInt32 _ServiceIndLive;

        /// <summary>
        /// Each of these four setters stores the value and writes it straight to the matching
        /// SERVICE.&lt;service name&gt; tag, even when the value has not changed.
        /// </summary>
        public bool ServiceIndRun
        {
            get { return _ServiceIndRun; }
            set
            {
                _ServiceIndRun = value;
                string name = string.Format("SERVICE.{0}.Run", GetServiceName());
                EGAPI.EgTagWrite(name, value);
            }
        }
        private byte ServiceIndStatus
        {
            get { return _ServiceIndStatus; }
            set
            {
                _ServiceIndStatus = value;
                string name = string.Format("SERVICE.{0}.Status", GetServiceName());
                EGAPI.EgTagWrite(name, value);
            }
        }
        private bool ServiceIndError
        {
            get { return _ServiceIndError;  }
            set
            {
                _ServiceIndError = value;
                string name = string.Format("SERVICE.{0}.Error", GetServiceName());
                EGAPI.EgTagWrite(name, value);
            }
        }
        /// <summary>
        /// Incremented once per timer pass; in the default unchecked context the UInt32 wraps to 0
        /// after 4294967295.
        /// </summary>
        private UInt32 ServiceIndLive
        {
            get { return _ServiceIndLive; }
            set
            {
                _ServiceIndLive = value;
                string name = string.Format("SERVICE.{0}.Live", GetServiceName());
                EGAPI.EgTagWrite(name, value);
            }
        }
        #endregion

        public string GetServiceName()
        {
            return ServiceRealName;
        }

        public int GetProperty()
        {
            return 0;
        }

        /// <summary>
        /// 各種インジケータタグの生成
        /// </summary>
        /// <returns></returns>
        public int CreateIndicater()
        {
            // rt is 0 only when the create call returns 0.
            int rt = 0;
            rt |= EGAPI.EgTagCreate(string.Format("SERVICE.{0}.PageOpenCnt", GetServiceName()), (UInt16)eEGELEMENTARY.UDINT, 0, "", "Web page access counter");

            return rt;
        }

        public int Startup()
        {
            EGAPI = new RTedge.edge_API();
            RTedge.edge_API.EDGECONFIG edgeConfig = EGAPI.EDGE_CONFIG_DEFAULT;
            // The callback is set before EgInit, so the configuration passed to it already carries
            // MsgHandler.
            edgeConfig.mInstMessFunc = this.MsgHandler;
            // A failed init is logged and ends startup with -1.
            if (EGAPI.EgInit(edgeConfig) != (int)RTedge.edge_API.APIRESULT.NORMAL)
            {
                edge_FW._PrintSysLog(GetServiceName(), "ERR", "Failed to initialize. Please check the environment.");
                return -1;
            }

            CreateIndicater();

            GetProperty();

            // Both lists are built once here and handed to the pipe task as fixed strings, so tag
            // changes made later are not seen by pipe clients.
            string targetPlcInput = TargetPlcInputListup();
            string targetPlcOutput = TargetPlcOutputListup();

            // Each entry's trailing comma plus the leading "," gives an empty address field,
            // e.g. "...,6,4,,SERVICE...".
            string stPage = stTG_Base +
                            "," + stTG_Status
                            + "," + stTG_Error
                            + "," + stTG_Run
                            + "," + stTG_Live
                            + "," + stTG_PageOpenCnt
                            + "," + stTG_AutoRun;

            // サービスインジケータ関連
            ServiceIndLiveTimer = new System.Timers.Timer(1000); // 周期LiveTimer生成
            ServiceIndLiveTimer.Elapsed += this.OnTimedLiveIndicaterEvent;
            ServiceIndLiveTimer.Start();

            // Pipe Create
            CreatePipeServerTask("EdgeWebPipe", targetPlcInput, targetPlcOutput, stPage);

            return 0;
        }

        private void OnTimedLiveIndicaterEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            // The timer stays stopped for the whole pass, so passes cannot overlap if a tag write
            // is slow; restarting it in finally keeps the heartbeat going even when a write
            // throws.
            try
            {
                ((System.Timers.Timer)source).Stop();

                ServiceIndLive++;   // Live
                int mb_Err = 0;
                byte bStatus = (byte)eSTARTUP.RUNNING;
                // mb_Err is always 0 here, so each tick writes Error as false and Status as
                // RUNNING.
                ServiceIndError = mb_Err > 0;
                ServiceIndStatus = bStatus;
            }
            finally
            {
                ((System.Timers.Timer)source).Start();
            }
        }



        /// <summary>
        /// クリーンアップ
        /// フレームワークから終了時に呼ばれる
        /// </summary>
        /// <returns></returns>
        public int Cleanup()
        {
            // The timer is stopped before EgFinalize so that no Live writes reach an API that has
            // already been finalized; its handler is removed first, since a pass that is running
            // starts the timer again when it ends.
            ServiceIndLiveTimer.Elapsed -= this.OnTimedLiveIndicaterEvent;
            ServiceIndLiveTimer.Stop();

            EGAPI.EgFinalize();
            // Asks the process's main window, the form shown by Main, to close, which ends
            // Application.Run.
            Process.GetCurrentProcess().CloseMainWindow();

            return 0;
        }

        /// <summary>
        /// 外部メッセージ受信関数（コールバック）
        /// </summary>
        /// <param name="senderName">通知先（通知元）サービス名</param>
        /// <param name="messNo">メッセージ番号</param>
        /// <param name="paramArray">引き渡しデータ</param>
        /// <returns>実行結果</returns>
        public int MsgHandler(string senderName, int messNo, byte[] paramArray)
        {
            try
            {
                // RUN and PAUSE change only the Run tag, while STOP also calls Cleanup, after
                // which the timer is stopped and the API finalized. Any other message number
                // returns -1 without writing anything.
                switch (messNo)
                {
                    case (int)eREQCMD.RUN:    //0x66:
                        ServiceIndRun = true;
                        break;
                    case (int)eREQCMD.STOP:   //0x65:
                        ServiceIndRun = false;
                        // Run is written false before Cleanup finalizes the API.
                        Cleanup();
                        break;
                    case (int)eREQCMD.PAUSE:  //0x67:
                        ServiceIndRun = false;
                        break;
                    default:
                        return -1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                // A failure is logged with the method name and the exception message and is
                // reported to the caller as -1.
                edge_FW._PrintSysLog(GetServiceName(), "ERR", "FATAL ERROR : {0}", System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
                return -1;
            }
        }
    }
}
