/*
 * Builds the WinForms menu items for the uploader's main menu, tray menu and list-view context
 * menus, each item wrapping a command so that clicking it runs that command. The main and tray
 * menus get their commands from the shared provider by command type, while the context menus build
 * new commands bound to the chosen image descriptors on every call. For an uploaded image it
 * builds a two-level submenu: one group per stored image copy, each holding that copy's links,
 * with the link matching the default-link setting put first, in bold and with an icon. Every item
 * is made through CreateMenuItemByCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using PelvoTo.Uploader.BusinessLogic;
using PelvoTo.Uploader.Commands;
using PelvoTo.Uploader.Properties;

namespace PelvoTo.Uploader.UI
{
    /// <summary>
    /// Main UI factory. Creates all ui elements for uploader.
    /// </summary>
   internal class UIFactory
    {
        /// <summary>
        /// Source of the commands for the main and tray menus, looked up by command type; set once
        /// in the constructor.
        /// </summary>
        private CommandProvider _commandProvider;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="UIFactory"/> class.
        /// </summary>
        /// <param name="commandProvider">The command provider.</param>
        public UIFactory(CommandProvider commandProvider)
        {
            // Rejects a null provider here, so a missing dependency fails at construction rather
            // than when a menu is first built.
            Guard.CheckNotNull(commandProvider, "commandProvider");

            _commandProvider = commandProvider;
        }

        #region menu

        /// <summary>
        /// Returns collection of main menu items.
        /// </summary>
        /// <returns></returns>
        public ToolStripMenuItem[] GetMainMenuItems()
        {
            // The ampersand marks the mnemonic letter, so Alt+F opens this menu; item order in
            // each array below is the order shown on screen.
            ToolStripMenuItem fileMenu = CreateRootItem("&File");
            fileMenu.DropDownItems.AddRange(
                new ToolStripItem[] 
                { 
                    CreateMenuItemByCommand(_commandProvider[typeof(UploadFromFileCommand)]),
                    CreateMenuItemByCommand(_commandProvider[typeof(UploadFromClipboardCommand)]),
                    CreateMenuItemByCommand(_commandProvider[typeof(UploadCustomRegionCommand)]),
                    CreateMenuItemByCommand(_commandProvider[typeof(ExitCommand)]),
                });

            ToolStripMenuItem optionsMenu = CreateRootItem("&Options");
            optionsMenu.DropDownItems.AddRange(
                new ToolStripItem[]
                {
                      CreateMenuItemByCommand(_commandProvider[typeof(OpenScreenshotSettingCommand)]),
                      CreateMenuItemByCommand(_commandProvider[typeof(OpenAdvancedSettingsCommand)]),
                });

            ToolStripMenuItem helpMenu = CreateRootItem("&Help");
            helpMenu.DropDownItems.Add(CreateMenuItemByCommand(_commandProvider[typeof(ShowAboutBoxCommand)]));

            // Root order File, Options, Help is the left-to-right order on the menu bar.
            return new ToolStripMenuItem[] { fileMenu, optionsMenu, helpMenu };
        }

        /// <summary>
        /// Returns collection of tray menu items.
        /// </summary>
        /// <returns></returns>
        public ToolStripMenuItem[] GetTrayMenuItem()
        {
            // Uses the same provider lookup as the main menu, so the tray offers a subset of the
            // File commands plus opening the main window.
            ToolStripMenuItem showItem = CreateMenuItemByCommand(_commandProvider[typeof(OpenMainFormCommand)]);
            ToolStripMenuItem uploadItem = CreateMenuItemByCommand(_commandProvider[typeof(UploadFromFileCommand)]);
            ToolStripMenuItem uploadClipboardItem = CreateMenuItemByCommand(_commandProvider[typeof(UploadFromClipboardCommand)]);
            ToolStripMenuItem captureItem = CreateMenuItemByCommand(_commandProvider[typeof(UploadCustomRegionCommand)]);
            ToolStripMenuItem exitItem = CreateMenuItemByCommand(_commandProvider[typeof(ExitCommand)]);

            // Array order is the order shown in the tray menu, from top to bottom.
            return new ToolStripMenuItem[]                 
            {
                showItem,
                uploadItem,
                uploadClipboardItem,
                captureItem,
                exitItem,
            };
        }
       
        #endregion

        #region context menues

        /// <summary>
        /// Returns menu items which allow you remove all presented descriptors (using multiselection).
        /// </summary>
        /// <param name="descriptors">The descriptors.</param>
        /// <returns></returns>
        public ToolStripItem[] GetListViewMenuItemsForDescriptors(ImageDescriptor[] descriptors)
        {
            // A single remove item that receives the whole selection, so one click acts on every
            // selected descriptor.
            return new ToolStripItem[] 
                { 
                    CreateMenuItemByCommand(new RemoveImageCommand(descriptors))
                };
        }

        /// <summary>
        /// Gets a menu for one descriptor.
        /// </summary>
        /// <param name="descriptor">The descriptor.</param>
        /// <returns></returns>
        public ToolStripItem[] GetListViewMenuItemsForDescriptor(ImageDescriptor descriptor)
        {
            List<ToolStripItem> result = new List<ToolStripItem>();

            // The menu depends on upload state; any state other than Uploaded or Error falls to
            // the default case and yields an empty array, so no menu is shown.
            switch (descriptor.State)
            {
                case DescriptorState.Uploaded:
                    // Copy-link commands are chosen as the link action here; the generic method
                    // lets other ImageLinkCommand types reuse the same submenu layout.
                    result.AddRange(GetLinksMenuForUploadedDescriptor<CopyLinkCommand>(descriptor));
                    result.Add(new ToolStripSeparator());
                    result.Add(CreateMenuItemByCommand(
                        new RemoveImageCommand(descriptor)));
                    break;
                case DescriptorState.Error:
                    result.AddRange(GetErrorMenuForDescriptor(descriptor));
                    break;
                default:
                    //nothing
                    break;
            }

            return result.ToArray();
        }

        /// <summary>
        /// Returns menu items for item which is in incorrect state.
        /// </summary>
        /// <returns></returns>
        public ToolStripItem[] GetErrorMenuForDescriptor(ImageDescriptor descriptor)
        {
            return new ToolStripItem[] 
            { 
                CreateMenuItemByCommand(new RetryUploadCommand(descriptor)),
                CreateMenuItemByCommand(new RemoveImageCommand(descriptor))
            };
        }

        /// <summary>
        /// Returns menu items which can open different links for uploaded image. 
        /// </summary>
        /// <typeparam name="LinkCommandType"></typeparam>
        /// <param name="descriptor">The descriptor.</param>
        /// <returns></returns>
        public ToolStripMenuItem[] GetLinksMenuForUploadedDescriptor<LinkCommandType>(ImageDescriptor descriptor)
            where LinkCommandType : ImageLinkCommand, new()
        {
            List<ToolStripMenuItem> result = new List<ToolStripMenuItem>();

            //create list of sizes
            foreach (ImageCopy copy in descriptor.ServerDescriptor.ImageCopies)
            {
                string linkGroupName;

                // Only the original copy shows its type before the size, e.g. "Original 1024x768",
                // while other copies show just "800x600"; a recommended copy also gets "
                // (recommended)" appended.
                if (copy.Type == CopyTypes.Original)
                    linkGroupName = string.Format("{0} {1}x{2}", copy.Type, copy.Width, copy.Height);
                else
                    linkGroupName = string.Format("{0}x{1}", copy.Width, copy.Height);

                if (copy.IsRecomended)
                    linkGroupName += " (recommended)";

                ToolStripMenuItem linkGroup = new ToolStripMenuItem(linkGroupName);

                // Bold marks the recommended copy; the new font keeps the item's current family
                // and size and only changes the style.
                if (copy.IsRecomended)
                    linkGroup.Font = new Font(
                        linkGroup.Font.FontFamily,
                        linkGroup.Font.Size,
                        FontStyle.Bold);

                List<ToolStripItem> links = new List<ToolStripItem>();
                
                //create list of links for particullar size
                foreach (ImageLink link in  copy.Links)
                {
                    // The new() constraint lets a fresh command be made for each link, and its
                    // Link is set before the item wraps it.
                    LinkCommandType command = new LinkCommandType();
                    command.Link = link;

                    ToolStripItem linkItem = CreateMenuItemByCommand(command);
                    
                    // Compares the link's type, cast to int, with the stored DefaultLink setting;
                    // a match goes to index 0 so it heads the submenu, and if several links match,
                    // the last one found ends up on top.
                    if ((int)link.Type == Settings.Default.DefaultLink)
                    {
                        linkItem.Font = new Font(linkGroup.Font.FontFamily,
                           linkGroup.Font.Size,
                           FontStyle.Bold);

                        linkItem.Image = Resources.MainIcon.ToBitmap();

                        links.Insert(0, linkItem);
                    }
                    else
                    {
                        // Non-default links get an explicit regular style and are appended in the
                        // order the copy lists them.
                        linkItem.Font = new Font(linkGroup.Font.FontFamily,
                        linkGroup.Font.Size,
                        FontStyle.Regular);

                        links.Add(linkItem);
                    }
                }

                //add links to the size item
                linkGroup.DropDownItems.AddRange(links.ToArray());
                // One group per copy, in the order of ImageCopies; a copy with no links still gets
                // a group, with an empty submenu.
                result.Add(linkGroup);
            }

            return result.ToArray();
        }
        #endregion

        #region utility methods

        /// <summary>
        /// Creates a menu item by command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns></returns>
        public ToolStripMenuItem CreateMenuItemByCommand(AbstractCommand command)
        {
            // Every command-backed item in this class is made here, so the item type for all menus
            // is chosen in one place.
            return new ToolStripMenuItemEx(command);
        }

        /// <summary>
        /// Creates main menu item.
        /// </summary>
        /// <param name="name">The name of the item.</param>
        /// <returns></returns>
        private ToolStripMenuItem CreateRootItem(string name)
        {
            // Root items carry no command; they only hold the drop-down items added by the caller.
            return new ToolStripMenuItem(name);
        }
        #endregion

    }
}
