using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Common.Logging;
using GalaSoft.MvvmLight.Threading;
using Workstation.Model.Services;
using Workstation.Model.Services.Cloud;
using Workstation.Model.Services.Converters;
using Workstation.Model.Services.Local;
using Workstation.Utils;
using Workstation.View.Utils;
using Workstation.ViewModel;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.Services;
namespace Workstation
{
    public partial class App : Application, IApp
    {
        static App()
        {
            DispatcherHelper.Initialize();
        }

        public string DataDirectory
        {
            get
            {
                return AppDomain.CurrentDomain.GetData("DataDirectory").ToString();
            }

            set
            {
                try
                {
                    AppDomain.CurrentDomain.SetData("DataDirectory", value);
                }
                catch (Exception ex)
                {
                    LogManager.GetLogger(this.GetType().FullName).Fatal("Error setting the database context path", ex);
                }
            }
        }

        public void InvokeAsync(Action callback)
        {
            Application.Current.Dispatcher.InvokeAsync(callback);
        }

        protected async override void OnStartup(StartupEventArgs e)
        {
#if DEBUG
            bool isDebug = true;
#else
            bool isDebug = false;
#endif
            base.OnStartup(e);
            // The log the Developer > Logs menu opens: the trace logger of App.config writes here.
            Directory.CreateDirectory(Path.GetDirectoryName(Constants.LOG_PATH));
            Trace.Listeners.Add(new TextWriterTraceListener(Constants.LOG_PATH));
            Trace.AutoFlush = true;

            ISingleInstanceHelper singleInstanceHelper = new SingleInstanceHelper();
            AppViewModel appViewModel = new AppViewModel(this, singleInstanceHelper, null, null, null, isDebug);
            await appViewModel.StartupWorkflow(e.Args);

        }        

    }
}
