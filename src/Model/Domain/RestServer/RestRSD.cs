/*
 * Makes a previewable REST object that also carries certification data. Each DTO replacement
 * updates the preview state first, then the certification object.
 */
using Workstation.Model.DTO;

namespace Workstation.Model.Domain.RestServer
{
    public class RestRSD : RestPreviewObject, IHasCertification, IRecommendationObject
    {
        public RestRSD(RestProject restProject, EVRELORObjectDTO dto) : base(restProject, dto)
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
