/*
 * Wraps a report DTO as a REST object with a certification view. That view receives each
 * replacement DTO after the base setter has validated it and raised its notifications.
 */
using Workstation.Model.DTO;

namespace Workstation.Model.Domain.RestServer
{
    public class RestReport : RestObject, IHasCertification
    {
        public RestReport(RestProject project, EVRELORObjectDTO dto) : base(project, dto)
        {
            CertificationObject = new CertificationObject(dto);
        }

        public ICertificationObject CertificationObject { get; }

        public override EVRELORObjectDTO EVRELORObjectDTO
        {
            set
            {
                base.EVRELORObjectDTO = value;
                CertificationObject.EVRELORObjectDTO = value;
            }
        }
    }
}
