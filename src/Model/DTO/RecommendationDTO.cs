/*
 * An object DTO with an added project id and a recommendation score.
 */
using Workstation.Utils;

namespace Workstation.Model.DTO
{
    public class RecommendationDTO : EVRELORObjectDTO
    {
        public string ProjectId { get; set; }

        public double Score { get; set; }
    }
}
