/*
 * Sends one HTML email to one named recipient. The From address is read from the
 * system.net/mailSettings/smtp config section, and the parameterless SmtpClient takes its host,
 * port and credentials from that same section.
 */
using System.Configuration;
using System.Net.Configuration;
using System.Net.Mail;

namespace IUMS.Manager
{
    public class Emailer
    {
        public void send_mail(string to, string body, string subject, string name)
        {
            var smtp = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
            using (var message = new MailMessage { From = new MailAddress(smtp.From), Subject = subject, Body = body, IsBodyHtml = true })
            using (var client = new SmtpClient())
            {
                message.To.Add(new MailAddress(to, name));
                client.Send(message);
            }
        }
    }
}
