/*
 * Base command wrapping an ImageLink, with a label taken from the link type. A plain instance does
 * nothing when executed; subclasses supply the action.
 */
using PelvoTo.Uploader.BusinessLogic;

namespace PelvoTo.Uploader.Commands
{
    class ImageLinkCommand : AbstractCommand
    {
        #region private variables

        protected ImageLink _link;

        #endregion

        #region Constructors

        public ImageLinkCommand()
        {}

        public ImageLinkCommand(ImageLink link)
        {
            Link = link;
        }

        #endregion        

        #region protected methods

        protected override void OnExecute()
        {
        }

        #endregion

        #region public properties

        public virtual ImageLink Link
        {
            get
            {
                return _link;
            }
            set
            {
                // Rejects null through Guard. GetLinkTypeString throws ApplicationException for an
                // unmapped link type, after _link has already been replaced.
                Guard.CheckNotNull(value, "Link");
                _link = value;
                _text = value.GetLinkTypeString();
            }
        }

        #endregion

    }
}
