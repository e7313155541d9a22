/*
 * Maps the project entity to REST_PROJECTS, keyed by project id together with environment id. The
 * same project id can therefore appear once under each environment.
 */
using System.Data.Entity.ModelConfiguration;
using Workstation.Model.DTO.DB;
using Workstation.Model.Enums;

namespace Workstation.Model.Services.DB.Config
{
    public class DBProjectDTOEntityConfig : EntityTypeConfiguration<DBProjectDTO>
    {
        public DBProjectDTOEntityConfig()
        {
            this.HasKey(m => new {m.ProjectId, m.EnvironmentId});
            this.ToTable("REST_PROJECTS");
            // A project needs an existing environment row. Cascade delete removes an environment's
            // projects, and through the object mapping, their objects as well.
            this.HasRequired(m => m.DBEnvironmentDTO).WithMany().HasForeignKey(fk => fk.EnvironmentId).WillCascadeOnDelete();

            this.Property(p => p.ProjectId)
                .HasColumnName("ProjectId");
            this.Property(p => p.EnvironmentId)
                .HasColumnName("EnvironmentId");
            this.Property(p => p.DateLastUpdated)
                .HasColumnName("DateLastUpdated");

        }
    }
}
