/*
 * Copies printer attributes onto each target of a group. For every target, a printer source is
 * built from the server named in its target string, and the printer matching the session printer
 * name is fetched. Its color, duplex, comment, location and driver are then written onto the
 * target.
 */
using DalroTo.MMC.AutoConnect.Data.Models;
using DalroTo.MMC.AutoConnect.Data.Retriever;
using DalroTo.MMC.AutoConnect.Data.Tools;
using System.Linq;

namespace DalroTo.MMC.AutoConnect.Data
{
	public static class TargetValueRetriever
	{
		public static TargetGroup ApplyRetrievableValues(TargetGroup g)
		{
			if(g == null)
			{
				Log.Warn("TargetGroup is null");
				return null;
			}

			foreach(var t in g.Targets)
				ApplyRetrievableValues(t, new PrinterDataSource(ServerNameExtractor.FromTargetString(t.TargetString)).GetPrinter(t.SessionPrinterName));

			return g;
		}

		/// <summary>
		/// sets attributes, which could be retrieved from the wmi data source
		/// </summary>
		/// <returns>target object with set attributes </returns>
		private static Target ApplyRetrievableValues
		(Target t, Printer prn)
		{
			if(t == null || prn == null)
			{
				Log.Warn($"Could not apply retrievable values to target. Printer or target is null: {t}/{prn}");
				return t;
			}
			// The booleans become integer flags; for example, a color printer gives Color = 1.
			t.Color = prn.Color ? 1 : 0;
			t.Duplex = prn.Duplex ? 1 : 0;
			t.PrinterComment = prn.Comment;
			t.PrinterLocation = prn.Location;
			t.PrinterModel = prn.Driver;

			Log.Trace($"Applied data to printer: {prn.Name}, of target: {t.SessionPrinterName}/{t.TargetString} => {prn.Color}, {prn.Duplex}, {prn.Comment}, {prn.Location}, {prn.Driver}");
			return t;
		}
	}
}
