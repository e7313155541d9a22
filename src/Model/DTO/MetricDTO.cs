/*
 * An object DTO whose constructor fixes Type and Subtype to Metric.
 */
namespace Workstation.Model.DTO
{
    public class MetricDTO : EVRELORObjectDTO
    {
        public MetricDTO()
        {
            Type = ObjectType.Metric;
            Subtype = ObjectSubtype.Metric;
        }
    }
}
