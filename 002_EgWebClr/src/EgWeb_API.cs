/*
 * Loads three lists of tag descriptions from a local named pipe and increments a page-open counter
 * through the edge API. EgWebInit runs CreateClientTask, which sends the requests TagRef_IN,
 * TagRef_OUT and TagRef_SYS in that order. Each reply fills the matching static list. Messages in
 * both directions use StreamString framing, which puts a two-byte big-endian length before UTF-8
 * bytes. The lists are only appended to, so each successful call adds its entries again.
 */
using System;
using System.Collections.Generic;
using RTedge;

namespace EgWebClr
{
	public class EgWeb_API
	{
		private static edge_API EGAPI = new edge_API();
		public static List<TagRef> tagRef_IN_List = new List<TagRef>();
		public static List<TagRef> tagRef_OUT_List = new List<TagRef>();
		public static List<TagRef> tagRef_CNTL_List = new List<TagRef>();

		
		public struct TagRef
		{
			public string Name;
			public	ushort	Size;
			public ushort	Type;
			public	string	Address;
		}

		/// <summary>
		/// Frames strings with a two-byte length prefix, high byte first. For example, a 300-byte
		/// message is sent as the bytes 1 and 44, followed by the payload.
		/// </summary>
		private class StreamString
		{
			private System.IO.Stream ioStream;
			private System.Text.UTF8Encoding streamEncoding;

			public StreamString(System.IO.Stream ioStream)
			{
				this.ioStream = ioStream;
				streamEncoding = new System.Text.UTF8Encoding();
			}
			public string ReadString()
			{
				int len = 0;

				// ReadByte returns -1 at end of stream, and that would yield a negative length
				// here.
				len = ioStream.ReadByte() * 256;
				len += ioStream.ReadByte();
				var inBuffer = new byte[len];
				// A pipe may hand the message over in pieces, so read until len bytes have come.
				int readLen = 0;
				int n;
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
				// The prefix can express at most 65535 bytes, so longer text is cut to that length
				// when it is written.
				if (len > UInt16.MaxValue)
				{
					len = UInt16.MaxValue;
				}
				ioStream.WriteByte((byte)(len / 256));
				ioStream.WriteByte((byte)(len & 255));
				ioStream.Write(outBuffer, 0, len);
				ioStream.Flush();
 
				// Returns the full encoded length plus the two prefix bytes, even if the text was
				// cut.
				return outBuffer.Length + 2;
			}
		}

		/// <summary>
		/// Returns 0 only when the pipe exchange got a non-empty TagRef_SYS reply, and -1
		/// otherwise.
		/// </summary>
		public static int EgWebInit()
		{
			if (CreateClientTask("EdgeWebPipe") == 1)   // 정보 수신되면 1리턴
			{
				return 0;
			}
			return -1;
		}

		/// <summary>
		/// Reads the counter tag, adds one, and writes it back. It returns the edge API result, or
		/// -1 if the value does not parse or an exception occurs.
		/// </summary>
		public static int EgWebPageCount()
		{
			int retVal = 0;
			object readData = new object();
			string tagName = "SERVICE.EgWebSvr.PageOpenCnt";
			try
			{
				retVal = EGAPI.EgTagRead(tagName, ref readData, false);
				if (retVal == 0)
				{
					uint pageCount = uint.Parse(readData.ToString());
					pageCount++;
					retVal = EGAPI.EgTagWrite(tagName, pageCount);
				}
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
				retVal = -1;
			}
			return retVal;
		}

		private static int CreateClientTask(string pipeName)
		{
			int retVal = 0;
			TagRef	tagRef = new TagRef();
			System.IO.Pipes.NamedPipeClientStream pipeClient = null;
			try
			{
				System.Security.Principal.TokenImpersonationLevel impersonationLevel = System.Security.Principal.TokenImpersonationLevel.Impersonation;
				pipeClient = new System.IO.Pipes.NamedPipeClientStream(".", pipeName, System.IO.Pipes.PipeDirection.InOut, System.IO.Pipes.PipeOptions.None, impersonationLevel);

				// If no server answers within 1000 ms, this throws TimeoutException, which is
				// caught below, and the method returns 0.
				pipeClient.Connect(1000);		/// wait 1초 대기

				StreamString pipeStream = new StreamString(pipeClient);

				// Send Request
				string req = "TagRef_IN";
				pipeStream.WriteString(req);

				//Read reply

				int subIndex;
				string recData = pipeStream.ReadString();

				subIndex = 0;
				// The reply is a flat comma list read in groups of four: Name, Type, Size,
				// Address. For example, "A,1,2,X,B,3,4,Y" adds two entries. A trailing incomplete
				// group is never added.
				foreach (var item in recData.Split(','))
				{
					if (subIndex == 0)
					{
						tagRef.Name = item;
					}
					if (subIndex == 1)
					{
						// Type comes before Size in the reply, the reverse of the struct's field
						// order. A FormatException from these parses is not caught here.
						tagRef.Type = UInt16.Parse(item);
					}
					if (subIndex == 2)
					{
						tagRef.Size = UInt16.Parse(item);
					}
					if (subIndex == 3)
					{
						tagRef.Address = item;
					}
					if (subIndex == 3)
					{ 
						// TagRef is a struct, so Add stores a copy, and reusing tagRef for the
						// next group is harmless.
						tagRef_IN_List.Add(tagRef);
						subIndex = 0;
					}
					else
					{
						subIndex++;
					}
				}

				req = "TagRef_OUT";
				pipeStream.WriteString(req);
				recData = pipeStream.ReadString();
				subIndex = 0;
				foreach (var item in recData.Split(','))
				{
					if (subIndex == 0)
					{
						tagRef.Name = item;
					}
					if (subIndex == 1)
					{
						tagRef.Type = UInt16.Parse(item);
					}
					if (subIndex == 2)
					{
						tagRef.Size = UInt16.Parse(item);
					}
					if (subIndex == 3)
					{
						tagRef.Address = item;
					}
					if (subIndex == 3)
					{ 
						tagRef_OUT_List.Add(tagRef);
						subIndex = 0;
					}
					else
					{
						subIndex++;
					}
				}

				req = "TagRef_SYS";
				pipeStream.WriteString(req);
				recData = pipeStream.ReadString();
				// The SYS reply decides success, even though the IN and OUT replies were already
				// consumed.
				if (recData != "")
				{
					retVal = 1;
				}
				subIndex = 0;
				foreach (var item in recData.Split(','))
				{
					if (subIndex == 0)
					{
						tagRef.Name = item;
					}
					if (subIndex == 1)
					{
						tagRef.Type = UInt16.Parse(item);
					}
					if (subIndex == 2)
					{
						tagRef.Size = UInt16.Parse(item);
					}
					if (subIndex == 3)
					{
						tagRef.Address = item;
					}
					if (subIndex == 3)
					{ 
						tagRef_CNTL_List.Add(tagRef);
						subIndex = 0;
					}
					else
					{
						subIndex++;
					}
				}
			}
			catch (OverflowException e)
			{
				Console.WriteLine(e.Message);
			}
			catch (System.IO.IOException e)
			{
				Console.WriteLine(e.Message);
			}
			catch (TimeoutException e)
			{
				Console.WriteLine(e.Message);
			}
			finally
			{
				if (pipeClient != null)
				{
					pipeClient.Close();
					pipeClient = null;
				}
			}

			return retVal;
		}

	}
}
