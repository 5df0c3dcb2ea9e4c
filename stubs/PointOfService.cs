// Stand-in for Microsoft POS for .NET, which needs Windows and a device's service object: only the
// members PosPrint calls. Its one printer's paper is the file named by the printer's logical name;
// it opens only when that file's folder exists.
using System;
using System.IO;
using System.Text;

namespace Microsoft.PointOfService
{
	public enum DeviceType { PosPrinter }
	public enum PrinterStation { Receipt }
	public enum ControlState { Closed, Idle }

	public class DeviceInfo
	{
		public string LogicalName;
	}
	public struct DirectIOData
	{
		public int Data;
		public object Object;
	}
	public class PosControlException : Exception
	{
		public PosControlException(string message, Exception inner) : base(message, inner) { }
	}

	public class PosExplorer
	{
		public DeviceInfo GetDevice(DeviceType type, string logicalName)
		{
			return new DeviceInfo { LogicalName = logicalName };
		}
		public object CreateInstance(DeviceInfo info)
		{
			return new PosPrinter(info.LogicalName);
		}
	}

	public class PosPrinter
	{
		string m_Paper;
		FileStream m_Stream;

		public PosPrinter(string paper)
		{
			m_Paper = paper;
		}
		public bool DeviceEnabled { get; set; }
		public ControlState State { get; private set; }

		public void Open()
		{
			if (!Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(m_Paper))))
				throw new PosControlException("cannot open " + m_Paper, null);
			State = ControlState.Idle;
		}
		public void Close()
		{
			if (State == ControlState.Closed)
				throw new PosControlException("device is not open", null);
			State = ControlState.Closed;
		}
		public void Claim(int timeout)
		{
			try {
				m_Stream = new FileStream(m_Paper, FileMode.Append, FileAccess.Write, FileShare.None);
			}
			catch (IOException e) {
				throw new PosControlException("cannot claim " + m_Paper, e);
			}
		}
		public void Release()
		{
			m_Stream?.Dispose();
			m_Stream = null;
		}
		public void PrintNormal(PrinterStation station, string data)
		{
			if (!DeviceEnabled)
				throw new PosControlException("device is not enabled", null);
			byte[] bytes = Encoding.UTF8.GetBytes(data);
			// Unlike POS for .NET, which throws PosControlException on an unclaimed printer, this
			// stub checks only DeviceEnabled; if the printer is unclaimed, the stream is null.
			m_Stream.Write(bytes, 0, bytes.Length);
		}
		public void PrintBitmap(PrinterStation station, string fileName, int width, int alignment)
		{
			// Writes a text placeholder, not the image; width and alignment are ignored.
			PrintNormal(station, "[bitmap " + fileName + "]\n");
		}
		public DirectIOData DirectIO(int command, int data, object obj)
		{
			return new DirectIOData { Data = data, Object = obj };
		}
	}
}
