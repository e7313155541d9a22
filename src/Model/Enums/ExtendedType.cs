/*
 * Extended object type codes; only Reserved (0) and the value 416 are defined.
 */
namespace Workstation.Model.Enums
{
    /// DSSDataModelConstants.h - EnumDSSXMLObjectExtendedType
    public enum ExtendedType
    {
        Reserved = 0,
        DssXmlExtendedTypeDataImportSpark = 416
    }
}
