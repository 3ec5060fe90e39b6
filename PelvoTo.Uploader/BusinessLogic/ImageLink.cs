/*
 * Maps one link element of an image copy. The type attribute gives its LinkTypes value and the
 * element text is the link itself; the class also supplies display labels for menus.
 */
using System;
using System.Xml.Serialization;

namespace PelvoTo.Uploader.BusinessLogic
{
    [XmlRootAttribute("link")]
    [Serializable]
    public class ImageLink
    {
        #region public fields

        [XmlAttribute("type")]
        public LinkTypes Type;

        [XmlTextAttribute(typeof(string))]
        public string Value;

        #endregion

        #region public methods

        public string GetLinkTypeString()
        {
            return GetLinkString(Type);
        }

        /// <summary>
        /// Maps each known LinkTypes value to a label, and any other value throws
        /// ApplicationException. A new link type therefore needs a case here and in
        /// GetLinkStringForCopy.
        /// </summary>
        public static string GetLinkString(LinkTypes type)
        {
            switch (type)
            {
                case LinkTypes.DirectLink:
                    return "Image hotlink";
                case LinkTypes.BlogLink:
                    return "HTML code";
                case LinkTypes.BoardLink:
                    return "Link for boards and forums (BB Code)";
                case LinkTypes.FriendLink:
                    return "Show to friends link";
                default:
                    throw new ApplicationException();
            }
        }

        /// <summary>
        /// Same mapping with copy-action wording, used for the CopyLinkCommand label.
        /// </summary>
        public string GetLinkStringForCopy()
        {
            switch (Type)
            {
                case LinkTypes.DirectLink:
                    return "Copy image hotlink";
                case LinkTypes.BlogLink:
                    return "Copy HTML code";
                case LinkTypes.BoardLink:
                    return "Copy link for boards and forums (BB Code)";
                case LinkTypes.FriendLink:
                    return "Copy show to friends link";
                default:
                    throw new ApplicationException();
            }
        }

        #endregion
    }
}
