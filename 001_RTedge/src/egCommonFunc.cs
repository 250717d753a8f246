/*
 * Converts tag values between raw bytes, text and typed .NET values, and copies marshalled structs
 * to and from byte arrays. GetTagAnyData reads a buffer according to an egTagDataType code, and
 * GetTagAnyDataFromString parses text by the same codes. Both return null for unknown codes or
 * failures, and ToShiftJis returns an empty string on failure, so callers must test the result
 * rather than catch exceptions. fnByToObj and fnObjToBy go through a temporary unmanaged block
 * sized by Marshal.SizeOf and report failure as -1.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace RTedge
{
    public static class egCommonFunc
    {
        public static string ToShiftJis(string unicodeStrings)
        {
            try
            {
                Encoding UnicodeEncoding = Encoding.Unicode;
                //Unicodeの文字コードを取得
                byte[] byteUnicode = UnicodeEncoding.GetBytes(unicodeStrings);

                // If no shift_jis encoding is available, GetEncoding throws and the catch returns
                // an empty string, as it also does for null input. Characters that Shift_JIS
                // cannot encode come back as the encoding's replacement character, so the result
                // is the input as it survives a Unicode to Shift_JIS round trip.
                Encoding ShiftJIS_Encoding = Encoding.GetEncoding("shift_jis");
                //文字コードを変換する
                byte[] bytesShiftJIS = Encoding.Convert(UnicodeEncoding, ShiftJIS_Encoding, byteUnicode);
                //shift_jisの文字数を取得
                int iLength = ShiftJIS_Encoding.GetCharCount(
                    bytesShiftJIS, 0, bytesShiftJIS.Length);
                //shift_jisのcharに戻す
                char[] chars = new char[iLength];
                ShiftJIS_Encoding.GetChars(bytesShiftJIS, 0,
                    bytesShiftJIS.Length, chars, 0);
                //shift_jisをstringにし直して返す
                return new string(chars);
            }
            catch (Exception)
            {
                return "";
            }

        }

        /// <summary>
        /// Reads from offset 0 of srcByte, so extra trailing bytes are ignored. A buffer shorter
        /// than the type, such as 2 bytes for Int32, makes BitConverter throw and the method return
        /// null. Multi-byte numbers use the machine's byte order as BitConverter reports it, and
        /// byBitNo matters only for Boolean.
        /// </summary>
        public static object GetTagAnyData(byte[] srcByte, EGDEFINE.egTagDataType type, byte byBitNo = 0)
        {
            try
            {
                object objdes = new object();

                switch (type)
                {
                    case EGDEFINE.egTagDataType.Boolean:
                        bool bit = false;
                        // Tests only the first byte. For 0x05, bit 2 uses mask 0x04 and gives
                        // true, while bit 1 uses mask 0x02 and gives false. A bit number above 7
                        // gives false rather than null.
                        if (fnBitChek(srcByte[0], byBitNo, ref bit) == 0)
                        { objdes = bit; }
                        else
                        { objdes = false; };
                        break;
                    case EGDEFINE.egTagDataType.SByte:
                        objdes = (sbyte)srcByte[0];
                        break;
                    case EGDEFINE.egTagDataType.Byte:
                        objdes = srcByte[0];
                        break;
                    case EGDEFINE.egTagDataType.Int16:
                        objdes = BitConverter.ToInt16(srcByte, 0);

                        break;
                    case EGDEFINE.egTagDataType.UInt16:
                        objdes = BitConverter.ToUInt16(srcByte, 0);

                        break;
                    case EGDEFINE.egTagDataType.Int32:
                        objdes = BitConverter.ToInt32(srcByte, 0);

                        break;
                    case EGDEFINE.egTagDataType.UInt32:
                        objdes = BitConverter.ToUInt32(srcByte, 0);

                        break;
                    case EGDEFINE.egTagDataType.Int64:
                        objdes = BitConverter.ToInt64(srcByte, 0);

                        break;
                    case EGDEFINE.egTagDataType.UInt64:
                        objdes = BitConverter.ToUInt64(srcByte, 0);

                        break;
                    case EGDEFINE.egTagDataType.Float:
                        objdes = BitConverter.ToSingle(srcByte, 0);

                        break;
                    case EGDEFINE.egTagDataType.Double:
                        objdes = BitConverter.ToDouble(srcByte, 0);

                        break;
                    case EGDEFINE.egTagDataType.String:
                        //String に変換
                        string wkString = Encoding.GetEncoding("shift_jis").GetString(srcByte);

                        int pos = wkString.IndexOf('\0');
                        if (pos < 0)
                        { pos = wkString.Length; };

                        objdes = wkString.Substring(0, pos).TrimEnd('\0');
                        break;
                    case EGDEFINE.egTagDataType.ByteString:
                        // Returns the caller's own array rather than a copy, so later writes to
                        // srcByte show through the result.
                        objdes = srcByte;
                        break;
                    default:
                        objdes = null;
                        break;
                }

                return objdes;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A null srcStr yields null for every type code.
        /// </summary>
        public static object GetTagAnyDataFromString(string srcStr, EGDEFINE.egTagDataType type) 
        {
            try
            {
                object objdes = new object();

                switch (type)
                {
                    case EGDEFINE.egTagDataType.Boolean:
                        // Accepts true or false in any letter case, and otherwise reads a number:
                        // "0" gives false and "5" gives true. Text such as "yes" makes
                        // Convert.ToInt32 throw, so the method returns null.
                        if (srcStr.Equals("true", StringComparison.OrdinalIgnoreCase))
                        {
                            objdes = true;
                        }
                        else if (srcStr.Equals("false", StringComparison.OrdinalIgnoreCase))
                        {
                            objdes = false;
                        }
                        else if (Convert.ToInt32(srcStr) == 0)
                        {
                            objdes = false;
                        }
                        else 
                        {
                            objdes = true;
                        }
                        
                        break;

                    case EGDEFINE.egTagDataType.SByte:
                        sbyte stbyte_ret = 0;
                        // Integer types use TryParse with default styles, so surrounding spaces
                        // and a sign are accepted. Out-of-range text, such as 300 for Byte, gives
                        // null.
                        if (sbyte.TryParse(srcStr, out stbyte_ret))
                        {
                            objdes = stbyte_ret;
                        }
                        else
                        {
                            objdes = null;
                        }
                        break;

                    case EGDEFINE.egTagDataType.Byte:
                        byte stbyte_ret02 = 0;
                        if (byte.TryParse(srcStr, out stbyte_ret02))
                        {
                            objdes = stbyte_ret02;
                        }
                        else
                        {
                            objdes = null;
                        }
                        break;
                        
                    case EGDEFINE.egTagDataType.Int16:
                        Int16 stint_ret = 0;
                        if (Int16.TryParse(srcStr, out stint_ret))
                        {
                            objdes = stint_ret;
                        }
                        else
                        {
                            objdes = null;
                        }
                        break;

                    case EGDEFINE.egTagDataType.UInt16:
                        UInt16 stuint_ret = 0;
                        if (UInt16.TryParse(srcStr, out stuint_ret))
                        {
                            objdes = stuint_ret;
                        }
                        else
                        {
                            objdes = null;
                        }
                        break;

                    case EGDEFINE.egTagDataType.Int32:
                        Int32 stint32_ret = 0;
                        if (Int32.TryParse(srcStr, out stint32_ret))
                        {
                            objdes = stint32_ret;
                        }
                        else
                        {
                            objdes = null;
                        }
                        break;

                    case EGDEFINE.egTagDataType.UInt32:
                        UInt32 stuint32_ret = 0;

                        if (UInt32.TryParse(srcStr, out stuint32_ret))
                        {
                            objdes = stuint32_ret;
                        }
                        else
                        {
                            objdes = null;
                        }
                        break;

                    case EGDEFINE.egTagDataType.Int64:
                        Int64  stint64_ret = 0;
                        if (Int64.TryParse(srcStr, out stint64_ret))
                        {
                            objdes = stint64_ret;
                        }
                        else
                        {
                            objdes = null;
                        }
                        break;
                        
                    case EGDEFINE.egTagDataType.UInt64:
                        UInt64 stuint64_ret = 0;

                        if (UInt64.TryParse(srcStr, out stuint64_ret))
                        {
                            objdes = stuint64_ret;
                            
                        }
                        else
                        {
                            objdes = null;
                        }
                        break;

                    case EGDEFINE.egTagDataType.Float:
                        float stfloat_ret = 0;

                        // float and double are parsed with the current culture, so whether a point
                        // or a comma is the decimal separator depends on the thread's culture
                        // settings.
                        if (float.TryParse(srcStr, out stfloat_ret))
                        {
                            objdes = stfloat_ret;
                        }
                        else
                        {
                            objdes = null;
                        }

                        break;
                        
                    case EGDEFINE.egTagDataType.Double:
                        double stDouble_ret = 0;

                        if (double.TryParse(srcStr, out stDouble_ret))
                        {
                            objdes = stDouble_ret;
                        }
                        else
                        {
                            objdes = null;
                        }
                        break;
                        
                    case EGDEFINE.egTagDataType.String:
                        objdes = srcStr;
                        break;

                    case EGDEFINE.egTagDataType.ByteString:
                        // Non-ASCII characters become question marks here, unlike GetTagAnyData,
                        // which decodes strings as Shift_JIS.
                        objdes = Encoding.ASCII.GetBytes(srcStr);
                        break;

                    default:
                        objdes = null;
                        break;
                }

                return objdes;

            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Sets bIsON to whether bit byBitNo of bySrc is set and returns 0. For a bit number above
        /// 7 it returns -1 and leaves bIsON unchanged. For example, bySrc 0xA0 with bit 5 uses mask
        /// 0x20 and gives true.
        /// </summary>
        private static int fnBitChek(byte bySrc,byte byBitNo,ref bool bIsON)
        {
            byte by_bit = 0x01;

            if (byBitNo <0 || byBitNo >7 )
            {
                return -1;
            }

            try
            {
                by_bit = (byte)(by_bit << byBitNo);
                bySrc = (byte)(bySrc & by_bit);            
            }
            catch (System.Exception )
            {
                return -1;
            }

            if (bySrc == 0x00)
            {
                bIsON = false;
            }
            else
            {
                bIsON = true;
            }

            return 0;
        }
        
        /// <summary>
        /// Copies raw bytes into a new instance of objDes's struct type and replaces objDes with
        /// it. Returns 0 on success, -1 on any failure. bySrc must be at least Marshal.SizeOf of
        /// that type; a shorter array makes Copy throw and the method returns -1.
        /// </summary>
        public static int fnByToObj(byte[] bySrc, ref object objDes)
        {
            //変換バイナリ<-->構造体の生成大きさ取得
            IntPtr ptr = IntPtr.Zero;
            // This runs before the try, so a null objDes, or an object with no marshalable layout,
            // throws to the caller instead of returning -1. objDes must already hold an instance
            // of the target struct, because both the size and the type come from it.
            int lSize = Marshal.SizeOf(objDes);

            try
            {
                ptr = Marshal.AllocHGlobal(lSize);//戻したい大きさ
                Marshal.Copy(bySrc, 0, ptr, lSize);
                // PtrToStructure builds a new boxed object, which replaces the caller's reference
                // through ref; strings are read back from the fixed ANSI fields.
                objDes = Marshal.PtrToStructure(ptr, objDes.GetType());

            }
            catch (System.Exception)
            {
                return -1;
            }
            finally
            {
                // FreeHGlobal on IntPtr.Zero does nothing, so this is harmless when AllocHGlobal
                // itself failed.
                Marshal.FreeHGlobal(ptr);
            }


            return 0;
        }

        /// <summary>
        /// Writes the marshalled bytes of objSrc into byDes, which must already exist with at least
        /// Marshal.SizeOf(objSrc) bytes, such as 102 for an EGTAGREF. The array is not resized: a
        /// shorter or null array makes Copy throw and the method returns -1. Bytes beyond that size
        /// are left as they were.
        /// </summary>
        public static int fnObjToBy(object objSrc, ref byte[] byDes)
        {
            //変換バイナリ<-->構造体の生成大きさ取得
            IntPtr ptr = IntPtr.Zero;
            int lSize = Marshal.SizeOf(objSrc);

            try
            {
                //構造体の大きさをアンマネージメモリ上に確保する。
                ptr = Marshal.AllocHGlobal(Marshal.SizeOf(objSrc));
                // fDeleteOld is false because the block is newly allocated and holds no earlier
                // structure to release; strings longer than their field are truncated by the
                // marshaller.
                Marshal.StructureToPtr(objSrc, ptr, false);

                Marshal.Copy(ptr, byDes, 0, Marshal.SizeOf(objSrc));
            }
            catch (System.Exception)
            {
                return -1;
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }

            return 0;
        }
    }

}
