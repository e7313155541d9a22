/*
 * Gives derived classes one shared way to tell PropertyChanged subscribers that a property's value
 * changed.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Workstation.Model.Common
{
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no argument, the name of the calling member is sent, so a property setter can call
        /// this bare.
        /// </summary>
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
