/*
 * Adds four Appian attributes (picon, icon, acid, localID) to the XML node of each shape, on top
 * of whatever the base DataShapes helpers write and read. Each override calls the base helper
 * first and then handles these four attributes, so the common fields are always processed before
 * the Appian ones. AddHelper creates new attribute objects. EditHelper and
 * GetShapeAttributesHelper go through XmlHelper, with the AppianShapeAttributes constants given as
 * fallbacks on read. Any exception that is not already a VelteviaException is wrapped in one and
 * rethrown.
 */
using System;
using System.Xml;
using System.Windows.Forms;

using TelveBex.Utility;
using TelveBex.Utility.Language;
using TelveBex.Engine.Context;

namespace TelveBex.Engine.Structure
{
	/// <summary>
	/// This class holds the Shape definition for Appian
	/// </summary>
	public class AppianDataShapes:DataShapes
	{
		/// <summary>
		/// Ctor
		/// </summary>
		internal AppianDataShapes():base()
		{
		}

		protected override void AddHelper(XmlNode shapenode, ShapeAttributes shapeAttrs) 
		{
			try
			{
				// The base call has to come first because it writes the shared shape attributes
				// that the Appian values are appended after.
				base.AddHelper(shapenode, shapeAttrs);

				// The cast yields null for any other ShapeAttributes type, so the field reads
				// below throw and surface as a wrapped VelteviaException.
				AppianShapeAttributes appianShapeAttrs = shapeAttrs as AppianShapeAttributes;

				XmlAttribute piconAttr = xmlShapesDocument.CreateAttribute("picon");
				piconAttr.Value = appianShapeAttrs.picon;
				// If the node already holds an attribute with this name,
				// XmlAttributeCollection.Append replaces it, so the node ends up with one picon
				// and no duplicate.
				shapenode.Attributes.Append(piconAttr);

				XmlAttribute iconAttr = xmlShapesDocument.CreateAttribute("icon");
				iconAttr.Value = appianShapeAttrs.icon;
				shapenode.Attributes.Append(iconAttr);
	
				XmlAttribute acidAttr = xmlShapesDocument.CreateAttribute("acid");
				acidAttr.Value = appianShapeAttrs.acid;
				shapenode.Attributes.Append(acidAttr);

				// The XML name is "localID" while the field is localId; EditHelper and
				// GetShapeAttributesHelper use the same spelling and must stay in step with this
				// one.
				XmlAttribute localIdAttr = xmlShapesDocument.CreateAttribute("localID");
				localIdAttr.Value = appianShapeAttrs.localId;
				shapenode.Attributes.Append(localIdAttr);
			}
			catch(VelteviaException bex)
			{
				bex.TraceError();
				throw bex;
			}
			catch(Exception e)
			{

				// A NullReferenceException raised by a failed cast above ends up here and leaves
				// as a VelteviaException.
				VelteviaException anExcep = new VelteviaException(e);
				anExcep.ProcessError();
				throw anExcep;
			}
		}

		/// <summary>
		/// The body is empty and does not call base.DeleteHelper, so whatever the base deletion
		/// helper would do is skipped for Appian shapes.
		/// </summary>
		protected override void DeleteHelper(XmlNode shapenode, ShapeAttributes shapeAttrs) 
		{
		}

		protected override void EditHelper(XmlNode shapenode, ShapeAttributes shapeAttrs)
		{
			try
			{
				base.EditHelper(shapenode, shapeAttrs);

				AppianShapeAttributes appianShapeAttrs = shapeAttrs as AppianShapeAttributes;

				XmlHelper.setAttributeValue(shapenode, "picon", appianShapeAttrs.picon);
				XmlHelper.setAttributeValue(shapenode, "icon", appianShapeAttrs.icon);
				XmlHelper.setAttributeValue(shapenode, "acid", appianShapeAttrs.acid);
				XmlHelper.setAttributeValue(shapenode, "localID", appianShapeAttrs.localId);
			}
			catch(VelteviaException bex)
			{
				bex.TraceError();
				throw bex;
			}
			catch(Exception e)
			{
				VelteviaException anExcep = new VelteviaException(e);
				anExcep.ProcessError();
				throw anExcep;
			}
		}

		protected override void GetShapeAttributesHelper(ShapeAttributes shapeattrs, XmlElement shapenode)
		{
			try
			{
				base.GetShapeAttributesHelper(shapeattrs, shapenode);

				AppianShapeAttributes appianShapeAttrs = shapeattrs as AppianShapeAttributes;

				// A node written before these attributes existed reads back as "99", "999", "99"
				// and "bar.0".
				appianShapeAttrs.picon = XmlHelper.getAttributeValue(shapenode, "picon", AppianShapeAttributes.DEFAULT_PICON);
				appianShapeAttrs.icon = XmlHelper.getAttributeValue(shapenode, "icon", AppianShapeAttributes.DEFAULT_ICON);
				appianShapeAttrs.acid = XmlHelper.getAttributeValue(shapenode, "acid", AppianShapeAttributes.DEFAULT_ACID);
				appianShapeAttrs.localId = XmlHelper.getAttributeValue(shapenode, "localID", AppianShapeAttributes.DEFAULT_LOCALID);
			}
			catch(VelteviaException bex)
			{
				bex.TraceError();
				throw bex;
			}
			catch(Exception e)
			{
				VelteviaException anExcep = new VelteviaException(e);
				anExcep.ProcessError();
				throw anExcep;
			}
		}
	}
}
