/*
 * Reads one parameter's value by its code from the Parametro table. prcgetparm stores the code,
 * builds a data-store provider around a one-slot result buffer, runs cursor 0 and copies out
 * whatever the first row put in that buffer. prcgetparm__default holds the SQL, binds the code and
 * fills the buffer from each row.
 */
using System;
using System.Data;
using GeneXus.Application;
using GeneXus.Data;
using GeneXus.Data.NTier;
using GeneXus.Procedure;
namespace GeneXus.Programs
{
	public class prcgetparm : GXProcedure
	{
		public prcgetparm( IGxContext context )
		{
			this.context = context;
			IsMain = false;
		}

		public void execute( string aP0_ParmCod ,
							 out string aP1_ParmValor )
		{
			// The code is stored before initialize, which leaves it alone. initialize has to run
			// before executePrivate, because it creates pr_default.
			this.AV8ParmCod = aP0_ParmCod;
			initialize();
			executePrivate();
			aP1_ParmValor = this.AV9ParmValor;
		}

		void executePrivate( )
		{
			/* Using cursor P00A2 */
			pr_default.execute(0, new Object[] {AV8ParmCod});
			// With no such parameter the value stays "".
			if ( pr_default.getStatus(0) != 101 )
			{
				// Only the first row is read, so with duplicate codes whichever row the query
				// returns first wins. readNext filled the buffer during execute.
				AV9ParmValor = P00A2_A2ParmValor[0];
			}
			// close disposes the reader and the command.
			pr_default.close(0);
		}

		public override void initialize( )
		{
			AV9ParmValor = "";
			// The provider receives this same array as its buffer, which is how getResults' write
			// becomes visible in the field.
			P00A2_A2ParmValor = new string[] {""} ;
			pr_default = new DataStoreProvider(context, new prcgetparm__default(),
				new Object[][] {
					new Object[] {
					P00A2_A2ParmValor
					}
				}
			);
		}

		private string AV8ParmCod ;
		private string AV9ParmValor ;
		private IDataStoreProvider pr_default ;
		private string[] P00A2_A2ParmValor ;
	}

	public class prcgetparm__default : DataStoreHelperBase, IDataStoreHelper
	{
		public ICursor[] getCursors( )
		{
			cursorDefinitions();
			return new Cursor[] {
				new ForEachCursor(def[0])
			};
		}

		/// <summary>
		/// Static, so the definitions are built once per process and shared by every instance.
		/// </summary>
		private static CursorDef[] def;
		private void cursorDefinitions( )
		{
			if ( def == null )
			{
				Object[] prmP00A2 ;
				// The name in the first entry is the one SetParameter binds, and it has to match
				// the placeholder in the SQL.
				prmP00A2 = new Object[] {
				new Object[] {"@AV8ParmCod",SqlDbType.VarChar,40,0}
				} ;
				def = new CursorDef[] {
					new CursorDef("P00A2", "SELECT [ParmValor] FROM [Parametro] WHERE [ParmCod] = @AV8ParmCod ",false, GxErrorMask.GX_NOMASK, false, this,prmP00A2,1, 0, true, true )
				};
			}
		}

		public void getResults( int cursor ,
								IFieldGetter rslt ,
								Object[] buf )
		{
			switch ( cursor )
			{
				// Column 1 is ParmValor. getVarchar goes through Convert.ToString, so a NULL value
				// comes back as "".
				case 0 :
					((string[]) buf[0])[0] = rslt.getVarchar(1);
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
					// Position 1 selects the first entry of prmP00A2.
					stmt.SetParameter(1, (string)parms[0]);
					return;
			}
		}

	}

}
