/*
 * Base for commands that expose display text, a shortcut and an enabled flag, and that send any
 * exception from running them to ErrorManager.HandleError. Subclasses implement OnExecute and call
 * FireStateChanged after changing their state so listeners can refresh. ExecuteAsyncSafty runs
 * work on a background thread with the same error handling.
 */
using System;

namespace PelvoTo.Uploader.Commands
{
    abstract class AbstractCommand
    {
        protected string _text;
        protected string _shortcut;
        protected bool _enabled = true;

        public event CommandStateChangedDelegate CommandStateChanged;
        public virtual void Execute()
        {
            // Errors thrown by OnExecute stop here, so callers of Execute never receive them.
            try { OnExecute(); }
            catch (Exception err) { ErrorManager.HandleError(err); }
        }

        protected abstract void OnExecute();

        protected void FireStateChanged()
        {
            // The null check skips notification when nothing is subscribed.
            if (CommandStateChanged != null)
                CommandStateChanged(this);
        }

        public string Text
        {
            get { return _text; }
        }

        public string Shortcut
        {
            get { return _shortcut; }
        }

        public virtual bool Enabled
        {
            get { return _enabled; }
        }

        protected void ExecuteAsyncSafty(System.Threading.ParameterizedThreadStart handler, object param)
        {
            // The thread is a background thread, so it does not keep the process alive. The
            // handler and its argument travel packed in one ParamPair because the thread start
            // accepts only one object.
            new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(ExecuteAsyncSaftyInternal)) { IsBackground = true }.Start(new ParamPair(handler, param));
        }

        void ExecuteAsyncSaftyInternal(object param)
        {
            try
            {
                ParamPair par = (ParamPair)param;
                par.Handler(par.Param);
            }
            catch (Exception err)
            {
                ErrorManager.HandleError(err);
            }
        }

        struct ParamPair
        {
            public object Param;
            public System.Threading.ParameterizedThreadStart Handler;
            public ParamPair(System.Threading.ParameterizedThreadStart handler, object param)
            {
                Handler = handler;
                Param = param;
            }
        }
    }
}
