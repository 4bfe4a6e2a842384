// SQL Server stand-in for DorreVan (Sql.cs): runs what arrives over TDS in SQLite and answers with TDS
// result tokens. It does only what the site's working jobs send: SQL batches and sp_executesql calls with
// NVARCHAR/INTN/BITN/FLTN/DATETIMN/DATETIME2N (and a few kin) parameters; result columns go out as
// INTN, BITN, FLTN, DATETIMN or NVARCHAR, chosen from the column's declared T-SQL type or its values.
using System.Globalization;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

sealed partial class Session
{
	public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
	static readonly DateTime Epoch1900 = new(1900, 1, 1);

	enum Kind { Int, Bit, Float, Date, Str }

	sealed class Column
	{
		public string Name;
		public Kind Kind;
		public int Size; // INTN: 4 or 8 bytes; NVARCHAR: max bytes, 0xFFFF = nvarchar(max) sent as PLP
	}

	// SQL_BATCH: ALL_HEADERS (its first DWORD is its total length), then the statement text in UTF-16.
	Tds Batch(byte[] msg)
	{
		int start = BitConverter.ToInt32(msg, 0);
		var t = new Tds();
		Execute(t, Encoding.Unicode.GetString(msg, start, msg.Length - start), null, 0xFD);
		return t;
	}

	// RPC: ALL_HEADERS, procedure name or id, option flags, then parameters (name, status, TYPE_INFO, value).
	Tds Rpc(byte[] msg)
	{
		var r = new Reader(msg, BitConverter.ToInt32(msg, 0));
		int nameLength = r.U16();
		string proc = nameLength == 0xFFFF ? "#" + r.U16() : r.Str(nameLength);
		r.U16();
		var args = new List<(string Name, object Value)>();
		while (r.More && r.Peek < 0x80) // 0x80 / 0xFF would start a further RPC in the batch
		{
			string name = r.Str(r.U8());
			r.U8(); // status flags (by-ref / default): output parameters are not returned
			args.Add((name, r.Value()));
		}
		if (proc != "#10" && !proc.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase))
			throw new InvalidOperationException("Could not find stored procedure '" + proc + "'.");
		if (args.Count == 0 || args[0].Value is not string sql)
			throw new InvalidOperationException("Procedure or function 'sp_executesql' expects parameter '@statement', which was not supplied.");
		var t = new Tds();
		Execute(t, sql, args.Skip(2), 0xFF); // args[1] is the declaration string: SQLite needs no types
		return t.U8(0x79).U32(0).Done(0xFE, 0, 0, 0); // RETURNSTATUS 0, DONEPROC
	}

	void Execute(Tds t, string sql, IEnumerable<(string Name, object Value)> args, byte doneToken)
	{
		db ??= Program.OpenDatabase();
		using var cmd = db.CreateCommand();
		cmd.CommandText = sql;
		foreach (var (name, value) in args ?? Enumerable.Empty<(string, object)>())
			cmd.Parameters.AddWithValue(name.StartsWith('@') ? name : "@" + name, value);
		var sets = new List<(Column[] Cols, List<object[]> Rows)>();
		int affected;
		using (var reader = cmd.ExecuteReader())
		{
			do
			{
				if (reader.FieldCount > 0)
					sets.Add(ReadSet(reader));
			} while (reader.NextResult());
			affected = reader.RecordsAffected;
		}
		bool tail = affected >= 0 || sets.Count == 0;
		for (int i = 0; i < sets.Count; i++)
		{
			WriteSet(t, sets[i].Cols, sets[i].Rows);
			bool more = doneToken == 0xFF || i < sets.Count - 1 || tail;
			t.Done(doneToken, 0x10 | (more ? 0x01 : 0), 0xC1, sets[i].Rows.Count); // DONE_COUNT, SELECT
		}
		if (tail)
		{
			string verb = sql.TrimStart().Split(' ', '\t', '\r', '\n')[0].ToLowerInvariant();
			int curCmd = verb == "update" ? 0xC5 : verb == "delete" ? 0xC4 : 0xC3;
			t.Done(doneToken, (affected >= 0 ? 0x10 : 0) | (doneToken == 0xFF ? 0x01 : 0), curCmd, Math.Max(affected, 0));
		}
	}

	static (Column[], List<object[]>) ReadSet(SqliteDataReader r)
	{
		var types = new string[r.FieldCount];
		for (int i = 0; i < types.Length; i++)
			types[i] = r.GetDataTypeName(i).ToLowerInvariant(); // declared type; for an expression, its first value's
		var rows = new List<object[]>();
		while (r.Read())
		{
			var row = new object[r.FieldCount];
			r.GetValues(row);
			rows.Add(row);
		}
		var cols = new Column[types.Length];
		for (int i = 0; i < cols.Length; i++)
			cols[i] = Describe(r.GetName(i), types[i], rows.Select(row => row[i]).Where(v => v is not DBNull).ToList());
		return (cols, rows);
	}

	static Column Describe(string name, string type, List<object> values)
	{
		var c = new Column { Name = name };
		Kind? k = type.Contains("int") ? Kind.Int : type.Contains("bit") || type.Contains("bool") ? Kind.Bit
			: type.Contains("date") || type.Contains("time") ? Kind.Date
			: type.Contains("real") || type.Contains("floa") || type.Contains("doub") || type.Contains("dec") || type.Contains("num") || type.Contains("money") ? Kind.Float
			: type.Contains("char") || type.Contains("text") || type.Contains("clob") ? Kind.Str : null;
		c.Kind = k ?? (values.FirstOrDefault() switch { long => Kind.Int, double => Kind.Float, _ => Kind.Str });
		if (c.Kind == Kind.Int)
			c.Size = type.Contains("big") || values.Any(v => Convert.ToInt64(v, Inv) is < int.MinValue or > int.MaxValue) ? 8 : 4;
		if (c.Kind == Kind.Str)
		{
			int longest = values.Count == 0 ? 0 : values.Max(v => Text(v).Length * 2);
			Match n = Regex.Match(type, @"\((\d+)\)");
			int declared = n.Success ? int.Parse(n.Groups[1].Value) * 2 : 0;
			c.Size = longest > 8000 || type.Contains("(max)") ? 0xFFFF : declared >= Math.Max(longest, 2) && declared <= 8000 ? declared : 8000;
		}
		return c;
	}

	// COLMETADATA, then one ROW token per row.
	static void WriteSet(Tds t, Column[] cols, List<object[]> rows)
	{
		t.U8(0x81).U16(cols.Length);
		foreach (Column c in cols)
		{
			t.U32(0).U16(0x0009); // user type; flags: nullable, updatable unknown
			_ = c.Kind switch
			{
				Kind.Int => t.U8(0x26).U8(c.Size),
				Kind.Bit => t.U8(0x68).U8(1),
				Kind.Float => t.U8(0x6D).U8(8),
				Kind.Date => t.U8(0x6F).U8(8),
				_ => t.U8(0xE7).U16(c.Size).Bytes(Collation),
			};
			t.BVarChar(c.Name);
		}
		foreach (object[] row in rows)
		{
			t.U8(0xD1);
			for (int i = 0; i < cols.Length; i++)
				WriteValue(t, cols[i], row[i]);
		}
	}

	static void WriteValue(Tds t, Column c, object v)
	{
		if (v is DBNull)
		{
			_ = c.Kind != Kind.Str ? t.U8(0) : c.Size == 0xFFFF ? t.U64(-1) : t.U16(0xFFFF);
			return;
		}
		switch (c.Kind)
		{
			case Kind.Int:
				long x = Convert.ToInt64(v, Inv);
				_ = c.Size == 8 ? t.U8(8).U64(x) : t.U8(4).U32(x);
				break;
			case Kind.Bit:
				t.U8(1).U8(v switch { string s => s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase), _ => Convert.ToDouble(v, Inv) != 0 } ? 1 : 0);
				break;
			case Kind.Float:
				t.U8(8).U64(BitConverter.DoubleToInt64Bits(Convert.ToDouble(v, Inv)));
				break;
			case Kind.Date: // DATETIME: days since 1900-01-01, then 1/300 s since midnight
				DateTime d = v is string ds ? DateTime.Parse(ds, Inv) : Convert.ToDateTime(v, Inv);
				long ticks = (long)Math.Round(d.TimeOfDay.Ticks * 3 / 100000.0);
				int days = (d.Date - Epoch1900).Days;
				if (ticks >= 300L * 86400) { ticks = 0; days++; }
				t.U8(8).U32(days).U32(ticks);
				break;
			default:
				byte[] b = Encoding.Unicode.GetBytes(Text(v));
				if (c.Size != 0xFFFF)
					t.U16(b.Length).Bytes(b);
				else if (b.Length == 0)
					t.U64(0).U32(0);
				else
					t.U64(b.Length).U32(b.Length).Bytes(b).U32(0); // PLP: total, one chunk, terminator
				break;
		}
	}

	static string Text(object v) => v is byte[] b ? "0x" + Convert.ToHexString(b) : Convert.ToString(v, Inv);

	// Reads RPC parameter data.
	sealed class Reader
	{
		readonly byte[] b;
		int p;

		public Reader(byte[] b, int p) { this.b = b; this.p = p; }
		public bool More => p < b.Length;
		public byte Peek => b[p];
		public int U8() => b[p++];
		public int U16() { int v = BitConverter.ToUInt16(b, p); p += 2; return v; }
		public long U32() { long v = BitConverter.ToUInt32(b, p); p += 4; return v; }
		public ulong U64() { ulong v = BitConverter.ToUInt64(b, p); p += 8; return v; }
		public byte[] Take(int n) { byte[] v = b.AsSpan(p, n).ToArray(); p += n; return v; }
		public string Str(int chars) => Encoding.Unicode.GetString(Take(chars * 2));

		// TYPE_INFO then the value, as a value SQLite binds (DBNull for NULL; dates as 'yyyy-MM-dd HH:mm:ss.fff').
		public object Value()
		{
			int type = U8();
			switch (type)
			{
				case 0x26: case 0x68: case 0x6D: case 0x6F: // INTN, BITN, FLTN, DATETIMN: max length, then length + bytes
				{
					U8();
					byte[] v = Take(U8());
					if (v.Length == 0)
						return DBNull.Value;
					return type switch
					{
						0x26 => v.Length switch { 1 => v[0], 2 => BitConverter.ToInt16(v), 4 => BitConverter.ToInt32(v), _ => BitConverter.ToInt64(v) },
						0x68 => v[0] != 0 ? 1L : 0L,
						0x6D => v.Length == 4 ? BitConverter.ToSingle(v) : BitConverter.ToDouble(v),
						_ => (v.Length == 4
							? Epoch1900.AddDays(BitConverter.ToUInt16(v)).AddMinutes(BitConverter.ToUInt16(v, 2))
							: Epoch1900.AddDays(BitConverter.ToInt32(v)).AddTicks(BitConverter.ToUInt32(v, 4) * 100000L / 3)).ToString(DateFormat, Inv),
					};
				}
				case 0x2A: case 0x28: // DATETIME2N (scale), DATEN: time in 10^-scale s (3 to 5 bytes), then 3-byte day count from 0001-01-01
				{
					int scale = type == 0x2A ? U8() : 7;
					byte[] v = Take(U8());
					if (v.Length == 0)
						return DBNull.Value;
					int tl = v.Length - 3;
					long time = 0;
					for (int i = tl - 1; i >= 0; i--)
						time = time << 8 | v[i];
					int days = v[tl] | v[tl + 1] << 8 | v[tl + 2] << 16;
					return DateTime.MinValue.AddDays(days).AddTicks(time * (long)Math.Pow(10, 7 - scale)).ToString(DateFormat, Inv);
				}
				case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD: // N/VARCHAR, N/CHAR, VARBINARY, BINARY
				{
					int max = U16();
					bool binary = type == 0xA5 || type == 0xAD;
					if (!binary)
						Take(5); // collation
					byte[] v;
					if (max == 0xFFFF) // PLP: total length (all ones = NULL), chunks, zero terminator
					{
						if (U64() == ulong.MaxValue)
							return DBNull.Value;
						var ms = new MemoryStream();
						for (int n; (n = (int)U32()) != 0;)
							ms.Write(Take(n));
						v = ms.ToArray();
					}
					else
					{
						int n = U16();
						if (n == 0xFFFF)
							return DBNull.Value;
						v = Take(n);
					}
					return binary ? v : type is 0xE7 or 0xEF ? Encoding.Unicode.GetString(v) : Encoding.Latin1.GetString(v);
				}
				case 0x6A: case 0x6C: // DECIMALN, NUMERICN: max length, precision, scale; sign byte + magnitude
				{
					U8();
					U8();
					int scale = U8();
					byte[] v = Take(U8());
					if (v.Length == 0)
						return DBNull.Value;
					double d = (double)new BigInteger(v.AsSpan(1), isUnsigned: true) / Math.Pow(10, scale);
					return v[0] == 1 ? d : -d;
				}
				default:
					throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported by this stand-in.");
			}
		}
	}
}
