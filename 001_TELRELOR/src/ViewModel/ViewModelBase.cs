/*
 * Base class for the view models: it raises INotifyPropertyChanged events by property name and
 * gives subclasses a dispose hook.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace TELRELOR.ViewModel
{
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        protected ViewModelBase()
        {
        }


        public virtual string DisplayName { get; protected set; }

        /// <summary>
        /// Only in DEBUG builds; other builds remove the calls. It looks the name up among this
        /// object's properties and throws only when ThrowOnInvalidPropertyName is true, which it is
        /// not by default.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            // Verify that the property name matches a real,
            // public, instance property on this object.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string msg = "Invalid property name: " + propertyName;

                if (this.ThrowOnInvalidPropertyName)
                    throw new Exception(msg);
            }
        }

        protected virtual bool ThrowOnInvalidPropertyName { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local first means the null check and the call use the same
            // delegate, even if another thread unsubscribes between them.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        #region IDisposable Members
        /// <summary>
        /// Dispose only forwards to OnDispose, which does nothing unless a subclass overrides it.
        /// </summary>
        public void Dispose()
        {
            this.OnDispose();
        }

        protected virtual void OnDispose()
        {
        }
        #endregion
    }
}
