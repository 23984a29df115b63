namespace TelveBex.Partner.Export
{
	using System;

	/// <summary>
	/// Beschreibung für Package.
	/// </summary>
	[DisplayName("Packages")]
	class Package : TelveBex.Partner.Export.BaseShape
	{
		#region Internal Attributes
		private string _Vendor;
		private System.DateTime _Created;
		private string _Description;
		private string _DateFormat;
		#endregion

		public Package ()
		{
		}

		#region Public Properties
		/// <summary>
		/// AttributeName: vendor
		/// Beispiel: MQSeries
		/// Bedeutung: Zielplattform
		/// </summary>
		[DisplayOrder (2)]
		public string Vendor
		{
			get { return _Vendor; }
			set { _Vendor = value; }
		}

		/// <summary>
		/// AttributeName: extracted
		/// Beispiel: Tue Feb 21 11:01:06 CET 2006
		/// Bedeutung: Zeitpunkt des Datenexports aus dem Quellsystem
		/// </summary>
		[DisplayOrder (3)]
		public System.DateTime Created
		{
			get { return _Created; }
			set { _Created = value; }
		}

		/// <summary>
		/// AttributeName: description
		/// Beispiel: No explicit description available
		/// Bedeutung: Beschreibung der Prozessdefinition
		/// </summary>
		[DisplayOrder (4)]
		public string Description
		{
			get { return _Description; }
			set { _Description = value; }
		}

		/// <summary>
		/// AttributeName: dateFormat
		/// Beispiel: DD.MM.YYYY
		/// Bedeutung: Datumsformat
		/// </summary>
		[DisplayOrder (5)]
		public string DateFormat
		{
			get { return _DateFormat; }
			set { _DateFormat = value; }
		}
		#endregion
	}
}
