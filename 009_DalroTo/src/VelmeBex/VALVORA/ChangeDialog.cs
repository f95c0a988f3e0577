/*
 * Dialog with OK and Cancel buttons for editing one IP address, preloaded by SetValue and read
 * back by GetValue as text.
 */
using System.Windows.Forms;
using System.ComponentModel;


namespace DalroTo.VelmeBex.VALVORA {
	public partial class ChangeDialog : System.Windows.Forms.Form 
	{

		public ChangeDialog() 
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			DalroTo.Common.CDbgLog.GetInstance().Log( "ChangeDialog.cpp", 33, DalroTo.Common.LogLevel.eFunctionCall, "Initialize ChangeDialog" );
		}

		public void SetValue(string ipAddress)
		{
			if( !string.IsNullOrEmpty( ipAddress ) )
			{
				CD_IPMASK_EDIT.Address = System.Net.IPAddress.Parse(ipAddress);
			}
			else
			{
				CD_IPMASK_EDIT.Address = System.Net.IPAddress.Parse("0.0.0.0");
			}

		}

		public string GetValue()
		{
			return CD_IPMASK_EDIT.Address.ToString();
		}
	}
}
