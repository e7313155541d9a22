/*
 * Message for a row-level filter editor holding the current filter expression, the report
 * definition and the target dataset; the edited expression returns as a string through Execute.
 */
using System;
using Workstation.Model.DTO.Rest.Dataset;
using Workstation.Model.Domain.RestServer;

namespace Workstation.View.Services
{
    public class CreateRowLevelFilterEditorMessage : WindowMessageCallBackBase
    {
        public Uri AddressToOpen { get; } = new Uri("local://code/html/generic.html");

        public CreateRowLevelFilterEditorMessage(RowLevelFilterDTO rowLevelFilterExpressionDTO, string reportDefinition, RestDataset restDataset, Action<string> callback) : base(callback)
        {
            RowLevelFilterExpression = rowLevelFilterExpressionDTO;
            ReportDefinition = reportDefinition;
            TargetDataset = restDataset;


        }

        public string ParentWindowId { get; set; }

        /// <summary>
        /// Private setters mean that this expression, the report definition and the dataset are
        /// fixed once the constructor has run.
        /// </summary>
        public RowLevelFilterDTO RowLevelFilterExpression { get; private set; }

        public string ReportDefinition { get; private set; }

        public RestDataset TargetDataset { get; private set; }

        /// <summary>
        /// Wraps the changed expression in an argument array to match the Action&lt;string&gt;
        /// callback.
        /// </summary>
        public void Execute(string changedExpresion)
        {
            Execute(new object[] { changedExpresion });
        }
    }
}
