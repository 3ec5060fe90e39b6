/*
 * Maps an image element from the server: id, width and height as child elements, plus a copies
 * element listing each stored size variant as a copy element.
 */
using System;
using System.Xml.Serialization;

namespace PelvoTo.Uploader.BusinessLogic
{
    [XmlRootAttribute("image")]
    [Serializable]
        public class ServerImageDescriptor
        {
            [XmlElementAttribute("id", IsNullable = false)]
            public int ID;

            [XmlElementAttribute("width", IsNullable = false)]
            public int Width;

            [XmlElementAttribute("height", IsNullable = false)]
            public int Height;

            [XmlArrayItemAttribute(ElementName = "copy", Type = typeof(ImageCopy))]
            [XmlArrayAttribute("copies")]
            public ImageCopy[] ImageCopies;
        }
}
