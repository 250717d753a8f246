/*
 * Defines the sizes, message codes, priority bands and tag data-type codes used across RTedge. It
 * also defines two forms of the same configuration records. The EgHg classes hold names as
 * ordinary strings and a dataset's tag references in a growable list. The EGTAGREF, EGCOLLECTORREF
 * and EGMAILBOX structs store names in fixed-width ANSI fields whose widths come from the EG_MAX_*
 * constants. Because those constants feed SizeConst, changing one changes a struct's byte size and
 * the offset of every later field.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace RTedge
{
    public static class EGDEFINE
    {
        //============================= 共通部 ===================================
        public const int EG_MAX_TAGENTRY_SETTINGMAX = 100000;  //設定可能なTAGNUMの範囲は0-99999
        public const int EG_MAX_TAGENTRY = 10000;
        /// <summary>
        /// Used as the SizeConst of EGTAGREF.Name, so the field takes exactly 48 bytes; raising it
        /// moves Address and every field after it.
        /// </summary>
        public const int EG_MAX_TAGNAME = 48;
        public const int EG_MAX_TAGCOMMENT = 48;
        public const int EG_MAX_TAGADDRESS = 48;

        public const int EG_MAX_DSETENTRY = 512;
        public const int EG_MAX_DSETNAME = 32;
        public const int EG_MAX_DSETLINK = 32;
        public const int EG_MAX_CLCTENTRY = 64;
        /// <summary>
        /// Collector names go into 8-byte fields and dataset names into 32-byte ones; together
        /// these fix the 52-byte EGCOLLECTORREF layout worked out below.
        /// </summary>
        public const int EG_MAX_CLCTNAME = 8;
        public const int EG_MAX_SERVICEENTRY = 32;
        public const int EG_MAX_SERVICENAME = 8;
        public const int EG_MAX_SERVICEPATH = 260;
        public const int EG_MAX_SERVICEARG = 260;
        public const int EG_MAX_NODENAME = 64;    //内部エンジンで使用
        public const int EG_MAX_SPACEENTRY = 32;
        public const int EG_MAX_SPACENAME = 16;
        public const int EG_MAX_MAILBOXENTRY = 64;
        public const int EG_MAX_MAILBOXNAME = 8;






        /// <summary>
        /// These limits are smaller than their EG_MAX_ counterparts: 16 collectors and 16 mailboxes
        /// here, against 64 each above.
        /// </summary>
        public const int EGFW_MAX_CLCTENTRY = 16;
        public const int EGFW_MAX_MAILBOXENTRY = 16;
        public const int EGFW_MAX_TAGREFENTRY = 1024;

        public const int EG_MAX_RTCD_NAME = 12;

        public const int EG_RTCD_HEADER_RESERVE = 188;

        //============================= message通知 ===================================
        
        public static readonly string EG_MBOX_NAME_LOG = "EGSYSLOG";  //'ログ出力メールボックスの名前

        /// <summary>
        /// Codes are grouped by range: 1 for library replies, the 100s for service control, the
        /// 200s for the core, the 1000s for database sync and 9000 for debugging. eREQCMD copies
        /// 101-103, so renumbering those also changes eREQCMD.
        /// </summary>
        public enum EGMSG : int
        {
            //rtcd ライブラリ返却用メッセージ
            EM_RETURN_RECEIVE_OK = 1,

            //sv 
            EM_SERVICE_STOP = 101,
            EM_SERVICE_RUN = 102,
            EM_SERVICE_PAUSE = 103,
            EM_SERVICE_UPDATE = 104,
            /// <summary>
            /// Tag messages come in add, remove and clear triples: 111-113 for all tags, 114-116
            /// for output tags and 117-119 for input tags. Collector references repeat the pattern
            /// at 121-123, while mailboxes have only add and remove.
            /// </summary>
            EM_SERVICE_ADD_TAG = 111,
            EM_SERVICE_REMOVE_TAG = 112,
            EM_SERVICE_CLEAR_TAG = 113,
            EM_SERVICE_ADD_OUT_TAG = 114,
            EM_SERVICE_REMOVE_OUT_TAG = 115,
            EM_SERVICE_CLEAR_OUT_TAG = 116,
            EM_SERVICE_ADD_IN_TAG = 117,
            EM_SERVICE_REMOVE_IN_TAG = 118,
            EM_SERVICE_CLEAR_IN_TAG = 119,

            EM_SERVICE_ADD_CLCTREF = 121,
            EM_SERVICE_REMOVE_CLCTREF = 122,
            EM_SERVICE_CLEAR_CLCTREF = 123,
            EM_SERVICE_ADD_MBOX = 124,
            EM_SERVICE_REMOVE_MBOX = 125,
            

            //core
            EM_COLLECTOR_CREATE = 201,                  //コアへ送信
            EM_COLLECTOR_START_ALL = 202,               //コアへ送信
            EM_COLLECTOR_STOP_ALL = 203,                //コアへ送信
            EM_COLLECTOR_START_ONE = 204,               //コアへ送信
            EM_COLLECTOR_STOP_ONE = 205,                //コアへ送信
            EM_COLLECTOR_WRITED_DATA = 206,             //tagredへ送信
            

            //DB sync　
            EM_READ_REQUEST_SERVICE_XML = 1000,	        //RuntimeManagerへ送信
            EM_READ_REQUEST_SERVICE_XML_END = 1001,	    //RuntimeManagerへ送信
            EM_READ_XML_SERVICE_END = 1002,	            //MSVへ送信
            EM_CORE_CREATE_SERVICE_END = 1003,	        //RuntimeManagerへ送信

            EM_DEBUG_WRITE_SERVICEOBJ = 9000

        };

        /// <summary>
        /// These are static readonly rather than const, so they cannot be switch case labels. With
        /// the top bit set they exceed int.MaxValue, which is why they are typed uint.
        /// </summary>
        public static readonly uint EDGE_WRAP_PARAM_INVALID = 0x80010001; //パラメータ不正
        public static readonly uint EDGE_RTCD_NO_UPDATE = 0x8000011c;		//データが更新されていなかった
        public static readonly uint EDGE_TTABLE_NOEMPTY = 0x8000040e;
        /// <summary>
        /// 20000 is above every EGMSG value; the highest is 9000.
        /// </summary>
        public static readonly uint EG_MSG_USER = 20000;

        //----送受信用のメッセージ格納用　文字列
        public static int RGMS_PRAMSTRING1L = 2048;
        /// <summary>
        /// These static ints repeat the SizeConst literals in the structs below but do not control
        /// them. Each RGMSPRAMTSTRING struct holds 2048 ANSI bytes in total (1 x 2048, 2 x 1024, 4
        /// x 512), and assigning new values here leaves the marshalled sizes unchanged.
        /// </summary>
        public static int RGMS_PRAMSTRING2L = 1024;
        public static int RGMS_PRAMSTRING4L = 512;

        /// <summary>
        /// With CharSet.Ansi and ByValTStr the string is stored inline as single-byte characters,
        /// so Marshal.SizeOf of this struct is 2048.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct RGMSPRAMTSTRING1
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2048)]
            public string stParam;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct RGMSPRAMTSTRING2
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
            public string stParam1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
            public string stParam2;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct RGMSPRAMTSTRING4
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
            public string stParam1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
            public string stParam2;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
            public string stParam3;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
            public string stParam4;

        }

        /// <summary>
        /// Each member is named after a priority band and valued at its lower bound, so
        /// EG_PRIORITY_184_191 is 184. Bands are eight wide from 48 to 79 and from 128 to 239,
        /// while 240-255, 80-127 and 8-47 are wider.
        /// </summary>
        public enum egPriority : int
        {
            EG_PRIORITY_240_255 = 240,
            EG_PRIORITY_232_239 = 232,
            EG_PRIORITY_224_231 = 224,
            EG_PRIORITY_216_223 = 216,
            EG_PRIORITY_208_215 = 208,
            EG_PRIORITY_200_207 = 200,
            EG_PRIORITY_192_199 = 192,
            EG_PRIORITY_184_191	= 184,
            EG_PRIORITY_176_183	= 176,
            EG_PRIORITY_168_175	= 168,
            EG_PRIORITY_160_167	= 160,
            EG_PRIORITY_152_159	= 152,
            EG_PRIORITY_144_151	= 144,
            EG_PRIORITY_136_143	= 136,
            EG_PRIORITY_128_135	= 128,
            EG_PRIORITY_80_127	= 80,
            EG_PRIORITY_72_79 = 72,
            EG_PRIORITY_64_71 = 64,
            EG_PRIORITY_56_63 = 56,
            EG_PRIORITY_48_55 = 48,
            EG_PRIORITY_8_47 = 8,
            EG_PRIORITY_0_7 = 0
        }

        /// <summary>
        /// GetTagAnyData and GetTagAnyDataFromString switch on these codes; UNDEFINE and any
        /// unlisted value reach their default branch and yield null.
        /// </summary>
        public enum egTagDataType : int
        {
            UNDEFINE = 0,
            Boolean = 1,
            SByte = 2,
            Byte = 3,
            Int16 = 4,
            UInt16 = 5,
            Int32 = 6,
            UInt32 = 7,
            Int64 = 8,
            UInt64 = 9,
            Float = 10,
            Double = 11,
            String = 12,
            ByteString = 13
        }
    }//public static class EGDEFINE {

    /// <summary>
    /// Service control requests, as the EGMSG codes they arrive with.
    /// </summary>
    public enum eREQCMD : int
    {
        /// <summary>
        /// Casting a received EGMSG code to eREQCMD keeps its number, so 101 reads as STOP. Any
        /// code outside 101-103 becomes an unnamed eREQCMD value rather than failing.
        /// </summary>
        STOP = (int)EGDEFINE.EGMSG.EM_SERVICE_STOP,
        RUN = (int)EGDEFINE.EGMSG.EM_SERVICE_RUN,
        PAUSE = (int)EGDEFINE.EGMSG.EM_SERVICE_PAUSE
    }

    public enum eEGELEMENTARY : int
    {
        UDINT = (int)EGDEFINE.egTagDataType.UInt32
    }

    public enum eSTARTUP : int
    {
        RUNNING = 1
    }





    public class EgHgObject 
    {
        public string Name;
        public EgHgObject()
        {
            Name = "";
        }

    }

    /// <summary>
    /// Same fields as EGTAGREF, but Name and Address have no length limit here, unlike the 48-byte
    /// struct fields.
    /// </summary>
    public class EgHgTagRef : EgHgObject
    {
        public UInt16 Size;
        public UInt16 Type;
        public string Address;

        public EgHgTagRef()
        {
            Name = "";
            Size = 0;
            Type = 0;
            Address = "";
        }
        public EgHgTagRef(string stName, UInt16 shtype, UInt16 shsize, string stAddress)
        {
            Name = stName;
            Type = shtype;
            Size = shsize;
            Address = stAddress;

        }
    }

    /// <summary>
    /// Keeps tag references in the order they are added; AddTagRef checks for neither duplicates
    /// nor a count limit. HashValue is stored as given and is never computed or checked here.
    /// </summary>
    public class EgHgDataset : EgHgObject
    {
        public List<EgHgTagRef> TagRefList;
        public UInt32 HashValue;

        public EgHgDataset()
        {
            Name = "";
            TagRefList = new List<EgHgTagRef>();
            HashValue = 0;
        }
        public EgHgDataset(string stName, UInt32 uiHash)
        {
            Name = stName;
            HashValue = uiHash;
            TagRefList = new List<EgHgTagRef>();
        }

        public void AddTagRef(EgHgTagRef tagref)
        {
            TagRefList.Add(tagref);
        }
    }

    /// <summary>
    /// The default constructor sets up a 2048 x 1024 mailbox, whereas EgHgCollectorRef defaults to
    /// 0 x 0.
    /// </summary>
    public class EgHgMailBox : EgHgObject
    {
        public UInt32 ColSize;
        public UInt32 RowSize;

        public edge_API.RTCDMEMINFO stMemInfo;

        public EgHgMailBox()
        {
            Name = "";
            ColSize = 2048;
            RowSize = 1024;
            stMemInfo = new edge_API.RTCDMEMINFO();
        }
        public EgHgMailBox(string stName, UInt32 uiColSize, UInt32 uiRowSize, edge_API.RTCDMEMINFO MemInfo)
        {
            Name = stName;
            ColSize = uiColSize;
            RowSize = uiRowSize;
            stMemInfo = MemInfo;
        }

    }

    public class EgHgCollectorRef : EgHgObject
    {
        public UInt32 ColSize;
        public UInt32 RowSize;

        public string DatasetName;

        public EgHgCollectorRef()
        {
            Name = "";
            ColSize = 0;
            RowSize = 0;
            DatasetName = "";
        }

        public EgHgCollectorRef(string stName, UInt32 uiColSize, UInt32 uiRowSize,string stDatasetName)
        {
            Name = stName;
            ColSize = uiColSize;
            RowSize = uiRowSize;
            DatasetName = stDatasetName;
        }

    }

    /// <summary>
    /// No StructLayout attribute is needed, because C# structs default to sequential layout and
    /// ANSI strings. The offsets are Name 0-47, _nil00 48, Address 49-96, _nil01 97, Type 98 and
    /// Size 100, so Marshal.SizeOf gives 102.
    /// </summary>
    public struct EGTAGREF
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = EGDEFINE.EG_MAX_TAGNAME)]
        public string Name;
        public byte _nil00;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = EGDEFINE.EG_MAX_TAGADDRESS)]
        public string Address;
        public byte _nil01;
        public UInt16 Type;
        public UInt16 Size;

        public EGTAGREF(string stName, UInt16 usType, UInt16 usSize, string stAddress)
        {
            Name = stName;
            Type = usType;
            Size = usSize;
            Address = stAddress;

            // A struct constructor must assign every field, so the pad bytes are zeroed
            // explicitly.
            _nil00 = 0;
            _nil01 = 0;
        }
    }

    /// <summary>
    /// The offsets are CollectorName 0-7, _nil00 8, DatasetName 9-40 and _nil01 41, then two
    /// alignment bytes, then dwColSize at 44 and dwRowSize at 48, for 52 bytes in all.
    /// </summary>
    public struct EGCOLLECTORREF
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = EGDEFINE.EG_MAX_CLCTNAME)]
        public string CollectorName;
        public byte _nil00;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = EGDEFINE.EG_MAX_DSETNAME)]
        public string DatasetName;
        public byte _nil01;

        public UInt32 dwColSize;
        public UInt32 dwRowSize;

        public EGCOLLECTORREF(string stCollectorName, UInt32 dwColSize, UInt32 dwRowSize, string stDatasetName)
        {
            CollectorName = stCollectorName;
            this.dwColSize = dwColSize;
            this.dwRowSize = dwRowSize;
            DatasetName = stDatasetName;

            _nil00 = 0;
            _nil01 = 0;
        }
    };

    /// <summary>
    /// MailBoxName (0-7) and _nil00 (8) are followed by three alignment bytes, putting dwColSize at
    /// 12 and dwRowSize at 16. MemInfo starts at 20 or at the next boundary its own alignment
    /// needs.
    /// </summary>
    public struct EGMAILBOX
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = EGDEFINE.EG_MAX_MAILBOXNAME)]
        public string MailBoxName;
        public byte _nil00;
        public UInt32 dwColSize;
        public UInt32 dwRowSize;

        public edge_API.RTCDMEMINFO MemInfo;

        public EGMAILBOX(string stMailBoxName, UInt32 dwColSize, UInt32 dwRowSize, edge_API.RTCDMEMINFO stMemInfo)
        {
            MailBoxName = stMailBoxName;
            this.dwColSize = dwColSize;
            this.dwRowSize = dwRowSize;
            MemInfo = stMemInfo;

            _nil00 = 0;
        }
    }

}
