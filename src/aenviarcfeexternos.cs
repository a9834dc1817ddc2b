/*
 * Looks up one company's external invoices registered on a single day, a given number of days
 * before the server date, builds a PDF for each, and hands it to a mail-sending procedure. Main
 * and executeCmdLine parse string arguments into the three parameters, execute runs on the
 * caller's thread, and executeSubmit queues the work on the thread pool. Each path stores the
 * parameters in fields, calls initialize to allocate the row buffers and the data-store provider,
 * and then runs executePrivate. executePrivate walks cursor P00CS2, whose SQL and column mapping
 * live in aenviarcfeexternos__default, and finishes by calling cleanup.
 */
using System;
using System.Collections;
using System.Data;
using GeneXus.Application;
using GeneXus.Configuration;
using GeneXus.Data;
using GeneXus.Data.NTier;
using GeneXus.Data.NTier.ADO;
using GeneXus.Procedure;
using GeneXus.Utils;
namespace GeneXus.Programs
{
	public class aenviarcfeexternos : GXProcedure
	{
		public static int Main( string[] args )
		{
			try
			{
				ArrayList parms = new ArrayList();
				foreach ( string arg in args )
				{
					// Arguments with the config prefix set the configuration file and are dropped,
					// so only the remaining arguments count as positional parameters.
					if ( arg.StartsWith( "\\config:" ) ) Config.ConfigFileName = arg.Substring(8);
					else parms.Add(arg);
				}
				args = (string[])parms.ToArray(typeof(string));
				long aP0_EmpresaId;
				short aP1_diasatras;
				string aP2_tomodif;
				if ( 0 < args.Length )
				{
					// Val parses with "." as the decimal separator, and the cast truncates any
					// fraction, so "15.9" becomes company 15.
					aP0_EmpresaId = (long)(NumberUtil.Val( args[0], "."));
				}
				else
				{
					// A missing argument gives 0, and a company id of 0 matches only rows whose
					// EmpresaId is 0.
					aP0_EmpresaId = 0;
				}
				if ( 1 < args.Length )
				{
					aP1_diasatras = (short)(NumberUtil.Val( args[1], "."));
				}
				else
				{
					aP1_diasatras = 0;
				}
				if ( 2 < args.Length )
				{
					aP2_tomodif = args[2];
				}
				else
				{
					aP2_tomodif = "";
				}
				new aenviarcfeexternos().execute( aP0_EmpresaId,  aP1_diasatras,  aP2_tomodif );
				// Returns 0 on success and 1 on any exception, after logging it.
				return 0 ;
			}
			catch ( System.Exception e )
			{
				GXUtil.SaveToEventLog( "Design", e);
				Console.WriteLine( e.ToString());
				return 1 ;
			}
		}

		public void executeCmdLine( string[] args )
		{
			long aP0_EmpresaId;
			short aP1_diasatras;
			string aP2_tomodif;
			if ( 0 < args.Length )
			{
				aP0_EmpresaId = (long)(NumberUtil.Val( args[0], "."));
			}
			else
			{
				aP0_EmpresaId = 0;
			}
			if ( 1 < args.Length )
			{
				aP1_diasatras = (short)(NumberUtil.Val( args[1], "."));
			}
			else
			{
				aP1_diasatras = 0;
			}
			if ( 2 < args.Length )
			{
				aP2_tomodif = args[2];
			}
			else
			{
				aP2_tomodif = "";
			}
			execute( aP0_EmpresaId,  aP1_diasatras,  aP2_tomodif );
		}

		public aenviarcfeexternos( )
		{
			// This instance owns its own context, so IsMain is true and cleanup will close its
			// connections.
			context = new GxContext( );
			DataStoreUtil.LoadDataStores( context);
			dsCouldAPP = context.GetDataStore("CouldAPP");
			dsDefault = context.GetDataStore("Default");
			IsMain = true;
			context.SetDefaultTheme("Classic");
		}

		public aenviarcfeexternos( IGxContext context )
		{
			// The caller's context is shared here, so IsMain is false and its connections are left
			// open for the caller.
			this.context = context;
			IsMain = false;
			dsCouldAPP = context.GetDataStore("CouldAPP");
			dsDefault = context.GetDataStore("Default");
		}

		public void release( )
		{
		}

		public void execute( long aP0_EmpresaId ,
							 short aP1_diasatras ,
							 string aP2_tomodif )
		{
			this.AV12EmpresaId = aP0_EmpresaId;
			this.AV18diasatras = aP1_diasatras;
			this.AV11tomodif = aP2_tomodif;
			// initialize must run before executePrivate, because it creates pr_default and the
			// buffers the cursor fills.
			initialize();
			executePrivate();
		}

		public void executeSubmit( long aP0_EmpresaId ,
								   short aP1_diasatras ,
								   string aP2_tomodif )
		{
			aenviarcfeexternos objaenviarcfeexternos;
			objaenviarcfeexternos = new aenviarcfeexternos();
			objaenviarcfeexternos.AV12EmpresaId = aP0_EmpresaId;
			objaenviarcfeexternos.AV18diasatras = aP1_diasatras;
			objaenviarcfeexternos.AV11tomodif = aP2_tomodif;
			// The new instance gets its own context but copies the submitting context's settings
			// before the work is queued.
			objaenviarcfeexternos.context.SetSubmitInitialConfig(context);
			objaenviarcfeexternos.initialize();
			// The callback runs on a pool thread, so exceptions are caught and logged in
			// executePrivateCatch instead of reaching the submitter.
			System.Threading.ThreadPool.QueueUserWorkItem( new System.Threading.WaitCallback( executePrivateCatch ),objaenviarcfeexternos);
		}

		private void executePrivateCatch( Object stateInfo )
		{
			try
			{
				((aenviarcfeexternos)stateInfo).executePrivate();
			}
			catch ( System.Exception e )
			{
				GXUtil.SaveToEventLog( "Design", e);
				Console.WriteLine( e.ToString());
			}
		}

		void executePrivate( )
		{
			// Subtracts diasatras days from the server date, for example 3 gives three days ago
			// and 0 gives today.
			AV9FEFechaAlta = DateTimeUtil.DAdd( DateTimeUtil.ServerDate( context, "DEFAULT"), -AV18diasatras);
			/* Using cursor P00CS2 */
			pr_default.execute(0, new Object[] {AV12EmpresaId, AV9FEFechaAlta});
			// Status 101 marks the end of the cursor, so the loop reads one row per pass until no
			// rows remain.
			while ( (pr_default.getStatus(0) != 101) )
			{
				// Each row is copied from the one-element buffers into the A fields, and the n
				// flags record which nullable columns were null.
				A310FEFacturaEsExterna = P00CS2_A310FEFacturaEsExterna[0];
				n310FEFacturaEsExterna = P00CS2_n310FEFacturaEsExterna[0];
				A2FEFechaAlta = P00CS2_A2FEFechaAlta[0];
				A1EmpresaId = P00CS2_A1EmpresaId[0];
				A231FEHash = P00CS2_A231FEHash[0];
				n231FEHash = P00CS2_n231FEHash[0];
				A15FEEMIRznSoc = P00CS2_A15FEEMIRznSoc[0];
				n15FEEMIRznSoc = P00CS2_n15FEEMIRznSoc[0];
				A3FECabId = P00CS2_A3FECabId[0];
				new prcgetparm(context).execute( "MAILCARPETAENVIOADJUNTOS", out  GXt_char1) ;
				// With a folder parameter "out/" and invoice id 42, the name becomes
				// "out/Reci-fact-42.pdf", and trimming removes padding from the folder value and
				// the number text.
				AV13NombrePdf = StringUtil.Trim( GXt_char1) + "Reci-fact-" + StringUtil.Trim( StringUtil.Str( A3FECabId, 15, 0)) + ".pdf";
				new prcdebugfile(context ).execute(  AV22Pgmname,  "Nombre PDF: " + AV13NombrePdf) ;
				// Values are passed by ref, so the fields hold whatever this procedure leaves in
				// them after the call.
				new rcomprobantecfeinternal(context ).execute( ref  A1EmpresaId, ref  A2FEFechaAlta, ref  A3FECabId, ref  AV13NombrePdf, ref  A231FEHash) ;
				AV14archivoadjunto = "";
				// The date in the subject comes from the query date AV9FEFechaAlta, formatted with
				// "/" separators, not from the row.
				AV15asunto = "Facturas electronicas de la empresa :" + StringUtil.Trim( A15FEEMIRznSoc) + ". rebibidas el: " + context.localUtil.DToC( AV9FEFechaAlta, 2, "/");
				AV16body = "";
				GXt_int2 = 0;
				// The third argument is the PDF name, the attachment argument is empty, and
				// AV11tomodif is forwarded unchanged.
				new enviarcorreodatosenparam(context ).execute(  A1EmpresaId,  AV11tomodif,  AV13NombrePdf,  AV14archivoadjunto,  "",  "",  "",  ref  AV15asunto,  ref  AV16body,  ref  GXt_int2, out AV10Error1, out AV17errorMsg) ;
				// Advancing the cursor at the end of each pass keeps the loop condition above in
				// step with the current row.
				pr_default.readNext(0);
			}
			pr_default.close(0);
			// cleanup runs only after the loop and close complete, so an exception inside the loop
			// skips it.
			cleanup();
		}

		public void cleanup( )
		{
			CloseOpenCursors();
			if ( IsMain )
			{
				// Connections are closed only when this instance created its own context.
				context.CloseConnections();
			}
			exitApplication();
		}

		protected void CloseOpenCursors( )
		{
		}

		public override void initialize( )
		{
			AV9FEFechaAlta = DateTime.MinValue;
			P00CS2_A310FEFacturaEsExterna = new short[1] ;
			P00CS2_n310FEFacturaEsExterna = new bool[] {false} ;
			P00CS2_A2FEFechaAlta = new DateTime[] {DateTime.MinValue} ;
			P00CS2_A1EmpresaId = new long[1] ;
			P00CS2_A231FEHash = new string[] {""} ;
			P00CS2_n231FEHash = new bool[] {false} ;
			P00CS2_A15FEEMIRznSoc = new string[] {""} ;
			P00CS2_n15FEEMIRznSoc = new bool[] {false} ;
			P00CS2_A3FECabId = new long[1] ;
			A2FEFechaAlta = DateTime.MinValue;
			A231FEHash = "";
			A15FEEMIRznSoc = "";
			AV13NombrePdf = "";
			GXt_char1 = "";
			AV22Pgmname = "";
			AV14archivoadjunto = "";
			AV15asunto = "";
			AV16body = "";
			AV17errorMsg = "";
			// The buffer order in this array must match the buf indexes used in getResults,
			// because that method writes by position.
			pr_default = new DataStoreProvider(context, new aenviarcfeexternos__default(),
				new Object[][] {
					new Object[] {
					P00CS2_A310FEFacturaEsExterna, P00CS2_n310FEFacturaEsExterna, P00CS2_A2FEFechaAlta, P00CS2_A1EmpresaId, P00CS2_A231FEHash, P00CS2_n231FEHash, P00CS2_A15FEEMIRznSoc, P00CS2_n15FEEMIRznSoc, P00CS2_A3FECabId
					}
				}
			);
			/* GeneXus formulas. */
			AV22Pgmname = "AEnviarCFEExternos";
			context.Gx_err = 0;
		}

		private short AV18diasatras ;
		private short A310FEFacturaEsExterna ;
		private short GXt_int2 ;
		private long AV12EmpresaId ;
		private long A1EmpresaId ;
		private long A3FECabId ;
		private string GXt_char1 ;
		private string AV22Pgmname ;
		private DateTime AV9FEFechaAlta ;
		private DateTime A2FEFechaAlta ;
		private bool n310FEFacturaEsExterna ;
		private bool n231FEHash ;
		private bool n15FEEMIRznSoc ;
		private bool AV10Error1 ;
		private string AV11tomodif ;
		private string A231FEHash ;
		private string A15FEEMIRznSoc ;
		private string AV13NombrePdf ;
		private string AV14archivoadjunto ;
		private string AV15asunto ;
		private string AV16body ;
		private string AV17errorMsg ;
		private IGxDataStore dsCouldAPP ;
		private IGxDataStore dsDefault ;
		private IDataStoreProvider pr_default ;
		private short[] P00CS2_A310FEFacturaEsExterna ;
		private bool[] P00CS2_n310FEFacturaEsExterna ;
		private DateTime[] P00CS2_A2FEFechaAlta ;
		private long[] P00CS2_A1EmpresaId ;
		private string[] P00CS2_A231FEHash ;
		private bool[] P00CS2_n231FEHash ;
		private string[] P00CS2_A15FEEMIRznSoc ;
		private bool[] P00CS2_n15FEEMIRznSoc ;
		private long[] P00CS2_A3FECabId ;
	}

	public class aenviarcfeexternos__default : DataStoreHelperBase, IDataStoreHelper
	{
		public ICursor[] getCursors( )
		{
			cursorDefinitions();
			return new Cursor[] {
				new ForEachCursor(def[0])
			};
		}

		/// <summary>
		/// The definitions are static and built lazily once, so every instance reuses the same
		/// cursor definitions.
		/// </summary>
		private static CursorDef[] def;
		private void cursorDefinitions( )
		{
			if ( def == null )
			{
				Object[] prmP00CS2 ;
				prmP00CS2 = new Object[] {
				new Object[] {"@AV12EmpresaId",SqlDbType.Decimal,18,0} ,
				new Object[] {"@AV9FEFechaAlta",SqlDbType.DateTime,8,0}
				} ;
				 // The query keeps only rows whose FEFechaAlta equals the parameter exactly, with
				 // FEFacturaEsExterna = 1, read WITH (NOLOCK) and ordered by company, date and
				 // invoice id.
				 def = new CursorDef[] {
					new CursorDef("P00CS2", "SELECT [FEFacturaEsExterna], [FEFechaAlta], [EmpresaId], [FEHash], [FEEMIRznSoc], [FECabId] FROM [FEFactura] WITH (NOLOCK) WHERE ([EmpresaId] = @AV12EmpresaId and [FEFechaAlta] = @AV9FEFechaAlta) AND ([FEFacturaEsExterna] = 1) ORDER BY [EmpresaId], [FEFechaAlta], [FECabId] ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP00CS2,100, 0, true, false )
				};
			 }
		}

		public void getResults( int cursor ,
								IFieldGetter rslt ,
								Object[] buf )
		{
			switch ( cursor )
			{
				// Column ordinals start at 1, and only FEFacturaEsExterna, FEHash and FEEMIRznSoc
				// get null flags, stored in the slot after each value.
				case 0 :
					((short[]) buf[0])[0] = rslt.getShort(1);
					((bool[]) buf[1])[0] = rslt.wasNull(1);
					((DateTime[]) buf[2])[0] = rslt.getGXDate(2);
					((long[]) buf[3])[0] = rslt.getLong(3);
					((string[]) buf[4])[0] = rslt.getVarchar(4);
					((bool[]) buf[5])[0] = rslt.wasNull(4);
					((string[]) buf[6])[0] = rslt.getVarchar(5);
					((bool[]) buf[7])[0] = rslt.wasNull(5);
					((long[]) buf[8])[0] = rslt.getLong(6);
					return;
			}
		}

		public void setParameters( int cursor ,
									IFieldSetter stmt ,
									Object[] parms )
		{
			switch ( cursor )
			{
				case 0 :
					// Parameter 1 takes the company id and parameter 2 the date, in the order they
					// were passed to pr_default.execute.
					stmt.SetParameter(1, (long)parms[0]);
					stmt.SetParameter(2, (DateTime)parms[1]);
					return;
			}
		}

	}

}
