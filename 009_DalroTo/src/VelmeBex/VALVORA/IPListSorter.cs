using System.Net;
using ApplicationShared = DalroTo.Common.ApplicationShared;

namespace DalroTo.VelmeBex.VALVORA
{
	public class IPListSorter : Microsoft.ManagementConsole.FormView
	{
		public static string[] SortList(string[] strArray)
		{
			int count = strArray.Length;
			string[] newArray = new string[count];
		
			for (int i = 0; i < count; i++)	// neue Liste wird aufgebaut
			{	
				string currentIP = strArray[i];
				int pos = 0;
				for (int j = 0; j < strArray.Length; j++)	// gehe alte Liste durch
				{
					if (i != j)	// wenn der vergleichende Eintrag != als der aktuelle Eintrag ist
					{
						int result = Compare(currentIP, strArray[j]);	// vergleiche beide
						// wenn aktueller Eintrag größer ist als der vergleichende -> insertposition++;
						if ((result > 0) || ( (result == 0) && (i > j))) 
						{
							pos++;
						}
					}
				}
			
				// Tie-breaking on i > j gives every slot a single entry, so all of them are
				// filled.
				newArray[pos] = currentIP;	// schreibe den aktuellen Eintrag in die neue Liste auf die Insertposition
				count = strArray.Length;
			}

			return newArray;
		}

		//gibt 1 wenn ip1 > ip2, 0 bei gleichheit, sonst -1
		public static int Compare(string ip1, string ip2)
		{
			IPAddress ip_1;
			IPAddress ip_2;

			// Text that does not parse is ranked as 0.0.0.0.
			if (!IPAddress.TryParse(ip1, out ip_1))
			{
				ip_1 = IPAddress.Parse("0.0.0.0");
			}
			if (!IPAddress.TryParse(ip2, out ip_2))
			{
				ip_2 = IPAddress.Parse("0.0.0.0");
			}

			byte[] ip_1_Bytes = ip_1.GetAddressBytes();
			byte[] ip_2_Bytes = ip_2.GetAddressBytes();

			// Any IPv6 address (16 bytes) ranks after every IPv4 address (4 bytes).
			if (ip_1_Bytes.Length != ip_2_Bytes.Length)
			{
				return ip_1_Bytes.Length > ip_2_Bytes.Length ? 
					1 
					: -1;
			}

			for (int i = 0; i < ip_1_Bytes.Length; i++)
			{
				if (ip_1_Bytes[i] != ip_2_Bytes[i])
				{
					return ip_1_Bytes[i] > ip_2_Bytes[i] ? 
						1 
						: -1;
					
				}

			}

			return 0;
		}
	}
} 
