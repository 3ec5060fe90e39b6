/*
 * Holds what the uploader tracks for one image: the local file path, the image, its thumbnail,
 * upload state, timestamps, an error message and the server's reply. It is XML-serializable with
 * the bitmap and format excluded. It raises StateChanged whenever State takes a new value, and
 * ToString picks its text from that state.
 */
using System;
using System.Text;
using System.Drawing;
using System.Xml.Serialization;
using System.IO;

using PelvoTo.Uploader.Helpers;
using System.Drawing.Imaging;

namespace PelvoTo.Uploader.BusinessLogic
{
        [Serializable]
        public class ImageDescriptor
        {
            #region private variables

            private ServerImageDescriptor _servDescriptor;

            private DescriptorState _state;        
            private DateTime _uploadTime;
            private Image _img;
            private ThumbnailImage _thumbnailImage;           

            #endregion

            #region public fields
           
            public string ExceptionMessage;
            [XmlIgnore]
            public ImageFormat OriginalImageFormat;
            public string FilePath;
            [XmlIgnore]
            public string LogFilePath;
            public DateTime CreationTime;

            /// <summary>
            /// NonSerialized on the backing field keeps subscribers out of binary serialization of
            /// the descriptor.
            /// </summary>
            [field:NonSerialized]
            public event EventHandler StateChanged;

            #endregion

            #region public properties

            [XmlIgnore]
            public Image Image
            {
                get
                {
                    // Loaded lazily from FilePath when no image was assigned, which also refreshes
                    // OriginalImageFormat. Image.FromFile keeps the file open for as long as the
                    // image lives.
                    if (_img == null)
                    {
                        _img = Image.FromFile(FilePath);
                        OriginalImageFormat = ImageHelper.GetIamgeFormat(_img);
                    }
                    return _img;
                }
                set
                {
                    _img = value;                   
                }
            }
            
            public ThumbnailImage LargeThumbnailImage
            {
                get
                {
                    // Creates an empty ThumbnailImage when none is set, so the getter never
                    // returns null, even after null was assigned.
                    if (_thumbnailImage == null)
                    {
                        _thumbnailImage = new ThumbnailImage();
                    }
                    return _thumbnailImage;
                }
                set
                {
                    _thumbnailImage = value;
                }
            }

            /// <summary>
            /// always need to be fired to update state
            /// </summary>
            public DescriptorState State
            {
                get
                {
                    return _state;
                }
                set
                {
                    // Assigning the current value does nothing. Only a real change raises
                    // StateChanged, synchronously on the setter's thread.
                    if (_state != value)
                    {
                        _state = value;
                        if (StateChanged != null)
                        {
                            StateChanged(this, EventArgs.Empty);
                        }
                    }
                }
            }

            /// <summary>
            /// Serialized as an image element holding the server's reply.
            /// </summary>
            [XmlElementAttribute(ElementName = "image", Type = typeof(ServerImageDescriptor))]
            public ServerImageDescriptor ServerDescriptor
            {
                get
                {
                    return _servDescriptor;
                }
                set
                {
                    _servDescriptor = value;
                }
            }

            public DateTime UploadTime
            {
                get
                {
                    return _uploadTime;
                }
                set
                {
                    _uploadTime = value;
                }
            }

            #endregion

            #region public methods

            public override string ToString()
            {
                // Uploading gives a fixed progress text, Uploaded gives the path and upload time
                // on separate lines, and Error gives ExceptionMessage. Any other state gives an
                // empty string.
                switch (State)                
                {
                    case DescriptorState.Uploading:
                        return "Uploading...";
                    case DescriptorState.Uploaded:
                        StringBuilder sb = new StringBuilder();
                        sb.Append("File path:\n\r");
                        sb.Append(FilePath);
                        sb.Append("\n\r\n\rUploaded on: ");
                        sb.Append(UploadTime);
                        return sb.ToString();
                    case DescriptorState.Error: 
                        return ExceptionMessage;
                    default:
                        return string.Empty;
                }

            }

            #endregion
        }
}
