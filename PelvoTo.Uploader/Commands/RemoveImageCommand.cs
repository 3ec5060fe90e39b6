/*
 * Removes image descriptors from the repository after a yes/no confirmation. Execute uses the
 * descriptors given to the constructor, while Execute(ImageDescriptor[]) uses its argument. Either
 * way the removal loop is handed to ExecuteAsyncSafty.
 */
using System.Collections.Generic;
using PelvoTo.Uploader.BusinessLogic;
using PelvoTo.Uploader.Helpers;
using PelvoTo.Uploader.Properties;
using System.Threading;

namespace PelvoTo.Uploader.Commands
{
    class RemoveImageCommand : AbstractCommand
    {
        /// <summary>
        /// Filled only by the constructors. The parameterless instance kept by CommandProvider has
        /// an empty list, so its plain Execute does nothing.
        /// </summary>
        private List<ImageDescriptor> _descriptors = new List<ImageDescriptor>();

        #region Constructors

        public RemoveImageCommand()
        {
            _text = "&Remove";
            _shortcut = "Del";
        }

        public RemoveImageCommand(ImageDescriptor descriptor) : this()
        {
            Guard.CheckNotNull(descriptor, "descriptor");
            _descriptors.Add(descriptor);            
        }

        public RemoveImageCommand(ImageDescriptor[] descriptors) : this()
        {
            Guard.CheckNotNull(descriptors, "descriptor");
            _descriptors.AddRange(descriptors);
        }

        #endregion

        #region public methods

        public void Execute(ImageDescriptor[] descriptors)
        {
            Guard.CheckNotNull(descriptors, "descriptor");
            RemoveDescriptors(descriptors);
        }
        #endregion 

        #region protected methods

        protected override void OnExecute()
        {
            // ToArray passes a copy, so the handed-off work does not share this list.
            RemoveDescriptors(_descriptors.ToArray());
        }

        private void RemoveDescriptors(ImageDescriptor[] descriptors)
        {
            // Null or empty input returns without prompting.
            if (descriptors != null && descriptors.Length > 0)
            {
                if (ErrorManager.YNConfirmAction(Resources.RemoveUploads))
                {
                    ExecuteAsyncSafty(new ParameterizedThreadStart(Remove), descriptors);
                }
            }
        }

        protected void Remove(object descriptorsObject)
        {
            // Receives the array as object because ParameterizedThreadStart takes a single object
            // argument.
            ImageDescriptor[] descriptors = (ImageDescriptor[])descriptorsObject;
            foreach (ImageDescriptor descriptor in descriptors)
            {
                Repository.Instance.RemoveDescriptor(descriptor);
            }
        }

        #endregion
    }
}
