// Stands in for Microsoft SQL Server. A small TDS 7.4 server (the protocol of MS-TDS) for the managed
// System.Data.SqlClient of Mono 6.8, keeping its data in an in-memory SQLite database (Engine.cs).
//
// Usage: dotnet bin/SqlServer.dll [port] [folder]      (or: dotnet run --project stubs/SqlServer -- [port] [folder])
//   port   defaults to 14330; the server binds 127.0.0.1 only.
//   folder holds data/*.sql and procedures/*.sql. It is the second argument, else the environment variable
//          SQLSTUB_DIR, else the project folder: the first folder holding SqlServer.csproj found walking up
//          from AppContext.BaseDirectory (bin/ sits inside the project folder).
// Each start builds the database afresh. One thread per connection; SQLite access is serialized in Engine.
//
// What it speaks (facts in shared/TDS.md): PRELOGIN (encryption answered "not supported"), LOGIN7 (accepts any
// user and password), SQL_BATCH, RPC sp_executesql (ProcID 10) or a procedure called by name, ATTENTION.
// A table column declared INTEGER goes out as int (INTN); every other column as nvarchar, or nvarchar(max) when
// it holds a value over 4000 characters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Threading;

static class Program
{
    static int Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 14330;
        string root = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("SQLSTUB_DIR") ?? ProjectDir();
        Engine engine;
        try { engine = new Engine(Path.GetFullPath(root)); }
        catch (Exception e) { Console.Error.WriteLine("SQL Server stand-in: cannot load the database: " + e.Message); return 1; }

        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}");
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(new TdsConnection(client, engine).Run) { IsBackground = true }.Start();
        }
    }

    static string ProjectDir()
    {
        for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            if (File.Exists(Path.Combine(d.FullName, "SqlServer.csproj"))) return d.FullName;
        return Directory.GetCurrentDirectory();
    }
}

// One client connection: reads TDS messages and answers each one.
sealed class TdsConnection
{
    // Latin1_General (LCID 0x0409), SortId 52: SQL_Latin1_General_CP1_CI_AS. The client needs it in the login reply.
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    static int lastSpid = 50;

    readonly TcpClient tcp;
    readonly NetworkStream net;
    readonly Engine engine;
    readonly int spid = Interlocked.Increment(ref lastSpid);
    int packetSize = 4096;   // until LOGIN7 asks for another

    public TdsConnection(TcpClient tcp, Engine engine) { this.tcp = tcp; net = tcp.GetStream(); this.engine = engine; }

    public void Run()
    {
        try
        {
            using (tcp)
                while (ReadMessage(out byte type, out byte[] msg)) Handle(type, msg);
        }
        catch (IOException) { }       // the client went away
        catch (SocketException) { }
        catch (Exception e) { Console.Error.WriteLine($"[{spid}] {e}"); }
    }

    // A message is one or more packets: 8-byte header (type, status, big-endian length incl. header, spid,
    // packet id, window); status bit 0x01 marks the last packet (0x08 = reset connection, nothing to reset here).
    bool ReadMessage(out byte type, out byte[] msg)
    {
        var body = new MemoryStream();
        var h = new byte[8];
        type = 0; msg = null;
        do
        {
            if (net.ReadAtLeast(h, 8, throwOnEndOfStream: false) < 8) return false;
            var part = new byte[(h[2] << 8 | h[3]) - 8];
            net.ReadExactly(part);
            body.Write(part);
        } while ((h[1] & 0x01) == 0);
        type = h[0]; msg = body.ToArray();
        return true;
    }

    // Sends one reply message (type 0x04), split into packets of the negotiated size; status 0x01 on the last one.
    void Send(byte[] data)
    {
        int room = packetSize - 8, id = 1;
        for (int off = 0; ; off += room)
        {
            int n = Math.Min(room, data.Length - off);
            bool last = off + n >= data.Length;
            var p = new byte[8 + n];
            p[0] = 0x04; p[1] = (byte)(last ? 0x01 : 0x00);
            p[2] = (byte)((8 + n) >> 8); p[3] = (byte)(8 + n);
            p[4] = (byte)(spid >> 8); p[5] = (byte)spid; p[6] = (byte)id++;
            Buffer.BlockCopy(data, off, p, 8, n);
            net.Write(p);
            if (last) return;
        }
    }

    void Handle(byte type, byte[] msg)
    {
        var w = new BinaryWriter(new MemoryStream());   // little-endian token stream
        int newPacketSize = packetSize;
        switch (type)
        {
            case 0x12: Prelogin(w); break;
            case 0x10: newPacketSize = Login(w, msg); break;
            case 0x01:   // SQL_BATCH: ALL_HEADERS, then the text as UCS-2
                int at = BitConverter.ToInt32(msg, 0);
                string text = Encoding.Unicode.GetString(msg, at, msg.Length - at);
                Answer(w, false, () => engine.Execute(text, null));
                break;
            case 0x03: Answer(w, true, () => Rpc(msg)); break;
            case 0x06: Done(w, 0xFD, 0x0020, 0); break;   // ATTENTION: acknowledge with DONE_ATTN
            default:
                Message(w, 0xAA, 50000, 16, $"TDS message type 0x{type:X2} is not supported by the stand-in");
                Done(w, 0xFD, 0x0002, 0);
                break;
        }
        Send(((MemoryStream)w.BaseStream).ToArray());
        packetSize = newPacketSize;
    }

    // PRELOGIN reply: option table (token, big-endian offset and length from the payload start), 0xFF, data.
    static void Prelogin(BinaryWriter w)
    {
        var options = new (byte Token, byte[] Data)[]
        {
            (0x00, new byte[] { 12, 0, 0x07, 0xD0, 0, 0 }),   // VERSION 12.0.2000
            (0x01, new byte[] { 0x02 }),                      // ENCRYPTION: not supported (0x00 makes the client start TLS)
            (0x02, new byte[] { 0 }),                         // INSTOPT
            (0x03, new byte[4]),                              // THREADID
            (0x04, new byte[] { 0 }),                         // MARS off
        };
        int offset = options.Length * 5 + 1;
        foreach (var (token, data) in options)
        {
            w.Write(token);
            w.Write((byte)(offset >> 8)); w.Write((byte)offset);
            w.Write((byte)(data.Length >> 8)); w.Write((byte)data.Length);
            offset += data.Length;
        }
        w.Write((byte)0xFF);
        foreach (var (_, data) in options) w.Write(data);
    }

    // LOGIN7: any user and password are accepted. Returns the packet size the client asked for.
    static int Login(BinaryWriter w, byte[] msg)
    {
        int size = BitConverter.ToInt32(msg, 8);
        size = size == 0 ? 4096 : Math.Clamp(size, 512, 32767);
        int dbAt = BitConverter.ToUInt16(msg, 68), dbLen = BitConverter.ToUInt16(msg, 70);
        string db = dbLen > 0 ? Encoding.Unicode.GetString(msg, dbAt, dbLen * 2) : "master";

        EnvChange(w, 1, db, "master");
        Message(w, 0xAB, 5701, 0, $"Changed database context to '{db}'.");
        Token(w, 0xE3, b => { b.Write((byte)7); b.Write((byte)5); b.Write(Collation); b.Write((byte)0); });   // collation (required)
        EnvChange(w, 2, "us_english", "");
        Token(w, 0xAD, b =>   // LOGINACK
        {
            b.Write((byte)1);                                  // SQL interface
            b.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });    // TDS 7.4
            BVarchar(b, "Microsoft SQL Server");
            b.Write(new byte[] { 12, 0, 0x07, 0xD0 });         // server version
        });
        EnvChange(w, 4, size.ToString(), "4096");
        Done(w, 0xFD, 0, 0);
        return size;
    }

    // RPC: ALL_HEADERS, procedure (0xFFFF + id, or the name), option flags, then parameters
    // (B_VARCHAR name, status byte, TYPE_INFO, value).
    List<ResultSet> Rpc(byte[] msg)
    {
        var r = new Reader(msg, BitConverter.ToInt32(msg, 0));
        int nameLen = r.U16();
        string proc = nameLen == 0xFFFF ? null : r.Ucs2(nameLen);
        int procId = proc == null ? r.U16() : 0;
        r.U16();   // option flags
        var names = new List<string>();
        var values = new List<object>();
        while (r.More && r.Peek != 0xFF && r.Peek != 0x80)   // 0xFF/0x80 would start a next RPC in the same batch
        {
            names.Add(r.Ucs2(r.U8()));
            r.U8();   // status (output flag etc.)
            values.Add(r.Value());
        }
        if (procId == 10 || string.Equals(proc, "sp_executesql", StringComparison.OrdinalIgnoreCase))
        {   // sp_executesql: @stmt, @params (the declarations, not needed), then the user's parameters
            var prms = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 2; i < values.Count; i++) prms[names[i]] = values[i];
            return engine.Execute(values[0] as string ?? "", prms);
        }
        if (proc == null) throw new SqlError(50000, $"RPC procedure id {procId} is not supported by the stand-in");
        return engine.RunProcedure(proc, values.Count > 0 ? values[0]?.ToString() : null);   // by name: first parameter is the XML
    }

    // Runs a request and writes its result sets, or an ERROR token (the connection stays usable).
    // An RPC ends with RETURNSTATUS + DONEPROC, a batch with DONE; neither has the "more" bit.
    void Answer(BinaryWriter w, bool rpc, Func<List<ResultSet>> run)
    {
        List<ResultSet> sets;
        try { sets = run(); }
        catch (Exception e)
        {
            Console.Error.WriteLine($"[{spid}] error: {e.Message}");
            Message(w, 0xAA, e is SqlError se ? se.Number : 50000, 16, e.Message);
            Done(w, rpc ? (byte)0xFE : (byte)0xFD, 0x0002, 0);
            return;
        }
        foreach (var rs in sets) ResultSet(w, rs);
        if (rpc) { w.Write((byte)0x79); w.Write(0); }
        Done(w, rpc ? (byte)0xFE : (byte)0xFD, 0, 0);
    }

    // COLMETADATA + ROW per row + DONEINPROC (status MORE|COUNT). Columns are int (INTN length 4, value = length
    // byte 4 + int, 0 = NULL), nvarchar(4000) (max length 8000 bytes, value = USHORT byte length + UCS-2,
    // 0xFFFF = NULL) or nvarchar(max) (max length 0xFFFF, PLP value: ULONGLONG total length, chunks of ULONG
    // length + data, ULONG 0; total 0xFFFFFFFFFFFFFFFF = NULL).
    static void ResultSet(BinaryWriter w, ResultSet rs)
    {
        int n = rs.Names.Length;
        var max = new bool[n];
        foreach (var row in rs.Rows)
            for (int i = 0; i < n; i++) if (row[i] != null && row[i].Length > 4000) max[i] = true;

        w.Write((byte)0x81); w.Write((ushort)n);
        for (int i = 0; i < n; i++)
        {
            w.Write(0u);                        // user type
            w.Write((ushort)0x0009);            // flags: nullable, updatable unknown
            if (rs.Ints[i]) { w.Write((byte)0x26); w.Write((byte)4); }   // INTN(4): int
            else
            {
                w.Write((byte)0xE7);            // NVARCHAR
                w.Write((ushort)(max[i] ? 0xFFFF : 8000));
                w.Write(Collation);
            }
            string name = rs.Names[i] ?? "";
            BVarchar(w, name.Length > 128 ? name.Substring(0, 128) : name);
        }
        foreach (var row in rs.Rows)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < n; i++)
            {
                if (rs.Ints[i]) { w.Write((byte)(row[i] == null ? 0 : 4)); if (row[i] != null) w.Write(int.Parse(row[i], CultureInfo.InvariantCulture)); continue; }
                byte[] b = row[i] == null ? null : Encoding.Unicode.GetBytes(row[i]);
                if (!max[i]) { w.Write((ushort)(b == null ? 0xFFFF : b.Length)); if (b != null) w.Write(b); continue; }
                if (b == null) { w.Write(ulong.MaxValue); continue; }
                w.Write((ulong)b.Length);
                if (b.Length > 0) { w.Write((uint)b.Length); w.Write(b); }
                w.Write(0u);
            }
        }
        Done(w, 0xFF, 0x0011, rs.Rows.Count);
    }

    // DONE (0xFD), DONEPROC (0xFE), DONEINPROC (0xFF): status, current command, 8-byte row count.
    static void Done(BinaryWriter w, byte token, ushort status, long rows)
    {
        w.Write(token); w.Write(status); w.Write((ushort)(token == 0xFF ? 0xC1 : 0)); w.Write(rows);
    }

    // INFO (0xAB) or ERROR (0xAA): number, state, class, message, server name, procedure name, line.
    static void Message(BinaryWriter w, byte token, int number, byte cls, string text) => Token(w, token, b =>
    {
        b.Write(number); b.Write((byte)1); b.Write(cls);
        b.Write((ushort)text.Length); b.Write(Encoding.Unicode.GetBytes(text));
        BVarchar(b, "SQLSTUB"); BVarchar(b, ""); b.Write(1);
    });

    static void EnvChange(BinaryWriter w, byte type, string newValue, string oldValue) =>
        Token(w, 0xE3, b => { b.Write(type); BVarchar(b, newValue); BVarchar(b, oldValue); });

    // A token with a USHORT length before its body.
    static void Token(BinaryWriter w, byte token, Action<BinaryWriter> body)
    {
        var ms = new MemoryStream();
        body(new BinaryWriter(ms));
        w.Write(token); w.Write((ushort)ms.Length); w.Write(ms.ToArray());
    }

    static void BVarchar(BinaryWriter w, string s) { w.Write((byte)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }
}

// Reads little-endian values and RPC parameter values (TYPE_INFO + data) from a message.
sealed class Reader
{
    readonly byte[] b;
    int pos;
    public Reader(byte[] b, int pos) { this.b = b; this.pos = pos; }
    public bool More => pos < b.Length;
    public byte Peek => b[pos];
    public byte U8() => b[pos++];
    public int U16() { pos += 2; return BitConverter.ToUInt16(b, pos - 2); }
    public uint U32() { pos += 4; return BitConverter.ToUInt32(b, pos - 4); }
    public ulong U64() { pos += 8; return BitConverter.ToUInt64(b, pos - 8); }
    public byte[] Bytes(int n) { var r = new byte[n]; Buffer.BlockCopy(b, pos, r, 0, n); pos += n; return r; }
    public string Ucs2(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));

    public object Value()
    {
        byte t = U8();
        switch (t)
        {
            case 0x30: return (long)U8();                                 // tinyint
            case 0x34: return (long)(short)U16();                         // smallint
            case 0x38: return (long)(int)U32();                           // int
            case 0x7F: return (long)U64();                                // bigint
            case 0x32: return U8() != 0;                                  // bit
            case 0x3E: return BitConverter.Int64BitsToDouble((long)U64()); // float
            case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24:        // INTN, BITN, FLTN, DATETIMN, GUIDN
            {
                U8();                       // max length
                int n = U8();
                if (n == 0) return null;
                var v = Bytes(n);
                switch (t)
                {
                    case 0x26: return n == 1 ? v[0] : n == 2 ? BitConverter.ToInt16(v) : n == 4 ? BitConverter.ToInt32(v) : BitConverter.ToInt64(v);
                    case 0x68: return v[0] != 0;
                    case 0x6D: return n == 4 ? BitConverter.ToSingle(v) : BitConverter.ToDouble(v);
                    case 0x24: return new Guid(v).ToString();
                    default:   // datetime: days since 1900-01-01 and 1/300 s; smalldatetime: days and minutes
                        return n == 8
                            ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v)).AddMilliseconds(BitConverter.ToUInt32(v, 4) * 10 / 3.0)
                            : new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(v)).AddMinutes(BitConverter.ToUInt16(v, 2));
                }
            }
            case 0x6A: case 0x6C:                                         // DECIMALN, NUMERICN
            {
                U8(); U8(); int scale = U8();   // max length, precision, scale
                int n = U8();
                if (n == 0) return null;
                bool positive = U8() == 1;
                decimal d = (decimal)new BigInteger(Bytes(n - 1), isUnsigned: true);
                for (int i = 0; i < scale; i++) d /= 10;
                return positive ? d : -d;
            }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:   // (n)(var)char, (var)binary
            {
                int max = U16();
                bool text = t != 0xA5 && t != 0xAD;
                if (text) Bytes(5);             // collation
                byte[] data;
                if (max == 0xFFFF)
                {   // PLP: total length (all ones = NULL), chunks, a zero-length chunk ends it
                    if (U64() == ulong.MaxValue) return null;
                    var ms = new MemoryStream();
                    for (uint n; (n = U32()) != 0;) ms.Write(Bytes((int)n));
                    data = ms.ToArray();
                }
                else
                {
                    int n = U16();
                    if (n == 0xFFFF) return null;
                    data = Bytes(n);
                }
                return t == 0xE7 || t == 0xEF ? Encoding.Unicode.GetString(data) : text ? Encoding.Latin1.GetString(data) : data;
            }
            default: throw new SqlError(50000, $"parameter type 0x{t:X2} is not supported by the stand-in");
        }
    }
}
