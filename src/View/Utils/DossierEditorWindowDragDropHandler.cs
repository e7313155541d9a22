using Common.Logging;
using CefSharp;
using CefSharp.Enums;
using CefSharp.WinForms;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Workstation.Model.Domain;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Model.Services.Converters;
using Workstation.Utils;
using Workstation.ViewModel;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Services;

namespace Workstation.View.Utils
{
    /// <summary>
    /// Subclassing NativeWindow lets this handler receive the messages of the browser's internal
    /// render widget once its handle is assigned.
    /// </summary>
    public class DossierEditorWindowDragDropHandler : NativeWindow, IDragHandler
    {
        private string _key;
        private bool _isDragging;
        private DossierEditorViewModel _viewModel;
        private List<IWorkstationObject> _droppedObjects = new List<IWorkstationObject>();
        private IEnvironmentService _environmentService;
        private DraggedDataConverter _draggedDataConverter;

        public DossierEditorWindowDragDropHandler(DossierEditorViewModel viewModel, IEnvironmentService environmentService)
        {
            _viewModel = viewModel;
            _environmentService = environmentService;
        }

        public Action<List<IWorkstationObject>> OnBrowserDropCallBack { get; set; }

        /// <summary>
        /// Called when an external drag event enters the browser window.
        /// </summary>
        /// <param name="browserControl">The ChromiumWebBrowser control.</param>
        /// <param name="browser">An instance of IBrowser.</param>
        /// <param name="dragData">The drag data.</param>
        /// <param name="mask">The drag operation allowed.</param>
        /// <returns>
        /// return false to use the default action.
        /// Default action for OnDragEnter event is false, which means return true to cancel the drag event, returning false
        /// will mean text/links can't be dragged over the control, this is the default behaviour of Winforms controls for consistency.
        /// </returns>
        public bool OnDragEnter(IWebBrowser browserControl, IBrowser browser, IDragData dragData, DragOperationsMask mask)
        {
            // Reset every time when entering.
            _isDragging = false;
            // State from a previous drag must not leak into this one, so it is reset on every
            // enter.
            _droppedObjects.Clear();

            // This dragging is for dropping an workstation object into a dossier. It is identified by the FileNames and the FragmentText of the IDragData.
            if (_viewModel.DossierEditorStatus.CanEditDossier() && dragData != null && dragData.FileNames.Count == 2 && dragData.FileNames[0].Equals(dragData.FragmentText))
            {
                _key = dragData.FileNames[0];
                _droppedObjects = JsonConvert.DeserializeObject<List<IWorkstationObject>>(dragData.FileNames[1], DraggedDataConverter);
                // Returning true cancels the browser's own handling; the drop is instead completed
                // through the mouse-move message in WndProc.
                switch (_viewModel.WorkMode)
                {
                    case DossierEditorWorkMode.LiveDossier:
                    case DossierEditorWorkMode.EmptyLiveDossier:
                        if (!_droppedObjects.IsEmpty() && _droppedObjects.All(obj => obj.CanBeInsertedToLiveDossier() && IsInSameProject(obj)))
                        {
                            _isDragging = true; // Capture Mouse
                            return true;
                        }
                        break;
                    case DossierEditorWorkMode.SolidStateDossier:
                    case DossierEditorWorkMode.UnsavedNewDossier:
                        // Because && binds tighter than ||, local files are accepted here even
                        // when not in the same project.
                        if (!_droppedObjects.IsEmpty() && _droppedObjects.All(obj => obj.CanBeInsertedToLiveDossier() && IsInSameProject(obj) || obj.WorkstationObjectType == ClientObjectType.LocalFile))
                        {
                            _isDragging = true; // Capture Mouse
                            return true;
                        }
                        break;
                    case DossierEditorWorkMode.LocalFile:
                        if (!_droppedObjects.IsEmpty() && _droppedObjects.All(obj => obj.CanBeInsertedToLocalDossier()))
                        {
                            _isDragging = true; // Capture Mouse
                            return true;
                        }
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// Determine if the dropped object is inside the same project in which the dossier editor is open.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool IsInSameProject(IWorkstationObject obj)
        {
            // Only REST environments count; the object is in the same project when any of their
            // children has the same project id.
            var envs = _viewModel.CurrentEnvironments;
            var projectId = obj.Project.UniqueId;
            return envs.Any(e => e is Model.Domain.RestServer.RestEnvironment && (e as Model.Domain.RestServer.RestEnvironment).Children.Any(p => p.Project.UniqueId.Equals(projectId)));
        }

        public void OnDraggableRegionsChanged(IWebBrowser browserControl, IBrowser browser, IList<DraggableRegion> regions)
        {
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            //When the mouse moves during a drag operation perform the callback
            if (m.Msg == 0x200 && _isDragging)
            {
                if (!string.IsNullOrWhiteSpace(_key))
                {
                    OnBrowserDropCallBack?.Invoke(_droppedObjects);
                }
                _isDragging = false;
            }
        }

        #region Experimental
        /// <summary>
        /// Created on first use, so the environment service is captured from the constructor.
        /// </summary>
        protected DraggedDataConverter DraggedDataConverter
        {
            get
            {
                if (_draggedDataConverter == null)
                {
                    _draggedDataConverter = new DraggedDataConverter(_environmentService);
                }
                return _draggedDataConverter;
            }

            set
            {
                this._draggedDataConverter = value;
            }
        }

        /// <summary>
        /// Sets up a task to monitor the Browser control for
        /// the creation of the internal chrome handle used to receive
        /// drag/drop events.
        /// 
        /// If this code proves to work long term a better solution for this could be determined for .NET core,
        /// perhaps exposing the handle to the BrowserLoaded event.
        /// </summary>
        /// <param name="sender">ChromeWidgetMessageInterceptor</param>
        public void InitMessageHandler(object sender)
        {
            // The search runs off the UI thread and loops until the render widget exists; each
            // attempt is marshalled to the browser's thread through Invoke.
            Task.Run(() =>
            {
                try
                {
                    var browser = sender as ChromiumWebBrowser;
                    if (browser == null)
                    {
                        return;
                    }

                    var foundWidget = false;

                    //Make sure Invoke doesn't fail if for
                    //some reason there we can't access the
                    //underlying control
                    while (!foundWidget)
                    {
                        // The async lambda returns to Invoke at the first await, so the delay does
                        // not hold back the outer loop.
                        browser.Invoke(new Action(async () =>
                        {
                            IntPtr chromeWidgetHostHandle;

                            if (TryFindHandle(browser, out chromeWidgetHostHandle))
                            {
                                foundWidget = true;

                                AssignHandle(chromeWidgetHostHandle);
                            }
                            else
                            {
                                //This is hard to being exactly sure why, but if we don't
                                //wait a bit, the code can go into a hard loop very quickly
                                //when dragging off the drop data over the control
                                await Task.Delay(10);
                            }
                        }));
                    }
                }
                catch
                {
                    // Suppress any exceptions
                }
            });
        }

        /// <summary>
        /// Find the internal Chrome render widget so we can override it to re-add drag drop support.
        /// The handle is not exposed to the BrowserLoaded event hence the need to do this.
        /// </summary>
        /// <param name="browser">The CefSharp browser control.</param>
        /// <param name="chromeWidgetHostHandle">The chrome widget thats container the drag event.</param>
        /// <returns>true if a match was found.</returns>
        private bool TryFindHandle(ChromiumWebBrowser browser, out IntPtr chromeWidgetHostHandle)
        {
            // Searches the browser's child windows for Chrome's render widget, which is the window
            // that receives the drag messages.
            chromeWidgetHostHandle = NativeMethods.FindDescendantByClassName("Chrome_RenderWidgetHostHWND", browser.Handle);
            return (chromeWidgetHostHandle != IntPtr.Zero);
        }
        #endregion
    }
}
