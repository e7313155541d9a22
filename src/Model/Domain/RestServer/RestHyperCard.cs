/*
 * Represents a hyper card REST object with certification status. The overridden DTO setter updates
 * the base object and its CertificationObject together, so both read the same DTO.
 */
using Workstation.Model.DTO;


namespace Workstation.Model.Domain.RestServer
{
    public class RestHyperCard : RestObject, IHasCertification
    {
        public RestHyperCard(RestProject restProject, EVRELORObjectDTO dto) : base(restProject, dto)
        {
            CertificationObject = new CertificationObject(dto);
        }
        public ICertificationObject CertificationObject { get; }

        public override EVRELORObjectDTO EVRELORObjectDTO
        {
            set { base.EVRELORObjectDTO = value; CertificationObject.EVRELORObjectDTO = value; }
        }
    }
}
