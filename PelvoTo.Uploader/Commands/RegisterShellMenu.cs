/*
 * Command calling UploaderShellMenu.Register. It is not preregistered in CommandProvider but can
 * be created there on demand.
 */
namespace PelvoTo.Uploader.Commands
{
    class RegisterShellMenu : AbstractCommand
    {
        public RegisterShellMenu()
        {
            _text = "Register shell menu";
        }

        protected override void OnExecute()
        {
            ShellExtensions.UploaderShellMenu.Register();
        }
    }
}
