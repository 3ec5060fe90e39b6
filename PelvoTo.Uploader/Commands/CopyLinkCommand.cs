/*
 * Command that puts an image link's text on the clipboard, labelled with the copy wording for its
 * link type.
 */
using System.Windows.Forms;

using PelvoTo.Uploader.BusinessLogic;


namespace PelvoTo.Uploader.Commands
{
    class CopyLinkCommand : ImageLinkCommand
    {
        #region Constructors

        public CopyLinkCommand()
            : base()
        { }

        public CopyLinkCommand(ImageLink link) : base(link)
        { }

        #endregion  

        #region protected methods

        protected override void OnExecute()
        {
            // When built with the parameterless constructor, Link must be set before this runs.
            Clipboard.SetText(_link.Value);
        }

        #endregion

        #region public properties

        public override ImageLink Link
        {
            // Also runs when the base constructor assigns Link, so the label comes from
            // GetLinkStringForCopy; the getter is inherited.
            set
            {
                Guard.CheckNotNull(value, "Link");
                _link = value;
                _text = value.GetLinkStringForCopy();
            }
        }

        #endregion

    }
}
