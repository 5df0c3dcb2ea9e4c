/*
 * Runs PosPrint's entry point in-process on temporary paper and order files, capturing console
 * output. xUnit builds one instance per test, so each test gets fresh files, which Dispose
 * deletes.
 */
using System;
using System.IO;
using Xunit;

public class PosPrintTests : IDisposable
{
	string m_Paper = Path.GetTempFileName();
	string m_Order = Path.GetTempFileName();

	public void Dispose()
	{
		File.Delete(m_Paper);
		File.Delete(m_Order);
	}

	/// <summary>
	/// Console.Out is process-wide, so finally restores it even when Invoke throws.
	/// </summary>
	string run(params string[] args)
	{
		StringWriter console = new StringWriter();
		TextWriter old = Console.Out;
		Console.SetOut(console);
		try {
			typeof(PosPrint.PosPrint).Assembly.EntryPoint.Invoke(null, new object[] { args });
		}
		finally {
			Console.SetOut(old);
		}
		return console.ToString();
	}

	[Fact]
	public void PrintsEachCrlfLineWithTagsEscaped()
	{
		File.WriteAllText(m_Order, "<center>Shop<b>\r\n<x>Tea<u>\r\n<right><normal><wide>Total<cut>\r\n");
		string console = run(m_Paper, m_Order);
		Assert.Contains("<center>Shop<b>\n<x>Tea<u>\n<right><normal><wide>Total<cut>\n", console.Replace("\r\n", "\n"));
		Assert.Equal("\x1b|cAShop\x1b|bC\n<x>Tea\x1b|uC\n\x1b|rA\x1b|N\x1b|2CTotal\x1b|fP\n\n", File.ReadAllText(m_Paper));
	}

	[Fact]
	public void WrongArgumentCountPrintsUsage()
	{
		Assert.Equal("usage: PosPrint Printer Filename" + Environment.NewLine, run(m_Paper));
	}

	[Fact]
	public void UnavailablePrinterIsReportedAndNothingPrinted()
	{
		File.WriteAllText(m_Order, "Tea");
		string console;
		// Holding the paper with FileShare.None makes the stub's Claim fail on its own FileStream.
		// The later run names a missing folder, so Open fails instead, and both must give the same
		// messages.
		using (new FileStream(m_Paper, FileMode.Open, FileAccess.Write, FileShare.None))
			console = run(m_Paper, m_Order);
		Assert.Contains("cannot open printer, failed", console);
		Assert.Contains("error in printing", console);
		Assert.Equal("", File.ReadAllText(m_Paper));
		console = run(Path.Combine(m_Paper + ".dir", "paper"), m_Order);
		Assert.Contains("cannot open printer, failed", console);
		Assert.Contains("error in printing", console);
	}
}
