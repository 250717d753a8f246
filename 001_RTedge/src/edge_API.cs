/*
 * Wraps the entry points of a native library for one service and returns the native status codes
 * unchanged, with 0 for success. EgInit builds an edge_FW and gives the native init the
 * configuration together with a delegate that routes incoming messages into that framework; only
 * after that succeeds does the framework initialize. EgFinalize ends the native side, then
 * disposes the framework. The tag and mailbox wrappers call the native functions directly. They
 * convert between .NET objects and raw bytes through egCommonFunc, driven by the tag's type
 * number, and report conversion problems as EDGE_WRAP_PARAM_INVALID.
 */
using System;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;

namespace RTedge
{
    /// <summary>
    /// Service-side API over eghgapiWin.dll: framework start and end through EGFW, tag access and
    /// mailbox sends. Tag access needs no EgInit.
    /// </summary>
    public class edge_API
    {
        #region struct
        /// <summary>
        /// Memory information of a mailbox area, carried by value inside EGMAILBOX.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RTCDMEMINFO
        {
            /// <summary>
            /// With Sequential layout the field order fixes the native offsets, so reordering these
            /// fields moves dwMemSize.
            /// </summary>
            public IntPtr pMemAddress;
            public UInt32 dwMemSize;
        }

        /// <summary>
        /// Native part of the configuration; bReadXmlF other than 0 reads the service definition.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct _EDGECONFIG
        {
            /// <summary>
            /// Passed by value to the native init; EDGE_CONFIG_DEFAULT sets it to 1.
            /// </summary>
            public int bReadXmlF;
        }

        /// <summary>
        /// Only stConfig crosses to native code. The handler stays managed, and EgInit copies it
        /// onto EGFW.
        /// </summary>
        public struct EDGECONFIG
        {
            public _EDGECONFIG stConfig;
            public edge_FW.InstanceMessageHandler mInstMessFunc;
        }

        /// <summary>
        /// NORMAL is the only success value that EgInit compares native results against.
        /// </summary>
        public enum APIRESULT : int
        {
            NORMAL = 0
        }

        /// <summary>
        /// Cdecl matches the calling convention declared on every import below, since the native
        /// side calls back through this pointer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int CallbackDelegate(string senderName, int inMessageNo, IntPtr Data);
        #endregion

        #region Class_memberVariable
        /// <summary>
        /// Null until EgInit runs. The tag and mailbox wrappers never touch it, which is why they
        /// work on an instance that was never initialized.
        /// </summary>
        public edge_FW EGFW;

        /// <summary>
        /// Reads the service definition, with no message handler.
        /// </summary>
        public EDGECONFIG EDGE_CONFIG_DEFAULT
        {
            get
            {
                // A new struct on each get, so a caller can change its copy, for example to set
                // mInstMessFunc, without affecting later reads.
                EDGECONFIG config = new EDGECONFIG();
                config.stConfig.bReadXmlF = 1;
                config.mInstMessFunc = null;
                return config;
            }
        }

        /// <summary>
        /// unchecked lets the constant be converted to int even if its value lies outside int's
        /// range, instead of being a compile error.
        /// </summary>
        private static readonly int EDGE_WRAP_PARAM_INVALID = unchecked((int)EGDEFINE.EDGE_WRAP_PARAM_INVALID);
        #endregion

        #region Class_MemberFunction
        /// <summary>
        /// EGFW is set even when the native init fails, so the caller can go on with it.
        /// </summary>
        public int EgInit(EDGECONFIG config)
        {
            EGFW = new edge_FW();
            EGFW.mInstMessFunc = config.mInstMessFunc;
            // Storing the delegate on EGFW keeps it referenced for as long as the native side
            // holds the function pointer; an unreferenced delegate could be collected while still
            // being called.
            EGFW.mCallbackMessFunc = new CallbackDelegate(EGFW.UserMessageWrap);

            int rtn = _C_EgAPI_Init(config.stConfig, EGFW.mCallbackMessFunc);
            if (rtn != (int)APIRESULT.NORMAL)
            {
                return rtn;
            }
            // Reached only after a native success. A failure here still leaves EGFW assigned, with
            // its lists empty.
            return EGFW.Initialize(config.stConfig);
        }

        public int EgFinalize()
        {
            // Native shutdown runs before Dispose. Only the native status is returned.
            int rtn = _C_EgAPI_Finalize();
            EGFW.Dispose();
            return rtn;
        }

        public int EgTagRead(string name, ref object value, bool bFlag)
        {
            try
            {
                // 65535 bytes, the largest size the UInt16 size output can report.
                byte[] data = new byte[UInt16.MaxValue];
                UInt16 type = 0;
                UInt16 size = 0;
                int rtn = _C_EgAPI_TagRead(name, data, data.Length, ref type, ref size, bFlag ? 1 : 0);
                if (rtn != 0)
                {
                    return rtn;
                }
                // Trims the buffer to the size the tag reported, so the converter sees only the
                // tag's bytes, for example 4 bytes for a 32-bit tag.
                Array.Resize(ref data, size);

                object obj = egCommonFunc.GetTagAnyData(data, (EGDEFINE.egTagDataType)type);
                // A null result means the bytes did not fit the type, for example too few bytes or
                // an undefined type. In that case value keeps whatever the caller passed in.
                if (obj == null)
                {
                    return EDGE_WRAP_PARAM_INVALID;
                }
                value = obj;
                return 0;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and turned into -1, so callers only ever see a status
                // code.
                edge_FW._PrintSysLog("", edge_FW.EG_LOG_FER, "FATAL ERROR : {0}", MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// The value is taken as text and parsed for the tag's own type.
        /// </summary>
        public int EgTagWrite(string name, object value)
        {
            try
            {
                UInt16 type = 0;
                // Only the type is needed here. The comment buffer is sized to the maximum comment
                // length plus one for the terminator, and is then discarded.
                int rtn = _C_EgAPI_TagGetInfo(name, ref type, new StringBuilder(EGDEFINE.EG_MAX_TAGCOMMENT + 1));
                if (rtn != 0)
                {
                    return rtn;
                }

                // Parsing from text makes any value that prints in the tag's format acceptable.
                // For example, 41u+1 prints as "42" and parses for an unsigned tag, while "abc"
                // yields null for an int tag. A null value throws here and comes back as -1.
                object obj = egCommonFunc.GetTagAnyDataFromString(value.ToString(), (EGDEFINE.egTagDataType)type);
                byte[] data;
                if (obj == null)
                {
                    return EDGE_WRAP_PARAM_INVALID;
                }
                else if (obj is byte[])
                {
                    data = (byte[])obj;
                }
                else if (obj is string)
                {
                    // String tags are written as shift_jis bytes.
                    data = Encoding.GetEncoding("shift_jis").GetBytes((string)obj);
                }
                else
                {
                    // Marshal.SizeOf on the boxed value gives its unmanaged size, for example 4
                    // for a UInt32, and the buffer is allocated at exactly that size.
                    data = new byte[Marshal.SizeOf(obj)];
                    if (egCommonFunc.fnObjToBy(obj, ref data) != 0)
                    {
                        return EDGE_WRAP_PARAM_INVALID;
                    }
                }
                return _C_EgAPI_TagWrite(name, data, data.Length);
            }
            catch (Exception ex)
            {
                edge_FW._PrintSysLog("", edge_FW.EG_LOG_FER, "FATAL ERROR : {0}", MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// A size of 0 takes the size of the type.
        /// </summary>
        public int EgTagCreate(string name, UInt16 type, UInt16 size, string address, string comment)
        {
            // Passed straight to the native side, which rejects a duplicate name with a nonzero
            // status.
            return _C_EgAPI_TagCreate(name, type, size, address, comment);
        }

        /// <summary>
        /// property is "Type" (the egTagDataType number) or "Comment".
        /// </summary>
        public int EgTagGetProperty(string name, string property, ref object value)
        {
            UInt16 type = 0;
            StringBuilder comment = new StringBuilder(EGDEFINE.EG_MAX_TAGCOMMENT + 1);
            int rtn = _C_EgAPI_TagGetInfo(name, ref type, comment);
            if (rtn != 0)
            {
                return rtn;
            }
            // Property names are compared case-sensitively. The type comes back boxed as a UInt16,
            // not as an enum.
            switch (property)
            {
                case "Type":
                    value = type;
                    break;
                case "Comment":
                    value = comment.ToString();
                    break;
                default:
                    return EDGE_WRAP_PARAM_INVALID;
            }
            return 0;
        }

        /// <summary>
        /// Up to four strings, packed as one, two or four fixed fields of the 2048 data bytes.
        /// </summary>
        public int EgMailboxSend(string mailbox, string sender, int messageNo, string[] param)
        {
            object packed;
            // 0 or 1 strings use the one-field layout, 2 strings the two-field layout, and 3 or 4
            // strings the four-field layout. Missing trailing fields are filled with "", and more
            // than four strings is rejected.
            switch (param.Length)
            {
                case 0:
                case 1:
                    EGDEFINE.RGMSPRAMTSTRING1 p1 = new EGDEFINE.RGMSPRAMTSTRING1();
                    p1.stParam = param.Length > 0 ? param[0] : "";
                    packed = p1;
                    break;
                case 2:
                    EGDEFINE.RGMSPRAMTSTRING2 p2 = new EGDEFINE.RGMSPRAMTSTRING2();
                    p2.stParam1 = param[0];
                    p2.stParam2 = param[1];
                    packed = p2;
                    break;
                case 3:
                case 4:
                    EGDEFINE.RGMSPRAMTSTRING4 p4 = new EGDEFINE.RGMSPRAMTSTRING4();
                    p4.stParam1 = param[0];
                    p4.stParam2 = param[1];
                    p4.stParam3 = param[2];
                    p4.stParam4 = param.Length > 3 ? param[3] : "";
                    packed = p4;
                    break;
                default:
                    return EDGE_WRAP_PARAM_INVALID;
            }

            // Every layout is serialized into a buffer of the one-string size. If serialization
            // fails, for example because a layout needs more bytes than the buffer holds, the send
            // is rejected before it reaches native code.
            byte[] data = new byte[EGDEFINE.RGMS_PRAMSTRING1L];
            if (egCommonFunc.fnObjToBy(packed, ref data) != 0)
            {
                return EDGE_WRAP_PARAM_INVALID;
            }
            // An unknown mailbox name comes back from native code as a nonzero status.
            return _C_EgAPI_MailboxSend(mailbox, sender, messageNo, data);
        }
        #endregion

        #region API_WRAPPER_ONLY
        [DllImport("eghgapiWin.dll", EntryPoint = "EgAPI_Init", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 _C_EgAPI_Init(_EDGECONFIG config, [MarshalAs(UnmanagedType.FunctionPtr)] CallbackDelegate callback);

        [DllImport("eghgapiWin.dll", EntryPoint = "EgAPI_Finalize", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 _C_EgAPI_Finalize();

        /// <summary>
        /// The byte array is pinned during the call, so the native side fills the caller's buffer
        /// in place and reports the real type and size through the ref outputs.
        /// </summary>
        [DllImport("eghgapiWin.dll", EntryPoint = "EgAPI_TagRead", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 _C_EgAPI_TagRead(string name, byte[] value, Int32 bufSize, ref UInt16 type, ref UInt16 size, Int32 flag);

        [DllImport("eghgapiWin.dll", EntryPoint = "EgAPI_TagWrite", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 _C_EgAPI_TagWrite(string name, byte[] value, Int32 len);

        [DllImport("eghgapiWin.dll", EntryPoint = "EgAPI_TagCreate", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 _C_EgAPI_TagCreate(string name, UInt16 type, UInt16 size, string address, string comment);

        /// <summary>
        /// The StringBuilder's capacity sets how much comment text the native side may write.
        /// </summary>
        [DllImport("eghgapiWin.dll", EntryPoint = "EgAPI_TagGetInfo", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 _C_EgAPI_TagGetInfo(string name, ref UInt16 type, StringBuilder comment);

        [DllImport("eghgapiWin.dll", EntryPoint = "EgAPI_MailboxSend", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 _C_EgAPI_MailboxSend(string mailbox, string sender, Int32 messageNo, byte[] data);
        #endregion
    }
}
