using System;
using System.Xml;
using System.Xml.XPath;
using System.Globalization;
using System.Collections;
using System.Drawing;

using TelveBex.Engine;
using TelveBex.Engine.Structure;

namespace TelveBex.Utility
{
public class XmlHelper
{

    #region [ PUBLIC MEMBERS ]


    public static NumberFormatInfo numberFormatInfo  = NumberFormatInfo.GetInstance( NumberFormatInfo.InvariantInfo );


        #endregion


    #region [ CONSTRUCTOR(S) ]

    private XmlHelper() {}

    #endregion [ CONSTRUCTOR(S) ]

    #region [ METHODS ]

    #region [ ATTRIBUTE ]

    /// <summary>
    /// Gets Attribute Values
    /// </summary>
    /// <param name="xmlNode">The xml node for which the attribute's value is to be returned</param>
    /// <param name="attrName">The name of the attribute whos value is to be returned</param>
    /// <param name="defaultValue">The default value if the node does not exist</param>
    static public Color getAttributeValue(XmlNode xmlNode, string attrName, Color defaultValue)
    {
        return getAttributeValue(xmlNode, attrName, "", defaultValue);
    }

    static public Color getAttributeValue(XmlNode xmlNode, string attrName, string namespaceURI, Color defaultValue)
    {
        Color returnValue = defaultValue;

        // All failures, including a null xmlNode or a node with no Attributes collection, are
        // swallowed here and give defaultValue, so callers cannot tell a bad value from a missing
        // one.
        try
        {
            int iAttrValue = 0;
            XmlNode attrNode = xmlNode.Attributes.GetNamedItem( attrName, namespaceURI );
            if(attrNode != null)
            {
                // The invariant format makes the parse independent of the user's regional
                // settings. Text that is not an integer throws, and the empty catch returns the
                // default.
                iAttrValue = Convert.ToInt32( attrNode.Value, numberFormatInfo );
            }

            // Only negative values become a color: a ToArgb result with alpha 0xFF has its top bit
            // set, so any opaque color reads back negative. Zero, which the setters write for
            // Color.Empty, and any positive value leave defaultValue in place, as does a missing
            // attribute, since iAttrValue stays 0.
            if( iAttrValue < 0 )
            {
                // FromArgb(int) takes the packed 32-bit value directly, so an opaque color written
                // by setAttributeValue round-trips unchanged.
                returnValue = Color.FromArgb( iAttrValue );
            }
        }
        catch(Exception exception)
        {
        }

        return returnValue;
    }

    static public int getAttributeValue(XmlNode xmlNode, string attrName, int defaultValue)
    {
        return getAttributeValue(xmlNode, attrName, "", defaultValue);
    }

    static public int getAttributeValue(XmlNode xmlNode, string attrName, string namespaceURI, int defaultValue)
    {
        int returnValue = defaultValue;
        try
        {
            XmlNode attrNode = xmlNode.Attributes.GetNamedItem( attrName, namespaceURI );
            if(attrNode != null)
                returnValue = Convert.ToInt32(attrNode.Value,numberFormatInfo);
        }
        catch(Exception exception)
        {
        }

        return returnValue;
    }

    static public decimal getAttributeValue(XmlNode xmlNode, string attrName, decimal defaultValue)
    {
        return getAttributeValue(xmlNode, attrName, "", defaultValue);
    }

    static public decimal getAttributeValue(XmlNode xmlNode, string attrName, string namespaceURI, decimal defaultValue)
    {
        decimal returnValue = defaultValue;
        try
        {
            XmlNode attrNode = xmlNode.Attributes.GetNamedItem( attrName, namespaceURI );
            if(attrNode != null)
                returnValue = Convert.ToDecimal(attrNode.Value,numberFormatInfo);
        }
        catch(Exception exception)
        {
        }

        return returnValue;
    }

    static public double getAttributeValue(XmlNode xmlNode, string attrName, double defaultValue)
    {
        return getAttributeValue(xmlNode, attrName, "", defaultValue);
    }

    static public double getAttributeValue(XmlNode xmlNode, string attrName, string namespaceURI, double defaultValue)
    {
        double returnValue = defaultValue;
        try
        {
            XmlNode attrNode = xmlNode.Attributes.GetNamedItem( attrName, namespaceURI );
            if(attrNode != null)
                returnValue = Convert.ToDouble(attrNode.Value,numberFormatInfo);
        }
        catch(Exception exception)
        {
        }

        return returnValue;
    }

    static public bool getAttributeValue(XmlNode xmlNode, string attrName, bool defaultValue)
    {
        return getAttributeValue(xmlNode, attrName, "", defaultValue);
    }

    static public bool getAttributeValue(XmlNode xmlNode, string attrName, string namespaceURI, bool defaultValue)
    {
        bool returnValue = defaultValue;
        try
        {
            XmlNode attrNode = xmlNode.Attributes.GetNamedItem( attrName, namespaceURI );
            if(attrNode != null)
                returnValue = Convert.ToBoolean(attrNode.Value);
        }
        catch(Exception exception)
        {
        }

        return returnValue;
    }

    static public string getAttributeValue(XmlNode xmlNode, string attrName, string defaultValue = "")
    {
        return getAttributeValue(xmlNode, attrName, "", defaultValue);
    }

    static public string getAttributeValue(XmlNode xmlNode, string attrName, string namespaceURI, string defaultValue)
    {
        try
        {
            XmlNode attrNode = xmlNode.Attributes.GetNamedItem( attrName ,namespaceURI );
            if(attrNode != null)
                return attrNode.Value;
        }
        catch(Exception exception)
        {
        }

        return defaultValue;
    }

    /// <summary>
	/// Determines whether the Attibute exists or not
	/// </summary>
	/// <remarks>
	/// If the Node does not exist then the Function will return false
	/// </remarks>
	/// <param name="xmlNode">The XmlNode that is to be checked</param>
	/// <param name="attrName">The name of the attribute that is to be checked</param>
	/// <returns>Whether the attribute exists</returns>
	static public bool hasAttribute(XmlNode xmlNode, string attrName)
	{
		return hasAttribute(xmlNode, attrName, "");
	}


    /// <summary>
    /// Determines whether the Attibute exists or not
    /// </summary>
    /// <remarks>
    /// If the Node does not exist then the Function will return false
    /// </remarks>
    /// <param name="xmlNode">The XmlNode that is to be checked</param>
    /// <param name="attrName">The name of the attribute that is to be checked</param>
    /// <returns>Whether the attribute exists</returns>
    static public bool hasAttribute(XmlNode xmlNode, string attrName, string namespaceURI)
    {
        try
        {
            XmlNode attrNode = xmlNode.Attributes.GetNamedItem( attrName, namespaceURI );
            if(attrNode != null)
                return true;
        }
        catch(Exception exception)
        {
        }

        return false;
    }

    static public void removeAttribute(XmlNode xmlNode, string attrName)
    {
        removeAttribute(xmlNode, attrName, "");
    }

    static public void removeAttribute(XmlNode xmlNode, string attrName, string namespaceURI)
    {
        try
        {
            XmlAttribute attrNode = (XmlAttribute) xmlNode.Attributes.GetNamedItem( attrName, namespaceURI );
            if(attrNode != null)
            {
                xmlNode.Attributes.Remove(attrNode);
            }
        }
        catch(Exception exception)
        {
        }
    }

    /// <summary>
    /// Sets an attribute's value. If the node does not exist it is created.
    /// </summary>
    /// <param name="xmlNode">The XmlNode to which the Attribute Node is to be added</param>
    /// <param name="attrName">The Attribute whose value is to be set</param>
    /// <param name="attrValue">The value to which the Node is to be set</param>
    static public void setAttributeValue(XmlNode xmlNode, string attrName, Color attrValue)
    {
        // Color.Empty is written as 0, which getAttributeValue treats as "no color" and answers
        // with the caller's default. A fully transparent color also packs to a non-negative value
        // and reads back as the default.
        setAttributeValue(xmlNode, attrName, "", attrValue.Equals(Color.Empty) ? 0 : attrValue.ToArgb());
    }

    static public void setAttributeValue(XmlNode xmlNode, string attrName, string namespaceURI, Color attrValue)
    {
        setAttributeValue(xmlNode, attrName, namespaceURI, attrValue.Equals(Color.Empty) ? 0 : attrValue.ToArgb());
    }

    /// <summary>
    /// Sets an attribute's value. If the node does not exist it is created.
    /// </summary>
    /// <param name="xmlNode">The XmlNode to which the Attribute Node is to be added</param>
    /// <param name="attrName">The Attribute whose value is to be set</param>
    /// <param name="attrValue">The value to which the Node is to be set</param>
    static public void setAttributeValue(XmlNode xmlNode, string attrName, int attrValue)
    {
        // The int goes out through the current culture's ToString, while the getter parses with
        // the invariant format.
        setAttributeValue(xmlNode, attrName, "", attrValue.ToString());
    }

    static public void setAttributeValue(XmlNode xmlNode, string attrName,  string namespaceURI, int attrValue)
    {
        setAttributeValue(xmlNode, attrName, namespaceURI, attrValue.ToString());
    }

    /// <summary>
    /// Sets an attribute's value. If the node does not exist it is created.
    /// </summary>
    /// <param name="xmlNode">The XmlNode to which the Attribute Node is to be added</param>
    /// <param name="attrName">The Attribute whose value is to be set</param>
    /// <param name="attrValue">The value to which the Node is to be set</param>
    static public void setAttributeValue(XmlNode xmlNode, string attrName, double attrValue)
    {
        // Invariant culture keeps the decimal separator a period so the double getter, which
        // parses with the invariant format, reads the same value back.
        setAttributeValue(xmlNode, attrName, "", attrValue.ToString(CultureInfo.InvariantCulture));
    }

    static public void setAttributeValue(XmlNode xmlNode, string attrName, string namespaceURI, double attrValue)
    {
        setAttributeValue(xmlNode, attrName, namespaceURI, attrValue.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Sets an attribute's value. If the node does not exist it is created.
    /// </summary>
    /// <param name="xmlNode">The XmlNode to which the Attribute Node is to be added</param>
    /// <param name="attrName">The Attribute whose value is to be set</param>
    /// <param name="attrValue">The value to which the Node is to be set</param>
    static public void setAttributeValue(XmlNode xmlNode, string attrName, bool attrValue)
    {
        setAttributeValue(xmlNode, attrName, "", attrValue.ToString());
    }

    static public void setAttributeValue(XmlNode xmlNode, string attrName, string namespaceURI, bool attrValue)
    {
        setAttributeValue(xmlNode, attrName, namespaceURI, attrValue.ToString());
    }


    /// <summary>
    /// Sets an attribute's value. If the node does not exist it is created.
    /// </summary>
    /// <param name="xmlNode">The XmlNode to which the Attribute Node is to be added</param>
    /// <param name="attrName">The Attribute whose value is to be set</param>
    /// <param name="attrValue">The value to which the Node is to be set</param>
    static public void setAttributeValue(XmlNode xmlNode, string attrName, string attrValue)
    {
        setAttributeValue(xmlNode, attrName, "", attrValue);
    }

    static public void setAttributeValue(XmlNode xmlNode, string attrName, string namespaceURI, string attrValue)
    {
        try
        {
            XmlNode attrNode = xmlNode.Attributes.GetNamedItem( attrName ,namespaceURI );
            if(attrNode == null)
            {
                // CreateNode with an empty namespaceURI gives an attribute in no namespace,
                // matching the lookup above, so a second call updates this attribute instead of
                // adding a duplicate.
                attrNode = xmlNode.OwnerDocument.CreateNode(XmlNodeType.Attribute,attrName,namespaceURI);
                xmlNode.Attributes.Append( (XmlAttribute) attrNode );
            }
            // Errors such as a node without an owner document or attribute collection are
            // swallowed, so a failed set leaves the node unchanged with no signal to the caller.
            attrNode.Value = attrValue;
        }
        catch(Exception exception)
        {
        }
    }

    #endregion [ ATTRIBUTE ]

    #region COPY
    /// <summary>
    /// Copies all the attributes from one node to another.
    /// All the original Attributes are cleared before the copy is performed.
    /// </summary>
    /// <param name="toElement">The Node to which the attributes have to be written</param>
    /// <param name="fromElement">The Node from which all the atrributes have to be copied.</param>
    static public void copyAttributes(XmlNode toElement, XmlNode fromElement)
    {
        // Every existing attribute on toElement is dropped first, so the result holds only
        // fromElement's attributes.
        toElement.Attributes.RemoveAll();

        IEnumerator a = fromElement.Attributes.GetEnumerator();
        XmlAttribute attr;
        int i = 0;
        while(a.MoveNext())
        {
            attr = (XmlAttribute) a.Current;
            // The copy uses the qualified Name and no namespace URI, so a namespaced source
            // attribute arrives as a plain attribute with a prefixed name.
            XmlHelper.setAttributeValue(toElement, attr.Name, attr.Value);
            ++i;
        }
    }

    static public void copyAttribute(XmlNode toElement, XmlNode fromElement, string attrName)
    {
        if(XmlHelper.hasAttribute(fromElement, attrName))
        {
            // An attribute that exists but is empty is copied as empty; only an absent one causes
            // removal on the target.
            XmlHelper.setAttributeValue(toElement, attrName, XmlHelper.getAttributeValue(fromElement, attrName, ""));
        }
        else
        {
            XmlHelper.removeAttribute(toElement, attrName);
        }
    }

    #endregion

    #region [ TEXT ]

    /// <summary>
    /// Gets the Text of a node
    /// </summary>
    /// <param name="xmlNode">The XmlNode whose text value is to be read</param>
    static public string getTextValue(XmlNode xmlNode)
    {
        try
        {
            return xmlNode.InnerText;
        }
        catch(Exception exception)
        {
        }

        return "";
    }

    static public string getTextValue(XmlNode xmlNode, string defaultValue)
    {
        try
        {
            return xmlNode.InnerText;
        }
        catch(Exception exception)
        {
        }

        return defaultValue;
    }

    static public int getTextValue(XmlNode xmlNode, int defaultValue)
    {
        try
        {
            // InnerText concatenates all descendant text, and it is parsed with the current
            // culture. Empty or non-numeric text throws and returns defaultValue.
            return Convert.ToInt32(xmlNode.InnerText);
        }
        catch(Exception exception)
        {
        }

        return defaultValue;
    }

    /// <summary>
    /// Sets the text of a node.
    /// </summary>
    /// <param name="xmlNode">The XmlNode whose text value is to be set</param>
    /// <param name="textValue">The value to which the node's text value is to be set</param>
    static public void setTextValue(XmlNode xmlNode, string textValue)
    {
        try
        {
            // Assigning InnerText replaces all child nodes of the element with a single text node.
            xmlNode.InnerText = textValue;
        }
        catch(Exception exception)
        {
        }
    }

    #endregion [ TEXT ]

    #region [ ELEMENT ]

    /// <summary>
    /// Gets all the sub-elements of a specified name and that have 
    /// the specified attribute name and value set
    /// </summary>
    /// <param name="xmlNode"></param>
    /// <param name="tagName"></param>
    /// <param name="attrName"></param>
    /// <param name="attrValue"></param>
    /// <returns></returns>
    static public XmlNodeList getElementsByAttributeValue(XmlElement xmlNode, string tagName, string attrName, string attrValue)
    {
        // attrValue is placed inside single quotes as-is, so a value containing an apostrophe
        // makes the XPath invalid and SelectNodes throws.
        return xmlNode.SelectNodes("./" + tagName + "[@"+ attrName + "='"+ attrValue + "']");
    }

    static public XmlElement getUniqueElementByAttributeValue(XmlElement xmlNode, string tagName, string attrName, string attrValue, bool createNew)
    {
        XmlElement returnValue = (XmlElement) xmlNode.SelectSingleNode("./" + tagName + "[@"+ attrName + "='"+ attrValue + "']");
        if(returnValue == null && createNew)
        {
            // The new element is created in no namespace and appended last, so a later lookup with
            // the same arguments finds it.
            returnValue = xmlNode.OwnerDocument.CreateElement(tagName);
            if(returnValue != null)
            {
                XmlHelper.setAttributeValue(returnValue, attrName, attrValue);
                xmlNode.AppendChild(returnValue);
            }
        }
        return returnValue;
    }

    static public XmlElement getUniqueElementByMultipleAttributeValue(XmlElement xmlNode, string tagName, string[] attrNames, string[] attrValues, bool createNew)
    {
        // Format: getUniqueElementByAttributeValue(xmlTempNode, "value", "ConversorID", "PropertyOID", true);

        string listaAtributosValores = "";

        try
        {
            #region Hay que condicionar los atrbutos y valores
            // When the arrays differ in length no predicate is added, so the lookup matches the
            // first child with tagName whatever its attributes. An empty pair of arrays gives the
            // same result.
            if (attrNames.Length == attrValues.Length)
            {
                for (int i = 0; i < attrNames.Length; i++)
                {
                    if (i > 0)
                        listaAtributosValores += " and ";

                    // For names {"a","b"} and values {"1","2"} this builds [@a='1' and @b='2'].
                    listaAtributosValores += "@" + attrNames[i] + "='" + attrValues[i] + "'";
                }
                listaAtributosValores = "[" + listaAtributosValores + "]";
            }
            #endregion

            XmlElement returnValue = (XmlElement)xmlNode.SelectSingleNode("./" + tagName + listaAtributosValores);

            #region Sino se encuentra, en caso de tener que crear uno nuevo se crea y se le ponen los atributos
            if (returnValue == null)
            {
                if (createNew)
                {
                    returnValue = xmlNode.OwnerDocument.CreateElement(tagName);
                    if (returnValue != null)
                    {
                        // With mismatched array lengths the new element is appended bare, with
                        // none of the requested attributes.
                        if (attrNames.Length == attrValues.Length)
                        {
                            for (int i = 0; i < attrNames.Length; i++)
                            {
                                XmlHelper.setAttributeValue(returnValue, attrNames[i], attrValues[i]);
                            }
                        }

                        xmlNode.AppendChild(returnValue);
                    }
                }
            }
            #endregion

            return returnValue;
        }
        catch (Exception ex)
        {
            VelteviaException be = new VelteviaException(ex);
            be.ProcessError();
            throw be;
        }
    }


    /// <summary>
    /// Gets the directly subordinated element with the specified 
    /// tag name.
    /// </summary>
    /// <remarks>assumption in in one element per tagName class</remarks>
    /// <param name="xmlNode">The parent XmlElement</param>
    /// <param name="tagName">The name of the child element to get </param>
    /// <param name="createNew">
    /// If true the specified child does not exist then it will be created 
    /// and added to the list before the value is returned
    /// </param>
    static public XmlElement getUniqueElement(XmlElement xmlNode, string tagName, bool createNew)
    {
        // Only direct children are searched; when several share tagName the first in document
        // order is returned.
        XmlElement returnValue = (XmlElement) xmlNode.SelectSingleNode("./" + tagName);
        if(returnValue == null && createNew)
        {
            returnValue = xmlNode.OwnerDocument.CreateElement(tagName);
            if(returnValue != null)
                xmlNode.AppendChild(returnValue);
        }
        return returnValue;
    }

    /// <summary>
    /// Devuelve el identificador del proceso papá del nodo pasado.
    /// <para>
    /// Es necesario pasar el xml GLOBAL ( o sea, el documento VPD que lo agrupa todo) por el bug de .net:
    ///  Si tienes 2 documentos xml cargados y accedes a un elemento de uno de ellos, este no encuentra el nodo.
    /// </para>
    /// </summary>
    /// <param name="nodeElement">Elemento del que se busca el Pool Padre</param>
    /// <param name="globalDoc">VPD completo</param>
    /// <returns></returns>
    public static string getLaneId(XmlElement nodeElement, XmlElement globalDoc) {
        bool encontrado = false;
        string id       = null;

        string xpath    = null;
        string xpath1   = "";
        string xpath2   = "";

        try {
            xpath1      = "containers/container";
            xpath2      = "//nodes/node[@id='";

            string xpath3  = "']";

            XmlNodeList lista   = null;
            // Each container child holds the id of an enclosing node; those ids are resolved
            // against globalDoc, not against nodeElement's own document.
            lista               = nodeElement.SelectNodes(xpath1);
            
            if (lista != null) {
                IEnumerator ienum   = lista.GetEnumerator();
                XmlElement nodeElement1   = null;         
                string idPadre      = null;
                string tipoNodo     = null;
                XmlNode nodePool    = null;

                // The loop stops at the first container whose resolved node has BPMNType exactly
                // "Lane" (case-sensitive). The non-short-circuit & still calls MoveNext once more
                // after a match, which is harmless.
                while (ienum.MoveNext() == true & encontrado == false) {

                    nodeElement1 = (XmlElement) ienum.Current;
                    idPadre      = getAttributeValue(nodeElement1, "id", "");

                    xpath        = xpath2 + idPadre + xpath3;

                    // The "//nodes/node" path searches the whole document of globalDoc, not only
                    // globalDoc's subtree.
                    nodePool     = globalDoc.SelectSingleNode(xpath);
                    if (nodePool != null) {
                        tipoNodo = getAttributeValue(nodePool, "BPMNType", "None");
                        if(String.Compare(tipoNodo, "Lane", false) == 0)
                        {
                            // The lane's newid attribute is returned, not its id; a lane without
                            // newid gives "". With no lane among the containers the result is
                            // null.
                            id = getAttributeValue(nodePool, "newid", "");
                            encontrado = true;
                        }
                    }    
                }
            }

            return id;
        } catch(VelteviaException be) {
            be.TraceError();
            throw be;
        } catch (Exception ex){
            VelteviaException be = new VelteviaException(ex);
            be.ProcessError();
            throw be;
        }
    }

    /// <summary>
    /// Returns the lane node that contains the given node, or null if there is none.
    /// </summary>
    /// <param name="nodeElement"></param>
    /// <param name="globalDoc"></param>
    /// <returns></returns>
    public static XmlNode getLaneNode(XmlElement nodeElement, XmlElement globalDoc)
    {
        bool encontrado = false;

        string xpath = null;
        string xpath1 = "";
        string xpath2 = "";
        string xpath3 = "";

        try
        {
            xpath1 = "containers/container";
            xpath2 = "//nodes/node[@id='";
            xpath3 = "']";
            string tipoNodo = null;
            string idPadre = null;
            XmlNodeList lista = null;

            lista = nodeElement.SelectNodes(xpath1);
            if (lista != null)
            {
                IEnumerator ienum = lista.GetEnumerator();
                XmlElement nodeElement1 = null;
                XmlNode pool = null;
                while (ienum.MoveNext() == true & encontrado == false)
                {
                    nodeElement1 = (XmlElement)ienum.Current;
                    idPadre = getAttributeValue(nodeElement1, "id", "");
                    xpath = xpath2 + idPadre + xpath3;
                    pool = globalDoc.SelectSingleNode(xpath);
                    if (pool != null)
                    {
                        tipoNodo = getAttributeValue(pool, "BPMNType", "None");
                        if (String.Compare(tipoNodo, "Lane", false) == 0)
                        {
                            encontrado = true;
                            // Returns the first matching lane node in container order; no
                            // containers, no resolved node, or no node of type "Lane" gives null.
                            return pool;
                        }  
                    }
                }
            }
            return null;
        }
        catch (VelteviaException be)
        {
            be.TraceError();
            throw be;
        }
        catch (Exception ex)
        {
            VelteviaException be = new VelteviaException(ex);
            be.ProcessError();
            throw be;
        }
    }


    /// <summary>
    /// Checks if this two nodes are in the same pool.
    /// </summary>
    /// <param name="shape1"></param>
    /// <param name="shape2"></param>
    /// <returns></returns>
    public static bool areTheseTwoNodes_InTheSamePoolGroup( XmlNode shape1, XmlNode shape2 )
    {
        bool	SONLOSMISMOS= false;      
        ArrayList myList	= new ArrayList();
        XmlNode nodoAux		= null;

        // With | only one shape needs to be non-null, and the other is then dereferenced below, so
        // both are needed in practice.
        if ( (shape1 != null) | (shape2 != null) )
        { 
            string	aux_id	 = null;	
            string	aux_id1	 = null;	
            string	aux_id2  = null;
            string attr0, attr1;

            attr0 = getAttributeValue( shape1, "text", "");
            attr1 = Structure.getNodeBPMNType( shape1 );
            
            // Each shape contributes up to three ids: its own, its Pool container's and its Lane
            // container's. A true result means some id of shape2 equals an id already collected,
            // including any of shape1's own ids.
            aux_id = getAttributeValue( shape1, "id", "" );
            if ( aux_id.Length > 0 )
            {                
                // The list is empty the first time, so this check can never succeed for shape1's
                // own id.
                if ( myList.Contains(aux_id) )
                    return true;

                myList.Add(aux_id);
            }

            nodoAux = shape1.SelectSingleNode( "./containers/container[@BPMNType='Pool']" );

            // SelectSingleNode gives null when there is no Pool container; the id is then taken
            // from whatever Structure.getNodeID returns for null, and an empty result adds
            // nothing.
            aux_id1 = Structure.getNodeID( nodoAux );

            if ( aux_id1.Length > 0 )
            {
                if ( myList.Contains(aux_id1) )
                    return true;

                myList.Add(aux_id1);
            }

            nodoAux = shape1.SelectSingleNode("./containers/container[@BPMNType='Lane']");

            aux_id2 =  Structure.getNodeID(nodoAux);
            if ( aux_id2.Length > 0 )
            {
                if ( myList.Contains(aux_id2) )
                    return true;
                    
                myList.Add(aux_id2);
            }




            string aux_id_	 = null;	
            string aux_id2_  = null;	
            string aux_id1_  = null;
            
            attr0 = getAttributeValue( shape2, "text", "");   
            attr1 = Structure.getNodeBPMNType( shape2 );
            
            aux_id_ = getAttributeValue( shape2, "id", "" );
            if ( aux_id_.Length > 0 )
            {      
                if ( myList.Contains(aux_id_) )
                    return true;

                myList.Add(aux_id_);
            }

            nodoAux = shape2.SelectSingleNode( "./containers/container[@BPMNType='Pool']" );
            aux_id1_ = Structure.getNodeID( nodoAux );

            if ( aux_id1_.Length > 0 )
            {
                if ( myList.Contains(aux_id1_) )
                    return true;

                myList.Add(aux_id1_);		
            }   


            nodoAux = shape2.SelectSingleNode("./containers/container[@BPMNType='Lane']");
            aux_id2_ =  Structure.getNodeID(nodoAux);

            if ( aux_id2_.Length > 0 )
            {
                if ( myList.Contains(aux_id2_) )
                    return true;
                    
                myList.Add(aux_id2_);
            }

        }

        // Reached when no id is shared, or when both shapes are null; the result is then always
        // false.
        return SONLOSMISMOS;
    }

    #endregion [ ELEMENT ]

#region NODE CREATION
    static public XmlElement InitRootElement(string sRootTag)
    {
        XmlDocument xdDoc = new XmlDocument();
        // sRootTag is inserted as raw markup, so it must be a valid element name or LoadXml
        // throws.
        xdDoc.LoadXml("<" + sRootTag + "/>");

        return xdDoc.DocumentElement;
    }

    static public XmlElement CreateElement(XmlDocument xdDoc, XmlElement xeParent, string sTagName)
    {
        if(xdDoc == null)
        {
            // A null xdDoc falls back to the parent's document, so the new element can be appended
            // without an import.
            xdDoc = xeParent.OwnerDocument;
        }
        XmlElement xeNew = xdDoc.CreateElement(sTagName);
        xeParent.AppendChild(xeNew);

        return xeNew;
    }

    static public XmlNamespaceManager GetNamespace(XmlDocument xdDoc, string ns)
    {
        NameTable nt        = new NameTable();
        XmlNamespaceManager xnm = new XmlNamespaceManager(nt);
        // The prefix ns is bound to the root element's namespace so XPath queries can name
        // elements of a default namespace, which plain unprefixed names would never match.
        xnm.AddNamespace(ns, xdDoc.DocumentElement.NamespaceURI);

        return xnm;
    }

#endregion NODE CREATION

    #endregion METHODS
    #region STATIC METHODS

    public static void saveXML(string filename, string path, XmlNode node)
    {     
        try
        {                 
            XmlDocument doc = new XmlDocument();       
            doc.LoadXml("<root></root>");
                   
            // The node is imported under the root element; with no filename it is written as
            // debug.xml, otherwise under the given filename.
            if (filename == "" || filename == null) {
                // ImportNode with deep copy lets a node from another document be appended here;
                // node itself is left unmodified.
                doc.DocumentElement.AppendChild( doc.ImportNode( node, true ) );                 
                doc.Save( path + "\\debug.xml" );                 
            } else {                
                doc.DocumentElement.AppendChild( doc.ImportNode( node, true ) );
                doc.Save( path + "\\" + filename );                
            }           
        } catch ( Exception e )
        {            
            VelteviaException here = new VelteviaException( e );
            here.ProcessError();
            throw here;
        }      
    }
    #endregion


}
}
