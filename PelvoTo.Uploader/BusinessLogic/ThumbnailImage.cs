using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml.Serialization;

namespace PelvoTo.Uploader.BusinessLogic
{
    /// <summary>
    /// A thumbnail of an upload. The image is serialized as PNG bytes, so saved uploads keep their
    /// thumbnails.
    /// </summary>
    public class ThumbnailImage
    {
        #region public fields

        [XmlIgnore]
        public Image Image;

        #endregion

        #region public properties

        [XmlElement("png")]
        public byte[] ImageBytes
        {
            get
            {
                if (Image == null)
                {
                    return null;
                }
                using (MemoryStream stream = new MemoryStream())
                {
                    Image.Save(stream, ImageFormat.Png);
                    return stream.ToArray();
                }
            }
            set
            {
                Image = value == null ? null : new Bitmap(new MemoryStream(value));
            }
        }

        #endregion
    }
}
