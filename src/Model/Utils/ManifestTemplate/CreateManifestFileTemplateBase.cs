/*
 * Empty base giving the manifest text template TextTemplateBase's Write and helpers.
 */
namespace Workstation.Model.Utils.ManifestTemplate
{
    public class CreateManifestFileTemplateBase : TextTemplateBase
    {
    }
}
