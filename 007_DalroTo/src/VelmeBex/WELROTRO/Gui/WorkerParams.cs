/*
 * Holds several inputs in one struct; a copy gets its own flags but shares the same printers list.
 */
using System.Collections.Generic;
using DalroTo.VelmeBex.Printing;
using System.Globalization;

namespace DalroTo.VelmeBex.WELROTRO.Gui
{
	internal struct WorkerParams
	{
		public List<Printer> printers;
		public bool doTransferSettings;
		public bool doEnableNetworkSharing;
		public CultureInfo cultureInfo;
		public bool isCluster;
	}
}
