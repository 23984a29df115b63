/*
 * Loads a BPMN validation grammar from an XML file and answers lookups against its root element:
 * the class settings for a shape type and the rule settings for a rule name. The constructor must
 * succeed before any lookup, because every lookup queries the stored `_xeGrammar` root. Each
 * lookup builds an XPath by substituting the requested name into a template at the
 * `PLACEHOLDER_VAL` marker. Shape lookups return null when nothing matches, while rule lookups
 * throw.
 */
using System;
using System.Xml;
using TelveBex.Utility;
using TelveBex.Utility.Language;

namespace TelveBex.Validation.BPMN
{
	public class Grammar
	{
		private XmlElement _xeGrammar;
		private const string PLACEHOLDER_VAL = "~@Val~";
		private const string PLACEHOLDER_VAL1 = "~@Val1~";
		private const string PLACEHOLDER_VAL2 = "~@Val2~";
		private const string SHAPE_PATH_BY_TYPE = "classes/class/apply_to/type[@name = '" + PLACEHOLDER_VAL + "']";

		/// <summary>
		/// Throws ApplicationException when the file is missing and VelteviaException when it
		/// cannot be loaded or parsed.
		/// </summary>
		public Grammar( string sGrammarFile )
		{
			XmlDocument xmlGrammar = new XmlDocument();
			// With no resolver, Load does not fetch external DTDs or entities that the grammar
			// file refers to.
			xmlGrammar.XmlResolver = null;
			if (!Utilities.CheckForFile(sGrammarFile, false))
			{
				throw new ApplicationException("Grammar file for BPMN validation is missing");
			}

			try 
			{
				xmlGrammar.Load(sGrammarFile);
			}
			catch (XmlException oXmlE)
			{
				// Parse errors get error string 35 and any other load failure gets 36. In each
				// case ProcessError runs before the rethrow. The `XmlException` catch must come
				// before the general `Exception` catch, or the compiler rejects it as unreachable.
				VelteviaException oBzE = new VelteviaException(oXmlE, GUILanguage.Instance.GetErrorString(35),GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
				oBzE.ProcessError();
				throw oBzE;
			}
			catch (Exception oE)
			{
				VelteviaException oBzE = new VelteviaException(oE, GUILanguage.Instance.GetErrorString(36),GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
				oBzE.ProcessError();
				throw oBzE;
			}

			_xeGrammar = xmlGrammar.DocumentElement;
		}

		public bool ExistShapeByType( string sShapeType )
		{
			string sPath = SHAPE_PATH_BY_TYPE.Replace(PLACEHOLDER_VAL, sShapeType);
			return (_xeGrammar.SelectSingleNode(sPath) != null);
		}

		public XmlElement GetShapeSettingsByType( string sShapeType)
		{
			string sPath = SHAPE_PATH_BY_TYPE.Replace(PLACEHOLDER_VAL, sShapeType);
			// ParentNode.ParentNode climbs from type to apply_to to the class element, which is
			// what callers receive. SelectSingleNode returns the first match in document order
			// when several classes list the same type.
			XmlElement xeShapeSettings = ExistShapeByType(sShapeType)? (XmlElement)_xeGrammar.SelectSingleNode(sPath).ParentNode.ParentNode : null;
			return xeShapeSettings;
		}

		public ShapeSettings GetShapeSettingsClassByType( string sShapeType)
		{
			XmlElement xeShapeSettings = GetShapeSettingsByType(sShapeType);
			ShapeSettings oShapeSettings;

			if ( xeShapeSettings != null  )
				oShapeSettings = new ShapeSettings(xeShapeSettings);
			else 
				oShapeSettings = null;
			
			return oShapeSettings;
		}

		public XmlElement GetRuleSettingsByName( string sRuleName)
		{
			const string SHAPE_PATH_BY_RULE = "rules/rule[@name='" + PLACEHOLDER_VAL + "']";
			string sPath = SHAPE_PATH_BY_RULE.Replace(PLACEHOLDER_VAL, sRuleName);
			XmlNode xeRuleSetting = _xeGrammar.SelectSingleNode(sPath);
			if (xeRuleSetting == null)
			{
				// A missing rule is treated as an error, unlike a missing shape type, which yields
				// null.
				throw(new ApplicationException(GUILanguage.Instance.BuildErrorString(37, null)));
			}

			return (XmlElement)xeRuleSetting;
		}
	}
}
