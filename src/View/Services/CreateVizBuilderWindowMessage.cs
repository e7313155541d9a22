/*
 * Has no properties, so its type is all it carries.
 */
namespace Workstation.View.Services
{
    public class CreateVizBuilderWindowMessage : WindowMessageBase
    {
        public CreateVizBuilderWindowMessage()
        {
        }
    }
}
