/*
 * Maps the environment entity to REST_ENVIRONMENTS with EnvironmentId as its only key. Project
 * rows point at this key, and any unconfigured properties follow EF's default conventions.
 */
using System.Data.Entity.ModelConfiguration;
using Workstation.Model.DTO.DB;
using Workstation.Model.Enums;

namespace Workstation.Model.Services.DB.Config
{
    public class DBEnvironmentDTOEntityConfig : EntityTypeConfiguration<DBEnvironmentDTO>
    {
        public DBEnvironmentDTOEntityConfig()
        {
            this.HasKey(m => m.EnvironmentId);
            this.ToTable("REST_ENVIRONMENTS");
            

            this.Property(p => p.EnvironmentId)
                .HasColumnName("EnvironmentId");

            

        }
    }
}
