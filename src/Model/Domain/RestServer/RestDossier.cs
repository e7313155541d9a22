/*
 * Represents a dossier as a previewable REST object that also carries certification data. Both the
 * preview state and the certification object follow each replacement of the DTO.
 */
using Workstation.Model.DTO;

namespace Workstation.Model.Domain.RestServer
{
    public class RestDossier : RestPreviewObject, IHasCertification, IDossierObject, IRecommendationObject
    {
        public RestDossier(RestProject restProject, EVRELORObjectDTO dto) : base(restProject, dto)
        {
            CertificationObject = new CertificationObject(dto);
        }

        public ICertificationObject CertificationObject { get; }

        public override EVRELORObjectDTO EVRELORObjectDTO
        {
            set
            {
                // The base chain validates the value and refreshes the preview state before the
                // certification object is updated.
                base.EVRELORObjectDTO = value;
                CertificationObject.EVRELORObjectDTO = value;
            }
        }
    }
}
