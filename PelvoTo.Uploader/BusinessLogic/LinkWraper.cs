/*
 * Root application element wrapping a single applicationLink entry.
 */
using System.Xml.Serialization;

namespace PelvoTo.Uploader.BusinessLogic
{
    [XmlRootAttribute("application")]
    public class LinkWraper
    {
        [XmlElementAttribute(ElementName="applicationLink")]
        public ApplicationLink Link;
    }
}
