/*
 * Hosts the dossier editor in a wrapped window. Each time the editor form reloads, it attaches a
 * drag handler to the embedded Chromium browser, so drops in the browser reach the dossier view
 * model.
 */
namespace Workstation.View
{
    using System.Windows;
    using CefSharp.WinForms;
    using Utils;
    using ViewModel;

    /// <summary>
    /// Interaction logic for DossierEditorWindow.xaml
    /// </summary>
    public partial class DossierEditorWindow :WrappedOnetierWindowBase
    {
        public DossierEditorWindow()
        {

            InitializeComponent();
            SetDefaultWindowSize();

        }

        protected override void ReloadEditorForm(object sender, RoutedEventArgs e)
        {
            base.ReloadEditorForm(sender, e);
            var formContainer = sender as System.Windows.Forms.Form;
            if (formContainer != null)
            {
                // Searches nested controls by name. The handler is attached only when there is
                // exactly one match and that match is a ChromiumWebBrowser.
                var controls = formContainer.Controls.Find("Main Web Browser", true);
                if (controls.Length == 1 && controls[0] is ChromiumWebBrowser)
                {
                    var wb = controls[0] as ChromiumWebBrowser;
                    var vm = (DataContext as DossierEditorViewModel);

                    var handler = new View.Utils.DossierEditorWindowDragDropHandler(vm, ViewModelLocator.WorkstationServiceLocator.GetInstance<ViewModel.Services.IEnvironmentService>());
                    // Drops seen by the handler are forwarded to the view model's drop callback.
                    handler.OnBrowserDropCallBack = vm.OnBrowserDropCallback;
                    wb.DragHandler = handler;
                    // Message handler setup waits until the browser reports that it has been
                    // initialized.
                    wb.IsBrowserInitializedChanged += (_wb, args) =>
                    {
                        if (args.IsBrowserInitialized)
                        {
                            handler.InitMessageHandler(_wb);
                        }
                    };
                }
            }
        }
    }
}
