/*
 * Records timestamped trace lines tagged with a program name.
 */
using System;
using System.IO;
using GeneXus.Application;
using GeneXus.Procedure;
namespace GeneXus.Programs
{
	public class prcdebugfile : GXProcedure
	{
		public prcdebugfile( IGxContext context )
		{
			this.context = context;
			IsMain = false;
		}

		// Appends one line to debug.log in the working folder.
		public void execute( string aP0_Pgmname ,
							 string aP1_Texto )
		{
			initialize();
			// AppendAllText creates the file when it is absent and opens and closes it on every
			// call, so no line stays buffered.
			File.AppendAllText( "debug.log", DateTime.Now.ToString( "yyyy-MM-dd HH:mm:ss ") + aP0_Pgmname + ": " + aP1_Texto + Environment.NewLine);
		}

		public override void initialize( )
		{
		}
	}

}
