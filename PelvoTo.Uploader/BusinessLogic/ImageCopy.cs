/*
 * Maps a copy element that describes one size variant of a server-side image: its dimensions, a
 * recommended flag, its copy type and a list of typed links.
 */
using System;
using System.Xml.Serialization;

namespace PelvoTo.Uploader.BusinessLogic
{
        [XmlRootAttribute("copy")]
    [Serializable]
        public class ImageCopy
        {
            #region public fields

            [XmlAttributeAttribute("recommended")]
            public bool IsRecomended;

            [XmlAttributeAttribute("width")]
            public int Width;

            [XmlAttributeAttribute("height")]
            public int Height;

            [XmlAttributeAttribute("type")]
            public CopyTypes Type;

            [XmlElementAttribute(ElementName = "link", Type = typeof(ImageLink))]
            public ImageLink[] Links;

            #endregion

            #region public methods

            /// <summary>
            /// Returns the first link whose Type matches. Links must not be null, and when no link
            /// matches, an ApplicationException is thrown rather than null being returned.
            /// </summary>
            public ImageLink GetLinkByType(LinkTypes type)
            {
                foreach (ImageLink link in Links)
                {
                    if (link.Type == type)
                    {
                        return link;
                    }
                }
                throw new ApplicationException();
            }

            #endregion
        }
}
