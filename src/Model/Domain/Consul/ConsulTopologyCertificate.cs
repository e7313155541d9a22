/*
 * Wraps a certificate DTO as a read-only item in the Consul topology tree, placed under a parent
 * topology object whose Consul project it shares. Every displayed value reads straight through to
 * the DTO, and its status is fixed at Default.
 */
#region using

using System;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Utils.Extensions;

#endregion

namespace Workstation.Model.Domain.Consul
{
    public class ConsulTopologyCertificate : Workstation.Model.Common.NotifyPropertyChangedBase, ITopologyObject
    {
        private CertificateDTO _certificateDTO;

        public ConsulTopologyCertificate(ITopologyObject parentTopologyObject, CertificateDTO certificateDTO)
        {
            // The parent and the parent's Consul project must both be non-null, checked in that
            // order, before the DTO is checked.
            parentTopologyObject.EnsureObjectNotNull(nameof(parentTopologyObject));
            ParentDataObject = parentTopologyObject;

            parentTopologyObject.ConsulProject.EnsureObjectNotNull(nameof(ConsulProject));
            ConsulProject = parentTopologyObject.ConsulProject;
            certificateDTO.EnsureObjectNotNull(nameof(CertificateDTO));
            _certificateDTO = certificateDTO;
        }

        public CertificateDTO CertificateDTO => _certificateDTO;

        public ConsulProject ConsulProject { get; set; }

    #region ITopologyObject

        public string Id => _certificateDTO.Id;
        public string IssuerName => _certificateDTO.IssuerName;
        /// <summary>
        /// Parent-based paths nest: a parent UniqueId of "p/node" and an Id of "c1" give
        /// "p/node/c1". The project prefix is used only if ParentDataObject is later set to null.
        /// </summary>
        public string UniqueId => ParentDataObject != null
            ? $@"{ParentDataObject.UniqueId}/{Id}"
            : $@"{ConsulProject?.UniqueId}/{Id}";
        public string UniqueCertId => _certificateDTO.UniqueCertId;
        public string CertificateType => _certificateDTO.CertificateType;

        // Covers the required ITopologyObject interface
        public string Name => _certificateDTO.SubjectName;
        public string DisplayName => _certificateDTO.SubjectName;
        public TopologyObjectStatus Status => TopologyObjectStatus.Default;
        public ITopologyObject ParentDataObject { get; set; }
    #endregion

        public DateTime ExpiryDate => _certificateDTO.ExpiryDate;

        public DateTime NotValidBefore => _certificateDTO.NotValidBefore;

        public string CertificateSignature => _certificateDTO.SigAlg;
    }
}
