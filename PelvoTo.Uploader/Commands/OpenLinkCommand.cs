/*
 * Command labelled "Open link" that passes the string form of its Uri to
 * InternetLinkHelper.ExecuteLink. It has no parameterless constructor, so it must be built
 * directly.
 */
using System;
using PelvoTo.Uploader.Helpers;

namespace PelvoTo.Uploader.Commands
{
    class OpenLinkCommand : AbstractCommand
    {
        public Uri _link;

        public OpenLinkCommand(Uri link)
        {
            Guard.CheckNotNull(link, "link");
            _link = link;
            _text = "Open link";
        }

        protected override void OnExecute()
        {
            InternetLinkHelper.ExecuteLink(_link.ToString());
        }
    }
}
