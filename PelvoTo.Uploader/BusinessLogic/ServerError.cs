/*
 * Maps an error element: the numeric code attribute, with the message as element text.
 */
using System;
using System.Xml.Serialization;

namespace PelvoTo.Uploader.BusinessLogic
{
    [XmlRootAttribute("error")]
    [Serializable]
    public class ServerError
    {
        #region public fields

        [XmlAttributeAttribute("code")]
        public int Code;

        [XmlTextAttribute(typeof(String))]
        public String Message;

        #endregion
    }
}
