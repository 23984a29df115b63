// Stand-in for DSOFile, the OLE document properties component, which is not available here.
// It reads the summary properties of a Visio file saved in Visio's XML drawing format: the
// DocumentProperties element of VisioDocument (Title, Desc ...).
using System.Xml;

namespace DSOFile
{
	public enum dsoFileOpenOptions
	{
		dsoOptionUseMBCStringsForNewSets = 2
	}

	public class OleDocumentPropertiesClass
	{
		private SummaryProperties summaryProperties;

		/// <summary>
		/// Reads the document properties of the file. A file that is not in the XML format has no
		/// properties to read, so its properties are empty.
		/// </summary>
		public void Open(string sfilename, bool ReadOnly, dsoFileOpenOptions Options)
		{
			XmlElement properties = null;
			XmlDocument document = new XmlDocument();
			try
			{
				document.Load(sfilename);
				XmlNamespaceManager ns = new XmlNamespaceManager(document.NameTable);
				ns.AddNamespace("v", SummaryProperties.VisioNamespace);
				properties = document.SelectSingleNode("/v:VisioDocument/v:DocumentProperties", ns) as XmlElement;
			}
			catch (XmlException)
			{
			}
			summaryProperties = new SummaryProperties(properties);
		}

		public SummaryProperties SummaryProperties
		{
			get { return summaryProperties; }
		}

		/// <summary>Nothing is written back: the properties are only read.</summary>
		public void Close(bool SaveBeforeClose)
		{
			summaryProperties = null;
		}
	}

	public class SummaryProperties
	{
		internal const string VisioNamespace = "http://schemas.microsoft.com/visio/2003/core";

		private readonly XmlElement properties;

		internal SummaryProperties(XmlElement properties)
		{
			this.properties = properties;
		}

		public string Title
		{
			get { return Read("Title"); }
		}

		public string Comments
		{
			get { return Read("Desc"); }
		}

		/// <summary>An absent property reads as an empty string.</summary>
		private string Read(string name)
		{
			XmlElement element = properties == null ? null : properties[name, VisioNamespace];
			return element == null ? string.Empty : element.InnerText;
		}
	}
}
