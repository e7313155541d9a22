/*
 * Maps the object entity to REST_OBJECTS, keyed by object, project and environment id. It ties
 * each object to an existing project row, so deleting a project deletes its objects.
 */
using System.Data.Entity.ModelConfiguration;
using Workstation.Model.DTO.DB;
using Workstation.Model.Enums;

namespace Workstation.Model.Services.DB.Config
{
    public class DBMSTRObjectDTOEntityConfig : EntityTypeConfiguration<DBMSTRObjectDTO>
    {
        public DBMSTRObjectDTOEntityConfig()
        {


            this.HasKey(m => new { m.ObjectId, m.ProjectId, m.EnvironmentId });
            this.ToTable("REST_OBJECTS");
            // The foreign key lists ProjectId before EnvironmentId to match the key order in
            // DBProjectDTOEntityConfig. WithMany() without an argument leaves projects with no
            // navigation back to their objects.
            this.HasRequired(m => m.DBProjectDTO).WithMany().HasForeignKey(fk => new { fk.ProjectId, fk.EnvironmentId }).WillCascadeOnDelete();

            this.Property(p => p.ProjectId)
                .HasColumnName("ProjectId");
            this.Property(p => p.EnvironmentId)
                .HasColumnName("EnvironmentId");

            this.Property(p => p.ObjectId)
                .HasColumnName("Id");
            this.Property(p => p.DateLastUpdated)
                .HasColumnName("DateLastUpdated");
        }
    }
}
