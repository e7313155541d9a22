/*
 * Sets how the environment DTO's connection settings are stored as complex-type columns.
 * EnvironmentName goes to Name. Server name, port, user name, encrypted password, authentication
 * mode, dossier server address and the two dates keep their own names. Id, status and both
 * remember flags are not stored.
 */
using System.Data.Entity.ModelConfiguration;
using Workstation.Model.DTO;

namespace Workstation.Model.Services.DB.Config
{
    public class EnvironmentDTOEntityConfig : ComplexTypeConfiguration<EnvironmentDTO>
    {
        public EnvironmentDTOEntityConfig()
        {
            // These four members are never saved, so their values do not survive a reload from the
            // database.
            this.Ignore(p => p.Id);
            this.Ignore(p => p.Status);
            this.Ignore(p => p.IsRememberMeChecked);
            this.Ignore(p => p.ShouldRememberProjects);

            this.Property(p => p.EnvironmentName)
                .HasColumnName("Name");

          
            this.Property(p => p.AuthenticationMode)
                .HasColumnName("AuthenticationMode");

       
            this.Property(p => p.DossierServerURL)
                .HasColumnName("DossierServerURL");

            this.Property(p => p.EncryptedPassword)
                .HasColumnName("EncryptedPassword");

            this.Property(p => p.IServerName)
                .HasColumnName("IServerName");

            this.Property(p => p.Port)
                .HasColumnName("Port");

            this.Property(p => p.UserName)
                .HasColumnName("UserName");
            
            // WorkstationContext fills both dates on save: DateCreated when a row is added, and
            // DateModified on every add or change.
            this.Property(p => p.DateCreated)
                .HasColumnName("DateCreated");

            this.Property(p => p.DateModified)
                .HasColumnName("DateModified");
        }
    }
}
