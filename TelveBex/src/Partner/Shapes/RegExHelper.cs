/*
 * Pairs an XML node with an optional regular expression in two public, mutable fields that either
 * constructor sets.
 */
using System.Xml;
using System.Text.RegularExpressions;

namespace TelveBex.Partner.Shapes
{
    class RegExHelper
    {
        public XmlNode mapNode;
        /// <summary>
        /// Null when the one-argument constructor was used, so callers check it before matching.
        /// </summary>
        public Regex regexObj;


        public RegExHelper(XmlNode node, Regex regex) {
            this.mapNode = node;
            this.regexObj = regex;
        }
        public RegExHelper(XmlNode node) {
            this.mapNode = node;
            this.regexObj = null;
        }
    }
}
