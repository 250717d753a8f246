/*
 * Exposes a native edge framework library to managed callers. It points the DLL search path at the
 * library and registers managed callbacks that the native side runs when its setup ends and when
 * it asks for a debug dump. It also copies the native tag, collector and mailbox tables into
 * managed lists. The constructor locates the DLL and registers InitMember and DebugFunc. When the
 * native side signals init end, InitMember fills the lists and sets bIsEndCoreReadXmlF, which
 * Initialize polls. Logging goes through one static lock and formats text before handing it to the
 * native log functions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Reflection;
using System.IO;

namespace RTedge
{
    public partial class edge_FW : egBaseClass
    {
        #region struct

        #endregion

        #region Class_memberVariable
        /// <summary>
        /// Mode strings passed to the native log functions to mark the level of each entry.
        /// </summary>
        public static readonly String EG_LOG_MSG = "MSG";
        public static readonly String EG_LOG_OPE = "OPE";
        public static readonly String EG_LOG_WRN = "WRN";
        public static readonly String EG_LOG_ERR = "ERR";
        public static readonly String EG_LOG_DBG = "DBG";
        public static readonly String EG_LOG_FER = "FER";

        /// <summary>
        /// Static, so PrintLog, PrintSysLog and _PrintSysLog serialize through one lock on every
        /// instance and from the static callback wrappers.
        /// </summary>
        private static object logLock = new object();
        #endregion

        #region Class_MemberFunction

        /// <summary>
        /// Adds a folder to the Win32 DLL search path, so that later loads of eghgapiWin.dll
        /// through the DllImport declarations can find it there.
        /// </summary>
        [DllImport("Kernel32.dll")]
        private static extern Boolean SetDllDirectory(String lpPathName);


        /// <summary>
        /// Chooses the folder for eghgapiWin.dll. The first choice is the folder of the executing
        /// assembly, if the DLL file is there. Otherwise it uses the folder named by the RTEDGE
        /// environment variable, where only the folder's existence is checked. Returns false when
        /// neither applies, leaving the default search order in place.
        /// </summary>
        private static bool setDllLocation()
        {

            String stPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            String stFilePath = stPath + "\\eghgapiWin.dll";

            if (Directory.Exists(stPath) && File.Exists(stFilePath))
            {
                // This must happen before the first call into eghgapiWin.dll, because P/Invoke
                // loads the library on first use; the constructor calls this before registering
                // any callback.
                SetDllDirectory(stPath);
                return true;
            }

            stPath = System.Environment.GetEnvironmentVariable("RTEDGE") ;
            stFilePath = stPath + "eghgapiWin.dll";
            if (Directory.Exists(stPath))
            {
                SetDllDirectory(stPath);
                return true;
            }


            return false;

        }

        /// <summary>
        /// Sets the DLL path first and creates empty lists. It then registers InitMember as the
        /// init-end callback and DebugFunc as the debug callback; these are the first native calls
        /// the instance makes.
        /// </summary>
        public edge_FW()
        {
            setDllLocation();
            mInstMessFunc = null;
            mCallbackMessFunc = null;

            mInstInitEndFunc = null;
            mCallbackInitEndFunc = null;

            mInstDebugFunc = null;
            mCallbackDebugFunc = null;

            // The lists are created before the callbacks are registered, so InitMember and
            // DebugFunc find them allocated when they run.
            tagRef_OUT_List = new System.Collections.Generic.List<EgHgTagRef>();
            tagRef_IN_List = new System.Collections.Generic.List<EgHgTagRef>();
            tagRefList = new System.Collections.Generic.List<EgHgTagRef>();
            clctRefList = new System.Collections.Generic.List<EgHgCollectorRef>();
            mailBoxList = new System.Collections.Generic.List<EgHgMailBox>();

            // Cleared here and set only by InitMember; Initialize waits on it.
            this.bIsEndCoreReadXmlF = false;

            AddUserInitEndFunc(InitMember);
            AddDebugFunc(DebugFunc);

        }

        /// <summary>
        /// Waits for the native side to finish reading its configuration. If bReadXmlF is 0 it does
        /// not wait; otherwise it polls bIsEndCoreReadXmlF every 500 ms and stops after 10 sleeps,
        /// about 5 seconds. Example: if the flag is set during the third sleep, the loop exits with
        /// i = 3 after about 1.5 seconds. Every exit from the loop returns 0, including the one
        /// after 10 waits; only an exception yields -1.
        /// </summary>
        public int Initialize(edge_API._EDGECONFIG _config)
        {
            int rtn = -1;
            try
            {
                int i = 0;
                while (true)
                {
                    if (_config.bReadXmlF == 0)
                    {
                        rtn = 0;
                        break;
                    }
                    if(bIsEndCoreReadXmlF==true)
                    {
                        rtn = 0;
                        break;
                    }
                    if(i == 10)
                    {
                        rtn = 0;
                        break;
                    }
                    i++;
                    Thread.Sleep(500);                    
                }

                // Read again after the wait, so ServiceName is set even when bReadXmlF is 0 and
                // InitMember has not run yet.
                ServiceName = GetServiceName();

                return rtn;
            }
            catch (Exception ex)
            {
                PrintSysLog(EG_LOG_FER, "FATAL ERROR : {0}", MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
                return rtn;
            }
        }

        /// <summary>
        /// Brackets the base class release with debug log lines and pauses 500 ms before calling
        /// it.
        /// </summary>
        protected override void fnReleaseManagedObject()
        {
            PrintSysLog(EG_LOG_DBG, "Start Win ReleaseManagedObject");
            System.Threading.Thread.Sleep(500);
         
            base.fnReleaseManagedObject();

            PrintSysLog(EG_LOG_DBG, "End Win ReleaseManagedObject");
        }


        /// <summary>
        /// Forwards a native message to the handler in mInstMessFunc. Data must point to at least
        /// 2048 readable bytes, because exactly that many are copied into a new managed array
        /// whatever the message size; the handler gets the copy, not the pointer. Returns the
        /// handler's result, or -1 when no handler is set or when the copy or the handler throws.
        /// </summary>
        public int UserMessageWrap(string senderName, int inMessageNo,IntPtr Data)
        {
            try
            {
                if (mInstMessFunc != null)
                {
                    byte[] dataMem = new byte[2048];
                    Marshal.Copy(Data, dataMem, 0, 2048);
                    return mInstMessFunc(senderName, inMessageNo, dataMem);
                }
                return -1;
            }
            catch (Exception ex)
            {
                _PrintSysLog("",EG_LOG_FER, "FATAL ERROR : {0}", MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Static target of the native init-end callback. With no instance available, it reaches
        /// the handler through the static mInstInitEndFunc and logs failures through the static
        /// _PrintSysLog with an empty service name. Exceptions are caught here instead of returning
        /// into native code.
        /// </summary>
        public static void UserInitEndMessageWrap()
        {
            try
            {
                if (mInstInitEndFunc != null)
                {
                    mInstInitEndFunc();
                }
            }
            catch (Exception ex)
            {
                _PrintSysLog("",EG_LOG_FER, "FATAL ERROR : {0}", MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }

        /// <summary>
        /// Stores the handler in the static field, then hands the native side a delegate to the
        /// static wrapper. Because mInstInitEndFunc is static, the most recent registration by any
        /// instance is the handler that runs. The delegate is kept in mCallbackInitEndFunc so it
        /// stays reachable for the garbage collector while native code holds its function pointer.
        /// </summary>
        public void AddUserInitEndFunc(InstanceInitEndFunc _fnc)
        {
            try
            {
                mInstInitEndFunc = new InstanceInitEndFunc(_fnc) ;
                mCallbackInitEndFunc = new CallbackInitEndFuncDelegate(UserInitEndMessageWrap);
                int rtnNo = _C_EgFW_AddInitEndFunc(mCallbackInitEndFunc);
            }
            catch (Exception ex)
            {
                PrintSysLog(EG_LOG_FER, "FATAL ERROR : {0}", MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }

        /// <summary>
        /// Static target of the native debug callback; runs whatever handler mInstDebugFunc holds
        /// and logs any exception instead of letting it reach native code.
        /// </summary>
        public static void DebugFuncMessageWrap()
        {
            try
            {
                if (mInstDebugFunc != null)
                {
                    mInstDebugFunc();
                }
            }
            catch (Exception ex)
            {
                _PrintSysLog("",EG_LOG_FER, "FATAL ERROR : {0}", MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }

        /// <summary>
        /// Follows the same pattern as AddUserInitEndFunc, for the debug callback: a static
        /// handler, a static wrapper, and the delegate held in an instance field while the native
        /// pointer is in use.
        /// </summary>
        public void AddDebugFunc(InstanceDebugFunc _fnc)
        {
            try
            {
                mInstDebugFunc = new InstanceDebugFunc(_fnc) ;
                mCallbackDebugFunc = new CallbackDebugFuncDelegate(DebugFuncMessageWrap);
                int rtnNo = _C_EgFW_AddDebugFunc(mCallbackDebugFunc);
            }
            catch (Exception ex)
            {
                PrintSysLog(EG_LOG_FER, "FATAL ERROR : {0}", MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }
        #endregion

        #region edge_FW_interface
        /// <summary>
        /// Lets the native call fill a buffer created with capacity 9; a non-zero return or an
        /// exception yields an empty string rather than null.
        /// </summary>
        public String GetServiceName()
        {
            try
            {
                StringBuilder strServiceName = new StringBuilder(9) ;

                if (_C__EgFW_GetServiceName(strServiceName) != 0)
                {
                    return ""; 
                }
                return strServiceName.ToString();
            }
            catch (Exception ex)
            {
                PrintSysLog(EG_LOG_FER, "FATAL ERROR : {0}", MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
                return "";
            }
        }
        #endregion
        
        #region Common_MemberFunction
        /// <summary>
        /// Init-end handler registered by the constructor. It reads the service name, then fills
        /// the OUT, IN and plain tag lists, the collector list and the mailbox list from the native
        /// tables. Only after that does it set bIsEndCoreReadXmlF, so Initialize stops waiting once
        /// every list is loaded. Each loader swallows its own exceptions, so one failing table does
        /// not stop the later ones or the flag.
        /// </summary>
        protected void InitMember()
        {
            try {
                PrintSysLog(EG_LOG_DBG, "InitMember Start");
                ServiceName = GetServiceName();

                _GetTagRefs_OUT();
                _GetTagRefs_IN();
                _GetTagRefs();

                _GetClctRefs();
                _GetMailbox();

                this.bIsEndCoreReadXmlF = true;

                PrintSysLog(EG_LOG_DBG, "InitMember End");
            }
            catch (Exception ex)
            {
                PrintSysLog(EG_LOG_FER, "FATAL ERROR : {0}", MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }

        }

        /// <summary>
        /// Reads the native OUT tag table by asking for its count and then loading indexes 0 to
        /// count-1; for example, a count of 3 loads 0, 1 and 2. The list is cleared only when the
        /// count is at least 1, so a count of 0 or below leaves earlier entries in place.
        /// Exceptions are swallowed.
        /// </summary>
        private void _GetTagRefs_OUT()
        {
            try
            {
                int count = _C__EgFW_GetEgTagRef_OUT_Count();
                if (count >= 1)
                {
                    tagRef_OUT_List.Clear();

                    for (int uIndex =0; uIndex < count; uIndex++)
                    {
                        _GetTagRefs_OUT(uIndex);
                    }
                }

            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Loads one OUT tag entry: it allocates unmanaged memory the size of EGTAGREF, lets the
        /// native call fill it, and copies it into a managed struct. A 0 result with a non-empty
        /// Name adds an EgHgTagRef, and an empty Name adds nothing. A non-zero result logs an error
        /// and adds a "__ERROR__" placeholder with zero type and size, so the failed index still
        /// appears in the list.
        /// </summary>
        private int _GetTagRefs_OUT(int index)
        {
            int rtnNo = -1;

            IntPtr ptr = System.IntPtr.Zero;
            try
            {
                // The allocation sits in the finally of an empty try inside a constrained region.
                // This stops a thread abort from landing between AllocCoTaskMem returning and ptr
                // being assigned, which would leak the block that the outer finally frees.
                RuntimeHelpers.PrepareConstrainedRegions();
                try { }
                finally
                {
                    ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(EGTAGREF)));
                }
                if (_C__EgFW_GetTagRef_OUT(ptr, index) == 0)
                {
                    EGTAGREF tagRef = (EGTAGREF)Marshal.PtrToStructure(ptr, typeof(EGTAGREF));

                    if (tagRef.Name.Length > 0)
                    {
                        EgHgTagRef tRef = new EgHgTagRef(tagRef.Name,  tagRef.Type, tagRef.Size, tagRef.Address );
                        tagRef_OUT_List.Add(tRef);
                    }

                }
                else
                {
                    PrintSysLog(EG_LOG_ERR, "Could not be added TagRef because the number of TagRef exceeded.");
                    EgHgTagRef tRef = new EgHgTagRef("__ERROR__", 0, 0,"");
                    tagRef_OUT_List.Add(tRef);
                    rtnNo = -1 ;
                }

                return rtnNo ;
            }
            catch (Exception )
            {
                return rtnNo ;
            }
            finally
            {
                // Frees the block on every exit, including the return inside the catch; if the
                // allocation itself threw, ptr is still Zero and nothing is freed.
                if (ptr != System.IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(ptr);
                }
            }


        }

        /// <summary>
        /// Same count-then-index steps as _GetTagRefs_OUT, applied to the IN table and
        /// tagRef_IN_List.
        /// </summary>
        private void _GetTagRefs_IN()
        {
            try
            {
                int count = _C__EgFW_GetEgTagRef_IN_Count();
                if (count >= 1)
                {
                    tagRef_IN_List.Clear();

                    for (int uIndex = 0; uIndex < count; uIndex++)
                    {
                        _GetTagRefs_IN(uIndex);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Same marshaling, skip and placeholder rules as the OUT loader, reading through the
        /// native IN getter.
        /// </summary>
        private int _GetTagRefs_IN(int index)
        {
            int rtnNo = -1;
            IntPtr ptr = System.IntPtr.Zero;
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                try { }
                finally
                {
                    ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(EGTAGREF)));
                }
                if (_C__EgFW_GetTagRef_IN(ptr, index) == 0)
                {
                    EGTAGREF tagRef = (EGTAGREF)Marshal.PtrToStructure(ptr, typeof(EGTAGREF));

                    if (tagRef.Name.Length > 0)
                    {
                        EgHgTagRef tRef = new EgHgTagRef(tagRef.Name, tagRef.Type, tagRef.Size,tagRef.Address);
                        tagRef_IN_List.Add(tRef);
                    }

                }
                else
                {
                    PrintSysLog(EG_LOG_ERR, "Could not be added TagRef because the number of TagRef exceeded.");
                    EgHgTagRef tRef = new EgHgTagRef("__ERROR__", 0, 0,"");
                    tagRef_IN_List.Add(tRef);
                    rtnNo = -1;
                }

                return rtnNo;
            }
            catch (Exception )
            {
                return rtnNo;
            }
            finally
            {
                if (ptr != System.IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(ptr);
                }
            }
        }

        /// <summary>
        /// Same count-then-index steps for the plain tag table; a count below 1 leaves tagRefList
        /// unchanged.
        /// </summary>
        private void _GetTagRefs()
        {
            try
            {
                int count = _C__EgFW_GetEgTagRef_Count();
                if (count >= 1)
                {
                    tagRefList.Clear();

                    for (int uIndex = 0; uIndex < count; uIndex++)
                    {
                        _GetTagRefs(uIndex);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Same marshaling, skip and placeholder rules as the OUT loader, filling tagRefList.
        /// </summary>
        private int _GetTagRefs(int index)
        {
            int rtnNo = -1;
            IntPtr ptr = System.IntPtr.Zero;
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                try { }
                finally
                {
                    ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(EGTAGREF)));
                }
                if (_C__EgFW_GetTagRef(ptr, index) == 0)
                {
                    EGTAGREF tagRef = (EGTAGREF)Marshal.PtrToStructure(ptr, typeof(EGTAGREF));

                    if (tagRef.Name.Length > 0)
                    {
                        EgHgTagRef tRef = new EgHgTagRef(tagRef.Name, tagRef.Type, tagRef.Size, tagRef.Address);
                        tagRefList.Add(tRef);
                    }


                }
                else
                {
                    PrintSysLog(EG_LOG_ERR, "Could not be added TagRef because the number of TagRef exceeded.");
                    EgHgTagRef tRef = new EgHgTagRef("__ERROR__", 0, 0,"");
                    tagRefList.Add(tRef);
                    rtnNo = -1;
                }
                return rtnNo;
            }
            catch (Exception )
            {
                return rtnNo;
            }
            finally
            {
                if (ptr != System.IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(ptr);
                }
            }
        }

        /// <summary>
        /// Same count-then-index pattern for collector references; a count below 1 leaves
        /// clctRefList unchanged.
        /// </summary>
        private void _GetClctRefs()
        {
            try
            {
                int count = _C__EgFW_GetCollectorRef_Count();
                if (count >= 1)
                {
                    clctRefList.Clear();
                    for (int uIndex = 0; uIndex < count; uIndex++)
                    {
                        _GetClctRefs(uIndex);
                    }
                }

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Loads one collector entry through an EGCOLLECTORREF buffer. Entries with an empty
        /// CollectorName are skipped, and a native failure adds a "__ERROR__" placeholder with zero
        /// sizes and an empty dataset name.
        /// </summary>
        private int _GetClctRefs(int index)
        {
            int rtnNo = -1;

            IntPtr ptr = System.IntPtr.Zero;
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                try { }
                finally
                {
                    ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(EGCOLLECTORREF)));
                }
                if (_C__EgFW_GetCollectorRef(ptr, index) == 0)
                {
                    EGCOLLECTORREF colRef = (EGCOLLECTORREF)Marshal.PtrToStructure(ptr, typeof(EGCOLLECTORREF));
                    if (colRef.CollectorName.Length > 0)
                    {
                        EgHgCollectorRef cltRef = new EgHgCollectorRef(colRef.CollectorName, colRef.dwColSize, colRef.dwRowSize, colRef.DatasetName);
                        clctRefList.Add(cltRef);
                    }
                }
                else
                {
                    PrintSysLog(EG_LOG_ERR, "Could not be added CollectorRef because the number of CollectorRef exceeded.");
                    EgHgCollectorRef cltRef = new EgHgCollectorRef("__ERROR__", 0, 0,"");
                    clctRefList.Add(cltRef);
                    rtnNo = -1;
                }

                return rtnNo;
            }
            catch (Exception )
            {
                return rtnNo;
            }
            finally
            {
                if (ptr != System.IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(ptr);
                }
            }

        }

        /// <summary>
        /// Same count-then-index pattern for mailboxes; a count below 1 leaves mailBoxList
        /// unchanged.
        /// </summary>
        private void _GetMailbox()
        {
            try
            {
                int count = _C__EgFW_GetMailbox_Count();
                if (count >= 1)
                {
                    mailBoxList.Clear();
                    for (int uIndex = 0; uIndex < count; uIndex++)
                    {
                        _GetMailbox(uIndex);
                    }

                }

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Loads one mailbox through an EGMAILBOX buffer and copies its MemInfo into the new
        /// EgHgMailBox; on native failure the placeholder gets a default RTCDMEMINFO.
        /// </summary>
        private int _GetMailbox(int index)
        {
            int rtnNo = -1;

            IntPtr ptr = System.IntPtr.Zero;
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                try { }
                finally
                {
                    ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(EGMAILBOX)));
                }
                if (_C__EgFW_GetMailBox(ptr, index) == 0)
                {
                    EGMAILBOX mailBox = (EGMAILBOX)Marshal.PtrToStructure(ptr, typeof(EGMAILBOX));
                    if (mailBox.MailBoxName.Length > 0)
                    {
                        edge_API.RTCDMEMINFO memInfo = mailBox.MemInfo;
                        EgHgMailBox mbox = new EgHgMailBox(mailBox.MailBoxName, mailBox.dwColSize, mailBox.dwRowSize, memInfo);

                        mailBoxList.Add(mbox);
                    }

                }
                else
                {
                    PrintSysLog(EG_LOG_ERR, "Could not be added Mailbox because the number of Mailbox exceeded.");
                    edge_API.RTCDMEMINFO memInfo = new edge_API.RTCDMEMINFO();
                    EgHgMailBox mbox = new EgHgMailBox("__ERROR__", 0, 0,memInfo );
                    mailBoxList.Add(mbox);

                    rtnNo = -1;
                }

                return rtnNo;

            }
            catch (Exception )
            {
                return rtnNo;
            }
            finally
            {
                if (ptr != System.IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(ptr);
                }
            }
        }

        /// <summary>
        /// Writes to the native application log under an explicitly given service name without
        /// taking logLock; errors are sent to the system log.
        /// </summary>
        public void _PrintLog(String ServiceName, String Mode, string format, params String[] param)
        {
            try
            {
                _C_EgFW_PrintLog(ServiceName, Mode, format, param);
            }
            catch (Exception ex)
            {
                PrintSysLog(EG_LOG_FER, "FATAL ERROR : {0}", MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }

        /// <summary>
        /// Debug handler registered by the constructor and run when the native side calls the debug
        /// callback. It writes a banner, the service name and the size of each of the five lists,
        /// then each entry's fields, with a "No Data" line for any empty list. A collector with an
        /// empty DatasetName is reported as having no item.
        /// </summary>
        public void DebugFunc()
        {
            try
            {
                PrintSysLog(EG_LOG_DBG, "#============================================================");
                PrintSysLog(EG_LOG_DBG, "#          DEBUG WRITE C# WRAPPER SERVICE OBJECT            =");
                PrintSysLog(EG_LOG_DBG, "#============================================================");

                PrintSysLog(EG_LOG_DBG, "# ServiceName           : {0}", ServiceName);
                PrintSysLog(EG_LOG_DBG, "# egTagRef       Count  : {0}", tagRefList.Count.ToString());
                PrintSysLog(EG_LOG_DBG, "# egTagRef OUT   Count  : {0}", tagRef_OUT_List.Count.ToString());
                PrintSysLog(EG_LOG_DBG, "# egTagRef IN    Count  : {0}", tagRef_IN_List.Count.ToString());
                PrintSysLog(EG_LOG_DBG, "# egCollectorRef Count  : {0}", clctRefList.Count.ToString());
                PrintSysLog(EG_LOG_DBG, "# egMailBox      Count  : {0}", mailBoxList.Count.ToString());
                if (tagRefList.Count == 0)
                {
                    PrintSysLog(EG_LOG_DBG, "# egTagRef No Data");
                }
                else
                {
                    PrintSysLog(EG_LOG_DBG, "# egTagRef Data");
                    foreach (EgHgTagRef tag in tagRefList)
                    {
                        PrintSysLog(EG_LOG_DBG, "#    Name[{0}], Size[{1}], Type[{2}]", tag.Name, tag.Size.ToString(), tag.Type.ToString());
                    }
                }

                if (tagRef_OUT_List.Count == 0)
                {
                    PrintSysLog(EG_LOG_DBG, "# egTagRef_OUT No Data");
                }
                else
                {
                    PrintSysLog(EG_LOG_DBG, "# egTagRef_OUT Data");
                    foreach (EgHgTagRef tag in tagRef_OUT_List)
                    {
                        PrintSysLog(EG_LOG_DBG, "#    Name[{0}], Size[{1}], Type[{2}]", tag.Name, tag.Size.ToString(), tag.Type.ToString());
                    }
                }

                if (tagRef_IN_List.Count == 0)
                {
                    PrintSysLog(EG_LOG_DBG, "# egTagRef_IN No Data");
                }
                else
                {
                    PrintSysLog(EG_LOG_DBG, "# egTagRef_IN Data");
                    foreach (EgHgTagRef tag in tagRef_IN_List)
                    {
                        PrintSysLog(EG_LOG_DBG, "#    Name[{0}], Size[{1}], Type[{2}]", tag.Name, tag.Size.ToString(), tag.Type.ToString());
                    }
                }

                if (clctRefList.Count == 0)
                {
                    PrintSysLog(EG_LOG_DBG, "# egCollectorRefs No Data");
                }
                else
                {
                    PrintSysLog(EG_LOG_DBG, "# egCollectorRefs Data");
                    foreach (EgHgCollectorRef collector in clctRefList)
                    {
                        PrintSysLog(EG_LOG_DBG, "#    Name[{0}], ColSize[{1}], RowSize[{2}]", collector.Name, collector.ColSize.ToString(), collector.RowSize.ToString());
                        if (collector.DatasetName.Length == 0)
                        {
                            PrintSysLog(EG_LOG_DBG, "#    -- egCollectorRef No Item -- ");
                        }
                        else
                        {
                            PrintSysLog(EG_LOG_DBG, "#    -- egCollectorRef Item Name [{0}] -- ", collector.DatasetName);
                        }

                    }
                }

                if (mailBoxList.Count == 0)
                {
                    PrintSysLog(EG_LOG_DBG, "# egMailBox No Data");
                }
                else
                {
                    PrintSysLog(EG_LOG_DBG, "# egMailBox Data");
                    foreach (EgHgMailBox mailbox in mailBoxList)
                    {
                        PrintSysLog(EG_LOG_DBG, "#    Name[{0}], ColSize[{1}], RowSize[{2}]", mailbox.Name, mailbox.ColSize.ToString(), mailbox.RowSize.ToString());
                    }
                }

                PrintSysLog(EG_LOG_DBG, "#============================================================");
                PrintSysLog(EG_LOG_DBG, "#          END DEBUG WRITE C# WRAPPER SERVICE OBJECT         =");
                PrintSysLog(EG_LOG_DBG, "#============================================================");

            }
            catch (Exception ex)
            {
                PrintSysLog(EG_LOG_FER, "FATAL ERROR : {0}", MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }
        #endregion

        #region API_WRAPPER_ONLY
        /// <summary>
        /// Formats the message on the managed side with String.Format, converts the result with
        /// egCommonFunc.ToShiftJis, and passes the finished string to the native call. Example:
        /// format "Name[{0}]" with "A" sends "Name[A]". A format that does not match its arguments
        /// throws FormatException here.
        /// </summary>
        public static int _C_EgFW_PrintLog(String ServiceName, String Mode,String format,params String[]param  )
        {
           return  __C_EgFW_PrintLog(ServiceName,Mode,egCommonFunc.ToShiftJis(String.Format(format , param)));
        }

        /// <summary>
        /// Same as _C_EgFW_PrintLog, but writes through the native system-log entry point.
        /// </summary>
        private static int _C__EgFW_PrintSysLog(String ServiceName, String Mode, string format, params String[] param)
        {
            return __C__EgFW_PrintSysLog(ServiceName, Mode, egCommonFunc.ToShiftJis(String.Format(format, param)));
        }

        /// <summary>
        /// Public application-log call that tags the entry with this instance's ServiceName. It
        /// holds logLock and drops any exception, so a failed log write is silent.
        /// </summary>
        public void PrintLog(String stMode, string stFormatMess, params String[] args)
        {
            try
            {
                lock (logLock)
                {
                    _C_EgFW_PrintLog(ServiceName, stMode, stFormatMess, args);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Instance system-log call used throughout this class. Like PrintLog, it holds logLock and
        /// swallows errors, so failures inside logging produce no report.
        /// </summary>
        private void PrintSysLog(String stMode, string stFormatMess, params String[] args)
        {
            try
            {
                lock (logLock)
                {
                    _C__EgFW_PrintSysLog(ServiceName, stMode, stFormatMess, args);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Static system-log call for code that has no instance, such as the callback wrappers; the
        /// caller supplies the service name.
        /// </summary>
        public static void _PrintSysLog(String stServiceName, String stMode, string stFormatMess, params String[] args)
        {
            try
            {
                lock (logLock)
                {
                    _C__EgFW_PrintSysLog(stServiceName, stMode, stFormatMess, args);
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
