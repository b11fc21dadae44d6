using System;
using System.ComponentModel;

namespace Aras.Tools.QuameVanGui
{
    /// <summary>
    /// Base of every screen: the window title and the close request the main window acts on.
    /// </summary>
    public abstract class ViewModelBase : BindableBase
    {
        protected ViewModelBase(string displayName)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; }

        /// <summary>
        /// The main window closes itself when this is raised.
        /// </summary>
        public event EventHandler RequestClose;

        protected virtual void OnRequestClose()
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called from the main window's Closing; a screen sets e.Cancel to keep the window open.
        /// </summary>
        public virtual void OnWindowClosing(object sender, CancelEventArgs e)
        {
        }
    }
}
