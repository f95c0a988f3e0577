/*
 * Identifies a machine node by a guid, a machine name and a 64-bit node handle, and converts the
 * guid and name to and from a versioned binary form. ToByteArray writes the version number 1 and
 * then the two strings. The byte-array constructor reads that layout back and leaves the handle
 * zero, because the handle is never written.
 */
using DalroTo.Common.Logging;
using System;
using System.IO;
using System.Text;

namespace DalroTo.VelmeBex
{
	public class MachineNode
	{
		public string _guid;
		public string _machine;
		public ulong _hNode;

		public MachineNode(byte[] data)
		{
			// A null or empty array, or any version other than 1, ends in ArgumentException.
			if (data != null && data.Length > 0)
			{
				using (MemoryStream ms = new MemoryStream(data))
				using (BinaryReader br = new BinaryReader(ms, Encoding.Unicode))
				{
					uint version = br.ReadUInt32();
					if (version != 1)
						throw new ArgumentException();

					// ReadString expects a length prefix followed by UTF-16 text, matching what
					// the Unicode BinaryWriter in ToByteArray produces.
					_guid = br.ReadString();
					_machine = br.ReadString();
					_hNode = 0;
				}
			}
			else
				throw new ArgumentException();
		}

		public MachineNode(string guid, string machine, ulong hNode)
		{
			DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "MachineNode.cpp", 36, "Entered MachineNode::CTOR()");
			_guid = guid;
			_machine = machine;
			_hNode = hNode;
			DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "MachineNode.cpp", 42, "Leaved MachineNode::~CTOR()");
		}

		public byte[] ToByteArray()
		{
			using (MemoryStream ms = new MemoryStream())
			using (BinaryWriter bw = new BinaryWriter(ms, Encoding.Unicode))
			{
				bw.Write(1u);
				bw.Write(_guid);
				bw.Write(_machine);
				bw.Flush();
				// GetBuffer returns the stream's whole internal buffer, which may be longer than
				// the bytes written; the reader consumes only its three fields.
				return ms.GetBuffer();
			}
		}
	}
}
