/*
 * A dataset with its name and id, plus the attribute and metric objects it contains.
 */
using System.Collections.Generic;

namespace Workstation.Model.DTO
{
    public class  DatasetDTO
    {
        public string Name { get; set; }

        public string Id { get; set; }

        public List<AttributeDTO> Attributes { get; set; }

        public List<MetricDTO> Metrics { get; set; }
    }
}
