using System.Data.Entity.ModelConfiguration;
using Workstation.Model.DTO;
using Workstation.Model.Enums;

namespace Workstation.Model.Services.DB.Config
{
    /// <summary>
    /// Id is left out of storage; only the binary payload is mapped.
    /// </summary>
    public class BinaryInfoDTOEntityConfig : EntityTypeConfiguration<BinaryInfoDTO>
    {
        public BinaryInfoDTOEntityConfig()
        {
            this.Ignore(p => p.Id);


            this.Property(p =>p.BinaryData)
                .HasColumnName("BinaryData");
            
        }

    }
}
