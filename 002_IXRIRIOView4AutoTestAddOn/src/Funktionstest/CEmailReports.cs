using System.Collections.Generic;
using System.IO;
using System.Net.Mail;

namespace IXRIRIO.View4.AutoTestAddOn.Funktionstest
{
   /// <summary>
   /// The report of a batch run to one address: how many failures were reported to it and the logs
   /// and screens to attach. The mail server and sender come from the program's configuration
   /// (system.net/mailSettings).
   /// </summary>
   public class CEmailReports
   {
      public CEmailReports( string a_strEmailAddress, string a_strDirectoryPath )
      {
         EmailAdress = a_strEmailAddress;
         DirectoryPath = a_strDirectoryPath;
         FehlerAnzahl = 1;
      }

      public string EmailAdress { get; }

      public string DirectoryPath { get; }

      public int FehlerAnzahl { get; set; }

      public IList<string> Attachmentpaths { get; } = new List<string>();

      public void sendEmail()
      {
         using ( MailMessage message = new MailMessage() )
         {
            message.To.Add( EmailAdress );
            message.Subject = "AutoTest: " + FehlerAnzahl + " Fehler";
            message.Body = "Testlauf " + DirectoryPath + ": " + FehlerAnzahl + " Fehler. Die Protokolle sind angehängt.";
            foreach ( string strPath in Attachmentpaths )
            {
               if ( File.Exists( strPath ) )
               {
                  message.Attachments.Add( new Attachment( strPath ) );
               }
            }
            using ( SmtpClient client = new SmtpClient() )
            {
               client.Send( message );
            }
         }
      }
   }
}
