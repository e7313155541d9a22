/*
 * Sign-on result codes; Success is 0 and the others mix -1 with hex values such as 0x64 (100) and
 * 0x74 (116).
 */
namespace Workstation.Model.Enums
{
    public enum SSOCode
    {
        SingleSignOnError = -1,
        Success = 0,
        SuccessGettingUserInfo = 0x1,
        MissingParameter = 0x74,
        IncorrectLogin = 0x64
    }
}
