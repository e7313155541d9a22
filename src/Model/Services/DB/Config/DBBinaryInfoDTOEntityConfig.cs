/*
 * Maps the binary-data entity to the REST_BINARY_DATA table, keyed by object, project and
 * environment id together.
 */
using System.Data.Entity.ModelConfiguration;
using Workstation.Model.DTO.DB;
using Workstation.Model.Enums;

namespace Workstation.Model.Services.DB.Config
{
    public class DBBinaryInfoDTOEntityConfig : EntityTypeConfiguration<DBBinaryInfoDTO>
    {
        public DBBinaryInfoDTOEntityConfig()
        {


            // The order in this anonymous type sets the order of the composite key's columns.
            this.HasKey(m => new { m.ObjectId, m.ProjectId, m.EnvironmentId });
            this.ToTable("REST_BINARY_DATA");
            this.Property(p => p.ProjectId)
                .HasColumnName("ProjectId");
            this.Property(p => p.EnvironmentId)
                .HasColumnName("EnvironmentId");

            // ObjectId is named Id in the table, so raw SQL must use Id.
            this.Property(p => p.ObjectId)
                .HasColumnName("Id");


            this.Property(p => p.DateLastUpdated)
                .HasColumnName("DateLastUpdated");
        }
    }
}
