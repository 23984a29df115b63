/*
 * Wraps a grammar class element, as returned by `Grammar.GetShapeSettingsByType`, and gives access
 * to its props, conn and check_rules children. Each getter returns the first matching child, or
 * null when that child is absent.
 */
using System.Xml;

namespace TelveBex.Validation.BPMN
{
	public class ShapeSettings
	{
		private XmlElement _xeShapeSettings;
		private const string XML_PROPS = "props";
		private const string XML_CONN = "conn";
		private const string XML_CHECK_RULES = "check_rules";

		public ShapeSettings(XmlElement xeSettings)
		{
			// The element is stored without a null check, so every getter needs a non-null
			// element.
			_xeShapeSettings = xeSettings;
		}

		public XmlElement GetPropSettingsList()
		{
			XmlElement xeProps = (XmlElement)_xeShapeSettings.SelectSingleNode(XML_PROPS);
			return xeProps;
		}

		public XmlElement GetConnSettingsList()
		{
			XmlElement xeConn = (XmlElement)_xeShapeSettings.SelectSingleNode(XML_CONN);
			return xeConn;
		}

		public XmlElement GetRulesSettingsList()
		{
			XmlElement xeRules = (XmlElement)_xeShapeSettings.SelectSingleNode(XML_CHECK_RULES);
			return xeRules;
		}
	}
}
