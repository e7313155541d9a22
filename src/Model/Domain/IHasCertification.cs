/*
 * Implemented by objects that expose their certification state through an ICertificationObject.
 */
namespace Workstation.Model.Domain
{
    public interface IHasCertification
    {
        ICertificationObject CertificationObject { get; }
    }
}
