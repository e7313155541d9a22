/*
 * Email client kinds numbered 0 to 4; GENERIC_EMAIL (0) is the default.
 */
namespace Workstation.Model.Enums
{
    public enum EmailDeviceType
    {
        GENERIC_EMAIL = 0,
        MICROSOFT_OUTLOOK = 1,
        MICROSOFT_OUTLOOK_EXPRESS = 2,
        MICROSOFT_OUTLOOK_WEB_ACCESS = 3,
        WEBMAIL = 4
    }
}
