/*
 * Prints a text file line by line on the receipt station of a POS printer, which is found through
 * PosExplorer by logical name. Main opens the printer into the shared static m_Printer, reads the
 * whole file and splits it on CRLF. It turns markup tags in each line into printer escape
 * sequences and prints each line with a newline. close_printer runs in finally, so the device is
 * disabled, released and closed afterwards.
 */
using System;
using Microsoft.PointOfService;
using System.IO;

namespace PosPrint
{
	public class PosPrint
	{
		static PosPrinter m_Printer;

		[STAThread]
		static void Main2(string[] args)
		{

			open_Printer("PosPrinter");
			m_Printer.PrintNormal(PrinterStation.Receipt, "dsadas");
			m_Printer.PrintBitmap(PrinterStation.Receipt, "logo.bmp", -11, -2);
			m_Printer.PrintBitmap(PrinterStation.Receipt, "logo.bmp", 200, -1);
			m_Printer.PrintNormal(PrinterStation.Receipt, "result\x1b|fP");

			close_printer();
		}
		[STAThread]
		static void Main(string[] args)
		{
			// Expects exactly two arguments: the printer's logical name, then the file path.
			if (args.Length != 2) {
				puts("usage: PosPrint Printer Filename");
				return;
			}
			puts("Printing ... " + args[1] + " to " + args[0]);
			try {
				open_Printer(args[0]);
				StreamReader tr = new StreamReader(args[1]);
				String data = tr.ReadToEnd();
				tr.Close();
				// Splits only on CRLF, so a lone LF stays inside a line; a file ending in CRLF
				// yields a trailing empty string, printed as a bare newline.
				string[] lines = data.Split(new string[] { "\r\n" }, StringSplitOptions.None);
				foreach (string line in lines) {
					puts(line);
					m_Printer.PrintNormal(PrinterStation.Receipt, escape(line)+"\n");
				}
			}
			catch (Exception e) {
				puts(e.ToString());
				puts("error in printing");
			}
			finally {
				close_printer();
			}

		}

		static void puts(string str)
		{
			Console.WriteLine(str);
		}
		static void open_Printer(string strLogicalName)
		{
			try {
				PosExplorer explorer = new PosExplorer();
				DeviceInfo info = null;
				try {
					info = explorer.GetDevice(DeviceType.PosPrinter, strLogicalName);
					m_Printer = (PosPrinter)explorer.CreateInstance(info);
				}
				catch (Exception e) {
					puts(e.ToString());
					puts("cannot create printer instance, failed");
					return;
				}
				m_Printer.Open();
				// Claim waits up to 1000 ms for exclusive access, and the device is enabled only
				// after it is claimed.
				m_Printer.Claim(1000);
				m_Printer.DeviceEnabled = true;
			}
			catch (PosControlException e) {
				puts("" + e);
				puts("cannot open printer, failed");
			}
		}
		static void close_printer()
		{
			if (m_Printer != null) {
				try {
					m_Printer.DeviceEnabled = false;
					m_Printer.Release();
				}
				catch (PosControlException pe) {
					puts("" + pe);
					puts("cannot close printer, failed");
				}
				finally {
					// Close runs even when disabling or releasing fails, so the device is not left
					// open; a device whose Open failed is not open and has nothing to close.
					if (m_Printer.State != ControlState.Closed) {
						m_Printer.Close();
					}
				}
			}
		}
		static string escape(string instr)
		{
			// Each tag is swapped for the escape sequence beside it; matching is case-sensitive,
			// so "<B>" stays as literal text.
			string str = instr.Replace("<right>", "\x1b|rA")
						.Replace("<center>", "\x1b|cA")
						.Replace("<normal>", "\x1b|N");
			str = str.Replace("<b>", "\x1b|bC")
					 .Replace("<u>", "\x1b|uC")
					 .Replace("<wide>", "\x1b|2C");

			str = str.Replace("<cut>", "\x1b|fP");
			return str;
		}
		static byte[] GetBytes(string str)
		{
			// Copies the raw UTF-16 code units, two bytes per char; GetString turns such bytes
			// back into a string.
			byte[] bytes = new byte[str.Length * sizeof(char)];
			System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
			return bytes;
		}
		static string GetString(byte[] bytes)
		{
			char[] chars = new char[bytes.Length / sizeof(char)];
			System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
			return new string(chars);
		}
		static DirectIOData directio(int idata, byte[] bytes)
		{
			// Sends command 100 with the caller's number and bytes straight to the device through
			// m_Printer.
			return m_Printer.DirectIO(100, idata, bytes);
		}
	}
}
