// Stand-in for Microsoft SQL Server (not the real server): speaks just enough TDS 7.4 on
// 127.0.0.1 for Mono's System.Data.SqlClient - PRELOGIN (no encryption), LOGIN7, SQL batches
// and RPC sp_executesql with the parameter types the pages send - and hands every statement,
// its parameters bound by name, to SQLite through Mono.Data.Sqlite.
// Usage: mono SqlServer.exe <port> <database file> <schema .sql, run on a new file>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

class SqlServer
{
    static SqliteConnection db;
    // LCID 0x0804 (Chinese PRC): the client then sends varchar parameters in code page 936
    static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };
    static readonly Encoding Gbk = Encoding.GetEncoding(936);
    static readonly Encoding Ucs2 = Encoding.Unicode;

    static void Main(string[] args)
    {
        bool fresh = !File.Exists(args[1]);
        db = new SqliteConnection("Data Source=" + args[1]);
        db.Open();
        if (fresh)
        {
            using (SqliteCommand cmd = new SqliteCommand(ToSqlite(File.ReadAllText(args[2])), db))
                cmd.ExecuteNonQuery();
        }
        TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("SQL Server stand-in on 127.0.0.1:" + args[0] + ", database " + args[1]);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    /// <summary>T-SQL that SQLite lacks: IDENTITY becomes an auto-numbered integer key.
    /// An empty "in ()" list, which SQLite takes, is a syntax error in T-SQL.</summary>
    static string ToSqlite(string sql)
    {
        if (Regex.IsMatch(sql, @"\bin\s*\(\s*\)", RegexOptions.IgnoreCase))
            throw new Exception("Incorrect syntax near ')'.");
        return Regex.Replace(sql, @"\bint\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)(\s+NOT\s+NULL)?\s+PRIMARY\s+KEY",
            "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
    }

    static void Serve(TcpClient client)
    {
        using (client)
        {
            NetworkStream s = client.GetStream();
            int packetSize = 4096;
            try
            {
                while (true)
                {
                    int type;
                    byte[] msg = ReadMessage(s, out type);
                    if (msg == null) return;
                    MemoryStream o = new MemoryStream();
                    BinaryWriter w = new BinaryWriter(o);
                    switch (type)
                    {
                        case 0x12: Prelogin(w); break;
                        case 0x10:
                            packetSize = BitConverter.ToInt32(msg, 8);
                            Login(w, packetSize);
                            break;
                        case 0x01:
                            int headers = BitConverter.ToInt32(msg, 0);
                            Run(w, Ucs2.GetString(msg, headers, msg.Length - headers), null, 0xFD);
                            break;
                        case 0x03: Rpc(w, msg); break;
                        default: return;
                    }
                    Send(s, o.ToArray(), packetSize);
                }
            }
            catch (IOException) { }
        }
    }

    /// <summary>Reads packets up to the one with the end-of-message bit; null when the client left</summary>
    static byte[] ReadMessage(Stream s, out int type)
    {
        MemoryStream body = new MemoryStream();
        byte[] head = new byte[8];
        type = 0;
        while (true)
        {
            if (!ReadFull(s, head, 8)) return null;
            type = head[0];
            byte[] data = new byte[((head[2] << 8) | head[3]) - 8];
            if (!ReadFull(s, data, data.Length)) return null;
            body.Write(data, 0, data.Length);
            if ((head[1] & 0x01) != 0) return body.ToArray();
        }
    }

    static bool ReadFull(Stream s, byte[] buf, int count)
    {
        for (int got = 0, n; got < count; got += n)
        {
            n = s.Read(buf, got, count - got);
            if (n <= 0) return false;
        }
        return true;
    }

    static void Send(Stream s, byte[] data, int packetSize)
    {
        int room = packetSize - 8, id = 1, pos = 0;
        do
        {
            int n = Math.Min(room, data.Length - pos);
            bool last = pos + n == data.Length;
            byte[] packet = new byte[n + 8];
            packet[0] = 0x04;
            packet[1] = (byte)(last ? 0x01 : 0x00);
            packet[2] = (byte)((n + 8) >> 8);
            packet[3] = (byte)(n + 8);
            packet[6] = (byte)id++;
            Array.Copy(data, pos, packet, 8, n);
            s.Write(packet, 0, packet.Length);
            pos += n;
        } while (pos < data.Length);
    }

    static void Prelogin(BinaryWriter w)
    {
        // options VERSION, ENCRYPTION (2: not supported), INSTOPT, THREADID (empty), MARS; then their data
        byte[][] options = { new byte[] { 15, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
        int offset = options.Length * 5 + 1;
        for (int i = 0; i < options.Length; i++)
        {
            w.Write((byte)i);
            w.Write(new byte[] { (byte)(offset >> 8), (byte)offset, 0, (byte)options[i].Length });
            offset += options[i].Length;
        }
        w.Write((byte)0xFF);
        foreach (byte[] o in options) w.Write(o);
    }

    static void Login(BinaryWriter w, int packetSize)
    {
        // Any LOGIN7 is accepted without checking user or password, and the reply always names
        // database YX_CMS whatever the login asked for; a real SQL Server authenticates and
        // switches to the requested database or refuses the login.
        EnvChange(w, 1, BVarChar("YX_CMS"), BVarChar("master"));
        byte[] collation = new byte[6];
        collation[0] = 5;
        Collation.CopyTo(collation, 1);
        EnvChange(w, 7, collation, new byte[1]);
        EnvChange(w, 4, BVarChar(packetSize.ToString()), BVarChar("4096"));
        byte[] name = BVarChar("YX SQL Server stand-in");
        w.Write((byte)0xAD);
        w.Write((ushort)(1 + 4 + name.Length + 4));
        w.Write((byte)1);
        w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        w.Write(name);
        w.Write(new byte[] { 15, 0, 0, 0 });
        Done(w, 0xFD, 0, 0);
    }

    static void EnvChange(BinaryWriter w, byte type, byte[] newValue, byte[] oldValue)
    {
        w.Write((byte)0xE3);
        w.Write((ushort)(1 + newValue.Length + oldValue.Length));
        w.Write(type);
        w.Write(newValue);
        w.Write(oldValue);
    }

    static byte[] BVarChar(string s)
    {
        byte[] b = new byte[1 + s.Length * 2];
        b[0] = (byte)s.Length;
        Ucs2.GetBytes(s, 0, s.Length, b, 1);
        return b;
    }

    static void Done(BinaryWriter w, byte token, ushort status, long count)
    {
        w.Write(token);
        w.Write(status);
        w.Write((ushort)0);
        w.Write(count);
    }

    /// <summary>sp_executesql: statement, declarations, then the parameters by name</summary>
    static void Rpc(BinaryWriter w, byte[] m)
    {
        // The procedure name or id is skipped and every RPC is run as sp_executesql: the first
        // parameter is the statement and the second, the declarations, is dropped; a real server
        // runs the named procedure and checks values against the declarations.
        int p = BitConverter.ToInt32(m, 0);
        int nameLength = BitConverter.ToUInt16(m, p);
        p += 2 + (nameLength == 0xFFFF ? 2 : nameLength * 2) + 2;
        string sql = null;
        Dictionary<string, object> pars = new Dictionary<string, object>();
        for (int index = 0; p < m.Length; index++)
        {
            string name = Ucs2.GetString(m, p + 1, m[p] * 2);
            p += 1 + m[p] * 2 + 1;
            byte type = m[p++];
            object value = null;
            if (type == 0x26)
            {
                int length = m[p + 1];
                p += 2;
                if (length == 1) value = m[p];
                else if (length == 2) value = BitConverter.ToInt16(m, p);
                else if (length == 4) value = BitConverter.ToInt32(m, p);
                else if (length == 8) value = BitConverter.ToInt64(m, p);
                p += length;
            }
            else if (type == 0xE7 || type == 0xA7)
            {
                int length = BitConverter.ToUInt16(m, p + 7);
                p += 9;
                if (length != 0xFFFF)
                {
                    value = (type == 0xE7 ? Ucs2 : Gbk).GetString(m, p, length);
                    p += length;
                }
            }
            else
            {
                // Only integer, nvarchar and varchar parameters are read here; a real server also
                // accepts types such as datetime, bit or decimal.
                Error(w, "parameter type 0x" + type.ToString("X2") + " is not supported by the stand-in");
                Done(w, 0xFE, 0x02, 0);
                return;
            }
            if (index == 0) sql = (string)value;
            else if (index > 1) pars[name] = value;
        }
        Run(w, sql, pars, 0xFE);
    }

    /// <summary>Runs one statement on SQLite and writes its result set (or row count) and DONE</summary>
    static void Run(BinaryWriter w, string sql, Dictionary<string, object> pars, byte doneToken)
    {
        MemoryStream o = new MemoryStream();
        BinaryWriter r = new BinaryWriter(o);
        long count = 0;
        try
        {
            // One lock runs statements from all connections one at a time; a real server runs
            // sessions concurrently.
            lock (db)
            {
                using (SqliteCommand cmd = new SqliteCommand(ToSqlite(sql), db))
                {
                    if (pars != null)
                        foreach (KeyValuePair<string, object> kv in pars)
                            cmd.Parameters.AddWithValue(kv.Key, kv.Value ?? DBNull.Value);
                    using (SqliteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.FieldCount > 0) count = Rows(r, reader);
                        reader.Close();
                        if (count == 0) count = Math.Max(0, reader.RecordsAffected);
                    }
                }
            }
        }
        catch (Exception e)
        {
            Error(w, e.Message);
            Done(w, doneToken, 0x02, 0);
            return;
        }
        r.Flush();
        w.Write(o.ToArray());
        Done(w, doneToken, 0x10, count);
    }

    static long Rows(BinaryWriter w, SqliteDataReader reader)
    {
        int n = reader.FieldCount;
        int[] sizes = new int[n];
        w.Write((byte)0x81);
        w.Write((ushort)n);
        for (int i = 0; i < n; i++)
        {
            Type type = reader.GetFieldType(i);
            // Only short, int and long columns keep an integer type; every other column goes out
            // as nvarchar(8000) text, so a reader gets strings where a real server sends the
            // column's own type, such as datetime or decimal.
            sizes[i] = type == typeof(short) ? 2 : type == typeof(int) ? 4 : type == typeof(long) ? 8 : 0;
            w.Write(0u);
            w.Write((ushort)1);
            if (sizes[i] > 0)
            {
                w.Write((byte)0x26);
                w.Write((byte)sizes[i]);
            }
            else
            {
                w.Write((byte)0xE7);
                w.Write((ushort)8000);
                w.Write(Collation);
            }
            w.Write(BVarChar(reader.GetName(i)));
        }
        long rows = 0;
        while (reader.Read())
        {
            rows++;
            w.Write((byte)0xD1);
            for (int i = 0; i < n; i++)
            {
                object v = reader.GetValue(i);
                if (sizes[i] > 0)
                {
                    if (v is DBNull) { w.Write((byte)0); continue; }
                    w.Write((byte)sizes[i]);
                    w.Write(BitConverter.GetBytes(Convert.ToInt64(v)), 0, sizes[i]);
                }
                else if (v is DBNull) w.Write((ushort)0xFFFF);
                else
                {
                    byte[] b = Ucs2.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
                    w.Write((ushort)b.Length);
                    w.Write(b);
                }
            }
        }
        return rows;
    }

    static void Error(BinaryWriter w, string message)
    {
        byte[] server = BVarChar("127.0.0.1");
        w.Write((byte)0xAA);
        w.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + server.Length + 1 + 4));
        w.Write(50000);
        w.Write((byte)1);
        w.Write((byte)16);
        w.Write((ushort)message.Length);
        w.Write(Ucs2.GetBytes(message));
        w.Write(server);
        w.Write((byte)0);
        w.Write(1);
    }
}
