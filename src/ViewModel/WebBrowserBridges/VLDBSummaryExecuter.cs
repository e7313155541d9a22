/*
 * Pushes view model changes into the embedded web page by running script that dispatches an action
 * to the page's window.store.
 */
namespace Workstation.ViewModel.WebBrowserBridges
{
    using System.ComponentModel;
    using System.Windows;

    using Model.Infrastructures;
    using Newtonsoft.Json;

    using Workstation.ViewModel.Widgets;

    public class VLDBSummaryExecuter : WebBrowserExecuterBase
    {
        /// <summary>
        /// Meant to be attached to a view model's PropertyChanged event. It reacts only to
        /// "LookUpTable" and serializes an object with type and payload fields to JSON as the
        /// dispatch argument.
        /// </summary>
        public void UpdateLookUpTable(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("LookUpTable"))
            {
                var vm = sender as VLDBSummaryViewModel;
                var message = new { type = "VLDB_SET_PROPERTY_DATA_LOOKUP", payload = vm.LookUpTable };
                this.EvaluateMethodAsync($"window.store.dispatch({JsonConvert.SerializeObject(message)})");
            }
        }
    }
}
