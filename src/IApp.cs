  /*
   * Abstracts the WPF application object: shutdown control, resource lookup, dispatcher exception
   * and exit events, queued callbacks through InvokeAsync, and a settable data directory.
   */
  using System;
  using GalaSoft.MvvmLight.Messaging;

  namespace Workstation
  {
      public interface IApp
      {
          System.Windows.ShutdownMode ShutdownMode { get; set; }
          void Shutdown();
          object TryFindResource(object resourceKey);
          event System.Windows.Threading.DispatcherUnhandledExceptionEventHandler DispatcherUnhandledException;
          event System.Windows.ExitEventHandler Exit;
          void InvokeAsync(System.Action callback);
          string DataDirectory { get; set; }
          System.Windows.ResourceDictionary Resources { get; }
      }
  }
