namespace IXRIRIO.FirmwareUpdateAddOn
{
	/// <summary>
	/// the file variant entry for using with a combo box
	/// </summary>
	class CFileVariantEntry
	{
		#region properties
		/// <summary>
		/// file name of the firmware file
		/// </summary>
		public string file { get; set; }

		/// <summary>
		/// description which should be displayed by a combo box
		/// </summary>
		public string description { get; set; }
		#endregion properties

		#region methods
		/// <summary>
		/// get a string for using with a combo box
		/// </summary>
		/// <returns>the description of the firmware file</returns>
		public override string ToString()
		{
			// The combo box shows this text, so a null description shows as an empty entry.
			return description;
		}
		#endregion methods
	}
}
