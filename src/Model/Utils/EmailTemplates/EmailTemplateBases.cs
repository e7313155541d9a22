/*
 * Empty bases that give the email text templates TextTemplateBase's writer.
 */
namespace Workstation.Model.Utils.EmailTemplates
{
    public class CreateUserEmailTemplateBase : TextTemplateBase
    {
    }

    public class PublishDossierEmailTemplateBase : TextTemplateBase
    {
    }
}
