// Stand-in for Microsoft SQL Server: turns the T-SQL text a SQL Server client sends into
// MariaDB's dialect before it is handed on to MariaDB.
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public static class SqlTranslator
    {
        static readonly Regex DboPrefix = new Regex(@"(?<![\w`@#$.])`?dbo`?\.(?=[`\w])", RegexOptions.IgnoreCase);
        static readonly Regex EmptySchema = new Regex(@"(?<=[`\w])\.(`?dbo`?)?\.(?=[`\w])", RegexOptions.IgnoreCase);
        /// <summary>
        /// These T-SQL session options are deleted from the text and never applied, where SQL
        /// Server would apply them to the session.
        /// </summary>
        static readonly Regex SessionSets = new Regex(@"\bSET\s+((NOCOUNT|ANSI_\w+|ARITHABORT|NUMERIC_ROUNDABORT|QUOTED_IDENTIFIER|CONCAT_NULL_YIELDS_NULL|XACT_ABORT|IMPLICIT_TRANSACTIONS|CURSOR_CLOSE_ON_COMMIT|FMTONLY|NO_BROWSETABLE)\s+(ON|OFF)|(TEXTSIZE|LOCK_TIMEOUT)\s+-?\d+|(DATEFIRST|DATEFORMAT|LANGUAGE|DEADLOCK_PRIORITY)\s+\w+)\s*;?", RegexOptions.IgnoreCase);
        static readonly Regex BeginTran = new Regex(@"\bBEGIN\s+TRAN(SACTION)?\b(\s+\w+)?", RegexOptions.IgnoreCase);
        static readonly Regex CommitTran = new Regex(@"\b(COMMIT|ROLLBACK)\s+TRAN(SACTION)?\b(\s+(?!;)\w+)?", RegexOptions.IgnoreCase);
        /// <summary>
        /// LEN becomes CHAR_LENGTH, which counts trailing spaces that SQL Server's LEN leaves out:
        /// 'ab  ' gives 4 here but 2 on SQL Server.
        /// </summary>
        static readonly Regex Functions = new Regex(@"\b(GETDATE|SCOPE_IDENTITY|NEWID|ISNULL|LEN)\s*\(", RegexOptions.IgnoreCase);
        static readonly Regex Top = new Regex(@"^(\s*SELECT\s+(DISTINCT\s+)?)TOP\s*(\(\s*(\d+)\s*\)|(\d+))\s+", RegexOptions.IgnoreCase);

        /// <summary>T-SQL text to MariaDB text: [names] and "names" to `names`, dbo. prefixes dropped, T-SQL-only SET options
        /// dropped, a few functions renamed, SELECT TOP n to LIMIT n. String literals keep their text (backslashes doubled for MariaDB), comments stay.</summary>
        public static string Translate(string sql)
        {
            StringBuilder outText = new StringBuilder(sql.Length + 16);
            StringBuilder code = new StringBuilder();
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                if (c == '\'')
                {
                    outText.Append(Code(code)); code.Clear();
                    int start = i++;
                    while (i < sql.Length)
                    {
                        if (sql[i] == c) { if (i + 1 < sql.Length && sql[i + 1] == c) { i += 2; continue; } i++; break; }
                        i++;
                    }
                    // T-SQL knows no backslash escapes: a backslash in a literal is itself
                    outText.Append(sql.Substring(start, i - start).Replace("\\", "\\\\"));
                }
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    outText.Append(Code(code)); code.Clear();
                    int end = sql.IndexOf('\n', i);
                    if (end < 0) end = sql.Length;
                    outText.Append("-- ").Append(sql, i + 2, end - i - 2);
                    i = end;
                }
                else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    outText.Append(Code(code)); code.Clear();
                    int end = sql.IndexOf("*/", i + 2);
                    end = end < 0 ? sql.Length : end + 2;
                    outText.Append(sql, i, end - i);
                    i = end;
                }
                else if (c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : '"';
                    i++;
                    StringBuilder name = new StringBuilder();
                    while (i < sql.Length)
                    {
                        if (sql[i] == close) { if (i + 1 < sql.Length && sql[i + 1] == close) { name.Append(close); i += 2; continue; } i++; break; }
                        name.Append(sql[i++]);
                    }
                    code.Append('`').Append(name.ToString().Replace("`", "``")).Append('`');
                }
                else if (c == '`')
                {
                    int end = sql.IndexOf('`', i + 1);
                    end = end < 0 ? sql.Length : end + 1;
                    code.Append(sql, i, end - i);
                    i = end;
                }
                else { code.Append(c); i++; }
            }
            outText.Append(Code(code));
            string result = outText.ToString();
            Match top = Top.Match(result);
            // SELECT TOP n becomes LIMIT n only when the whole text starts with SELECT and holds
            // no second semicolon-separated statement. TOP in a subquery, TOP (@n), or text that
            // begins with a comment reaches MariaDB unchanged, although SQL Server accepts all of
            // these.
            if (top.Success && result.TrimEnd().TrimEnd(';').IndexOf(';') < 0)
            {
                string n = top.Groups[4].Success ? top.Groups[4].Value : top.Groups[5].Value;
                result = top.Groups[1].Value + result.Substring(top.Length).TrimEnd().TrimEnd(';') + "\nLIMIT " + n;
            }
            return result;
        }

        /// <summary>Translates code outside literals and comments.</summary>
        static string Code(StringBuilder sb)
        {
            if (sb.Length == 0) return "";
            string s = sb.ToString();
            s = DboPrefix.Replace(s, "");
            s = EmptySchema.Replace(s, ".");
            s = SessionSets.Replace(s, "");
            s = BeginTran.Replace(s, "START TRANSACTION");
            s = CommitTran.Replace(s, m => m.Groups[1].Value.ToUpperInvariant());
            s = Functions.Replace(s, m =>
            {
                switch (m.Groups[1].Value.ToUpperInvariant())
                {
                    case "GETDATE": return "NOW(";
                    case "SCOPE_IDENTITY": return "LAST_INSERT_ID(";
                    case "NEWID": return "UUID(";
                    case "ISNULL": return "IFNULL(";
                    default: return "CHAR_LENGTH(";
                }
            });
            return s;
        }

        /// <summary>The last part of a multi-part T-SQL name, without brackets or quotes.</summary>
        public static string LastPart(string name)
        {
            name = name.Trim();
            int i = name.Length;
            if (name.EndsWith("]")) { int open = name.LastIndexOf('['); if (open >= 0) return name.Substring(open + 1, name.Length - open - 2).Replace("]]", "]"); }
            if (name.EndsWith("\"") || name.EndsWith("`")) { char q = name[name.Length - 1]; int open = name.LastIndexOf(q, name.Length - 2); if (open >= 0) return name.Substring(open + 1, name.Length - open - 2); }
            int dot = name.LastIndexOf('.');
            return dot >= 0 ? name.Substring(dot + 1) : name;
        }
    }
}
