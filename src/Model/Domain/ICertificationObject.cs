/*
 * Certification state of an object: the wrapped EVRELORObjectDTO is settable, while the certified
 * flag, certifier name and date are read-only.
 */
using System;
using Workstation.Model.DTO;
namespace Workstation.Model.Domain
{
    public interface ICertificationObject
    {
        EVRELORObjectDTO EVRELORObjectDTO { get; set; }

        bool IsCertified { get; }

        string CertifierName { get; }

        DateTime DateCertified { get; }
    }
}
