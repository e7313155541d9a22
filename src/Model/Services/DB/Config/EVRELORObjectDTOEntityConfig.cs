/*
 * Sets how the object DTO's fields are stored as columns of the entity that embeds it as a complex
 * type. Name, dates, type codes, version, description and the media fields are mapped. Id, certify
 * status, hidden flag, access control and extended type are never stored.
 */
using System.Data.Entity.ModelConfiguration;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using System;

namespace Workstation.Model.Services.DB.Config
{
    public class EVRELORObjectDTOEntityConfig : ComplexTypeConfiguration<EVRELORObjectDTO>
    {
        public EVRELORObjectDTOEntityConfig()
        {
            // Ignored members are neither written nor read, so after a load they hold only the
            // DTO's own defaults.
            this.Ignore(p => p.Id);
            this.Ignore(p => p.CertifyStatus);
            this.Ignore(p => p.Hidden);
            this.Ignore(p => p.AccessControl);
            this.Ignore(p => p.ExtendedType);
            // Explicit names replace EF's default complex-type column names, which carry the
            // owning property's name as a prefix. They must match the columns that
            // WorkstationDDL.sql creates, because the initializer builds tables from that script
            // and not from the model.
            this.Property(p => p.Name)
                .HasColumnName("Name");
            this.Property(p => p.Abbreviation)
                .HasColumnName("Abbreviation");
            this.Property(p => p.DateModified)
                .HasColumnName("DateModified");
            this.Property(p => p.DateCreated)
                .HasColumnName("DateCreated");
            this.Property(p => p.Type).HasColumnName("Type");
            this.Property(p => p.Subtype).HasColumnName("Subtype");


          
            
            this.Property(p => p.Version)
                .HasColumnName("Version");
            this.Property(p => p.Description)
                .HasColumnName("Description");              
            this.Property(p => p.ViewMedia)
                .HasColumnName("ViewMedia");
            this.Property(p => p.CoverPageUrl)
                .HasColumnName("CoverPageUrl");

        }

    }
}
