/*
 * Menu command that clears all repository descriptors after a yes/no confirmation. With an empty
 * repository it does nothing and does not prompt.
 */
using PelvoTo.Uploader.BusinessLogic;
using PelvoTo.Uploader.Helpers;
using PelvoTo.Uploader.Properties;

namespace PelvoTo.Uploader.Commands
{
    class ClearUploadsCommand : AbstractCommand
    {
        public ClearUploadsCommand()
        {
            _text = "Clear uploads";
        }

        protected override void OnExecute()
        {
            if (Repository.Instance.Descriptors.Length > 0)
            {
                if (ErrorManager.YNConfirmAction(Resources.ClearUploads))
                {
                    Repository.Instance.Clear();
                }
            }
        }
    }
}
