// Stand-in for SQL Server (not served here): runs the T-SQL the program sends on one SQLite file per database, rewriting what SQLite spells differently.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

// Text columns compare as SQL Server's default collation does: case-insensitive, trailing spaces ignored.
[SqliteFunction(Name = "TSQL", FuncType = FunctionType.Collation)]
class TsqlCollation : SqliteFunction
{
    public override int Compare(string a, string b) => string.Compare(a.TrimEnd(' '), b.TrimEnd(' '), StringComparison.OrdinalIgnoreCase);
}

class Token
{
    public string Text; public char Kind; public bool SpaceBefore; // Kind: w word, p @variable, s 'string', i [ident], n number, o symbol
    public Token(string text, char kind, bool spaceBefore) { Text = text; Kind = kind; SpaceBefore = spaceBefore; }
}

class Engine
{
    const string Now = "strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')";
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static readonly HashSet<string> Starts = new HashSet<string> { "SELECT", "INSERT", "UPDATE", "DELETE", "CREATE", "ALTER", "DROP", "IF", "ELSE", "BEGIN", "END", "SET", "DECLARE", "EXEC", "EXECUTE", "PRINT", "COMMIT", "ROLLBACK", "GO", "SAVE" };
    static readonly HashSet<string> Keywords = new HashSet<string> { "WHERE", "JOIN", "INNER", "LEFT", "RIGHT", "FULL", "CROSS", "ON", "ORDER", "GROUP", "HAVING", "UNION", "EXCEPT", "INTERSECT", "LIMIT", "WITH", "END" };
    static readonly HashSet<string> Hints = new HashSet<string> { "NOLOCK", "READPAST", "ROWLOCK", "UPDLOCK", "HOLDLOCK", "READUNCOMMITTED", "TABLOCK", "TABLOCKX", "XLOCK", "PAGLOCK", "NOWAIT" };

    readonly Session s;
    readonly SqliteConnection cn;
    int tran;
    bool rpc;
    Dictionary<string, object> ps;
    public readonly string Db;

    public Engine(Session s, string name)
    {
        this.s = s;
        string f = Directory.GetFiles(Program.Dir).FirstOrDefault(x => x.EndsWith(".db") && string.Equals(Path.GetFileNameWithoutExtension(x), name, StringComparison.OrdinalIgnoreCase))
            ?? Path.Combine(Program.Dir, Path.GetFileName(name) + ".db");
        Db = Path.GetFileNameWithoutExtension(f);
        cn = new SqliteConnection("Data Source=" + f);
        cn.Open();
        Exec("PRAGMA busy_timeout = 30000");
    }

    void Exec(string q) { using (var c = new SqliteCommand(q, cn)) c.ExecuteNonQuery(); }
    public void Close() => cn.Close();

    public void Reset() { if (tran > 0) Exec("ROLLBACK"); tran = 0; }

    public void Begin() { if (tran == 0) Exec("BEGIN IMMEDIATE"); tran++; }

    public void End(bool commit)
    {
        if (tran == 0) throw new Exception($"The {(commit ? "COMMIT" : "ROLLBACK")} TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        if (commit && --tran > 0) return;
        tran = 0;
        Exec(commit ? "COMMIT" : "ROLLBACK");
    }

    public static string Message(Exception e) => e.Message.Split('\n').Last().Trim();

    // One request: a SQL batch (args null), or an RPC (proc named, sql null unless sp_executesql).
    public void Batch(string sql, Dictionary<string, object> args, string proc = null)
    {
        ps = args ?? new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        rpc = proc != null;
        int status = 0;
        try
        {
            if (sql == null) throw new Exception($"Could not find stored procedure '{proc}'.");
            var t = Lex(sql);
            for (int i = 0; i < t.Count;) Stmt(t, ref i, true);
        }
        catch (Exception e) { s.Error(Message(e)); status = 2; }
        if (rpc) s.ReturnStatus();
        s.Done(rpc ? (byte)0xFE : (byte)0xFD, status, 0, 0);
    }

    void Stmt(List<Token> t, ref int i, bool run)
    {
        string u = U(t, i);
        if (u == ";") { i++; return; }
        if (u == "IF")
        {
            int e = End(t, i);
            bool c = run && Convert.ToInt64(Scalar("SELECT CASE WHEN " + Join(Tr(t.GetRange(i + 1, e - i - 1))) + " THEN 1 ELSE 0 END")) == 1;
            i = e;
            if (i < t.Count) Stmt(t, ref i, c);
            while (U(t, i) == ";") i++;
            if (U(t, i) == "ELSE") { i++; Stmt(t, ref i, run && !c); }
            return;
        }
        if (u == "BEGIN" && U(t, i + 1) != "TRAN" && U(t, i + 1) != "TRANSACTION")
        {
            for (i++; i < t.Count && U(t, i) != "END";) Stmt(t, ref i, run);
            i++;
            return;
        }
        int end = End(t, i);
        if (run) Run(t.GetRange(i, end - i));
        i = end;
    }

    // Index of the token that ends the statement starting at i (T-SQL needs no semicolons).
    static int End(List<Token> t, int i)
    {
        string first = U(t, i);
        int d = 0, cs = 0;
        bool sel = false;
        for (int j = i + 1; j < t.Count; j++)
        {
            string u = U(t, j), p = U(t, j - 1);
            if (u == "(") d++;
            else if (u == ")") d--;
            if (u == ";" && d == 0) return j;
            if (d > 0 || t[j].Kind != 'w') continue;
            if (u == "CASE") cs++;
            else if (u == "END" && cs > 0) cs--;
            else if (u == "VALUES") sel = true;
            else if (!Starts.Contains(u) || u == "ELSE" && cs > 0) continue;
            else if (u == "SELECT" && (p == "UNION" || p == "ALL" || p == "EXCEPT" || p == "INTERSECT" || p == "AS" || (first == "INSERT" || first == "WITH") && !sel)) sel = true;
            else if (!(u == "SET" && first == "UPDATE" || p == "ON" || first == "ALTER" && (u == "DROP" || u == "ALTER") || u == "IF" && (p == "TABLE" || p == "INDEX" || p == "VIEW"))) return j;
        }
        return t.Count;
    }

    void Run(List<Token> t)
    {
        string a = U(t, 0), b = U(t, 1);
        if (a == "SET" || a == "PRINT" || a == "GO" || a == "SAVE") return;
        if (a == "BEGIN") Begin();
        else if (a == "COMMIT") End(true);
        else if (a == "ROLLBACK") End(false);
        else if (a == "EXEC" || a == "EXECUTE") throw new Exception($"Could not find stored procedure '{Unq(Unprefix(t)[1])}'.");
        else if (a == "CREATE" && b == "TABLE") Sql(CreateTable(Unprefix(t)), false);
        else if (a == "CREATE" && t.Any(x => U(x) == "INDEX"))
        {
            t = Unprefix(t).Where(x => U(x) != "CLUSTERED" && U(x) != "NONCLUSTERED").ToList();
            Sql(Join(t.Take(Match(t, t.FindIndex(x => x.Text == "(")) + 1)), false);
        }
        else if (a == "ALTER" && b == "TABLE") AlterTable(Unprefix(t));
        else Sql(Join(Tr(t)), a == "INSERT" || a == "UPDATE" || a == "DELETE");
    }

    SqliteCommand Cmd(string q)
    {
        var c = new SqliteCommand(q, cn);
        foreach (Match m in Regex.Matches(Regex.Replace(q, "'[^']*'", ""), @"(?<![@\w])@[\w#$]+"))
            if (!c.Parameters.Contains(m.Value))
                c.Parameters.Add(new SqliteParameter(m.Value, ps.TryGetValue(m.Value, out var v) ? Bind(v) : throw new Exception($"Must declare the scalar variable \"{m.Value}\".")));
        return c;
    }

    static object Bind(object v) =>
        v is bool b ? (b ? 1L : 0L) : v is decimal m ? (double)m : v is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv) : v is Guid g ? g.ToString().ToUpperInvariant() : v;

    object Scalar(string q) { using (var c = Cmd(q)) return c.ExecuteScalar(); }

    void Sql(string q, bool count)
    {
        byte tok = rpc ? (byte)0xFF : (byte)0xFD;
        using (var c = Cmd(q))
        using (var r = c.ExecuteReader())
        {
            int n = r.FieldCount;
            if (n == 0) { s.Done(tok, count ? 0x11 : 1, 0, count ? r.RecordsAffected : 0); return; }
            var names = new string[n];
            var decl = new string[n];
            for (int i = 0; i < n; i++) { names[i] = r.GetName(i); decl[i] = (r.GetDataTypeName(i) ?? "").ToLowerInvariant(); }
            var rows = new List<object[]>();
            while (r.Read())
            {
                var row = new object[n];
                for (int i = 0; i < n; i++)
                    try { row[i] = r.GetValue(i); } catch { row[i] = DBNull.Value; }
                rows.Add(row);
            }
            var k = new char[n];
            var sc = new int[n];
            for (int i = 0; i < n; i++)
            {
                var vals = rows.Select(x => x[i]).Where(x => !(x is DBNull)).ToList();
                k[i] = Kind(decl[i], vals);
                var m = Regex.Match(decl[i], @",\s*(\d+)");
                sc[i] = k[i] != 'm' ? 0 : decl[i] == "" ? vals.Select(v => decimal.GetBits(Convert.ToDecimal(v, Inv))[3] >> 16 & 255).DefaultIfEmpty(0).Max()
                    : m.Success ? int.Parse(m.Groups[1].Value) : decl[i].Contains("money") ? 4 : 0;
                sc[i] = Math.Min(sc[i], 10);
                foreach (var row in rows) row[i] = Conv(row[i], k[i]);
                if (k[i] == 's' && rows.Any(x => x[i] is string v && v.Length > 4000)) k[i] = 'S';
            }
            s.Result(names, k, sc, rows);
            s.Done(tok, 0x11, 0xC1, rows.Count);
        }
    }

    static char Kind(string d, List<object> vals)
    {
        if (d != "")
            return d.Contains("bigint") ? 'l' : d.Contains("int") ? 'i' : d == "bit" ? 'b' : d.StartsWith("dec") || d.StartsWith("num") || d.Contains("money") ? 'm'
                : d.Contains("float") || d.Contains("real") || d.Contains("double") ? 'f' : d.Contains("date") || d.Contains("time") ? 'd' : d.StartsWith("uniqueid") ? 'g' : 's';
        if (vals.Count == 0 || vals.Any(v => v is string || v is byte[])) return 's';
        if (vals.All(v => v is long || v is int)) return vals.All(v => Convert.ToInt64(v) >= int.MinValue && Convert.ToInt64(v) <= int.MaxValue) ? 'i' : 'l';
        if (vals.All(v => v is long || v is int || v is double || v is decimal)) return 'm';
        return vals.All(v => v is DateTime) ? 'd' : vals.All(v => v is bool) ? 'b' : 's';
    }

    static object Conv(object v, char k)
    {
        if (v is DBNull) return v;
        try
        {
            switch (k)
            {
                case 'i': return Convert.ToInt32(v, Inv);
                case 'l': return Convert.ToInt64(v, Inv);
                case 'b': return v is string b ? b == "1" || b.Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToBoolean(v, Inv);
                case 'm': return Convert.ToDecimal(v, Inv);
                case 'f': return Convert.ToDouble(v, Inv);
                case 'd': return v is DateTime ? v : DateTime.Parse(v.ToString(), Inv);
                case 'g': return v is Guid ? v : new Guid(v.ToString());
                default: return v is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv) : v is bool b2 ? (b2 ? "1" : "0") : Convert.ToString(v, Inv);
            }
        }
        catch { return DBNull.Value; }
    }

    // ---- T-SQL -> SQLite rewriting on tokens ----

    static List<Token> Lex(string q)
    {
        var r = new List<Token>();
        bool sp = false;
        for (int i = 0; i < q.Length;)
        {
            char c = q[i], n = i + 1 < q.Length ? q[i + 1] : '\0';
            if (char.IsWhiteSpace(c)) { i++; sp = true; continue; }
            if (c == '-' && n == '-') { i = q.IndexOf('\n', i); if (i < 0) i = q.Length; sp = true; continue; }
            if (c == '/' && n == '*') { i = q.IndexOf("*/", i + 2); i = i < 0 ? q.Length : i + 2; sp = true; continue; }
            if ((c == 'N' || c == 'n') && n == '\'') { i++; c = '\''; }
            int st = i;
            char k = 'o';
            if (c == '\'' || c == '"' || c == '[')
            {
                char e = c == '[' ? ']' : c;
                k = c == '\'' ? 's' : 'i';
                for (i++; i < q.Length; i++) if (q[i] == e) { if (i + 1 < q.Length && q[i + 1] == e) i++; else break; }
                i = Math.Min(i + 1, q.Length);
            }
            else if (char.IsDigit(c) || c == '.' && char.IsDigit(n)) { k = 'n'; while (i < q.Length && (char.IsLetterOrDigit(q[i]) || q[i] == '.')) i++; }
            else if (char.IsLetter(c) || c == '_' || c == '#' || c == '@')
            {
                k = c == '@' ? 'p' : 'w';
                for (i++; i < q.Length && (char.IsLetterOrDigit(q[i]) || "_#@$".IndexOf(q[i]) >= 0);) i++;
            }
            else i += i + 1 < q.Length && new[] { "<>", "!=", ">=", "<=", "||" }.Contains(q.Substring(i, 2)) ? 2 : 1;
            r.Add(new Token(q.Substring(st, i - st), k, sp));
            sp = false;
        }
        return r;
    }

    static string U(Token x) => x.Kind == 'w' || x.Kind == 'p' ? x.Text.ToUpperInvariant() : x.Text;
    static string U(List<Token> t, int i) => i >= 0 && i < t.Count ? U(t[i]) : "";
    static string Unq(Token x) => x.Kind == 'i' ? x.Text.Substring(1, x.Text.Length - 2) : x.Text;

    static string Join(IEnumerable<Token> t)
    {
        var b = new StringBuilder();
        foreach (var x in t) { if (b.Length > 0 && x.SpaceBefore) b.Append(' '); b.Append(x.Text); }
        return b.ToString();
    }

    static int Match(List<Token> t, int i)
    {
        for (int d = 0; i < t.Count; i++)
            if (t[i].Text == "(") d++;
            else if (t[i].Text == ")" && --d == 0) return i;
        return t.Count - 1;
    }

    static List<List<Token>> Split(List<Token> t, int a, int b)
    {
        var r = new List<List<Token>> { new List<Token>() };
        for (int i = a, d = 0; i < b; i++)
        {
            if (t[i].Text == "(") d++;
            if (t[i].Text == ")") d--;
            if (t[i].Text == "," && d == 0) r.Add(new List<Token>());
            else r[r.Count - 1].Add(t[i]);
        }
        return r;
    }

    static void Add(List<Token> o, string text, bool sp)
    {
        var l = Lex(text);
        l[0].SpaceBefore = sp;
        o.AddRange(l);
    }

    // Drops database and dbo prefixes: master..x, master.dbo.x, [dbo].[x] -> x
    static List<Token> Unprefix(List<Token> s)
    {
        var o = new List<Token>();
        bool sp = false;
        for (int i = 0; i < s.Count; i++)
        {
            bool id = s[i].Kind == 'w' || s[i].Kind == 'i', dbo = id && Unq(s[i]).Equals("dbo", StringComparison.OrdinalIgnoreCase);
            if (id && U(s, i + 1) == "." && (U(s, i + 2) == "." || dbo || U(s, i + 3) == "." && Unq(s[i + 2]).Equals("dbo", StringComparison.OrdinalIgnoreCase)))
            {
                sp |= s[i].SpaceBefore;
                i += U(s, i + 2) == "." ? 2 : 1;
                continue;
            }
            o.Add(sp && !s[i].SpaceBefore ? new Token(s[i].Text, s[i].Kind, true) : s[i]);
            sp = false;
        }
        return o;
    }

    List<Token> Tr(List<Token> s)
    {
        s = Unprefix(s);
        var o = new List<Token>();
        string limit = null;
        for (int i = 0; i < s.Count; i++)
        {
            Token x = s[i];
            string u = U(x);
            int close = U(s, i + 1) == "(" ? Match(s, i + 1) : -1;
            if (x.Kind == 'w' && close > 0 && Fn(u, Split(s, i + 2, close), o, x.SpaceBefore)) { i = close; continue; }
            if (u == "(" || u == "WITH" && close > 0 && Hints.Contains(U(s, i + 2)))
            {
                int e = Match(s, i);
                if (Hints.Contains(U(s, i + 1)) || u == "WITH") { i = e; continue; }
                o.Add(x);
                o.AddRange(Tr(s.GetRange(i + 1, e - i - 1)));
                if (e > i) o.Add(s[e]);
                i = e;
                continue;
            }
            if (u == "TOP" && (U(o, o.Count - 1) == "SELECT" || U(o, o.Count - 1) == "DISTINCT"))
            {
                if (close > 0) { limit = Join(Tr(s.GetRange(i + 2, close - i - 2))); i = close; } else limit = s[++i].Text;
                if (U(s, i + 1) == "PERCENT") { i++; limit = null; }
                continue;
            }
            if (u == "@@IDENTITY") { Add(o, "CAST(last_insert_rowid() AS REAL)", x.SpaceBefore); continue; }
            string cat = x.Kind == 'w' && U(s, i - 1) != "." ? Catalog(u) : null;
            if (cat != null)
            {
                Add(o, "(" + cat + ")", x.SpaceBefore);
                if (!(i + 1 < s.Count && (s[i + 1].Kind == 'w' || s[i + 1].Kind == 'i') && !Keywords.Contains(U(s, i + 1)) && !Starts.Contains(U(s, i + 1)))) o.Add(new Token(x.Text, 'w', true));
                continue;
            }
            o.Add(x);
        }
        // '+' next to text is string concatenation
        bool Text(int j) => j >= 0 && j < o.Count && (o[j].Kind == 's' || o[j].Kind == 'p' && ps.TryGetValue(o[j].Text, out var v) && v is string);
        for (bool ch = true; ch;)
        {
            ch = false;
            for (int j = 0; j < o.Count; j++)
                if (o[j].Text == "+" && (Text(j - 1) || Text(j + 1) || U(o, j - 2) == "||" || U(o, j + 2) == "||")) { o[j] = new Token("||", 'o', o[j].SpaceBefore); ch = true; }
        }
        if (limit != null) Add(o, "LIMIT " + limit, true);
        return o;
    }

    bool Fn(string f, List<List<Token>> a, List<Token> o, bool sp)
    {
        string A(int k) => Join(Tr(a[k]));
        string r;
        switch (f)
        {
            case "ISNULL": r = $"IFNULL({A(0)}, {A(1)})"; break;
            case "GETDATE": r = Now; break;
            case "LEN": r = $"LENGTH(RTRIM({A(0)}))"; break;
            case "REPLICATE": r = $"REPLACE(HEX(ZEROBLOB({A(1)})), '00', {A(0)})"; break;
            case "ISDATE": r = $"(julianday({A(0)}) IS NOT NULL)"; break;
            case "SCOPE_IDENTITY": case "IDENT_CURRENT": r = "CAST(last_insert_rowid() AS REAL)"; break;
            case "OBJECT_ID": r = $"(SELECT name FROM sqlite_master WHERE name = {Obj(a[0])} COLLATE NOCASE)"; break;
            case "OBJECTPROPERTY": r = $"(SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = {A(0)} COLLATE NOCASE)"; break;
            case "CONVERT": r = Cast(A(1), a[0], a.Count > 2 ? A(2) : null); break;
            case "CAST":
                int k = a[0].FindLastIndex(x => U(x) == "AS");
                r = Cast(Join(Tr(a[0].GetRange(0, k))), a[0].GetRange(k + 1, a[0].Count - k - 1), null);
                break;
            default: return false;
        }
        Add(o, r, sp);
        return true;
    }

    // 'dbo.[Name]' -> 'Name'
    string Obj(List<Token> a) => a.Count == 1 && a[0].Kind == 's' ? "'" + a[0].Text.Trim('\'').Replace("[", "").Replace("]", "").Split('.').Last() + "'" : Join(Tr(a));

    static string Cast(string e, List<Token> ty, string style)
    {
        string b = Unq(ty[0]).ToLowerInvariant(), n = ty.Count > 2 ? ty[2].Text : null;
        if (b.Contains("char") || b.Contains("text"))
        {
            string f = style == "120" || style == "20" ? "%Y-%m-%d %H:%M:%S" : style == "121" || style == "21" || style == "126" ? "%Y-%m-%d %H:%M:%f"
                : style == "23" ? "%Y-%m-%d" : style == "112" ? "%Y%m%d" : style == "111" ? "%Y/%m/%d" : style == "102" ? "%Y.%m.%d" : style == "108" || style == "8" ? "%H:%M:%S" : null;
            string v = f != null ? $"strftime('{f}', {e})" : $"CAST({e} AS TEXT)";
            return n != null && char.IsDigit(n[0]) ? $"SUBSTR({v}, 1, {n})" : v;
        }
        if (b.Contains("int") || b == "bit") return $"CAST({e} AS INTEGER)";
        if (b.StartsWith("dec") || b.StartsWith("num") || b.Contains("money"))
        {
            string sc = ty.Count > 4 ? ty[4].Text : b.Contains("money") ? "4" : "0";
            return sc == "0" ? $"CAST(ROUND(CAST({e} AS REAL)) AS INTEGER)" : $"ROUND(CAST({e} AS REAL), {sc})";
        }
        if (b == "float" || b == "real") return $"CAST({e} AS REAL)";
        if (b == "date") return $"date({e})";
        return b.Contains("date") || b.Contains("time") ? $"strftime('%Y-%m-%d %H:%M:%f', {e})" : e;
    }

    static string Catalog(string u)
    {
        if (u == "SYSOBJECTS")
            return "SELECT id, name, xtype, xtype AS type FROM (SELECT name COLLATE NOCASE AS id, name COLLATE NOCASE AS name, CASE type WHEN 'table' THEN 'U' WHEN 'view' THEN 'V' WHEN 'trigger' THEN 'TR' ELSE 'K' END AS xtype FROM sqlite_master)";
        if (u == "SYSCOLUMNS")
            return "SELECT m.name COLLATE NOCASE AS id, c.name COLLATE NOCASE AS name FROM sqlite_master m, pragma_table_info(m.name) c WHERE m.type = 'table'";
        if (u == "SYSDATABASES")
            return string.Join(" UNION ALL ", Directory.GetFiles(Program.Dir).Where(f => f.EndsWith(".db")).Select(f => "SELECT '" + Path.GetFileNameWithoutExtension(f).Replace("'", "''") + "' AS name"));
        return null;
    }

    string CreateTable(List<Token> t)
    {
        int p = t.FindIndex(x => x.Text == "(");
        var items = Split(t, p + 1, Match(t, p));
        bool ident = items.Any(it => it.Any(x => U(x) == "IDENTITY"));
        var cols = items.Where(it => !(ident && it.Any(x => U(x) == "PRIMARY") && (U(it, 0) == "CONSTRAINT" || U(it, 0) == "PRIMARY"))).Select(it => Col(it, false)).Where(c => c != null);
        return Join(t.Take(p)) + " (" + string.Join(", ", cols) + ")";
    }

    void AlterTable(List<Token> t)
    {
        if (U(t, 3) == "ADD")
        {
            foreach (var it in Split(t, 4, t.Count))
            {
                string c = Col(it, true);
                if (c != null) Sql(Join(t.Take(3)) + " ADD COLUMN " + c, false);
            }
        }
        else if (U(t, 3) == "DROP" && U(t, 4) == "COLUMN") Sql(Join(t), false);
        // ALTER COLUMN, DROP CONSTRAINT, NOCHECK ...: nothing to change in SQLite's dynamic types
    }

    // One column definition or table constraint of CREATE TABLE / ALTER TABLE ADD.
    string Col(List<Token> it, bool add)
    {
        it = it.Where(x => U(x) != "CLUSTERED" && U(x) != "NONCLUSTERED" && U(x) != "ROWGUIDCOL").ToList();
        string f = U(it, 0);
        if (f == "CONSTRAINT" || f == "PRIMARY" || f == "UNIQUE" || f == "FOREIGN" || f == "CHECK" || f == "INDEX")
        {
            if (add || f == "INDEX") return null;
            int w = it.FindIndex(x => U(x) == "WITH" || U(x) == "ON" && U(it, it.IndexOf(x) + 1) != "DELETE" && U(it, it.IndexOf(x) + 1) != "UPDATE");
            return Join(Tr(w < 0 ? it : it.Take(w).ToList()));
        }
        string ty = Unq(it[1]).ToLowerInvariant(), args = "";
        int j = 2;
        if (U(it, 2) == "(")
        {
            int e = Match(it, 2);
            args = Join(it.GetRange(2, e - 1));
            if (args.ToLowerInvariant().Contains("max")) args = "";
            j = e + 1;
        }
        if (ty.StartsWith("dec") || ty.StartsWith("num") || ty.Contains("money")) ty += " float"; // REAL affinity keeps SUM/AVG decimal
        ty += args;
        var rest = it.Skip(j).ToList();
        bool id = rest.Any(x => U(x) == "IDENTITY");
        if (id) ty = "INTEGER PRIMARY KEY AUTOINCREMENT";
        else if (ty.Contains("char") || ty.Contains("text") || ty == "uniqueidentifier") ty += " COLLATE TSQL";
        var o = new List<Token>();
        for (int k = 0; k < rest.Count; k++)
        {
            string u = U(rest, k);
            if (u == "IDENTITY") { if (U(rest, k + 1) == "(") k = Match(rest, k + 1); continue; }
            if (u == "COLLATE" || u == "PRIMARY" && id) { k++; continue; }
            if (u == "NOT" && U(rest, k + 1) == "FOR") { k += 2; continue; }
            if (u == "DEFAULT" && k + 1 < rest.Count)
            {
                int a = k + 1, e = U(rest, a) == "(" ? Match(rest, a) : rest[a].Kind == 'w' && U(rest, a + 1) == "(" ? Match(rest, a + 1) : U(rest, a) == "-" ? a + 1 : a;
                var g = rest.GetRange(a, e - a + 1);
                while (g.Count > 2 && g[0].Text == "(" && Match(g, 0) == g.Count - 1) g = g.GetRange(1, g.Count - 2);
                k = e;
                if (g.Count == 1 || g.Count == 2 && g[0].Text == "-") Add(o, "DEFAULT " + Join(g), true);
                else if (!add) Add(o, "DEFAULT (" + Join(g) + ")", true);
                continue;
            }
            o.Add(rest[k]);
        }
        return it[0].Text + " " + ty + " " + Join(Tr(o));
    }
}
