/*
 * Login dialog view model: a login name, a password source, change notification and disposal.
 */
using System;
using System.ComponentModel;

namespace Workstation.ViewModel.Interfaces
{
    public interface ILoginDialogViewModel : IPasswordDataSource, INotifyPropertyChanged, IDisposable
    {
        string LoginName { get; set; }
    }
}
