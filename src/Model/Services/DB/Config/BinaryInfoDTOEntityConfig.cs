using System.Data.Entity.ModelConfiguration;
using Workstation.Model.DTO;
using Workstation.Model.Enums;

namespace Workstation.Model.Services.DB.Config
{
    /// <summary>
    /// Complex type stored inside the REST_BINARY_DATA row (the row's key holds the id); only the
    /// binary payload is mapped.
    /// </summary>
    public class BinaryInfoDTOEntityConfig : ComplexTypeConfiguration<BinaryInfoDTO>
    {
        public BinaryInfoDTOEntityConfig()
        {
            this.Ignore(p => p.Id);


            this.Property(p =>p.BinaryData)
                .HasColumnName("BinaryData");
            
        }

    }
}
