/*
 * Holds one combination of optional model, vendor and platform, where a null part places no
 * restriction. ToString joins only the parts that are set, for example "Vendor=X, Platform=Y", and
 * returns an empty string when none is set.
 */
using BraroLin.Common.ActiveSync;



namespace BraroLin.Installation.AutoDownloaderWin.Model
{
	internal class Condition
	{
		#region Construction

		public Condition()
		{
		}

		#endregion


		#region Implementation

		#region ToString

		public override string ToString()
		{
			string str = string.Empty;
			if (Vendor.HasValue)
			{
				str = "Vendor=" + Vendor;
			}
			if (Model.HasValue)
			{
				if (str.Length != 0)
				{
					str += ", ";
				}
				str = str + "Model=" + Model;
			}
			if (Platform.HasValue)
			{
				if (str.Length != 0)
				{
					str += ", ";
				}
				str = str + "Platform=" + Platform;
			}
			return str;
		}

		#endregion

		#endregion


		#region Properties

		public TerminalModel? Model
		{
			get;
			set;
		}
		public TerminalManufacturer? Vendor
		{
			get;
			set;
		}
		public Platform? Platform
		{
			get;
			set;
		}

		#endregion
	}
}
