/*
 * Builds and sends one mail message through System.Net.Mail. It looks up the SMTP settings with
 * prcgetparm, then adds copy, blind-copy and attachment entries, then sends. The caller's counter,
 * error flag and message are the only outputs.
 */
using System;
using System.Net.Mail;
using GeneXus.Application;
using GeneXus.Procedure;
using GeneXus.Utils;
namespace GeneXus.Programs
{
	public class enviarcorreodatosenparam : GXProcedure
	{
		public enviarcorreodatosenparam( IGxContext context )
		{
			this.context = context;
			IsMain = false;
		}

		// Sends one mail over SMTP; the server, port and sender are the parameters MAILSERVIDOR,
		// MAILPUERTO and MAILREMITENTE. A failure sets the error and its message, and the count
		// goes up only on success.
		public void execute( long aP0_EmpresaId ,
							 string aP1_to ,
							 string aP2_adjunto1 ,
							 string aP3_adjunto2 ,
							 string aP4_cc ,
							 string aP5_bcc ,
							 string aP6_adjunto3 ,
							 ref string aP7_asunto ,
							 ref string aP8_body ,
							 ref short aP9_cantidad ,
							 out bool aP10_error ,
							 out string aP11_errorMsg )
		{
			initialize();
			// The out parameters must be assigned on every path, so they are cleared here and the
			// catch only has to set them when something fails.
			aP10_error = false;
			aP11_errorMsg = "";
			try
			{
				new prcgetparm(context).execute( "MAILSERVIDOR", out AV8Servidor);
				new prcgetparm(context).execute( "MAILPUERTO", out AV9Puerto);
				new prcgetparm(context).execute( "MAILREMITENTE", out AV10Remitente);
				// NumberUtil.Val turns port text that will not parse into 0 before the int cast.
				// An empty recipient makes this message unusable, and the failure lands in the
				// catch.
				using ( MailMessage mail = new MailMessage( AV10Remitente, aP1_to, aP7_asunto, aP8_body) )
				using ( SmtpClient smtp = new SmtpClient( AV8Servidor, (int)NumberUtil.Val( AV9Puerto, ".")) )
				{
					// An empty string means none. Add accepts a comma-separated list, so one
					// string can carry several addresses.
					if ( aP4_cc != "" ) mail.CC.Add( aP4_cc);
					if ( aP5_bcc != "" ) mail.Bcc.Add( aP5_bcc);
					// Each non-empty entry is opened as a file path, so a missing file throws
					// before anything is sent.
					foreach ( string adjunto in new string[] {aP2_adjunto1, aP3_adjunto2, aP6_adjunto3} )
					{
						if ( adjunto != "" ) mail.Attachments.Add( new Attachment( adjunto));
					}
					// Send blocks until the server accepts or rejects the message.
					smtp.Send( mail);
				}
				// This runs only after both using blocks have disposed without throwing.
				aP9_cantidad = (short)(aP9_cantidad + 1);
			}
			catch ( Exception e )
			{
				// A failure in the lookup, address parsing, attachment opening or sending ends
				// here and leaves aP9_cantidad unchanged.
				aP10_error = true;
				aP11_errorMsg = e.Message;
			}
		}

		public override void initialize( )
		{
			AV8Servidor = "";
			AV9Puerto = "";
			AV10Remitente = "";
		}

		private string AV8Servidor ;
		private string AV9Puerto ;
		private string AV10Remitente ;
	}

}
