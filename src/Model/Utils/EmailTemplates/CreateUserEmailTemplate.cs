using System;
using System.Net;

namespace Workstation.Model.Utils.EmailTemplates
{
    /// <summary>
    /// Class to represent the template for the create user email.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class CreateUserEmailTemplate : CreateUserEmailTemplateBase
    {
        public string Subject { get; set; }
        public string Greeting { get; set; }
        public string Invite { get; set; }
        public string EnvironmentName { get; set; }
        public string WebLink { get; set; }
        public string WebText { get; set; }
        public string MobileLink { get; set; }
        public string MobileText { get; set; }
        public string Credentials { get; set; }
        public string UserNameLabel { get; set; }
        public string UserName { get; set; }
        public string PasswordLabel { get; set; }
        public string Password { get; set; }
        public string ViewDisclaimer { get; set; }

        public virtual string TransformText()
        {
            Write("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n" +
                  "<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n" +
                  "<head>\r\n" +
                  "    <meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\" />\r\n" +
                  "    <title>");
            WriteValue(Subject);
            Write("</title>\r\n" +
                  "    <meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0\" />\r\n" +
                  "</head>\r\n" +
                  "<body align=\"center\" style=\"margin:0;padding:0;font-family:'Helvetica';font-size:14px;\">\r\n" +
                  "common_email_header\r\n" +
                  "<table align=\"center\" width=\"620\" bgcolor=\"#f2f2f2\" cellspacing=\"0\" cellpadding=\"0\">\r\n" +
                  "    <tbody>\r\n" +
                  "        <tr>\r\n" +
                  "            <td align=\"center\">\r\n" +
                  "                <table align=\"center\" width=\"536\" bgcolor=\"#ffffff\" cellspacing=\"0\" cellpadding=\"0\">\r\n" +
                  "                    <tbody>\r\n" +
                  "                        <tr><td style=\"font-size:0;line-height:0;\" height=\"30\">&nbsp;</td></tr>\r\n" +
                  "                        <tr><td style=\"font-size:24px;\" align=\"center\">");
            WriteValue(Greeting);
            Write("</td></tr>\r\n" +
                  "                        <tr><td style=\"font-size:0;line-height:0;\" height=\"30\">&nbsp;</td></tr>\r\n" +
                  "                        <tr><td style=\"font-size:18px;\" align=\"center\">");
            WriteValue(Invite);
            Write(" <br><b><a>");
            WriteValue(EnvironmentName);
            Write("</a></b></td></tr>\r\n" +
                  "                        <tr><td style=\"font-size:0;line-height:0;\" height=\"30\">&nbsp;</td></tr>\r\n" +
                  "                        <tr>\r\n" +
                  "                            <td align=\"center\" valign=\"center\">\r\n" +
                  "                                <table align=\"center\" border=\"0\" cellspacing=\"0\" cellpadding=\"15\">\r\n" +
                  "                                    <tr>\r\n" +
                  "                                        <td align=\"center\" valign=\"center\" bgcolor=\"#3A94EA\" style=\"border-radius: 4px;\">\r\n" +
                  "                                            <table>\r\n" +
                  "                                                <tr>\r\n" +
                  "                                                    <td><img alt=\"Web\" width=\"32\" src=\"https://assets.example/media/external-assets/emails/email-support-image_on-web.png\" /></td>\r\n" +
                  "                                                    <td width=\"10\"></td>\r\n" +
                  "                                                    <td style=\"color:#ffffff\">\r\n" +
                  "                                                        <a style=\"font-size: 20px;text-decoration:none;font-family: 'HelveticaNeue-Medium', 'HelveticaNeue', 'Helvetica Neue', Helvetica, Arial, 'Sans-serif'; color: #ffffff;\" href=\"");
            WriteValue(WebLink);
            Write("\">");
            WriteValue(WebText);
            Write("</a>\r\n" +
                  "                                                    </td>\r\n" +
                  "                                                </tr>\r\n" +
                  "                                            </table>\r\n" +
                  "                                        </td>\r\n" +
                  "                                    </tr>\r\n" +
                  "                                    <tr><td style=\"font-size:0;line-height:0;\" height=\"0\">&nbsp;</td></tr>\r\n" +
                  "                                    <tr>\r\n" +
                  "                                        <td align=\"center\" valign=\"center\" bgcolor=\"#3A94EA\" style=\"border-radius: 4px;\">\r\n" +
                  "                                            <table>\r\n" +
                  "                                                <tr>\r\n" +
                  "                                                    <td><img alt=\"Web\" width=\"32\" src=\"https://assets.example/media/external-assets/emails/email-support-image_on-mobile.png\" /></td>\r\n" +
                  "                                                    <td width=\"10\"></td>\r\n" +
                  "                                                    <td style=\"color:#ffffff\">\r\n" +
                  "                                                        <a style=\"font-size: 20px;text-decoration:none;font-family: 'HelveticaNeue-Medium', 'HelveticaNeue', 'Helvetica Neue', Helvetica, Arial, 'Sans-serif'; color: #ffffff;\" href=\"");
            WriteValue(MobileLink);
            Write("\">");
            WriteValue(MobileText);
            Write("</a>\r\n" +
                  "                                                    </td>\r\n" +
                  "                                                </tr>\r\n" +
                  "                                            </table>\r\n" +
                  "                                        </td>\r\n" +
                  "                                    </tr>\r\n" +
                  "                                </table>\r\n" +
                  "                            </td>\r\n" +
                  "                        </tr>\r\n" +
                  "                        <!-- view in app disclaimer -->\r\n" +
                  "                        <tr><td style=\"font-size:0;line-height:0;\" height=\"30\">&nbsp;</td></tr>\r\n" +
                  "                        <tr><td align=\"center\" style=\"font-size:16px;font-family:'HelveticaNeue', 'Helvetica Neue', Helvetica, Arial, sans-serif; color: #808080;\">");
            WriteValue(ViewDisclaimer);
            Write("</td></tr>\r\n" +
                  "                        <tr><td style=\"font-size:0;line-height:0;border-bottom: 1px solid #f1f1f1;\" height=\"15\">&nbsp;</td></tr>\r\n" +
                  "\r\n" +
                  "                        <tr><td style=\"font-size:0;line-height:0;\" height=\"30\">&nbsp;</td></tr>\r\n" +
                  "                        <tr><td align=\"center\" style=\"font-size:12px;\">");
            WriteValue(Credentials);
            Write("</td></tr>\r\n" +
                  "                        <tr><td style=\"font-size:0;line-height:0;\" height=\"15\">&nbsp;</td></tr>\r\n" +
                  "                        <tr>\r\n" +
                  "                            <td align=\"center\" valign=\"center\">\r\n" +
                  "                                <table align=\"center\" style=\"border: 1px dashed #f2eeed;\" cellspacing=\"0\" cellpadding=\"0\">\r\n" +
                  "                                    <tr><td colspan=\"5\" style=\"font-size:0;line-height:0;\" height=\"10\">&nbsp;</td></tr>\r\n" +
                  "                                    <tr>\r\n" +
                  "                                        <td style=\"font-size:0;line-height:0;\" width=\"30\">&nbsp;</td>\r\n" +
                  "                                        <td align=\"center\" style=\"color:#b3b3b3;font-size:12px;\">");
            WriteValue(UserNameLabel);
            Write("</td>\r\n" +
                  "                                        <td style=\"font-size:0;line-height:0;\" width=\"30\">&nbsp;</td>\r\n" +
                  "                                        <td align=\"center\" style=\"color:#b3b3b3;font-size:12px;\">");
            WriteValue(PasswordLabel);
            Write("</td>\r\n" +
                  "                                        <td style=\"font-size:0;line-height:0;\" width=\"30\">&nbsp;</td>\r\n" +
                  "                                    </tr>\r\n" +
                  "                                    <tr>\r\n" +
                  "                                        <td style=\"font-size:0;line-height:0;\" width=\"30\">&nbsp;</td>\r\n" +
                  "                                        <td align=\"center\" style=\"font-size:14px;font-family:'Georgia'\">");
            WriteValue(UserName);
            Write("</td>\r\n" +
                  "                                        <td style=\"font-size:0;line-height:0;\" width=\"30\">&nbsp;</td>\r\n" +
                  "                                        <td align=\"center\" style=\"font-size:14px;font-family:'Georgia'\">");
            WriteValue(Password);
            Write("</td>\r\n" +
                  "                                        <td style=\"font-size:0;line-height:0;\" width=\"30\">&nbsp;</td>\r\n" +
                  "                                    </tr>\r\n" +
                  "                                    <tr><td colspan=\"5\" style=\"font-size:0;line-height:0;\" height=\"10\">&nbsp;</td></tr>\r\n" +
                  "                                </table>\r\n" +
                  "                            </td>\r\n" +
                  "                        </tr>\r\n" +
                  "                    </tbody>\r\n" +
                  "                </table>\r\n" +
                  "                <table align=\"center\" width=\"580\" bgcolor=\"#f2f2f2\" cellspacing=\"0\" cellpadding=\"0\">\r\n" +
                  "                    <tbody>\r\n" +
                  "                        <tr>\r\n" +
                  "                            <td>\r\n" +
                  "                                <img src=\"https://assets.example/media/external-assets/emails/email-supporting-image_envelope-blue-small.png\" width=\"580\" />\r\n" +
                  "                            </td>\r\n" +
                  "                        </tr>\r\n" +
                  "                    </tbody>\r\n" +
                  "                </table>\r\n" +
                  "            </td>\r\n" +
                  "        </tr>\r\n" +
                  "    </tbody>\r\n" +
                  "</table>\r\n" +
                  "common_email_footer\r\n" +
                  "</body>\r\n" +
                  "</html>");
            return GenerationEnvironment.ToString();
        }

        private void WriteValue(string value)
        {
            Write(WebUtility.HtmlEncode(ToStringHelper.ToStringWithCulture(value)));
        }
    }
}
