/*
 * Sets how the project DTO is stored as complex-type columns. Only Name and Description are saved;
 * id, status, access control, analytics flag, owner, dates and version are ignored.
 */
using System.Data.Entity.ModelConfiguration;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using System;

namespace Workstation.Model.Services.DB.Config
{
    public class ProjectDTOEntityConfig : ComplexTypeConfiguration<ProjectDTO>
    {
        public ProjectDTOEntityConfig()
        {
            this.Ignore(p => p.Id);
            this.Ignore(p => p.Status);
            this.Ignore(p => p.AccessControl);
            this.Ignore(p => p.IsPlatformAnalytics);
            this.Ignore(p => p.Owner);
            this.Ignore(p => p.DateCreated);
            this.Ignore(p => p.DateModified);
            this.Ignore(p => p.Version);

            // IsRequired makes EF's save-time validation reject a project whose Name is null.
            this.Property(p => p.Name)
                .HasColumnName("Name")
                .IsRequired();

            this.Property(p => p.Description)
                .HasColumnName("Description");

        }
    }
}
