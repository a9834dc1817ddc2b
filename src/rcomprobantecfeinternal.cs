/*
 * Renders a receipt's fields as text on one A4 page with PdfPig and writes the PDF bytes to the
 * given path.
 */
using System;
using System.IO;
using GeneXus.Application;
using GeneXus.Procedure;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
namespace GeneXus.Programs
{
	public class rcomprobantecfeinternal : GXProcedure
	{
		public rcomprobantecfeinternal( IGxContext context )
		{
			this.context = context;
			IsMain = false;
		}

		// Writes a one-page PDF of the receipt at aP3_NombrePdf.
		public void execute( ref long aP0_EmpresaId ,
							 ref DateTime aP1_FEFechaAlta ,
							 ref long aP2_FECabId ,
							 ref string aP3_NombrePdf ,
							 ref string aP4_FEHash )
		{
			initialize();
			PdfDocumentBuilder builder = new PdfDocumentBuilder();
			PdfDocumentBuilder.AddedFont font = builder.AddStandard14Font( Standard14Font.Helvetica);
			PdfPageBuilder page = builder.AddPage( PageSize.A4);
			// Picture 2 gives dd/MM/yy joined by "/". The numbers are concatenated as plain text.
			string[] lineas = new string[] {"Comprobante CFE", "Empresa: " + aP0_EmpresaId, "Factura: " + aP2_FECabId, "Fecha: " + context.localUtil.DToC( aP1_FEFechaAlta, 2, "/"), "Hash: " + aP4_FEHash};
			for ( int i = 0 ; i < lineas.Length ; i++ )
			{
				// Lines step 20 points downward from y 780 at x 50, so the five lines sit at 780,
				// 760, 740, 720 and 700.
				page.AddText( lineas[i], 12, new PdfPoint( 50, 780 - 20 * i), font);
			}
			// WriteAllBytes replaces any existing file. The ref parameters are returned unchanged.
			File.WriteAllBytes( aP3_NombrePdf, builder.Build());
		}

		public override void initialize( )
		{
		}
	}

}
