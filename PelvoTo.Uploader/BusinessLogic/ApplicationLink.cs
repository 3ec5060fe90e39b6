/*
 * Maps an applicationLink XML element. The version attribute goes into VersionString, the element
 * text into DownloadLink, and Version is parsed from the string on demand.
 */
using System;
using System.Xml.Serialization;

namespace PelvoTo.Uploader.BusinessLogic
{
    [XmlRootAttribute("applicationLink")]
    public class ApplicationLink
    {
        #region private variables

        private Version _version;

        #endregion

        #region public fields

        [XmlAttributeAttribute("version")]
        public string VersionString;

        [XmlTextAttribute]
        public string DownloadLink;

        #endregion

        #region public properties

        [XmlIgnore]
        public Version Version
        {
            get
            {
                // Parsed on first read and cached in _version. VersionString must be in a form
                // System.Version accepts, such as "2.1.0", or this getter throws.
                if (_version == null)
                {
                    _version = new Version(VersionString);
                }
                return _version;
            }
        }

        #endregion
    }
}
