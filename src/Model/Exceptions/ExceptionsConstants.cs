/*
 * Holds the string keys under which exception details are stored in, and read back from, an
 * exception's Data dictionary.
 */
namespace Workstation.Model.Exceptions
{
    public class ExceptionsConstants
    {
        public static readonly string ISERVER_CODE = "IServerCode";
        public static readonly string ERROR_CODE = "Code";
        public static readonly string ENVIRONMENT_NAME = "EnvironmentName";
        public static readonly string PROJECT_NAME = "ProjectName";
        public static readonly string OBJECT_DETAILS = "ObjectDetails";
    }
}
