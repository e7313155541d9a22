/*
 * Wraps a dataset DTO as a REST object and keeps a certification view of that DTO in step with it.
 */
using Workstation.Model.DTO;

namespace Workstation.Model.Domain.RestServer
{
    public class RestDataset : RestObject, IHasCertification
    {
        public RestDataset(RestProject restProject, EVRELORObjectDTO dto) : base(restProject, dto)
        {
            CertificationObject = new CertificationObject(dto);
        }

        public ICertificationObject CertificationObject { get; }

        public override EVRELORObjectDTO EVRELORObjectDTO
        {
            set
            {
                // The base setter runs first, so a null value throws before the certification
                // object sees it.
                base.EVRELORObjectDTO = value;
                CertificationObject.EVRELORObjectDTO = value;
            }
        }
    }
}
