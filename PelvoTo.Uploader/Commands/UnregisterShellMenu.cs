/*
 * Counterpart of RegisterShellMenu that calls UploaderShellMenu.UnRegister. It is also creatable
 * on demand by CommandProvider.
 */
namespace PelvoTo.Uploader.Commands
{
    class UnregisterShellMenu : AbstractCommand
    {
        public UnregisterShellMenu()
        {
            _text = "Unregister shell menu";
        }

        protected override void OnExecute()
        {
            ShellExtensions.UploaderShellMenu.UnRegister();
        }
    }
}
