/*
 * Sends an image to the server as a multipart POST, retrying per the reconnect policy, and stores
 * the server's reply on the descriptor. Upload checks that the descriptor is still in the
 * repository, builds and sends the request through GetRequestObject, then parses the XML reply
 * with ServerResponce. A static lock serializes the request part of each attempt across threads.
 * The authorization code from the first reply is saved to settings and appended to the URL of
 * later uploads.
 */
using System;
using System.Linq;
using System.Text;
using PelvoTo.Uploader.BusinessLogic;
using System.Net;
using PelvoTo.Uploader.Helpers;
using System.Xml.Serialization;
using System.IO;
using System.Web;
using System.Threading;

namespace PelvoTo.Uploader
{
    class Uploader
    {
        #region Fields

        /// <summary>
        /// Held for the repository check, request and state update, so only one upload attempt runs
        /// at a time.
        /// </summary>
        private static object _synchronizer = new object();

        private static string AuthTag = "auth";

        #endregion

        #region Methods

        public static void Upload(ImageDescriptor descriptor)
        {
            // Counts total sends, not retries: with 3, a failing upload is sent three times,
            // sleeping after the first two failures. Zero or less sends nothing and leaves State
            // unchanged.
            int attemptsCount = ReconnectPolicy.Instance.ReconnectAttemptsCount;
            while (attemptsCount > 0)
            {
                try
                {
                    lock (_synchronizer)
                    {
                        // Rechecked on every attempt, so a descriptor removed during a retry wait
                        // is not sent.
                        if (!Repository.Instance.Contains(descriptor))
                            break;//descriptor already removed, no need to upload

                        HttpWebRequest webReq = GetRequestObject(descriptor);
                        using (HttpWebResponse webResp = (HttpWebResponse)webReq.GetResponse())
                        {
                            descriptor.ServerDescriptor = ServerResponce(webResp);
                        }
                        descriptor.UploadTime = DateTime.Now;
                        descriptor.State = DescriptorState.Uploaded;
                        break;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception counts as a failed attempt, including a server error reply or
                    // an unparseable response thrown by ServerResponce.
                    attemptsCount -= 1;

                    if (attemptsCount > 0)
                    {
                        ErrorManager.HandleError(new UploaderException(ex.Message, ex, false));

                        // The lock is already released here, so other uploads can proceed during
                        // the wait.
                        Thread.Sleep(ReconnectPolicy.Instance.ReconnectTimeout);//Wait for internet connection restore
                    }
                    else
                    {
                        // Only the last failure's message is kept on the descriptor.
                        descriptor.ExceptionMessage = ex.Message;
                        descriptor.State = DescriptorState.Error;

                        ErrorManager.HandleError(new UploaderException(ex.Message, ex, false));
                    }
                }
            }
        }

        private static ServerImageDescriptor ServerResponce(HttpWebResponse webResp)
        {
            // The body is read into a string and rewritten into a memory stream rewound to 0, so
            // the deserializer reads from the start.
            using (MemoryStream stream = new MemoryStream())
            {
                StreamReader sr = new StreamReader(webResp.GetResponseStream());
                string xml = sr.ReadToEnd();
                StreamWriter sw = new StreamWriter(stream);
                sw.Write(xml);
                sw.Flush();
                stream.Position = 0;

                RootImageLincksCollector response;
                try
                {
                    response = SerializationHelper.Deserialize<RootImageLincksCollector>(stream);
                }
                catch (UploaderException ex)
                {
                    // Deserialization failures are rewrapped with the invalid-response resource
                    // message.
                    throw new UploaderException(Properties.Resources.InvalidServerResponce, ex);
                }

                //NOTE server send authentication code only once
                if (string.IsNullOrEmpty(Properties.Settings.Default.AuthCode))
                {
                    // Saved before the error check below, so a reply that carries errors still
                    // stores its code.
                    Properties.Settings.Default.AuthCode = response.AutherizationCode;
                    Properties.Settings.Default.Save();
                }

                // Only the first error's message is reported.
                if (response.Errors != null)
                {
                    throw new UploaderException(response.Errors[0].Message);
                }

                // Only the first descriptor of the reply is returned.
                return response.Descriptors[0];
            }
        }

        private static HttpWebRequest GetRequestObject(ImageDescriptor descriptor)
        {
            // A new GUID per request keeps the boundary unique.
            string boundary = "---" + Guid.NewGuid();
            string fileName = FileSystemHelper.GetFileNameByPath(descriptor.FilePath);
            // The file name is URL-encoded, so non-ASCII characters become ASCII escapes that
            // survive the ASCII encoding below.
            string contentHeader = string.Format("--{0}{1}Content-Disposition: form-data; name=\"Filedata\"; filename=\"{2}\"{1}Content-Type: image/jpeg{1}{1}", boundary, Environment.NewLine, HttpUtility.UrlEncodeUnicode(fileName));
            string footer = string.Format("{1}--{0}--{1}", boundary, Environment.NewLine);
            byte[] imageBytes;

            using (MemoryStream imageStream = new MemoryStream())
            {
                // The bytes sent are the in-memory image re-encoded in its original format, not
                // the file read from FilePath.
                descriptor.Image.Save(imageStream, descriptor.OriginalImageFormat);
                imageStream.Position = 0;
                imageBytes = imageStream.ToArray();
            }

            string uploadLink = SettingsHelper.UploadUrl;
            if (!string.IsNullOrEmpty(Properties.Settings.Default.AuthCode))//not first time
            {
                uploadLink += string.Format("?{0}={1}", AuthTag, Properties.Settings.Default.AuthCode);
            }


            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uploadLink);
            request.Method = "POST";
            request.UserAgent = string.Format("Raltenia.com Uploader v.{0}", SettingsHelper.LargeVersion);
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            // Sends the body at once instead of waiting for a 100 Continue reply.
            request.ServicePoint.Expect100Continue = false;
            Encoding enc = Encoding.ASCII;
            byte[] contentHeaderBytes = enc.GetBytes(contentHeader);
            byte[] footerBytes = enc.GetBytes(footer);

            // Must equal the bytes written below exactly, or the request fails.
            request.ContentLength = contentHeaderBytes.Length + imageBytes.Length + footerBytes.Length;

            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(contentHeaderBytes, 0, contentHeaderBytes.Length);
                stream.Write(imageBytes, 0, imageBytes.Length);
                stream.Write(footerBytes, 0, footerBytes.Length);
                stream.Flush();
            }

            return request;
        }

        #endregion
    }
}
