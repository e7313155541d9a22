/*
 * Gives script REST objects a certification status through a CertificationObject that reads
 * certify details from the object's DTO. Replacing the DTO on the script updates the base object
 * and the certification wrapper together. The wrapper then announces changes to its derived
 * properties.
 */
using System;
using Workstation.Model.DTO;


namespace Workstation.Model.Domain.RestServer
{
    public class RestScript : RestObject, IHasCertification
    {
        public RestScript(RestProject project, EVRELORObjectDTO dto) : base(project, dto)
        {
            CertificationObject = new CertificationObject(dto);
        }
        public ICertificationObject CertificationObject { get; }

        public override EVRELORObjectDTO EVRELORObjectDTO
        {
            set { base.EVRELORObjectDTO = value; CertificationObject.EVRELORObjectDTO = value; }
        }
    }

    public class CertificationObject : Workstation.Model.Common.NotifyPropertyChangedBase, ICertificationObject
    {
        private EVRELORObjectDTO _evrelorObjectDTO;
        public CertificationObject(EVRELORObjectDTO dto)
        {
            if (dto == null)
            {
                throw new ArgumentNullException(nameof(EVRELORObjectDTO));
            }
            _evrelorObjectDTO = dto;
        }
        public bool IsCertified
        {
            // A missing certify status reads as not certified, a missing certifier gives a null
            // name, and a missing date gives DateTime.MinValue.
            get { return EVRELORObjectDTO.CertifyStatus?.Certified ?? false; }
        }

        public string CertifierName
        {
            get { return EVRELORObjectDTO.CertifyStatus?.Certifier?.Name; }
        }

        public DateTime DateCertified
        {
            get { return EVRELORObjectDTO.CertifyStatus?.DateCertified ?? DateTime.MinValue; }
        }

        public EVRELORObjectDTO EVRELORObjectDTO
        {
            get { return _evrelorObjectDTO; }
            set
            {
                // No notification is raised for this property itself, only for the three values
                // derived from it.
                _evrelorObjectDTO = value;
                RaisePropertyChanged(nameof(IsCertified));
                RaisePropertyChanged(nameof(CertifierName));
                RaisePropertyChanged(nameof(DateCertified));
            }
        }
    }
}
