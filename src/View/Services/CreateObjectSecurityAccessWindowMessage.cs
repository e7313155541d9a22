/*
 * Message holding the dataset for an object security access window; ParentWindowId is not set by
 * the constructor and stays null until it is assigned.
 */
using Workstation.Model.Domain.RestServer;

namespace Workstation.View.Services
{
    public class CreateObjectSecurityAccessWindowMessage : WindowMessageBase
    {
        public CreateObjectSecurityAccessWindowMessage(RestDataset dataset)
        {
            Dataset = dataset;
        }

        public RestDataset Dataset { get; set; }

        public string ParentWindowId { get; set; }
        
    }
}
