/*
 * Declares the state and native bindings shared across the edge_FW class. This covers the handler
 * and callback-delegate fields, the managed tables that InitMember fills, and the delegate types
 * for managed handlers and native callbacks. It also declares the Cdecl P/Invoke entry points into
 * eghgapiWin.dll, whose getters the callers treat as successful when they return 0.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace RTedge
{
    public partial class edge_FW : egBaseClass
    {

        #region Class_memberVariable
        /// <summary>
        /// Handler that UserMessageWrap forwards native messages to; when it is null,
        /// UserMessageWrap returns -1.
        /// </summary>
        public InstanceMessageHandler mInstMessFunc;
        public edge_API.CallbackDelegate mCallbackMessFunc;

        /// <summary>
        /// Static so the static callback wrappers can reach it; the paired instance field holds the
        /// native-facing delegate so it stays reachable while native code keeps its pointer.
        /// </summary>
        public static RTedge.edge_FW.InstanceInitEndFunc mInstInitEndFunc;
        public RTedge.edge_FW.CallbackInitEndFuncDelegate mCallbackInitEndFunc;

        public static RTedge.edge_FW.InstanceDebugFunc mInstDebugFunc;
        public RTedge.edge_FW.CallbackDebugFuncDelegate mCallbackDebugFunc;

        public String ServiceName;

        /// <summary>
        /// Cleared and refilled in place by InitMember whenever the native count is at least 1.
        /// </summary>
        public System.Collections.Generic.List<EgHgTagRef> tagRef_OUT_List;

        public System.Collections.Generic.List<EgHgTagRef> tagRef_IN_List;

        public System.Collections.Generic.List<EgHgTagRef> tagRefList;

        public System.Collections.Generic.List<EgHgCollectorRef> clctRefList;

        public System.Collections.Generic.List<EgHgMailBox> mailBoxList;

        /// <summary>
        /// Set to true once InitMember finishes; Initialize polls it.
        /// </summary>
        private bool bIsEndCoreReadXmlF;
        #endregion


        #region API_WRAPPER_ONLY

        /// <summary>
        /// Managed message handler; paramArray is the 2048-byte copy made by UserMessageWrap.
        /// </summary>
        public delegate int InstanceMessageHandler(String senderName, int messNo, byte[] paramArray);

        public delegate void InstanceInitEndFunc();

        public delegate void InstanceDebugFunc();

        /// <summary>
        /// Marshaled as a Cdecl function pointer, the same convention used by every import below.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void CallbackInitEndFuncDelegate();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void CallbackDebugFuncDelegate();

        /// <summary>
        /// The function pointer stays valid only while the delegate object is alive, which is why
        /// callers keep it in a field.
        /// </summary>
        [DllImport("eghgapiWin.dll", EntryPoint = "EgFW_AddInitEndFunc", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 _C_EgFW_AddInitEndFunc([MarshalAs(UnmanagedType.FunctionPtr)] CallbackInitEndFuncDelegate callback);

        [DllImport("eghgapiWin.dll", EntryPoint = "EgFW_AddDebugFunc", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 _C_EgFW_AddDebugFunc([MarshalAs(UnmanagedType.FunctionPtr)] CallbackDebugFuncDelegate callback);

        /// <summary>
        /// Takes a string that is already formatted; formatting happens in _C_EgFW_PrintLog.
        /// </summary>
        [DllImport("eghgapiWin.dll", EntryPoint = "EgFW_PrintLog", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 __C_EgFW_PrintLog(string ServiceName, string Mode,string format);
        
        [DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_PrintSysLog", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 __C__EgFW_PrintSysLog(string ServiceName, string Mode, string format);

        /// <summary>
        /// The caller supplies the StringBuilder, and its capacity sets the size of the buffer the
        /// native side writes into.
        /// </summary>
        [DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetServiceName", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 _C__EgFW_GetServiceName(StringBuilder ServiceName);

        [DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetServiceStateName", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 _C__EgFW_GetServiceStateName(StringBuilder StateName);

        /// <summary>
        /// Each count function pairs with an index getter below: callers read the count, then
        /// request indexes 0 to count-1.
        /// </summary>
        [DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetEgTagRef_OUT_Count", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 _C__EgFW_GetEgTagRef_OUT_Count();

        [DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetEgTagRef_IN_Count", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 _C__EgFW_GetEgTagRef_IN_Count();

        [DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetEgTagRef_Count", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 _C__EgFW_GetEgTagRef_Count();

        [DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetCollectorRef_Count", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 _C__EgFW_GetCollectorRef_Count();

        [DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetMailbox_Count", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 _C__EgFW_GetMailbox_Count();

        /// <summary>
        /// Writes one entry into caller-allocated memory at pPtr, sized to the matching struct; 0
        /// means the entry was written.
        /// </summary>
        [DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetTagRef_OUT", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 _C__EgFW_GetTagRef_OUT(IntPtr pPtr,Int32 index);

        [DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetTagRef_IN", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 _C__EgFW_GetTagRef_IN(IntPtr pPtr, Int32 index);

        [DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetTagRef", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 _C__EgFW_GetTagRef(IntPtr pPtr, Int32 index);

        [DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetCollector", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 _C__EgFW_GetCollector(IntPtr pPtr, Int32 index);

        [DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetCollectorRef", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 _C__EgFW_GetCollectorRef(IntPtr pPtr, Int32 index);

        [DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetMailBox", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 _C__EgFW_GetMailBox(IntPtr pPtr, Int32 index);
        #endregion
    }

}
