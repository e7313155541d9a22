/*
 * Extends the login dialog view model with a settable title, OK button text and description, plus
 * a login command; it is IDisposable.
 */
using System;
using System.ComponentModel;
using GalaSoft.MvvmLight.Command;

namespace Workstation.ViewModel.Interfaces
{
    public interface IGenericLoginDialogViewModel : ILoginDialogViewModel, IPasswordDataSource, 
        INotifyPropertyChanged, IDisposable
    {
        string Title { get; set; }

        string  OKButtonText { get; set; }

        string DescriptionText { get; set; }

        RelayCommand LoginCommand { get; }
    }
}
