using System;
using System.Web;
using System.Windows.Forms;
using System.Collections;

using Microsoft.Office.Interop;
using M = Microsoft.Office.Interop.Visio;		

using TelveBex.Utility;
using TelveBex.Utility.Language;
using TelveBex.Engine.Context;

using SHIID = System.Int32;
using SHNID = System.String;

namespace TelveBex.Engine.Structure
{
	/// <summary>
	/// Summary description for ShapeAttributes.
	/// </summary>
	public class ShapeAttributes
	{
		public string name;
		public string id;
		public ArrayList translations;

		public bool IsJoinSplit;

		public string TargetShapeIconName;

		public string TargetShapeBmpName;
		public int state;

		/// <summary>
		/// ctor
		/// </summary>
		internal ShapeAttributes() 
		{
			name = null;
			id = null;
			translations = null;
			state = 0;
			IsJoinSplit = false;
			TargetShapeIconName = null;
			TargetShapeBmpName = null;

		}

		/// <summary>
		/// Adds a translation of the shape name
		/// </summary>
		/// <param name="langID"></param>
		/// <param name="translatedName"></param>
		/// <param name="tstate"></param>
		/// <returns></returns>
		public ShapeTranslation AddTranslation(string langID, string translatedName, int tstate)
		{
			try
			{
				if ( translations == null )
				{
					// The list is created only on the first translation, so a shape with none
					// keeps translations as null; readers must check for null, not just for an
					// empty list.
					translations = new ArrayList(4);
				}

				ShapeTranslation shapeTranslation = new ShapeTranslation(langID, translatedName, tstate);
				translations.Add(shapeTranslation);

				return shapeTranslation;
			}
			catch(VelteviaException e)
			{
				e.TraceError();
				throw e;
			}
			catch(Exception e)
			{
				VelteviaException anExcep = new VelteviaException(e);
				anExcep.ProcessError();
				throw anExcep;
			}
		}
	}

	/// <summary>
	/// Summary description for AppianShapeAttributes.
	/// </summary>
	public class AppianShapeAttributes : ShapeAttributes
	{
		public const string DEFAULT_PICON = "99";
		public const string DEFAULT_ICON = "999";
		public const string DEFAULT_ACID = "99";
		public const string DEFAULT_LOCALID = "bar.0";

		/// <summary>
		/// The constructor seeds every field with its DEFAULT_ constant, matching the fallbacks
		/// used when a shape node lacks the attribute.
		/// </summary>
		public string picon;
		public string icon;
		public string acid;
		public string localId;

		/// <summary>
		/// ctor
		/// </summary>
		internal AppianShapeAttributes():base()
		{
			picon = DEFAULT_PICON;
			icon = DEFAULT_ICON;
			acid = DEFAULT_ACID;
			localId = DEFAULT_LOCALID;
		}
	}

	public class ShapeTranslation
	{
		/// <summary>
		/// The translation states DataShapes.CommitShape applies: a translation added, removed or
		/// changed. A translation read from the shapes file has state 0, none of these.
		/// </summary>
		public enum NtrState { Custom = 1, Null = 2, Inactive = 3 };

		public string langID;
		public string transName;
		public int state = 0;

		public ShapeTranslation(string langID, string translatedName, int tstate)
		{
			this.langID = langID;
			this.transName = translatedName;
			this.state = tstate;
		}
	}
}
