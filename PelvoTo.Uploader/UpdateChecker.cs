/*
 * Checks for a newer application version at start and then once a day, by posting to the update
 * URL, deserializing the returned link and comparing its version with the running assembly's. When
 * a newer version is found, a notification is raised with a command that opens the download link.
 * Any failure during a check is reported through the error manager instead of being thrown to the
 * caller.
 */
using System;
using System.Timers;
using PelvoTo.Uploader.Helpers;

namespace PelvoTo.Uploader
{
    internal class UpdateChecker
    {
        System.Timers.Timer _timer = new System.Timers.Timer();

        public UpdateChecker()
        {
            // One day is 86,400,000 milliseconds between checks.
            _timer.Interval = TimeSpan.FromDays(1).TotalMilliseconds;
            // No synchronizing object is set, so this handler runs on a thread-pool thread rather
            // than the UI thread.
            _timer.Elapsed += new System.Timers.ElapsedEventHandler(_timer_Elapsed);
        }

        void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            CheckForUpdate();
        }

        public void Start()
        {
            // Checks once at once, since the timer's first tick only comes a full day after Start.
            CheckForUpdate();
            _timer.Start();
        }

        public void Stop()
        {
            _timer.Stop();
        }

        protected void CheckForUpdate()
        {
            try
            {
                // When the setting is off, no request is sent, but the timer keeps ticking, so
                // turning the setting back on takes effect at the next tick.
                if (Properties.Settings.Default.NotifyUpdats)
                {
                    System.Net.HttpWebRequest request = GetRequestObject();

                    using (System.Net.WebResponse response = request.GetResponse())
                    using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                    {
                        System.IO.StreamReader streamReader = new System.IO.StreamReader(response.GetResponseStream());
                        string responseString = streamReader.ReadToEnd();

                        // The response text is written into a memory stream because the
                        // deserializer reads from a stream; Flush pushes the buffered text into
                        // it.
                        System.IO.StreamWriter writer = new System.IO.StreamWriter(ms);
                        writer.Write(responseString);
                        writer.Flush();

                        // Rewinds to the start, otherwise the deserializer would read from the end
                        // of the written data and find nothing.
                        ms.Position = 0;

                        BusinessLogic.LinkWraper linkContainer = SerializationHelper.Deserialize<BusinessLogic.LinkWraper>(ms);
                        BusinessLogic.ApplicationLink applicationLink = linkContainer.Link;

                        Version curVersion = SettingsHelper.AssemblyVersion;
                        
                        if (applicationLink.Version > curVersion)
                        {
                            Uri uri = new Uri(applicationLink.DownloadLink);
                            ErrorManager.Notify(Properties.Resources.NewVersionAvailabe, 
                                System.Windows.Forms.ToolTipIcon.Info, 
                                new Commands.AbstractCommand[] { new Commands.OpenLinkCommand(uri) });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Wraps the error with the original exception as inner, so a failed check is
                // reported and the timer keeps running.
                ErrorManager.HandleError(new UploaderException(ex.Message, ex, false));
            }
        }

        private static System.Net.HttpWebRequest GetRequestObject()
        {
            System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(SettingsHelper.UpdateUrl);
            request.Method = "POST";
            request.UserAgent = string.Format("Raltenia.com Uploader v.{0}", SettingsHelper.LargeVersion);
            // Disables the Expect: 100-continue handshake, so the empty POST is sent in one
            // exchange without waiting for an interim reply.
            request.ServicePoint.Expect100Continue = false;
            request.ContentLength = 0;
            return request;
        }
    }
}
