// Stand-in for SQL Server, for DataDropDownList's tests and the example site: it speaks enough TDS 7.4 for
// Mono's SqlClient (prelogin without encryption, login, SQL batch) and hands each batch on to an in-memory
// SQLite database seeded from a .sql file. Every column goes back as NVARCHAR; SQLite's errors as TDS errors.
// Usage: dotnet SqlServer.dll <port> <seed.sql>   (listens on 127.0.0.1 only)
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

var db = new SqliteConnection("Data Source=:memory:");
db.Open();
using (var seed = db.CreateCommand())
{
	seed.CommandText = File.ReadAllText(args[1]);
	seed.ExecuteNonQuery();
}
var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
listener.Start();
Console.WriteLine("listening on 127.0.0.1:" + args[0]);
while (true)
{
	var client = listener.AcceptTcpClient();
	new Thread(() => Serve(client)).Start();
}

void Serve(TcpClient client)
{
	using var stream = client.GetStream();
	while (ReadMessage(stream) is (byte type, byte[] data))
	{
		var reply = new MemoryStream();
		var w = new BinaryWriter(reply, Encoding.Unicode);
		if (type == 0x12) // PRELOGIN: option ENCRYPTION (at offset 6, 1 byte) = not supported
			w.Write(new byte[] { 0x01, 0x00, 0x06, 0x00, 0x01, 0xFF, 0x02 });
		else if (type == 0x10) // LOGIN7
		{
			// Any login is acknowledged without checking the user or password, unlike SQL Server,
			// which refuses a wrong login.
			w.Write((byte)0xAD);
			w.Write((ushort)(1 + 4 + 1 + 2 * "SqlServer".Length + 4));
			w.Write((byte)1);
			w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
			BVarChar(w, "SqlServer");
			w.Write(new byte[] { 16, 0, 0, 0 });
			Done(w, 0, 0);
		}
		else if (type == 0x01) // SQL batch: skip ALL_HEADERS, the rest is the SQL in UTF-16LE
		{
			int headers = BitConverter.ToInt32(data, 0);
			lock (db) Run(w, Encoding.Unicode.GetString(data, headers, data.Length - headers));
		}
		else
			continue;
		Send(stream, reply.ToArray());
	}
}

void Run(BinaryWriter w, string sql)
{
	try
	{
		using var cmd = db.CreateCommand();
		cmd.CommandText = sql;
		using var reader = cmd.ExecuteReader();
		if (reader.FieldCount > 0)
		{
			w.Write((byte)0x81);
			w.Write((ushort)reader.FieldCount);
			for (int i = 0; i < reader.FieldCount; i++)
			{
				w.Write(0u);                 // UserType
				w.Write((ushort)0x0001);     // Flags: nullable
				w.Write((byte)0xE7);         // NVARCHAR
				w.Write((ushort)8000);       // max length in bytes
				w.Write(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 });
				BVarChar(w, reader.GetName(i));
			}
		}
		long count = 0;
		for (; reader.Read(); count++)
		{
			w.Write((byte)0xD1);
			for (int i = 0; i < reader.FieldCount; i++)
			{
				if (reader.IsDBNull(i)) { w.Write((ushort)0xFFFF); continue; }
				string v = Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture);
				w.Write((ushort)(2 * v.Length));
				w.Write(v.ToCharArray());
			}
		}
		Done(w, 0x0010, count);
	}
	catch (SqliteException e)
	{
		string server = "SqlServer";
		w.Write((byte)0xAA);
		w.Write((ushort)(4 + 1 + 1 + 2 + 2 * e.Message.Length + 1 + 2 * server.Length + 1 + 4));
		// The SQLite error code goes out as the error number, so it differs from the numbers SQL
		// Server itself gives for the same fault.
		w.Write(e.SqliteErrorCode);
		w.Write((byte)1);   // state
		w.Write((byte)16);  // class
		w.Write((ushort)e.Message.Length);
		w.Write(e.Message.ToCharArray());
		BVarChar(w, server);
		BVarChar(w, "");
		w.Write(1);         // line
		Done(w, 0x0002, 0);
	}
}

static void BVarChar(BinaryWriter w, string s)
{
	w.Write((byte)s.Length);
	w.Write(s.ToCharArray());
}

static void Done(BinaryWriter w, ushort status, long count)
{
	w.Write((byte)0xFD);
	w.Write(status);
	w.Write((ushort)0xC1); // SELECT
	w.Write(count);
}

// One message: its packets up to the one whose status has the end-of-message bit; null when the client has gone.
static (byte, byte[])? ReadMessage(Stream s)
{
	var data = new MemoryStream();
	var header = new byte[8];
	while (true)
	{
		if (!ReadFull(s, header)) return null;
		var body = new byte[(header[2] << 8 | header[3]) - 8];
		if (!ReadFull(s, body)) return null;
		data.Write(body);
		if ((header[1] & 0x01) != 0) return (header[0], data.ToArray());
	}
}

static bool ReadFull(Stream s, byte[] buffer)
{
	try { s.ReadExactly(buffer); return true; }
	catch (EndOfStreamException) { return false; }
	catch (IOException) { return false; }
}

// A reply goes back as type 0x04 packets of at most 4096 bytes, the last with status 0x01.
static void Send(Stream s, byte[] data)
{
	const int Max = 4096 - 8;
	for (int at = 0; at < data.Length; at += Max)
	{
		int n = Math.Min(Max, data.Length - at);
		s.Write([0x04, (byte)(at + n == data.Length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, 1, 0]);
		s.Write(data, at, n);
	}
}
