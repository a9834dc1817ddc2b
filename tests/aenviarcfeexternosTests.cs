/*
 * Runs aenviarcfeexternos end to end, each test against its own temporary folder, SQLite database
 * and local SMTP server. The tests drive the program through Main with a config switch or through
 * executeSubmit. They check which invoices were mailed and what the subject, attachment name and
 * PDF text contain. The last test also calls enviarcorreodatosenparam directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using GeneXus.Application;
using GeneXus.Configuration;
using GeneXus.Data;
using GeneXus.Programs;
using Microsoft.Data.Sqlite;
using MimeKit;
using netDumbster.smtp;
using UglyToad.PdfPig;
using Xunit;

// One class: the program's settings are static, so these run one after the other.
public class aenviarcfeexternosTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance for each test, so every test gets its own server, which Dispose
	/// stops.
	/// </summary>
	SimpleSmtpServer smtp = SimpleSmtpServer.Start();
	/// <summary>
	/// The trailing slash lets the file names below be appended directly.
	/// </summary>
	string dir = Directory.CreateTempSubdirectory().FullName + "/";
	string config;

	// A fresh database from the shipped schema: two external invoices of company 1 dated
	// yesterday, and one each of another company, not external, and dated today.
	public aenviarcfeexternosTests()
	{
		using ( SqliteConnection conn = new SqliteConnection("Data Source=" + dir + "test.db") )
		{
			conn.Open();
			SqliteCommand cmd = conn.CreateCommand();
			// The path climbs from the test output folder to src. The updates point the mail port
			// at the test server and the attachment folder at the temp folder.
			cmd.CommandText = File.ReadAllText(AppContext.BaseDirectory + "../../../../src/schema.sql")
				+ "UPDATE Parametro SET ParmValor = @port WHERE ParmCod = 'MAILPUERTO';"
				+ "UPDATE Parametro SET ParmValor = @dir WHERE ParmCod = 'MAILCARPETAENVIOADJUNTOS';"
				+ "INSERT INTO FEFactura VALUES (1, 10, @ayer, 1, 'Acme', 'h'), (1, 11, @ayer, 1, 'Acme', 'h'), (2, 20, @ayer, 1, 'Otra', 'h'),"
				+ " (1, 12, @ayer, 0, 'Acme', 'h'), (1, 13, @hoy, 1, 'Acme', 'h');";
			// The port is stored as text, since ParmValor is read as text and parsed later.
			cmd.Parameters.AddWithValue("@port", smtp.Configuration.Port.ToString());
			cmd.Parameters.AddWithValue("@dir", dir);
			// Dates are written as yyyy-MM-dd, the same form the cursors bind.
			cmd.Parameters.AddWithValue("@ayer", DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"));
			cmd.Parameters.AddWithValue("@hoy", DateTime.Today.ToString("yyyy-MM-dd"));
			cmd.ExecuteNonQuery();
		}
		config = dir + "client.config";
		// A relative name, resolved against this config file's folder.
		File.WriteAllText(config, "Default=test.db\n");
	}

	public void Dispose( ) => smtp.Stop();

	[Fact]
	public void Main_mails_the_pdf_of_each_external_invoice_of_the_company_and_date( )
	{
		// Invoice 20 is another company's, 12 is not external and 13 is dated today, so only 10
		// and 11 should be mailed.
		Assert.Equal(0, aenviarcfeexternos.Main(new[] {"1", "1", "to@example.com", "\\config:" + config}));
		// Arrival order is not fixed, so the ids are sorted before comparing.
		Assert.Equal(new long[] {10, 11}, smtp.ReceivedEmail.Select(m => Check(m)).Order());
	}

	long Check( SmtpMessage m )
	{
		Assert.Equal("Facturas electronicas de la empresa :Acme. rebibidas el: " + DateTime.Today.AddDays(-1).ToString("dd'/'MM'/'yy"), m.Subject);
		// Each mail must carry exactly one attachment, parsed from the raw MIME text.
		MimePart pdf = (MimePart)MimeMessage.Load(new MemoryStream(Encoding.ASCII.GetBytes(m.Data))).Attachments.Single();
		MemoryStream bytes = new MemoryStream();
		pdf.Content.DecodeTo(bytes);
		// The id comes from the name Reci-fact-<id>.pdf and is cross-checked against the
		// "Factura:" line that rcomprobantecfeinternal writes.
		long id = long.Parse(pdf.FileName.Replace("Reci-fact-", "").Replace(".pdf", ""));
		Assert.Contains("Factura: " + id, PdfDocument.Open(bytes.ToArray()).GetPage(1).Text);
		return id;
	}

	[Fact]
	public void executeSubmit_returns_and_the_mails_follow( )
	{
		// executeSubmit takes no config switch, so the static name is set here. This shared
		// setting is why the tests cannot run in parallel.
		Config.ConfigFileName = config;
		new aenviarcfeexternos().executeSubmit(1, 1, "to@example.com");
		// The test polls for up to 200 × 50 ms, which is 10 s.
		for ( int i = 0 ; i < 200 && smtp.ReceivedEmailCount < 2 ; i++ ) Thread.Sleep(50);
		Assert.Equal(2, smtp.ReceivedEmailCount);
	}

	[Fact]
	public void Errors_a_missing_database_fails_the_run_and_an_empty_recipient_only_the_mail( )
	{
		File.WriteAllText(dir + "missing.config", "Default=missing.db\n");
		// The connection opens with Mode=ReadWrite, which does not create a missing file, so
		// opening fails and the run returns 1.
		Assert.Equal(1, aenviarcfeexternos.Main(new[] {"1", "1", "to@example.com", "\\config:" + dir + "missing.config"}));
		// With an empty recipient the run still returns 0 and writes the PDF, but no mail arrives.
		Assert.Equal(0, aenviarcfeexternos.Main(new[] {"1", "1", "", "\\config:" + config}));
		Assert.True(File.Exists(dir + "Reci-fact-10.pdf"));
		Assert.Equal(0, smtp.ReceivedEmailCount);
		IGxContext context = new GxContext();
		// The stores come from whichever file Config.ConfigFileName names at this point.
		DataStoreUtil.LoadDataStores(context);
		string asunto = "", body = "";
		short cantidad = 0;
		// With an empty recipient and an existing attachment, the call reports an error with a
		// message and leaves the counter at 0.
		new enviarcorreodatosenparam(context).execute(1, "", dir + "Reci-fact-10.pdf", "", "", "", "", ref asunto, ref body, ref cantidad, out bool error, out string errorMsg);
		Assert.True(error);
		Assert.NotEqual("", errorMsg);
		Assert.Equal(0, cantidad);
	}
}
