/*
 * Holds a password as a SecureString, raises property-change notifications and is disposable.
 */
using System;
using System.ComponentModel;
using System.Security;

namespace Workstation.ViewModel.Interfaces
{
    public interface IPasswordDataSource : INotifyPropertyChanged, IDisposable
    {
        SecureString Password { get; set; }
    }
}
