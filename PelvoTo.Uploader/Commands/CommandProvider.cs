/*
 * Keeps one shared instance per command type. The constructor registers a fixed set of commands at
 * type initialization, and the indexer adds others on demand. Lookups use the exact runtime type,
 * so each type maps to a single reused object.
 */
using System;
using System.Collections.Generic;

namespace PelvoTo.Uploader.Commands
{
    class CommandProvider
    {
        public static readonly CommandProvider Instance = new CommandProvider();
        
        protected Dictionary<Type, AbstractCommand> _commands = new Dictionary<Type, AbstractCommand>();

        #region Constructors

        protected CommandProvider()
        {
            AddCommand(new ExitCommand());
            AddCommand(new UploadFromClipboardCommand());
            AddCommand(new UploadFromFileCommand());
            AddCommand(new OpenMainFormCommand());
            AddCommand(new UploadCustomRegionCommand());
            AddCommand(new ShowAboutBoxCommand()); 
            AddCommand(new OpenScreenshotSettingCommand());
            AddCommand(new OpenAdvancedSettingsCommand());
            AddCommand(new RemoveImageCommand());
            AddCommand(new ClearUploadsCommand());
        }
          
        #endregion       

        public void ExecuteCommand(AbstractCommand sender)
        {            
            sender.Execute();
        }

        public void ExecuteCommand(Type commandType)
        {
            this[commandType].Execute();
        }
        #region protected methods

        protected void AddCommand(AbstractCommand command)
        {
            // Keyed by the concrete runtime type, so adding a second instance of the same type
            // throws ArgumentException.
            _commands.Add(command.GetType() , command);
        }

        #endregion

        #region properties

        public AbstractCommand this[Type type]
        {
            get
            {
                // Unregistered types are created with Activator.CreateInstance, which needs a
                // public parameterless constructor. Types without one, such as OpenLinkCommand or
                // RetryUploadCommand, throw MissingMethodException here.
                if (!_commands.ContainsKey(type))
                {
                    _commands.Add(type, (AbstractCommand)Activator.CreateInstance(type));
                }
                return _commands[type];
            }
        }

        public CommnadType GetCommand<CommnadType>() where CommnadType : AbstractCommand
        {
            // Unlike the indexer, this never creates a command and throws KeyNotFoundException for
            // an unregistered type.
            return (CommnadType)_commands[typeof(CommnadType)];
        }

        #endregion
    }
}
