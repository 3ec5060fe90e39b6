/*
 * Maps the root xml element of a server reply: the auth code, an images list of image descriptors
 * and an errors list of server errors, each list wrapped in its own element.
 */
using System;
using System.Xml.Serialization;

namespace PelvoTo.Uploader.BusinessLogic
{
    [XmlRootAttribute("xml")]
    [Serializable]
    public class RootImageLincksCollector
    {
          [XmlElementAttribute("auth", IsNullable=false)]
        public String AutherizationCode;

        [XmlArrayAttribute("images")]
        [XmlArrayItemAttribute(ElementName = "image", IsNullable = false, Type=typeof(ServerImageDescriptor))]
        public ServerImageDescriptor[] Descriptors;

        [XmlArrayAttribute("errors")]
        [XmlArrayItemAttribute(ElementName="error", Type=typeof(ServerError))]
        public ServerError[] Errors;

    }
}
