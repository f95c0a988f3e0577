/*
 * Reads the text of a named direct child node.
 */
using System.Linq;
using System.Xml;

namespace JalveTec.Extensions
{
    public static class XmlNodeExtensions
    {
        public static string GetNodesInnerText(this XmlNode node, string name)
        {
            var parentNode = node.ChildNodes.Cast<XmlNode>().SingleOrDefault(n => n.Name == name) ;
            var result = parentNode?.Value;

            if (result != null) 
                return result;

            if (parentNode == null)
                return null;

            // For an element such as <Name>abc</Name>, Value is null, so the sole child text
            // node's "abc" is returned. SingleOrDefault throws if two children share the name or
            // if the element has several children.
            var target = parentNode.ChildNodes.Cast<XmlNode>().SingleOrDefault();
            if (target == null) 
                return null;
            
            return target.Value;
        }
    }
}
