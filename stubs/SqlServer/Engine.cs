// Stands in for Microsoft SQL Server's query engine and stored procedures: runs requests on an in-memory
// SQLite database. Rules (shared conventions):
// - `[USE [db]] EXEC name <arg>[,0,'']`, <arg> = @param or N'...': runs procedures/<name>.sql with the XML <arg>.
// - Any other text: plain SQL on SQLite after rewriting db..table, db.dbo.table, WITH(NOLOCK) and N'...'.
// - A procedure file holds statements ended by ';' at the end of a line. SELECT/WITH statements answer result
//   sets; @X is bound from the XML (<FieldName>X</FieldName><Value>v</Value> or a leaf <X>v</X>, first in
//   document order, missing = NULL); each non-root element with child elements becomes a row of TEMP table
//   x_<Element>; qualified columns x_T.Col that the input lacks are added; statements naming an x_ table the
//   input lacks are skipped.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.Data.Sqlite;

sealed class ResultSet
{
    public string[] Names;
    public bool[] Ints;   // columns sent as int: a table column declared INTEGER whose values all fit
    public List<string[]> Rows = new List<string[]>();
}

// An error the client receives as an ERROR token with this number.
sealed class SqlError : Exception
{
    public readonly int Number;
    public SqlError(int number, string message) : base(message) { Number = number; }
}

sealed class Engine
{
    const RegexOptions CI = RegexOptions.IgnoreCase;
    static readonly Regex ExecRx = new Regex(
        @"^\s*(?:USE\s+\[?[\w ]+\]?\s*;?\s*)?EXEC(?:UTE)?\s+(?<name>[\w\[\].]+)(?:\s+(?<arg>@\w+|N?'(?:[^']|'')*'))?\s*(?:,.*)?;?\s*$",
        CI | RegexOptions.Singleline);
    static readonly Regex XRefRx = new Regex(@"\bx_(\w+)\]?(?:\.\[?(\w+))?");   // x_Table or x_Table.Column
    static readonly Regex ParamRx = new Regex(@"@(\w+)");

    readonly SqliteConnection db = new SqliteConnection("Data Source=:memory:");
    readonly Dictionary<string, List<string>> procs = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
    readonly object gate = new object();   // one request at a time on the single SQLite connection

    public Engine(string root)
    {
        db.Open();
        var data = Files(root, "data");
        foreach (var f in data)
        {
            try { Exec(File.ReadAllText(f)); }
            catch (SqliteException e) { throw new Exception($"{f}: {e.Message}"); }
        }
        foreach (var f in Files(root, "procedures"))
            procs[Path.GetFileNameWithoutExtension(f)] = SplitStatements(File.ReadAllText(f));
        Console.WriteLine($"SQL Server stand-in: {data.Length} data files, {procs.Count} procedures from {root}");
    }

    static string[] Files(string root, string folder)
    {
        string dir = Path.Combine(root, folder);
        if (!Directory.Exists(dir)) { Console.Error.WriteLine($"SQL Server stand-in: no folder {dir}"); return new string[0]; }
        return Directory.GetFiles(dir, "*.sql").OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal).ToArray();
    }

    // Text of a batch or of sp_executesql, with the RPC parameters (names with '@') or null.
    public List<ResultSet> Execute(string text, Dictionary<string, object> prms)
    {
        var m = ExecRx.Match(text);
        if (!m.Success)
            lock (gate) return Query(Rewrite(text), prms);
        string arg = m.Groups["arg"].Value, xml = null;
        if (arg.StartsWith("@"))
        {
            if (prms == null || !prms.TryGetValue(arg, out object v)) throw new SqlError(137, $"Must declare the scalar variable \"{arg}\".");
            xml = v?.ToString();
        }
        else if (arg.Length > 0)
        {
            int q = arg.IndexOf('\'');
            xml = arg.Substring(q + 1, arg.Length - q - 2).Replace("''", "'");
        }
        return RunProcedure(m.Groups["name"].Value, xml);
    }

    public List<ResultSet> RunProcedure(string name, string xml)
    {
        name = name.Replace("[", "").Replace("]", "");
        name = name.Substring(name.LastIndexOf('.') + 1);   // database and schema prefixes mean nothing here
        if (!procs.TryGetValue(name, out var statements)) throw new SqlError(2812, $"Could not find stored procedure '{name}'.");
        var doc = string.IsNullOrWhiteSpace(xml) ? new XElement("Empty") : XElement.Parse(xml);
        var values = Values(doc);
        Console.WriteLine($"EXEC {name}");

        lock (gate)
        {
            DropTempTables();
            try
            {
                var tables = LoadTables(doc);
                var results = new List<ResultSet>();
                foreach (var st in statements)
                {
                    var refs = XRefRx.Matches(st).Cast<Match>().ToList();
                    if (refs.Any(r => !tables.ContainsKey(r.Groups[1].Value))) continue;   // input has no such element
                    foreach (var r in refs.Where(r => r.Groups[2].Success))
                        if (tables[r.Groups[1].Value].Add(r.Groups[2].Value))
                            Exec($"ALTER TABLE temp.\"x_{r.Groups[1].Value}\" ADD COLUMN \"{r.Groups[2].Value}\" TEXT");
                    using var cmd = db.CreateCommand();
                    cmd.CommandText = st;
                    foreach (var p in ParamRx.Matches(st).Cast<Match>().Select(x => x.Groups[1].Value).Distinct())
                        cmd.Parameters.AddWithValue("@" + p, values.TryGetValue(p, out string v) ? v : DBNull.Value);
                    if (Regex.IsMatch(st, @"^\s*(SELECT|WITH)\b", CI)) results.AddRange(Read(cmd));
                    else cmd.ExecuteNonQuery();
                }
                return results;
            }
            finally { DropTempTables(); }
        }
    }

    // @X values: <FieldName>X</FieldName> followed by <Value>v</Value>, or a leaf <X>v</X>; first wins.
    static Dictionary<string, string> Values(XElement root)
    {
        var values = new Dictionary<string, string>(StringComparer.Ordinal);
        foreach (var e in root.DescendantsAndSelf())
        {
            if (e.Name.LocalName == "FieldName" && e.ElementsAfterSelf().FirstOrDefault() is XElement next && next.Name.LocalName == "Value")
                values.TryAdd(e.Value.Trim(), next.Value);
            if (!e.HasElements) values.TryAdd(e.Name.LocalName, e.Value);
        }
        return values;
    }

    // One TEMP table x_<Element> per element name that has child elements (root excluded), one row per element.
    // Returns each table's column names.
    Dictionary<string, HashSet<string>> LoadTables(XElement root)
    {
        var tables = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
        var rows = root.Descendants().Where(e => e.HasElements).ToList();
        foreach (var e in rows)
        {
            if (!tables.TryGetValue(e.Name.LocalName, out var cols)) tables[e.Name.LocalName] = cols = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var c in e.Elements()) cols.Add(c.Name.LocalName);
        }
        foreach (var t in tables)
            Exec($"CREATE TEMP TABLE \"x_{t.Key}\" ({string.Join(", ", t.Value.Select(c => $"\"{c}\" TEXT"))})");
        foreach (var e in rows)
        {
            var cells = e.Elements().GroupBy(c => c.Name.LocalName, StringComparer.OrdinalIgnoreCase).Select(g => g.First()).ToList();
            using var cmd = db.CreateCommand();
            cmd.CommandText = $"INSERT INTO temp.\"x_{e.Name.LocalName}\" ({string.Join(", ", cells.Select(c => $"\"{c.Name.LocalName}\""))}) " +
                              $"VALUES ({string.Join(", ", cells.Select((c, i) => "@p" + i))})";
            for (int i = 0; i < cells.Count; i++) cmd.Parameters.AddWithValue("@p" + i, cells[i].Value);
            cmd.ExecuteNonQuery();
        }
        return tables;
    }

    void DropTempTables()
    {
        var drops = new List<string>();
        using (var cmd = db.CreateCommand())
        {
            cmd.CommandText = "SELECT type, name FROM sqlite_temp_master WHERE type IN ('view', 'table') ORDER BY type DESC";
            using var r = cmd.ExecuteReader();
            while (r.Read()) drops.Add($"DROP {r.GetString(0)} temp.\"{r.GetString(1)}\"");
        }
        foreach (var d in drops) Exec(d);
    }

    List<ResultSet> Query(string sql, Dictionary<string, object> prms)
    {
        if (string.IsNullOrWhiteSpace(sql)) return new List<ResultSet>();   // e.g. a lone USE
        using var cmd = db.CreateCommand();
        cmd.CommandText = sql;
        if (prms != null)
            foreach (var p in prms) cmd.Parameters.AddWithValue(p.Key.StartsWith("@") ? p.Key : "@" + p.Key, p.Value ?? DBNull.Value);
        return Read(cmd);
    }

    // Every result set of the command, all values as text.
    static List<ResultSet> Read(SqliteCommand cmd)
    {
        var sets = new List<ResultSet>();
        using var r = cmd.ExecuteReader();
        do
        {
            if (r.FieldCount == 0) continue;
            DataTable schema = null;   // costly: asked for only when a column's type name is INTEGER
            var rs = new ResultSet
            {
                Names = Enumerable.Range(0, r.FieldCount).Select(r.GetName).ToArray(),
                Ints = Enumerable.Range(0, r.FieldCount)   // an expression's type name tells only its first value's type
                    .Select(i => r.GetDataTypeName(i).Equals("INTEGER", StringComparison.OrdinalIgnoreCase)
                              && Equals((schema ??= r.GetSchemaTable()).Rows[i]["IsExpression"], false)).ToArray()
            };
            while (r.Read())
            {
                var row = new string[r.FieldCount];
                for (int i = 0; i < row.Length; i++)
                {
                    row[i] = r.IsDBNull(i) ? null : Text(r.GetValue(i));
                    rs.Ints[i] &= row[i] == null || int.TryParse(row[i], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out _);
                }
                rs.Rows.Add(row);
            }
            sets.Add(rs);
        } while (r.NextResult());
        return sets;
    }

    static string Text(object v) => v switch
    {
        string s => s,
        byte[] b => Convert.ToBase64String(b),
        double d => d.ToString("R", CultureInfo.InvariantCulture),
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ => v.ToString()
    };

    void Exec(string sql)
    {
        using var cmd = db.CreateCommand();
        cmd.CommandText = sql;
        cmd.ExecuteNonQuery();
    }

    // SQL Server text to SQLite, outside string literals: drop a leading USE, db..t / db.dbo.t / dbo.t -> t,
    // WITH(NOLOCK), and the N before '...'.
    static string Rewrite(string sql) => Regex.Replace(sql, @"'(?:[^']|'')*'|[^']+", m =>
    {
        if (m.Value[0] == '\'') return m.Value;
        string s = m.Index == 0 ? Regex.Replace(m.Value, @"^\s*USE\s+\[?[\w ]+\]?\s*;?", "", CI) : m.Value;
        s = Regex.Replace(s, @"\[?\w+\]?\.\.(?=[\[\w])", "");
        s = Regex.Replace(s, @"(?:\[?\w+\]?\.)?\[?dbo\]?\.(?=[\[\w])", "", CI);
        s = Regex.Replace(s, @"\bWITH\s*\(\s*NOLOCK\s*\)", "", CI);
        if (m.Index + m.Length < sql.Length) s = Regex.Replace(s, @"(?<![\w@#])N$", "", CI);
        return s;
    });

    // Comments out, then split at ';' ending a line.
    static List<string> SplitStatements(string sql)
    {
        var sb = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < sql.Length; i++)
        {
            if (sql[i] == '\'') quoted = !quoted;
            else if (!quoted && sql[i] == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
            {
                while (i + 1 < sql.Length && sql[i + 1] != '\n') i++;
                continue;
            }
            sb.Append(sql[i]);
        }
        return Regex.Split(sb.ToString(), @";[ \t]*\r?$", RegexOptions.Multiline)
            .Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
    }
}
