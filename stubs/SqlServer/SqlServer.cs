// Stand-in for Microsoft SQL Server, which can't be had on these machines.
// It speaks as much TDS 7.4 as Mono's System.Data.SqlClient needs for this project (no encryption,
// SQL batches, sp_executesql with nvarchar/int/datetime/image parameters) and keeps the data in an
// in-memory SQLite database (Mono.Data.Sqlite), rewriting the T-SQL forms that SQLite does not take.
// Run: mono SqlServer.exe PORT SCHEMA
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServer
{
    public class TdsServer
    {
        const int PacketSize = 4096;
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static readonly DateTime Epoch = new DateTime(1900, 1, 1);
        readonly SqliteConnection db = new SqliteConnection("Data Source=:memory:");
        readonly TcpListener listener;

        public TdsServer(int port, string schemaPath)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            db.Open();
            using (var cmd = new SqliteCommand(Rewrite(File.ReadAllText(schemaPath)), db))
                cmd.ExecuteNonQuery();
        }

        public static void Main(string[] args)
        {
            new TdsServer(int.Parse(args[0]), args[1]).Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        new Thread(() => Serve(client)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException) { }
            }) { IsBackground = true }.Start();
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    byte type;
                    byte[] msg;
                    while ((msg = ReadMessage(stream, out type)) != null)
                    {
                        var w = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
                        if (type == 0x12) Prelogin(w);
                        else if (type == 0x10) Login(w);
                        else if (type == 0x01) Execute(w, Encoding.Unicode.GetString(msg, BitConverter.ToInt32(msg, 0), msg.Length - BitConverter.ToInt32(msg, 0)), null);
                        else if (type == 0x03) Rpc(w, msg);
                        else Done(w, 0xFD, 0x20, 0);
                        Send(stream, ((MemoryStream)w.BaseStream).ToArray());
                    }
                }
                catch (IOException) { }
            }
        }

        static byte[] ReadMessage(Stream s, out byte type)
        {
            var body = new MemoryStream();
            type = 0;
            while (true)
            {
                byte[] head = ReadExact(s, 8);
                if (head == null) return null;
                type = head[0];
                byte[] data = ReadExact(s, (head[2] << 8 | head[3]) - 8);
                if (data == null) return null;
                body.Write(data, 0, data.Length);
                if ((head[1] & 1) != 0) return body.ToArray();
            }
        }

        static byte[] ReadExact(Stream s, int n)
        {
            var buf = new byte[n];
            for (int got = 0, r; got < n; got += r)
                if ((r = s.Read(buf, got, n - got)) == 0) return null;
            return buf;
        }

        static void Send(Stream s, byte[] payload)
        {
            int off = 0;
            byte id = 1;
            do
            {
                int n = Math.Min(PacketSize - 8, payload.Length - off);
                byte last = (byte)(off + n == payload.Length ? 1 : 0);
                s.Write(new byte[] { 0x04, last, (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, id++, 0 }, 0, 8);
                s.Write(payload, off, n);
                off += n;
            } while (off < payload.Length);
        }

        /// <summary>
        /// The reply offers no encryption, so sessions stay unencrypted; SQL Server can negotiate
        /// TLS here.
        /// </summary>
        static void Prelogin(BinaryWriter w)
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT, MARS; offsets after the 4 entries and the terminator
            w.Write(new byte[] { 0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF });
            w.Write(new byte[] { 12, 0, 0x07, 0xD0, 0, 0, 0x02, 0, 0 });
        }

        /// <summary>
        /// Any credentials are accepted without reading the login message, and the database is
        /// always reported as eshop; SQL Server checks the login and opens the requested database
        /// or fails.
        /// </summary>
        static void Login(BinaryWriter w)
        {
            EnvChange(w, 1, BVarchar("eshop"), BVarchar("master"));
            var collation = new byte[6];
            collation[0] = 5;
            Collation.CopyTo(collation, 1);
            EnvChange(w, 7, collation, new byte[1]);
            EnvChange(w, 4, BVarchar(PacketSize.ToString()), BVarchar(PacketSize.ToString()));
            byte[] name = BVarchar("Microsoft SQL Server");
            w.Write((byte)0xAD);
            w.Write((ushort)(1 + 4 + name.Length + 4));
            w.Write(new byte[] { 1, 0x74, 0, 0, 0x04 });
            w.Write(name);
            w.Write(new byte[] { 12, 0, 0, 0 });
            Done(w, 0xFD, 0, 0);
        }

        static void EnvChange(BinaryWriter w, byte type, byte[] now, byte[] old)
        {
            w.Write((byte)0xE3);
            w.Write((ushort)(1 + now.Length + old.Length));
            w.Write(type);
            w.Write(now);
            w.Write(old);
        }

        static byte[] BVarchar(string s)
        {
            var b = new byte[1 + 2 * s.Length];
            b[0] = (byte)s.Length;
            Encoding.Unicode.GetBytes(s, 0, s.Length, b, 1);
            return b;
        }

        static void Done(BinaryWriter w, byte token, ushort status, long count, ushort command = 0)
        {
            w.Write(token);
            w.Write(status);
            w.Write(command);
            w.Write(count);
        }

        // sp_executesql: the statement, the declarations, then the parameters by name
        void Rpc(BinaryWriter w, byte[] msg)
        {
            var r = new BinaryReader(new MemoryStream(msg), Encoding.Unicode);
            r.BaseStream.Position = r.ReadInt32();
            int nameLength = r.ReadUInt16();
            // The procedure name or id is skipped, so every RPC runs as sp_executesql; SQL Server
            // runs the procedure it names.
            r.BaseStream.Position += (nameLength == 0xFFFF ? 2 : 2 * nameLength) + 2;
            string statement = null;
            var parameters = new Dictionary<string, object>();
            try
            {
                // The declarations parameter is skipped, so values keep the types they arrived
                // with, while SQL Server types them by those declarations.
                for (int i = 0; r.BaseStream.Position < msg.Length; i++)
                {
                    string name = new string(r.ReadChars(r.ReadByte()));
                    r.ReadByte();
                    object value = ReadValue(r);
                    if (i == 0) statement = (string)value;
                    else if (i > 1) parameters[name] = value;
                }
            }
            catch (NotSupportedException e)
            {
                Error(w, e.Message);
                Done(w, 0xFE, 0x02, 0);
                return;
            }
            if (Execute(w, statement, parameters))
            {
                w.Write((byte)0x79);
                w.Write(0);
                Done(w, 0xFE, 0, 0);
            }
        }

        /// <summary>
        /// Only nvarchar, int, datetime and image parameters are read, where SQL Server takes many
        /// more; a datetime reaches SQLite as text.
        /// </summary>
        static object ReadValue(BinaryReader r)
        {
            byte type = r.ReadByte();
            switch (type)
            {
                case 0xE7: // nvarchar
                    bool plp = r.ReadUInt16() == 0xFFFF;
                    r.ReadBytes(5);
                    byte[] text = plp ? ReadPlp(r) : ReadShort(r);
                    return text == null ? DBNull.Value : (object)Encoding.Unicode.GetString(text);
                case 0x26: // int
                    r.ReadByte();
                    switch (r.ReadByte())
                    {
                        case 0: return DBNull.Value;
                        case 1: return (int)r.ReadByte();
                        case 2: return (int)r.ReadInt16();
                        case 4: return r.ReadInt32();
                        default: return r.ReadInt64();
                    }
                case 0x6F: // datetime
                    r.ReadByte();
                    if (r.ReadByte() == 0) return DBNull.Value;
                    DateTime d = Epoch.AddDays(r.ReadInt32()).AddTicks(r.ReadUInt32() * 10000000L / 300);
                    return d.ToString("yyyy-MM-dd HH:mm:ss.fff");
                case 0x22: // image
                    r.ReadInt32();
                    int length = r.ReadInt32();
                    return length == -1 ? DBNull.Value : (object)r.ReadBytes(length);
                default:
                    throw new NotSupportedException("parameter type 0x" + type.ToString("X2") + " is not supported");
            }
        }

        static byte[] ReadShort(BinaryReader r)
        {
            int n = r.ReadUInt16();
            return n == 0xFFFF ? null : r.ReadBytes(n);
        }

        static byte[] ReadPlp(BinaryReader r)
        {
            if (r.ReadUInt64() == ulong.MaxValue) return null;
            var b = new MemoryStream();
            for (int n; (n = r.ReadInt32()) != 0;)
                b.Write(r.ReadBytes(n), 0, n);
            return b.ToArray();
        }

        // Runs one statement; answers its rows, or its count, or its error. Returns false on an error.
        bool Execute(BinaryWriter w, string sql, Dictionary<string, object> parameters)
        {
            bool rpc = parameters != null;
            var rows = new List<object[]>();
            string[] names;
            Type[] declared;
            long count;
            try
            {
                lock (db)
                    using (var cmd = new SqliteCommand(Rewrite(sql), db))
                    {
                        if (rpc)
                            foreach (var p in parameters)
                                cmd.Parameters.AddWithValue(p.Key, p.Value);
                        using (SqliteDataReader reader = cmd.ExecuteReader())
                        {
                            names = new string[reader.FieldCount];
                            declared = new Type[reader.FieldCount];
                            for (int i = 0; i < names.Length; i++)
                            {
                                names[i] = reader.GetName(i);
                                if (reader.GetDataTypeName(i) != "")
                                    declared[i] = reader.GetFieldType(i);
                            }
                            while (reader.Read())
                            {
                                var row = new object[names.Length];
                                reader.GetValues(row);
                                rows.Add(row);
                            }
                            count = names.Length > 0 ? rows.Count : reader.RecordsAffected;
                        }
                    }
            }
            catch (Exception e)
            {
                Error(w, e.Message);
                Done(w, rpc ? (byte)0xFE : (byte)0xFD, 0x02, 0);
                return false;
            }
            if (names.Length > 0)
                Rows(w, names, declared, rows);
            Done(w, rpc ? (byte)0xFF : (byte)0xFD, 0x10, count, (ushort)(names.Length > 0 ? 0xC1 : 0));
            return true;
        }

        /// <summary>
        /// Every error is sent as number 50000, state 1, class 16 with SQLite's message, while SQL
        /// Server sends the number and class belonging to the error.
        /// </summary>
        static void Error(BinaryWriter w, string message)
        {
            byte[] server = BVarchar("SqlServer");
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + 2 * message.Length + server.Length + 1 + 4));
            w.Write(50000);
            w.Write((byte)1);
            w.Write((byte)16);
            w.Write((ushort)message.Length);
            w.Write(message.ToCharArray());
            w.Write(server);
            w.Write((byte)0);
            w.Write(1);
        }

        // A column's kind: i int, f float, d datetime, b varbinary(max), s nvarchar(max).
        // Declared columns take their declared type; expressions the widest kind of their values.
        static char Kind(Type t)
        {
            if (t == null || t == typeof(DBNull)) return 'i';
            if (t == typeof(byte[])) return 'b';
            if (t == typeof(DateTime)) return 'd';
            if (t == typeof(double) || t == typeof(decimal)) return 'f';
            if (t == typeof(long) || t == typeof(int)) return 'i';
            return 's';
        }

        /// <summary>
        /// A column whose values are all null is typed nvarchar(max), while SQL Server types each
        /// column from the query itself.
        /// </summary>
        static void Rows(BinaryWriter w, string[] names, Type[] declared, List<object[]> rows)
        {
            const string order = "ifdbs";
            var kinds = new char[names.Length];
            w.Write((byte)0x81);
            w.Write((ushort)names.Length);
            for (int i = 0; i < names.Length; i++)
            {
                kinds[i] = Kind(declared[i]);
                if (declared[i] == null)
                {
                    bool any = false;
                    foreach (object[] row in rows)
                    {
                        char k = Kind(row[i].GetType());
                        any |= !(row[i] is DBNull);
                        if (order.IndexOf(k) > order.IndexOf(kinds[i])) kinds[i] = k;
                    }
                    if (!any) kinds[i] = 's';
                }
                w.Write(0);
                w.Write((ushort)1);
                switch (kinds[i])
                {
                    case 'i': w.Write(new byte[] { 0x26, 4 }); break;
                    case 'f': w.Write(new byte[] { 0x6D, 8 }); break;
                    case 'd': w.Write(new byte[] { 0x6F, 8 }); break;
                    case 'b': w.Write(new byte[] { 0xA5, 0xFF, 0xFF }); break;
                    default: w.Write(new byte[] { 0xE7, 0xFF, 0xFF }); w.Write(Collation); break;
                }
                w.Write(BVarchar(names[i]));
            }
            foreach (object[] row in rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < names.Length; i++)
                {
                    object v = row[i];
                    if (kinds[i] == 'b' || kinds[i] == 's')
                    {
                        if (v is DBNull) { w.Write(ulong.MaxValue); continue; }
                        byte[] data = v as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(v));
                        w.Write((ulong)data.Length);
                        if (data.Length > 0) { w.Write(data.Length); w.Write(data); }
                        w.Write(0);
                    }
                    else if (v is DBNull) w.Write((byte)0);
                    else if (kinds[i] == 'i') { w.Write((byte)4); w.Write(Convert.ToInt32(v)); }
                    else if (kinds[i] == 'f') { w.Write((byte)8); w.Write(Convert.ToDouble(v)); }
                    else
                    {
                        DateTime d = (DateTime)v;
                        w.Write((byte)8);
                        w.Write((d.Date - Epoch).Days);
                        w.Write((uint)Math.Round((d - d.Date).Ticks * 300.0 / 10000000));
                    }
                }
            }
        }

        static readonly Regex Literal = new Regex("'(?:[^']|'')*'");

        // T-SQL to SQLite, outside string literals: top N, + beside a literal, N'', insert without into,
        // and in the schema identity(1,1) and getdate().
        public static string Rewrite(string sql)
        {
            var parts = new List<string>();
            int last = 0;
            foreach (Match m in Literal.Matches(sql))
            {
                parts.Add(sql.Substring(last, m.Index - last));
                parts.Add(m.Value);
                last = m.Index + m.Length;
            }
            parts.Add(sql.Substring(last));
            string limit = null;
            var ic = RegexOptions.IgnoreCase;
            for (int i = 0; i < parts.Count; i += 2)
            {
                string s = parts[i];
                if (i > 0) s = Regex.Replace(s, @"^\s*\+", " ||");
                if (i + 1 < parts.Count) s = Regex.Replace(Regex.Replace(s, @"\+\s*$", "|| "), @"(?<!\w)N$", "", ic);
                s = Regex.Replace(s, @"\bint\s+identity\s*\(\s*1\s*,\s*1\s*\)", "integer", ic);
                s = Regex.Replace(s, @"\bgetdate\s*\(\s*\)", "(strftime('%Y-%m-%d %H:%M:%f','now'))", ic);
                s = Regex.Replace(s, @"(^|;)(\s*insert)\s+(?!into\b)", "$1$2 into ", ic);
                // Only the last TOP count is kept, and it becomes one LIMIT at the end of the
                // whole batch, so a TOP in a subquery limits the outer result, unlike SQL Server.
                s = Regex.Replace(s, @"\bselect\s+top\s+(\d+)\s", m => { limit = m.Groups[1].Value; return "select "; }, ic);
                parts[i] = s;
            }
            sql = string.Concat(parts);
            return limit == null ? sql : sql.TrimEnd() + " limit " + limit;
        }
    }
}
