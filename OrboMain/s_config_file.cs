using System;

namespace OrboMain
{
	/// <summary>
	/// This class is a container that holds all the paramters that can be passed to
	/// the adapter within the config file. It has defults set here
	/// </summary>
	public class s_config_file
	{
		public string Username="IxvivikTellerInterface";
		public string Password="";
		public string Version="7.12";
		public string Port="6000";
		public string ServerName="localhost";
		public string ServerName2="";
		public string XMLDirectory="c:\\";
		public string Logfile="c:\\Ixvivik.log";
		public bool Intelligence=true;
		public bool Merchant=true;
		public int TraceLevel=0;
		/// <summary>
		/// Confidence thresholds per cheque type; each field here is a default that the config file
		/// can override.
		/// </summary>
		public int Personal=60;
		public int Business=30;
		public int Cashin=30;
		public int Cashout=30;
		public int Deposit=40;
		public int General=40;
		public int Travelerscheck=50;
		public int MoneyOrders=50;
		public int PNV=50;
		public int Micr=20;
		public bool XMLOutput=false;
		public bool Engine_Suspect=true;
		public bool Engine_Unknown=false;
		public bool Engine_NotInspected=false;
		public bool InternalError=false;
		public string IQUAProfiles="C:\\";
		/// <summary>
		/// 3600000 ms is 60 minutes.
		/// </summary>
		public int SleepOnShutdown=3600000; //60 mins
		public bool OrbotoolforVengine=true;
		public bool ManagedReco=false;
		/// <summary>
		/// 250000000 bytes is about 250 MB.
		/// </summary>
		public int StackSize=250000000;//250 MegaByte Stack
		public string SetCWD="";
		public bool Enable_Fraud=false;
		/// <summary>
		/// Only meaningful together with Enable_Fraud.
		/// </summary>
		public bool PopUp_Fraud_Warning_To_Screen=true; //Allow the teller interface to popup to warn the teller of the fraud
		public string User_Beginning_Fraud_Message="";
		public string User_End_Fraud_Message="";

		public int MinAmount = 0;
		public bool useRoutingList = false;
		public s_config_file()
		{
		}
	}
}
