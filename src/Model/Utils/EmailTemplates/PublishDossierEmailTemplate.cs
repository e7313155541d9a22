using System;
using System.Net;

namespace Workstation.Model.Utils.EmailTemplates
{
    /// <summary>
    /// Class to represent the template for the publish dossier email.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class PublishDossierEmailTemplate : PublishDossierEmailTemplateBase
    {
        public string Subject { get; set; }
        public string Greeting { get; set; }
        public string Body { get; set; }

        public string WebDossierLink { get; set; }
        public string WebDossierText { get; set; }

        public string MobileDossierLink { get; set; }
        public string MobileDossierText { get; set; }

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
                  "    <tr>\r\n" +
                  "        <td align=\"center\">\r\n" +
                  "            <table align=\"center\" width=\"536\" bgcolor=\"#ffffff\" cellspacing=\"0\" cellpadding=\"0\">\r\n" +
                  "                <tr><td style=\"font-size:0;line-height:0;\" height=\"30\">&nbsp;</td></tr>\r\n" +
                  "                <tr><td align=\"center\" style=\"font-size:24px;font-family: 'HelveticaNeue-Medium', 'HelveticaNeue', 'Helvetica Neue', Helvetica, Arial, 'Sans-serif';\">");
            WriteValue(Greeting);
            Write("</td></tr>\r\n" +
                  "                <tr><td style=\"font-size:0;line-height:0;\" height=\"20\">&nbsp;</td></tr>\r\n" +
                  "                <tr><td align=\"center\"style=\"font-size:18px;font-family: 'HelveticaNeue-Medium', 'HelveticaNeue', 'Helvetica Neue', Helvetica, Arial, 'Sans-serif';\">");
            WriteValue(Body);
            Write("</td></tr>\r\n" +
                  "                <tr><td style=\"font-size:0;line-height:0;\" height=\"30\">&nbsp;</td></tr>\r\n" +
                  "                <tr>\r\n" +
                  "                    <td align=\"center\" valign=\"center\">\r\n" +
                  "                        <table align=\"center\" border=\"0\" cellspacing=\"0\" cellpadding=\"15\">\r\n" +
                  "                            <tr>\r\n" +
                  "                                <td align=\"center\" valign=\"center\" bgcolor=\"#3A94EA\" style=\"border-radius: 4px;\">\r\n" +
                  "                                    <table>\r\n" +
                  "                                        <tr>\r\n" +
                  "                                            <td><img alt=\"Web\" width=\"32\" src=\"https://assets.example/media/external-assets/emails/email-support-image_on-web.png\" /></td>\r\n" +
                  "                                            <td width=\"10\"></td>\r\n" +
                  "                                            <td style=\"color:#ffffff\">\r\n" +
                  "                                                <a style=\"font-size: 20px;text-decoration:none;font-family: 'HelveticaNeue-Medium', 'HelveticaNeue', 'Helvetica Neue', Helvetica, Arial, 'Sans-serif'; color: #ffffff;\" href=\"");
            WriteValue(WebDossierLink);
            Write("\">");
            WriteValue(WebDossierText);
            Write("</a>\r\n" +
                  "                                            </td>\r\n" +
                  "                                        </tr>\r\n" +
                  "                                    </table>\r\n" +
                  "                                </td>\r\n" +
                  "                            </tr>\r\n" +
                  "                            <tr><td style=\"font-size:0;line-height:0;\" height=\"0\">&nbsp;</td></tr>\r\n" +
                  "                            <tr>\r\n" +
                  "                                <td align=\"center\" valign=\"center\" bgcolor=\"#3A94EA\" style=\"border-radius: 4px;\">\r\n" +
                  "                                    <table>\r\n" +
                  "                                        <tr>\r\n" +
                  "                                            <td><img alt=\"Web\" width=\"32\" src=\"https://assets.example/media/external-assets/emails/email-support-image_on-mobile.png\" /></td>\r\n" +
                  "                                            <td width=\"10\"></td>\r\n" +
                  "                                            <td style=\"color:#ffffff\">\r\n" +
                  "                                                <a style=\"font-size: 20px;text-decoration:none;font-family: 'HelveticaNeue-Medium', 'HelveticaNeue', 'Helvetica Neue', Helvetica, Arial, 'Sans-serif'; color: #ffffff;\" href=\"");
            WriteValue(MobileDossierLink);
            Write("\">");
            WriteValue(MobileDossierText);
            Write("</a>\r\n" +
                  "                                            </td>\r\n" +
                  "                                        </tr>\r\n" +
                  "                                    </table>\r\n" +
                  "                                </td>\r\n" +
                  "                            </tr>\r\n" +
                  "                        </table>\r\n" +
                  "                    </td>\r\n" +
                  "                </tr>\r\n" +
                  "\r\n" +
                  "                <!-- view in app disclaimer -->\r\n" +
                  "                <tr><td style=\"font-size:0;line-height:0;\" height=\"30\">&nbsp;</td></tr>\r\n" +
                  "                <tr><td align=\"center\" style=\"font-size:16px;font-family:'HelveticaNeue', 'Helvetica Neue', Helvetica, Arial, sans-serif; color: #808080;\">");
            WriteValue(ViewDisclaimer);
            Write("</td></tr>\r\n" +
                  "\r\n" +
                  "                <tr><td style=\"font-size:0;line-height:0;\" height=\"30\">&nbsp;</td></tr>\r\n" +
                  "            </table>\r\n" +
                  "        </td>\r\n" +
                  "    </tr>\r\n" +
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
