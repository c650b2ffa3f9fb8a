// Stand-in for SQL Server (not served here): a TDS 7.4 server on 127.0.0.1 (no encryption) that Mono's SqlClient talks to; T-SQL runs in Engine.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Unix.Native;

static class Program
{
    public static string Dir;

    // Usage: SqlServerStandIn.exe <port> <datafolder> [parentPid]
    static void Main(string[] a)
    {
        Dir = Path.GetFullPath(a[1]);
        Directory.CreateDirectory(Dir);
        Mono.Data.Sqlite.SqliteFunction.RegisterFunction(typeof(TsqlCollation));
        if (a.Length > 2)
        {
            string proc = "/proc/" + a[2];
            new Thread(() => { while (Directory.Exists(proc)) Thread.Sleep(500); Environment.Exit(0); }) { IsBackground = true }.Start();
        }
        Stdlib.SetSignalAction(Signum.SIGINT, SignalAction.Default); // SIGINT and SIGTERM end it, also when started in the background
        var l = new TcpListener(IPAddress.Loopback, int.Parse(a[0]));
        l.Start();
        while (true)
        {
            var c = l.AcceptTcpClient();
            new Thread(() => new Session(c).Run()) { IsBackground = true }.Start();
        }
    }
}

class Session
{
    static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0, 0 }; // Chinese_PRC_CI_AS
    readonly TcpClient client;
    readonly Stream net;
    readonly MemoryStream buf = new MemoryStream();
    readonly BinaryWriter w;
    int packetSize = 4096;
    long tranId;
    Engine eng;

    public Session(TcpClient c) { client = c; net = c.GetStream(); w = new BinaryWriter(buf); }

    public void Run()
    {
        try
        {
            byte[] m;
            while ((m = Receive(out byte type, out byte status)) != null)
            {
                if ((status & 0x08) != 0) eng?.Reset();
                try
                {
                    if (type == 0x12) PreLogin();
                    else if (type == 0x10) Login(m);
                    else if (type == 0x01) { int h = BitConverter.ToInt32(m, 0); eng.Batch(Encoding.Unicode.GetString(m, h, m.Length - h), null); }
                    else if (type == 0x03) Rpc(new Reader(m));
                    else if (type == 0x0E) Tm(new Reader(m));
                    else if (type == 0x06) Done(0xFD, 0x20, 0, 0);
                }
                catch (Exception e) when (type != 0x12 && type != 0x10)
                {
                    buf.SetLength(0);
                    Error(e.Message);
                    Done(0xFD, 2, 0, 0);
                }
                Flush();
            }
        }
        catch (Exception e) when (!(e is IOException || e is SocketException)) { Console.Error.WriteLine(e); }
        catch { }
        finally { eng?.Close(); client.Close(); }
    }

    byte[] Receive(out byte type, out byte status)
    {
        var m = new MemoryStream();
        var h = new byte[8];
        type = status = 0;
        do
        {
            if (!Fill(h)) return null;
            type = h[0];
            status |= h[1];
            var p = new byte[(h[2] << 8 | h[3]) - 8];
            if (!Fill(p)) return null;
            m.Write(p, 0, p.Length);
        } while ((h[1] & 1) == 0);
        return m.ToArray();
    }

    bool Fill(byte[] b)
    {
        for (int o = 0, k; o < b.Length; o += k)
            if ((k = net.Read(b, o, b.Length - o)) <= 0) return false;
        return true;
    }

    void Flush()
    {
        byte[] d = buf.ToArray();
        buf.SetLength(0);
        for (int o = 0, id = 1, max = packetSize - 8; o < d.Length; o += max, id++)
        {
            int n = Math.Min(max, d.Length - o);
            var p = new byte[n + 8];
            p[0] = 4;
            p[1] = (byte)(o + n >= d.Length ? 1 : 0);
            p[2] = (byte)((n + 8) >> 8);
            p[3] = (byte)(n + 8);
            p[6] = (byte)id;
            Buffer.BlockCopy(d, o, p, 8, n);
            net.Write(p, 0, p.Length);
        }
    }

    void PreLogin() =>
        // VERSION 15.0.2000, ENCRYPTION = NOT_SUP, INSTOPT, MARS off
        w.Write(new byte[] { 0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF, 15, 0, 0x07, 0xD0, 0, 0, 2, 0, 0 });

    void Login(byte[] m)
    {
        packetSize = Math.Max(512, Math.Min(32767, BitConverter.ToInt32(m, 8)));
        string db = Encoding.Unicode.GetString(m, BitConverter.ToUInt16(m, 68), 2 * BitConverter.ToUInt16(m, 70));
        eng = new Engine(this, db == "" ? "master" : db);
        Env(1, b => { BStr(b, eng.Db); BStr(b, "master"); });
        Env(7, b => { b.Write((byte)5); b.Write(Collation); b.Write((byte)0); });
        Env(4, b => { BStr(b, packetSize.ToString()); BStr(b, "4096"); });
        Tok(0xAD, b => { b.Write((byte)1); b.Write(new byte[] { 0x74, 0, 0, 4 }); BStr(b, "Microsoft SQL Server"); b.Write(new byte[] { 15, 0, 0x07, 0xD0 }); });
        Done(0xFD, 0, 0, 0);
    }

    void Rpc(Reader r)
    {
        r.Headers();
        int n = r.U16();
        string proc = n == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "sp_" + n) : r.Str(n);
        r.U16();
        var ps = new List<KeyValuePair<string, object>>();
        while (r.More && r.Peek < 0x80)
        {
            string name = r.Str(r.U8());
            r.U8();
            ps.Add(new KeyValuePair<string, object>(name, r.Value()));
        }
        var args = ps.Skip(2).GroupBy(p => p.Key, StringComparer.OrdinalIgnoreCase).ToDictionary(g => g.Key, g => g.First().Value, StringComparer.OrdinalIgnoreCase);
        eng.Batch(proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) ? (string)ps[0].Value : null, args, proc);
    }

    void Tm(Reader r)
    {
        r.Headers();
        int t = r.U16();
        if (t == 5) Begin();
        else if (t == 7 || t == 8)
        {
            eng.End(t == 7);
            Env((byte)(t + 2), b => { b.Write((byte)0); b.Write((byte)8); b.Write(tranId); });
            r.Str(r.U8());
            if (r.More && (r.U8() & 1) != 0) Begin();
        }
        Done(0xFD, 0, 0, 0);
    }

    void Begin()
    {
        eng.Begin();
        Env(8, b => { b.Write((byte)8); b.Write(++tranId); b.Write((byte)0); });
    }

    void Tok(byte t, Action<BinaryWriter> body)
    {
        var m = new MemoryStream();
        body(new BinaryWriter(m));
        w.Write(t);
        w.Write((ushort)m.Length);
        m.WriteTo(buf);
    }

    void Env(byte type, Action<BinaryWriter> values) => Tok(0xE3, b => { b.Write(type); values(b); });
    static void BStr(BinaryWriter b, string s) { b.Write((byte)s.Length); b.Write(Encoding.Unicode.GetBytes(s)); }

    public void Done(byte tok, int status, int cmd, long count) { w.Write(tok); w.Write((ushort)status); w.Write((ushort)cmd); w.Write(count); }
    public void ReturnStatus() { w.Write((byte)0x79); w.Write(0); }

    public void Error(string msg) => Tok(0xAA, b =>
    {
        b.Write(50000); b.Write((byte)1); b.Write((byte)16);
        b.Write((ushort)msg.Length); b.Write(Encoding.Unicode.GetBytes(msg));
        BStr(b, "SqlServerStandIn"); BStr(b, ""); b.Write(1);
    });

    // Column kinds: i int, l bigint, b bit, m decimal(38,scale), f float, d datetime, g uniqueidentifier, s nvarchar(4000), S nvarchar(max)
    public void Result(string[] names, char[] k, int[] sc, List<object[]> rows)
    {
        w.Write((byte)0x81);
        w.Write((ushort)names.Length);
        for (int i = 0; i < names.Length; i++)
        {
            w.Write(0);
            w.Write((ushort)1);
            switch (k[i])
            {
                case 'i': w.Write(new byte[] { 0x26, 4 }); break;
                case 'l': w.Write(new byte[] { 0x26, 8 }); break;
                case 'b': w.Write(new byte[] { 0x68, 1 }); break;
                case 'f': w.Write(new byte[] { 0x6D, 8 }); break;
                case 'd': w.Write(new byte[] { 0x6F, 8 }); break;
                case 'g': w.Write(new byte[] { 0x24, 16 }); break;
                case 'm': w.Write(new byte[] { 0x6A, 17, 38, (byte)sc[i] }); break;
                default: w.Write((byte)0xE7); w.Write((ushort)(k[i] == 's' ? 8000 : 0xFFFF)); w.Write(Collation); break;
            }
            BStr(w, names[i]);
        }
        foreach (var row in rows)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < row.Length; i++) Value(k[i], sc[i], row[i]);
        }
    }

    void Value(char k, int sc, object v)
    {
        bool nul = v is DBNull;
        if (k == 's' || k == 'S')
        {
            var b = nul ? null : Encoding.Unicode.GetBytes((string)v);
            if (k == 's') { w.Write((ushort)(nul ? 0xFFFF : b.Length)); if (!nul) w.Write(b); return; }
            w.Write(nul ? -1L : b.Length);
            if (nul) return;
            if (b.Length > 0) { w.Write(b.Length); w.Write(b); }
            w.Write(0);
            return;
        }
        if (nul) { w.Write((byte)0); return; }
        switch (k)
        {
            case 'i': w.Write((byte)4); w.Write((int)v); break;
            case 'l': w.Write((byte)8); w.Write((long)v); break;
            case 'b': w.Write((byte)1); w.Write((bool)v); break;
            case 'f': w.Write((byte)8); w.Write((double)v); break;
            case 'g': w.Write((byte)16); w.Write(((Guid)v).ToByteArray()); break;
            case 'd':
                var d = (DateTime)v;
                w.Write((byte)8); w.Write((d.Date - Reader.Base1900).Days); w.Write((int)Math.Min(25919999, Math.Round(d.TimeOfDay.Ticks * 3 / 100000.0)));
                break;
            case 'm':
                decimal m = Math.Round((decimal)v, sc, MidpointRounding.AwayFromZero);
                w.Write((byte)17); w.Write((byte)(m < 0 ? 0 : 1));
                m = Math.Abs(m);
                for (int j = 0; j < sc; j++) m *= 10;
                var bits = decimal.GetBits(decimal.Truncate(m));
                w.Write(bits[0]); w.Write(bits[1]); w.Write(bits[2]); w.Write(0);
                break;
        }
    }
}

// Reads the request payloads: RPC parameters are TYPE_INFO + value.
class Reader
{
    public static readonly DateTime Base1900 = new DateTime(1900, 1, 1);
    readonly byte[] b;
    int p;
    public Reader(byte[] m) { b = m; }
    public bool More => p < b.Length;
    public int Peek => b[p];
    public byte U8() => b[p++];
    public int U16() { p += 2; return BitConverter.ToUInt16(b, p - 2); }
    public long Int(int n) { long v = 0; for (int i = n - 1; i >= 0; i--) v = v << 8 | b[p + i]; p += n; return v; }
    public byte[] Bytes(int n) { var r = new byte[n]; Buffer.BlockCopy(b, p, r, 0, n); p += n; return r; }
    public string Str(int chars) => Encoding.Unicode.GetString(Bytes(2 * chars));
    public void Headers() => p += BitConverter.ToInt32(b, p);

    Encoding Collation(bool ansi)
    {
        var c = Bytes(5);
        try { return ansi ? Encoding.GetEncoding(new CultureInfo(c[0] | c[1] << 8 | (c[2] & 15) << 16).TextInfo.ANSICodePage) : Encoding.Unicode; }
        catch { return Encoding.Default; }
    }

    // The parameter types SqlClient sends: INTN, BITN, FLTN, DATETIMN, GUID, DECIMALN, (N)VARCHAR/(N)CHAR incl. (max), (N)TEXT, binary.
    public object Value()
    {
        int t = U8(), len, scale = 0;
        Encoding enc = Encoding.Unicode;
        if (t == 0x26 || t == 0x68 || t == 0x6D || t == 0x6F || t == 0x24 || t == 0x6A || t == 0x6C)
        {
            U8();
            if (t == 0x6A || t == 0x6C) { U8(); scale = U8(); }
            if ((len = U8()) == 0) return DBNull.Value;
        }
        else if (t == 0x23 || t == 0x63 || t == 0x22)
        {
            p += 4;
            if (t != 0x22) enc = Collation(t == 0x23);
            if ((len = (int)Int(4)) == -1) return DBNull.Value;
        }
        else if (t == 0xA7 || t == 0xAF || t == 0xE7 || t == 0xEF || t == 0xA5 || t == 0xAD)
        {
            int max = U16();
            if (t != 0xA5 && t != 0xAD) enc = Collation(t == 0xA7 || t == 0xAF);
            if (max == 0xFFFF)
            {
                if (Int(8) == -1) return DBNull.Value;
                var m = new MemoryStream();
                for (int n; (n = (int)Int(4)) != 0;) m.Write(Bytes(n), 0, n);
                return Decode(t, m.ToArray(), enc);
            }
            if ((len = U16()) == 0xFFFF) return DBNull.Value;
        }
        else throw new NotSupportedException("TDS type 0x" + t.ToString("X2"));
        var d = Bytes(len);
        var q = new Reader(d);
        switch (t)
        {
            case 0x26: return len == 1 ? d[0] : len == 2 ? (short)q.Int(2) : len == 4 ? (long)(int)q.Int(4) : q.Int(8);
            case 0x68: return d[0] != 0;
            case 0x6D: return len == 4 ? (double)BitConverter.ToSingle(d, 0) : BitConverter.ToDouble(d, 0);
            case 0x6F: return Base1900.AddDays((int)q.Int(4)).AddTicks(q.Int(4) * 100000 / 3);
            case 0x24: return new Guid(d);
            case 0x6A: case 0x6C:
                var mag = new byte[16];
                Buffer.BlockCopy(d, 1, mag, 0, len - 1);
                return new decimal(BitConverter.ToInt32(mag, 0), BitConverter.ToInt32(mag, 4), BitConverter.ToInt32(mag, 8), d[0] == 0, (byte)scale);
        }
        return Decode(t, d, enc);
    }

    static object Decode(int t, byte[] d, Encoding enc) => t == 0xA5 || t == 0xAD || t == 0x22 ? (object)d : enc.GetString(d);
}
