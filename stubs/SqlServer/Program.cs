// SQL Server stand-in for DorreVan (Program.cs): a small TCP server on 127.0.0.1 that speaks TDS 7.4 the way
// Mono's managed System.Data.SqlClient expects and hands every statement to SQLite. It does only what the
// site's working jobs send: pre-login without encryption, login, SQL batches, sp_executesql calls with
// parameters, and errors as SQL Server reports them. This file: start-up, packets, pre-login and login.
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

static class Program
{
	static string connectionString;

	static int Main(string[] args)
	{
		if (args.Length != 3)
		{
			Console.Error.WriteLine("usage: dotnet SqlServer.dll <port> <database file> <schema file>");
			return 2;
		}
		int port = int.Parse(args[0]);
		string dbFile = Path.GetFullPath(args[1]);
		connectionString = new SqliteConnectionStringBuilder { DataSource = dbFile, DefaultTimeout = 30 }.ToString();
		if (!File.Exists(dbFile))
		{
			try { CreateDatabase(dbFile, args[2]); }
			catch (Exception e)
			{
				Console.Error.WriteLine("schema " + args[2] + " failed, no database created: " + e.Message);
				return 1;
			}
		}
		var listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port + ", database " + dbFile);
		int spid = 50;
		while (true)
		{
			TcpClient client = listener.AcceptTcpClient();
			var session = new Session(client, (ushort)Interlocked.Increment(ref spid));
			new Thread(session.Run) { IsBackground = true }.Start();
		}
	}

	// A new database file gets the whole schema script (plain CREATE TABLE / INSERT) run against it.
	static void CreateDatabase(string dbFile, string schemaFile)
	{
		string schema = File.ReadAllText(schemaFile);
		try
		{
			using var db = OpenDatabase();
			using var cmd = db.CreateCommand();
			cmd.CommandText = "PRAGMA journal_mode=WAL;"; // readers and the log writer do not block each other
			cmd.ExecuteNonQuery();
			cmd.CommandText = schema;
			cmd.ExecuteNonQuery();
		}
		catch
		{
			SqliteConnection.ClearAllPools();
			foreach (string f in new[] { dbFile, dbFile + "-wal", dbFile + "-shm" })
				File.Delete(f);
			throw;
		}
		Console.WriteLine("created " + dbFile + " from " + schemaFile);
	}

	public static SqliteConnection OpenDatabase()
	{
		var db = new SqliteConnection(connectionString);
		db.Open();
		return db;
	}
}

sealed partial class Session
{
	// SQL_Latin1_General_CP1_CI_AS: LCID 0x0409, flags CI/AI-off/KI/WI, sort id 52.
	static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
	static readonly byte[] ServerVersion = { 11, 0, 0x08, 0x34 }; // 11.0.2100 (SQL Server 2012, TDS 7.4)

	readonly TcpClient client;
	readonly ushort spid;
	Stream net;
	int packetSize = 4096;
	byte packetId;
	SqliteConnection db;

	public Session(TcpClient client, ushort spid)
	{
		this.client = client;
		this.spid = spid;
	}

	public void Run()
	{
		try
		{
			using (client)
			{
				net = client.GetStream();
				while (ReadMessage(out byte type, out byte[] msg))
				{
					Tds reply;
					try
					{
						reply = type switch
						{
							18 => PreLoginReply(),
							16 => LoginReply(msg),
							1 => Batch(msg),
							3 => Rpc(msg),
							6 => new Tds().Done(0xFD, 0x20, 0, 0), // attention: acknowledge
							_ => throw new NotSupportedException("TDS packet type " + type + " is not supported by this stand-in."),
						};
					}
					catch (Exception e)
					{
						Console.Error.WriteLine("spid " + spid + ": " + e.Message);
						reply = new Tds().Error(ErrorNumber(e.Message), e.Message).Done(type == 3 ? (byte)0xFE : (byte)0xFD, 0x02, 0, 0);
					}
					Send(reply);
				}
			}
		}
		catch (IOException) { }
		catch (Exception e) { Console.Error.WriteLine("spid " + spid + ": " + e); }
		finally { db?.Dispose(); }
	}

	static int ErrorNumber(string m) =>
		m.Contains("no such table") ? 208 : m.Contains("no such column") ? 207 : m.Contains("syntax error") ? 102 :
		m.Contains("UNIQUE constraint") ? 2627 : m.Contains("NOT NULL constraint") ? 515 :
		m.Contains("Could not find stored procedure") ? 2812 : 50000;

	// One message = packets up to the one whose status has EOM (0x01) set.
	bool ReadMessage(out byte type, out byte[] msg)
	{
		var body = new MemoryStream();
		var head = new byte[8];
		type = 0;
		msg = null;
		while (true)
		{
			if (!ReadFull(head))
				return false;
			type = head[0];
			var part = new byte[(head[2] << 8 | head[3]) - 8];
			if (!ReadFull(part))
				return false;
			body.Write(part);
			if ((head[1] & 0x01) != 0)
			{
				msg = body.ToArray();
				return true;
			}
		}
	}

	bool ReadFull(byte[] buf)
	{
		for (int got = 0, n; got < buf.Length; got += n)
			if ((n = net.Read(buf, got, buf.Length - got)) <= 0)
				return false;
		return true;
	}

	// A reply is a tabular-result message (type 4) cut into packets of the negotiated size.
	void Send(Tds reply)
	{
		byte[] data = reply.ToArray();
		int off = 0;
		do
		{
			int n = Math.Min(packetSize - 8, data.Length - off);
			var pkt = new byte[n + 8];
			pkt[0] = 4;
			pkt[1] = (byte)(off + n == data.Length ? 1 : 0);
			pkt[2] = (byte)((n + 8) >> 8);
			pkt[3] = (byte)(n + 8);
			pkt[4] = (byte)(spid >> 8);
			pkt[5] = (byte)spid;
			pkt[6] = ++packetId;
			Buffer.BlockCopy(data, off, pkt, 8, n);
			net.Write(pkt);
			off += n;
		} while (off < data.Length);
	}

	// PRELOGIN reply: option table (token, big-endian offset and length), 0xFF, then the option data.
	static Tds PreLoginReply()
	{
		byte[][] options =
		{
			new byte[] { ServerVersion[0], ServerVersion[1], ServerVersion[2], ServerVersion[3], 0, 0 }, // VERSION
			new byte[] { 2 },    // ENCRYPTION = ENCRYPT_NOT_SUP
			new byte[] { 0 },    // INSTOPT: instance name matches
			new byte[0],         // THREADID
			new byte[] { 0 },    // MARS off
		};
		var t = new Tds();
		int offset = options.Length * 5 + 1;
		for (int i = 0; i < options.Length; i++)
		{
			t.U8(i).U8(offset >> 8).U8(offset).U8(options[i].Length >> 8).U8(options[i].Length);
			offset += options[i].Length;
		}
		t.U8(0xFF);
		foreach (byte[] o in options)
			t.Bytes(o);
		return t;
	}

	// LOGIN7: any user and password is accepted; the database and packet size are taken from the request.
	Tds LoginReply(byte[] m)
	{
		int requested = BitConverter.ToInt32(m, 8);
		string database = LoginField(m, 68);
		if (database.Length == 0)
			database = "master";
		var t = new Tds();
		t.EnvChange(1, database, "master");
		int s = t.Begin(0xE3);
		t.U8(7).U8(Collation.Length).Bytes(Collation).U8(0); // SQL collation
		t.End(s);
		t.EnvChange(2, "us_english", "");
		s = t.Begin(0xAD); // LOGINACK: SQL_TSQL, TDS 7.4
		t.U8(1).Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 }).BVarChar("Microsoft SQL Server").Bytes(ServerVersion);
		t.End(s);
		int size = requested < 512 ? 4096 : Math.Min(requested, 32767);
		t.EnvChange(4, size.ToString(), packetSize.ToString());
		t.Done(0xFD, 0, 0, 0);
		packetSize = size; // the reply is far below 512 bytes, so it goes out in one packet either way
		return t;
	}

	static string LoginField(byte[] m, int at) =>
		Encoding.Unicode.GetString(m, BitConverter.ToUInt16(m, at), BitConverter.ToUInt16(m, at + 2) * 2);
}

// Token stream writer (little-endian, as TDS tokens are).
sealed class Tds
{
	readonly MemoryStream m = new();

	public byte[] ToArray() => m.ToArray();
	public Tds U8(int v) { m.WriteByte((byte)v); return this; }
	public Tds U16(int v) => U8(v).U8(v >> 8);
	public Tds U32(long v) => U16((int)v).U16((int)(v >> 16));
	public Tds U64(long v) => U32(v).U32(v >> 32);
	public Tds Bytes(byte[] b) { m.Write(b); return this; }
	public Tds BVarChar(string s) => U8(s.Length).Bytes(Encoding.Unicode.GetBytes(s));
	public Tds UsVarChar(string s) => U16(s.Length).Bytes(Encoding.Unicode.GetBytes(s));

	// Tokens with a USHORT length: Begin writes a placeholder, End fills it in.
	public int Begin(byte token) { U8(token).U16(0); return (int)m.Length; }
	public void End(int start)
	{
		int len = (int)m.Length - start;
		byte[] buf = m.GetBuffer();
		buf[start - 2] = (byte)len;
		buf[start - 1] = (byte)(len >> 8);
	}

	public Tds EnvChange(int type, string newValue, string oldValue)
	{
		int s = Begin(0xE3);
		U8(type).BVarChar(newValue).BVarChar(oldValue);
		End(s);
		return this;
	}

	// DONE (0xFD), DONEPROC (0xFE), DONEINPROC (0xFF): status, current command, 64-bit row count.
	public Tds Done(byte token, int status, int curCmd, long count) => U8(token).U16(status).U16(curCmd).U64(count);

	public Tds Error(int number, string message)
	{
		if (message.Length > 4000)
			message = message.Substring(0, 4000);
		int s = Begin(0xAA);
		U32(number).U8(1).U8(16).UsVarChar(message).BVarChar("DorreVanSql").BVarChar("").U32(1);
		End(s);
		return this;
	}
}
