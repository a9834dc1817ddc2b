// Stand-in for the GeneXus .NET runtime, which no registry serves here: only the members that src/ calls.
// Data stores are SQLite files (Microsoft.Data.Sqlite) named in the settings file as Name=file lines.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Data.Sqlite;
using GeneXus.Configuration;
using GeneXus.Data;
using GeneXus.Data.NTier;
using GeneXus.Data.NTier.ADO;
namespace GeneXus.Configuration
{
	public static class Config
	{
		public static string ConfigFileName = "client.config";
	}
}
namespace GeneXus.Application
{
	public interface IGxContext
	{
		IGxDataStore GetDataStore( string id );
		void SetDefaultTheme( string theme );
		void SetSubmitInitialConfig( IGxContext context );
		void CloseConnections( );
		short Gx_err { get; set; }
		LocalUtil localUtil { get; }
	}

	public class GxContext : IGxContext
	{
		public Dictionary<string, IGxDataStore> stores = new Dictionary<string, IGxDataStore>();
		public IGxDataStore GetDataStore( string id ) => stores.GetValueOrDefault(id);
		public void SetDefaultTheme( string theme ) { }
		// The configuration is static (Config), so a submitted instance already shares it.
		public void SetSubmitInitialConfig( IGxContext context ) { }
		public void CloseConnections( )
		{
			foreach ( IGxDataStore ds in stores.Values ) ((GxDataStore)ds).Close();
		}
		public short Gx_err { get; set; }
		public LocalUtil localUtil { get; } = new LocalUtil();
	}

	public class LocalUtil
	{
		// Picture 2: day, month and two-digit year, joined by the separator.
		public string DToC( DateTime d, int picture, string sep ) => string.Join(sep, d.ToString("dd"), d.ToString("MM"), d.ToString("yy"));
	}
}
namespace GeneXus.Procedure
{
	public abstract class GXProcedure
	{
		public GeneXus.Application.IGxContext context;
		public bool IsMain;
		public abstract void initialize( );
		public void exitApplication( ) { }
	}
}
namespace GeneXus.Data
{
	public interface IGxDataStore { }

	public static class GxErrorMask
	{
		public const int GX_NOMASK = 0, GX_MASKLOOPLOCK = 1;
	}

	public static class DataStoreUtil
	{
		// Relative file names are taken from the settings file's folder.
		public static void LoadDataStores( GeneXus.Application.IGxContext context )
		{
			string dir = Path.GetDirectoryName(Path.GetFullPath(Config.ConfigFileName));
			foreach ( string line in File.ReadAllLines(Config.ConfigFileName) )
			{
				string[] kv = line.Split('=', 2);
				if ( kv.Length == 2 ) ((GeneXus.Application.GxContext)context).stores[kv[0].Trim()] = new GxDataStore(Path.Combine(dir, kv[1].Trim()));
			}
		}
	}
}
namespace GeneXus.Data.NTier.ADO
{
	// The file is opened at first use, so a store that nothing reads needs no file.
	public class GxDataStore : IGxDataStore
	{
		string file;
		SqliteConnection conn;
		public GxDataStore( string file ) { this.file = file; }
		public SqliteConnection Connection
		{
			get
			{
				if ( conn == null )
				{
					conn = new SqliteConnection("Data Source=" + file + ";Mode=ReadWrite");
					conn.Open();
				}
				return conn;
			}
		}
		public void Close( ) { conn?.Dispose(); conn = null; }
	}
}
namespace GeneXus.Data.NTier
{
	public interface ICursor { }
	public interface IFieldGetter
	{
		short getShort( int i );
		long getLong( int i );
		string getVarchar( int i );
		DateTime getGXDate( int i );
		bool wasNull( int i );
	}
	public interface IFieldSetter
	{
		void SetParameter( int i, object value );
	}
	public interface IDataStoreHelper
	{
		ICursor[] getCursors( );
		void getResults( int cursor, IFieldGetter rslt, Object[] buf );
		void setParameters( int cursor, IFieldSetter stmt, Object[] parms );
	}
	public class DataStoreHelperBase { }

	public class CursorDef
	{
		public string sql;
		public Object[] parms;
		public CursorDef( string name, string sql, bool a, int errMask, bool b, IDataStoreHelper helper, Object[] parms, int c, int d, bool e, bool f )
		{
			this.sql = sql;
			this.parms = parms;
		}
	}

	// A cursor reads its rows and binds its parameters by the names in its CursorDef.
	public class Cursor : ICursor, IFieldGetter, IFieldSetter
	{
		public CursorDef def;
		public SqliteCommand cmd;
		public SqliteDataReader reader;
		public int status;
		public Cursor( CursorDef def ) { this.def = def; }
		object Value( int i ) => reader.IsDBNull(i - 1) ? null : reader.GetValue(i - 1);
		public short getShort( int i ) => Convert.ToInt16(Value(i));
		public long getLong( int i ) => Convert.ToInt64(Value(i));
		public string getVarchar( int i ) => Convert.ToString(Value(i));
		public DateTime getGXDate( int i ) => Value(i) == null ? DateTime.MinValue : reader.GetDateTime(i - 1);
		public bool wasNull( int i ) => reader.IsDBNull(i - 1);
		// Dates are stored and bound as yyyy-MM-dd text.
		public void SetParameter( int i, object value ) => cmd.Parameters.AddWithValue((string)((Object[])def.parms[i - 1])[0], value is DateTime d ? d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : value);
	}
	public class ForEachCursor : Cursor
	{
		public ForEachCursor( CursorDef def ) : base(def) { }
	}

	public interface IDataStoreProvider
	{
		void execute( int cursor, Object[] parms );
		int getStatus( int cursor );
		void readNext( int cursor );
		void close( int cursor );
	}

	// Runs each cursor's SQL on the Default data store; status 101 means past the last row.
	public class DataStoreProvider : IDataStoreProvider
	{
		GeneXus.Application.IGxContext context;
		IDataStoreHelper helper;
		Object[][] buffers;
		ICursor[] cursors;
		public DataStoreProvider( GeneXus.Application.IGxContext context, IDataStoreHelper helper, Object[][] buffers )
		{
			this.context = context;
			this.helper = helper;
			this.buffers = buffers;
			cursors = helper.getCursors();
		}
		public void execute( int cursor, Object[] parms )
		{
			Cursor c = (Cursor)cursors[cursor];
			c.cmd = ((GxDataStore)context.GetDataStore("Default")).Connection.CreateCommand();
			// SQLite has no table hints; the rest of the SQL runs as written.
			c.cmd.CommandText = c.def.sql.Replace(" WITH (NOLOCK)", "");
			helper.setParameters(cursor, c, parms);
			c.reader = c.cmd.ExecuteReader();
			readNext(cursor);
		}
		public int getStatus( int cursor ) => ((Cursor)cursors[cursor]).status;
		public void readNext( int cursor )
		{
			Cursor c = (Cursor)cursors[cursor];
			c.status = c.reader.Read() ? 0 : 101;
			if ( c.status == 0 ) helper.getResults(cursor, c, buffers[cursor]);
		}
		public void close( int cursor )
		{
			Cursor c = (Cursor)cursors[cursor];
			c.reader?.Dispose();
			c.cmd?.Dispose();
		}
	}
}
namespace GeneXus.Utils
{
	public static class NumberUtil
	{
		public static decimal Val( string s, string point ) => decimal.TryParse(s.Replace(point, "."), NumberStyles.Float, CultureInfo.InvariantCulture, out decimal d) ? d : 0;
	}
	public static class StringUtil
	{
		public static string Trim( string s ) => s.Trim();
		public static string Str( decimal v, int length, int decimals ) => Math.Round(v, decimals).ToString("F" + decimals, CultureInfo.InvariantCulture).PadLeft(length);
	}
	public static class DateTimeUtil
	{
		public static DateTime DAdd( DateTime d, int days ) => d.AddDays(days);
		public static DateTime ServerDate( GeneXus.Application.IGxContext context, string dataStore ) => DateTime.Today;
	}
	public static class GXUtil
	{
		// Stands in for the system event log: one line on standard error.
		public static void SaveToEventLog( string source, Exception e ) => Console.Error.WriteLine(source + ": " + e.Message);
	}
}
