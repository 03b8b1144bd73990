// Stand-in for Microsoft SQL Server: one client connection speaking TDS 7.x (PRELOGIN, LOGIN7,
// SQL batches, RPC, bulk load, attention); every statement and procedure call is handed on to
// MariaDB through MySqlConnector.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace SqlServerStandIn
{
    /// <summary>
    /// Serves one TDS client connection: Run reads whole messages (packets are joined until the
    /// end-of-message bit), Handle dispatches each one by type, and every reply is built in a
    /// TdsWriter and then split by Send into packets of the negotiated size. LOGIN7 opens the
    /// MariaDB connection that all later batches, RPC calls and bulk loads share, and SqlTranslator
    /// rewrites each statement before it runs there. Bulk copy depends on order: first the metadata
    /// batch, then INSERT BULK, which remembers the table, then the bulk load data. After login, a
    /// request that throws gets an error reply, while a failed login or a lost MariaDB connection
    /// ends the client connection.
    /// </summary>
    public class TdsSession
    {
        const string ServerName = "COONDA-MARIADB";
        static readonly Regex BulkMetadataBatch = new Regex(@"^\s*select\s+@@trancount\s*;?\s*SET\s+FMTONLY\s+ON\s+select\s+\*\s+from\s+(.+?)\s+SET\s+FMTONLY\s+OFF", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        static readonly Regex InsertBulk = new Regex(@"^\s*insert\s+bulk\s+((?:\[[^\]]*\]|[^\s(\[])+)", RegexOptions.IgnoreCase);

        readonly TcpClient client;
        readonly NetworkStream net;
        readonly int spid;
        int packetSize = 4096;
        byte packetId;
        uint tdsVersion = 0x74000004;
        MySqlConnection db;
        string user;
        string bulkTable;

        class Message { public byte Type; public byte Status; public byte[] Payload; }
        class RpcParam { public string Name; public byte Status; public TypeInfo Type; public object Value; public bool ByRef { get { return (Status & 1) != 0; } } }
        class RpcCall { public string Name; public int ProcId; public List<RpcParam> Params = new List<RpcParam>(); }

        public TdsSession(TcpClient client, int spid)
        {
            this.client = client;
            this.spid = spid;
            client.NoDelay = true;
            net = client.GetStream();
        }

        public void Run()
        {
            try
            {
                Message m;
                while ((m = ReadMessage()) != null)
                {
                    if (Program.Debug) Program.Log("[" + spid + "] <- type " + m.Type + " status " + m.Status + " " + m.Payload.Length + " bytes" + Dump(m.Payload));
                    if (!Handle(m)) break;
                }
            }
            catch (IOException) { }
            catch (Exception e) { Program.Log("[" + spid + "] connection ended: " + e); }
            finally
            {
                try { db?.Dispose(); } catch (Exception) { }
                client.Close();
                if (Program.Debug) Program.Log("[" + spid + "] closed");
            }
        }

        static string Dump(byte[] data)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < data.Length && i < 2048; i += 16)
            {
                sb.Append("\n    ").Append(i.ToString("X4")).Append("  ");
                for (int j = i; j < i + 16; j++) sb.Append(j < data.Length ? data[j].ToString("X2") + " " : "   ");
                sb.Append(' ');
                for (int j = i; j < i + 16 && j < data.Length; j++) sb.Append(data[j] >= 32 && data[j] < 127 ? (char)data[j] : '.');
            }
            if (data.Length > 2048) sb.Append("\n    ...");
            return sb.ToString();
        }

        // ---- packets ----

        Message ReadMessage()
        {
            MemoryStream body = new MemoryStream();
            byte[] header = new byte[8];
            Message m = null;
            while (true)
            {
                if (!ReadExactly(header, 8)) return null;
                int length = (header[2] << 8) | header[3];
                if (length < 8) throw new TdsProtocolException("bad packet length " + length);
                byte[] data = new byte[length - 8];
                if (!ReadExactly(data, data.Length)) return null;
                if (m == null) m = new Message { Type = header[0], Status = header[1] };
                body.Write(data, 0, data.Length);
                if ((header[1] & 0x01) != 0) break;
            }
            m.Payload = body.ToArray();
            return m;
        }

        bool ReadExactly(byte[] buffer, int count)
        {
            int got = 0;
            while (got < count)
            {
                int n = net.Read(buffer, got, count - got);
                if (n == 0) return false;
                got += n;
            }
            return true;
        }

        void Send(TdsWriter w, byte type = 0x04)
        {
            byte[] data = w.Stream.ToArray();
            if (Program.Debug) Program.Log("[" + spid + "] -> " + data.Length + " bytes" + Dump(data));
            int max = packetSize - 8;
            int pos = 0;
            MemoryStream outBuf = new MemoryStream();
            do
            {
                int n = Math.Min(max, data.Length - pos);
                bool last = pos + n >= data.Length;
                int len = n + 8;
                outBuf.WriteByte(type);
                outBuf.WriteByte(last ? (byte)1 : (byte)0);
                outBuf.WriteByte((byte)(len >> 8)); outBuf.WriteByte((byte)len);
                outBuf.WriteByte((byte)(spid >> 8)); outBuf.WriteByte((byte)spid);
                outBuf.WriteByte(++packetId); outBuf.WriteByte(0);
                outBuf.Write(data, pos, n);
                pos += n;
            } while (pos < data.Length);
            byte[] all = outBuf.ToArray();
            net.Write(all, 0, all.Length);
            net.Flush();
        }

        // ---- dispatch ----

        bool Handle(Message m)
        {
            // Both reset flags (0x08 and 0x10) reset the MariaDB session in the same way, whereas
            // SQL Server keeps the open transaction when the skip-transaction variant is set.
            if (db != null && (m.Status & 0x18) != 0) ResetSession();
            TdsWriter w = new TdsWriter();
            try
            {
                switch (m.Type)
                {
                    case 0x12: PreLogin(w); break;
                    case 0x10: if (!Login(m.Payload, w)) { Send(w); return false; } break;
                    case 0x01: Batch(m.Payload, w); break;
                    case 0x03: Rpc(m.Payload, w); break;
                    case 0x07: BulkLoad(m.Payload, w); break;
                    // An attention gets only a DONE with the attention bit and cancels nothing,
                    // because each request runs to completion before the next message is read; SQL
                    // Server, by contrast, stops the running request.
                    case 0x06: w.Done(TdsWriter.DoneAttn, 0, 0); break;
                    default:
                        Error(w, 0, "The stand-in does not support TDS message type " + m.Type + ".", 16);
                        w.Done(TdsWriter.DoneError, 0, 0);
                        break;
                }
            }
            catch (Exception e) when (!(e is IOException) && db != null)
            {
                // anything else that went wrong ends this request with an error, not the connection
                Program.Log("[" + spid + "] request failed: " + e);
                w = new TdsWriter();
                Error(w, 50000, "The stand-in could not handle the request: " + e.Message);
                w.Done(TdsWriter.DoneError, 0, 0);
            }
            Send(w);
            // a lost MariaDB connection ends the client's connection too
            return db == null || db.State == System.Data.ConnectionState.Open;
        }

        void Error(TdsWriter w, int number, string message, byte cls = 16, string proc = "")
        {
            Program.Log("[" + spid + "] error " + number + ": " + message);
            w.Message(true, number, 1, cls, message, ServerName, proc, 1);
        }

        // ---- PRELOGIN / LOGIN7 ----

        void PreLogin(TdsWriter w)
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT (matches), MARS (off)
            byte[][] values = { new byte[] { 13, 0, 0x13, 0x88, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
            // ENCRYPTION is answered with 2 (not supported), so the login and all data travel
            // unencrypted, whereas SQL Server offers TLS.
            byte[] tokens = { 0, 1, 2, 4 };
            int offset = tokens.Length * 5 + 1;
            for (int i = 0; i < tokens.Length; i++)
            {
                w.Byte(tokens[i]);
                w.Byte((byte)(offset >> 8)); w.Byte((byte)offset);
                w.Byte((byte)(values[i].Length >> 8)); w.Byte((byte)values[i].Length);
                offset += values[i].Length;
            }
            w.Byte(0xFF);
            foreach (byte[] v in values) w.Bytes(v);
        }

        bool Login(byte[] p, TdsWriter w)
        {
            TdsReader r = new TdsReader(p);
            r.Int();
            tdsVersion = r.UInt();
            int requestedPacketSize = r.Int();
            bool integrated = (p[25] & 0x80) != 0;
            Func<int, string> str = at =>
            {
                int ib = BitConverter.ToUInt16(p, at), cch = BitConverter.ToUInt16(p, at + 2);
                return cch == 0 ? "" : Encoding.Unicode.GetString(p, ib, cch * 2);
            };
            user = str(40);
            int pwAt = BitConverter.ToUInt16(p, 44), pwLen = BitConverter.ToUInt16(p, 46);
            byte[] pw = new byte[pwLen * 2];
            for (int i = 0; i < pw.Length; i++)
            {
                int b = p[pwAt + i] ^ 0xA5;
                pw[i] = (byte)(((b << 4) & 0xF0) | (b >> 4));
            }
            string password = Encoding.Unicode.GetString(pw);
            string database = str(68);
            string app = str(48);
            Program.Log("[" + spid + "] login user '" + user + "' database '" + database + "' app '" + app + "' tds 0x" + tdsVersion.ToString("X8"));
            // Windows (integrated) logins are refused here, while SQL Server accepts them.
            if (integrated || user.Length == 0)
            {
                Error(w, 18456, "Login failed: the stand-in accepts SQL Server logins (User ID and Password) only.", 14);
                w.Done(TdsWriter.DoneError, 0, 0);
                return false;
            }
            MySqlConnectionStringBuilder csb = new MySqlConnectionStringBuilder
            {
                Server = "127.0.0.1", Port = 3306, UserID = user, Password = password,
                Database = database, AllowUserVariables = true, GuidFormat = MySqlGuidFormat.None, ConvertZeroDateTime = true,
                Pooling = false, DefaultCommandTimeout = 0, CharacterSet = "utf8mb4", SslMode = MySqlSslMode.None,
                AllowPublicKeyRetrieval = true, TreatTinyAsBoolean = true
            };
            try
            {
                db = new MySqlConnection(csb.ConnectionString);
                db.Open();
            }
            catch (MySqlException e)
            {
                db = null;
                if (e.ErrorCode == MySqlErrorCode.UnknownDatabase || e.ErrorCode == MySqlErrorCode.DatabaseAccessDenied)
                    Error(w, 4060, "Cannot open database \"" + database + "\" requested by the login. The login failed. (" + e.Message + ")", 11);
                Error(w, 18456, "Login failed for user '" + user + "'. (" + e.Message + ")", 14);
                w.Done(TdsWriter.DoneError, 0, 0);
                return false;
            }
            packetSize = requestedPacketSize < 512 || requestedPacketSize > 32767 ? 4096 : requestedPacketSize;
            w.EnvChange(1, database, "master");
            w.Message(false, 5701, 2, 0, "Changed database context to '" + database + "'.", ServerName, "", 1);
            w.EnvChangeCollation(TypeInfo.DefaultCollation);
            w.EnvChange(2, "us_english", "");
            w.LoginAck(tdsVersion >= 0x74000004 ? 0x74000004 : tdsVersion, "Microsoft SQL Server");
            w.EnvChange(4, packetSize.ToString(), "4096");
            w.Done(0, 0, 0);
            return true;
        }

        void ResetSession()
        {
            if (Program.Debug) Program.Log("[" + spid + "] reset connection");
            bulkTable = null;
            db.ResetConnectionAsync().GetAwaiter().GetResult();
        }

        // ---- SQL batch ----

        void Batch(byte[] payload, TdsWriter w)
        {
            TdsReader r = new TdsReader(payload);
            r.SkipAllHeaders();
            string text = Encoding.Unicode.GetString(payload, r.Pos, payload.Length - r.Pos);
            if (!Program.Debug) Program.Log("[" + spid + "] batch: " + OneLine(text));
            Match m;
            if ((m = BulkMetadataBatch.Match(text)).Success) { BulkMetadata(m.Groups[1].Value, w); return; }
            if ((m = InsertBulk.Match(text)).Success)
            {
                // Only the table name is taken from INSERT BULK, and options such as
                // CHECK_CONSTRAINTS or FIRE_TRIGGERS are ignored, whereas SQL Server applies them.
                bulkTable = SqlTranslator.LastPart(m.Groups[1].Value);
                w.Done(0, 0, 0);
                return;
            }
            string sql = SqlTranslator.Translate(text);
            if (sql.Trim().Trim(';').Trim().Length == 0) { w.Done(0, 0, 0); return; }
            using (MySqlCommand cmd = new MySqlCommand(sql, db))
                Execute(cmd, w, false);
        }

        static string OneLine(string s)
        {
            s = Regex.Replace(s, @"\s+", " ").Trim();
            return s.Length > 300 ? s.Substring(0, 300) + "..." : s;
        }

        /// <summary>Runs a command and writes its result sets and row counts; false when MariaDB answered with an error.</summary>
        bool Execute(MySqlCommand cmd, TdsWriter w, bool inProc, string procName = "")
        {
            Action<int, int, long> done = (status, cmdType, count) =>
            {
                if (inProc) w.DoneInProc(status | TdsWriter.DoneMore, cmdType, count);
                else w.Done(status, cmdType, count);
            };
            try
            {
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    bool pending = false;
                    long pendingCount = 0;
                    do
                    {
                        if (reader.FieldCount == 0) continue;
                        if (pending) done(TdsWriter.DoneMore | TdsWriter.DoneCount, TdsWriter.CmdSelect, pendingCount);
                        List<ColumnInfo> cols = Columns(reader);
                        w.ColMetadata(cols);
                        object[] values = new object[cols.Count];
                        long n = 0;
                        while (reader.Read())
                        {
                            for (int i = 0; i < values.Length; i++) values[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                            w.Byte(0xD1);
                            for (int i = 0; i < values.Length; i++) w.Value(cols[i].Type, values[i]);
                            n++;
                        }
                        pending = true;
                        pendingCount = n;
                    } while (reader.NextResult());
                    reader.Close();
                    int affected = reader.RecordsAffected;
                    if (pending) done((affected >= 0 ? TdsWriter.DoneMore : 0) | TdsWriter.DoneCount, TdsWriter.CmdSelect, pendingCount);
                    // The changed rows of a whole batch come back as one DONE that carries the
                    // RecordsAffected total and is always marked as an INSERT, whereas SQL Server
                    // sends one DONE per statement with that statement's own command type.
                    if (affected >= 0) done(TdsWriter.DoneCount, TdsWriter.CmdInsert, affected);
                    else if (!pending && !inProc) done(0, 0, 0);
                }
                return true;
            }
            catch (MySqlException e)
            {
                Error(w, e.Number, e.Message, 16, procName);
                if (inProc) w.DoneInProc(TdsWriter.DoneError | TdsWriter.DoneMore, 0, 0);
                else w.Done(TdsWriter.DoneError, 0, 0);
                return false;
            }
        }

        static List<ColumnInfo> Columns(DbDataReader reader)
        {
            List<ColumnInfo> cols = new List<ColumnInfo>();
            var schema = reader.GetColumnSchema();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                DbColumn c = schema[i];
                Type t = reader.GetFieldType(i);
                TypeInfo ti = TypeInfo.ForClrType(t, c.ColumnSize ?? -1, c.NumericPrecision ?? 38, c.NumericScale ?? 0);
                if (t == typeof(ulong) && "BIT".Equals(c.DataTypeName, StringComparison.OrdinalIgnoreCase))
                    ti = c.ColumnSize == 1 ? TypeInfo.BitN() : TypeInfo.IntN(8); // BIT(1) is SQL Server's bit
                // always nullable: the client reads a value of a column not flagged nullable as the fixed-length type (no length byte)
                ushort flags = 0x01;
                if (c.IsAutoIncrement == true) flags |= 0x10;
                else flags |= 0x04; // read/write
                cols.Add(new ColumnInfo { Name = reader.GetName(i), Type = ti, Flags = flags });
            }
            return cols;
        }

        // ---- RPC ----

        void Rpc(byte[] payload, TdsWriter w)
        {
            TdsReader r = new TdsReader(payload);
            r.SkipAllHeaders();
            List<RpcCall> calls = new List<RpcCall>();
            try
            {
                while (!r.AtEnd)
                {
                    RpcCall call = new RpcCall();
                    int nameLen = r.UShort();
                    if (nameLen == 0xFFFF) call.ProcId = r.UShort();
                    else call.Name = r.Unicode(nameLen);
                    r.UShort(); // option flags
                    while (!r.AtEnd)
                    {
                        byte b = r.Peek();
                        if (b == 0x80 || b == 0xFF || b == 0xFE) { r.Byte(); break; }
                        RpcParam prm = new RpcParam { Name = r.BVarChar(), Status = r.Byte() };
                        prm.Type = r.TypeInfo(false);
                        prm.Value = r.Value(prm.Type, false);
                        call.Params.Add(prm);
                    }
                    calls.Add(call);
                }
            }
            catch (TdsProtocolException e)
            {
                Error(w, 8009, "The RPC request could not be read: " + e.Message);
                w.DoneProc(TdsWriter.DoneError, 0, 0);
                return;
            }
            for (int i = 0; i < calls.Count; i++)
            {
                RpcCall call = calls[i];
                bool last = i == calls.Count - 1;
                if (!Program.Debug) Program.Log("[" + spid + "] rpc " + (call.Name ?? "#" + call.ProcId) + "(" + string.Join(", ", call.Params.Select(x => x.Name + (x.ByRef ? " out" : "") + "=" + Show(x.Value))) + ")");
                bool ok;
                // Among system procedures called by number, only sp_executesql (10) is served; SQL
                // Server also serves the others, such as sp_prepare and sp_execute.
                if (call.ProcId == 10 || (call.Name != null && SqlTranslator.LastPart(call.Name).Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)))
                    ok = ExecuteSql(call, w);
                else if (call.Name != null)
                    ok = CallProcedure(call, w);
                else
                {
                    Error(w, 2812, "The stand-in does not support system procedure number " + call.ProcId + ".");
                    ok = false;
                }
                w.DoneProc((last ? 0 : TdsWriter.DoneMore) | (ok ? 0 : TdsWriter.DoneError), 0, 0);
            }
        }

        static string Show(object v)
        {
            if (v == null) return "NULL";
            string s = v is byte[] b ? "0x" + Convert.ToHexString(b) : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
            return s.Length > 80 ? s.Substring(0, 80) + "..." : s;
        }

        static MySqlParameter Parameter(string name, object value)
        {
            return new MySqlParameter(name, value ?? DBNull.Value);
        }

        bool ExecuteSql(RpcCall call, TdsWriter w)
        {
            List<RpcParam> ps = call.Params;
            int k = 0;
            string stmt = null;
            if (k < ps.Count && (ps[k].Name == "" || ps[k].Name.Equals("@stmt", StringComparison.OrdinalIgnoreCase))) stmt = ps[k++].Value as string;
            if (k < ps.Count && (ps[k].Name == "" || ps[k].Name.Equals("@params", StringComparison.OrdinalIgnoreCase))) k++;
            if (stmt == null) { Error(w, 214, "Procedure expects parameter '@statement' of type 'ntext/nchar/nvarchar'.", 16, "sp_executesql"); return false; }
            using (MySqlCommand cmd = new MySqlCommand(SqlTranslator.Translate(stmt), db))
            {
                for (; k < ps.Count; k++) cmd.Parameters.Add(Parameter(ps[k].Name.StartsWith("@") ? ps[k].Name : "@" + ps[k].Name, ps[k].Value));
                if (!Execute(cmd, w, true)) return false;
            }
            w.ReturnStatus(0);
            for (int i = 0; i < ps.Count; i++)
                if (ps[i].ByRef) w.ReturnValue(i, ps[i].Name, ps[i].Type.ForOutput(), ps[i].Value);
            return true;
        }

        class ProcParam { public string Name; public string Mode; }

        bool CallProcedure(RpcCall call, TdsWriter w)
        {
            string name = SqlTranslator.LastPart(call.Name);
            string routine = null;
            List<ProcParam> formal = new List<ProcParam>();
            using (MySqlCommand c = new MySqlCommand("SELECT r.ROUTINE_NAME, p.PARAMETER_NAME, p.PARAMETER_MODE FROM information_schema.ROUTINES r " +
                "LEFT JOIN information_schema.PARAMETERS p ON p.SPECIFIC_SCHEMA = r.ROUTINE_SCHEMA AND p.SPECIFIC_NAME = r.SPECIFIC_NAME " +
                "AND p.ROUTINE_TYPE = 'PROCEDURE' AND p.ORDINAL_POSITION > 0 " +
                "WHERE r.ROUTINE_SCHEMA = DATABASE() AND r.ROUTINE_NAME = @n AND r.ROUTINE_TYPE = 'PROCEDURE' ORDER BY p.ORDINAL_POSITION", db))
            {
                c.Parameters.AddWithValue("@n", name);
                using (MySqlDataReader rd = c.ExecuteReader())
                    while (rd.Read())
                    {
                        routine = rd.GetString(0);
                        if (!rd.IsDBNull(1)) formal.Add(new ProcParam { Name = rd.GetString(1), Mode = rd.GetString(2) });
                    }
            }
            if (routine == null)
            {
                Error(w, 2812, "Could not find stored procedure '" + name + "'.");
                return false;
            }
            // the caller's parameters by formal position: by name (without '@', any case), unnamed ones by their place
            RpcParam[] actual = new RpcParam[formal.Count];
            for (int i = 0; i < call.Params.Count; i++)
            {
                RpcParam prm = call.Params[i];
                string bare = prm.Name.TrimStart('@');
                int at = bare.Length == 0 ? i : formal.FindIndex(f => f.Name.Equals(bare, StringComparison.OrdinalIgnoreCase));
                if (at < 0 || at >= formal.Count)
                {
                    Error(w, bare.Length == 0 ? 8144 : 8145, bare.Length == 0 ? "Procedure or function " + routine + " has too many arguments specified." : prm.Name + " is not a parameter for procedure " + routine + ".", 16, routine);
                    return false;
                }
                actual[at] = prm;
            }
            StringBuilder sql = new StringBuilder();
            List<string> args = new List<string>();
            List<string> outVars = new List<string>();
            using (MySqlCommand cmd = new MySqlCommand { Connection = db })
            {
                for (int i = 0; i < formal.Count; i++)
                {
                    string mode = formal[i].Mode.ToUpperInvariant();
                    string inName = "@_tds_in" + i;
                    cmd.Parameters.Add(Parameter(inName, actual[i]?.Value));
                    if (mode == "IN") { args.Add(inName); outVars.Add(null); continue; }
                    string v = "@_tds_out" + i;
                    sql.Append("SET ").Append(v).Append(" = ").Append(mode == "INOUT" ? inName : "NULL").Append("; ");
                    args.Add(v);
                    outVars.Add(v);
                }
                sql.Append("CALL `").Append(routine.Replace("`", "``")).Append("`(").Append(string.Join(", ", args)).Append(")");
                cmd.CommandText = sql.ToString();
                if (!Execute(cmd, w, true, routine)) return false;
            }
            object[] outValues = new object[formal.Count];
            List<int> outAt = Enumerable.Range(0, formal.Count).Where(i => outVars[i] != null).ToList();
            if (outAt.Count > 0)
            {
                try
                {
                    using (MySqlCommand c = new MySqlCommand("SELECT " + string.Join(", ", outAt.Select(i => outVars[i])), db))
                    using (MySqlDataReader rd = c.ExecuteReader())
                        if (rd.Read())
                            for (int j = 0; j < outAt.Count; j++) outValues[outAt[j]] = rd.IsDBNull(j) ? null : rd.GetValue(j);
                }
                catch (MySqlException e) { Error(w, e.Number, e.Message, 16, routine); return false; }
            }
            // The return status is always 0 here, whereas SQL Server passes on the value of the
            // procedure's RETURN statement.
            w.ReturnStatus(0);
            for (int i = 0; i < call.Params.Count; i++)
            {
                RpcParam prm = call.Params[i];
                if (!prm.ByRef) continue;
                int at = Array.IndexOf(actual, prm);
                object value = outVars[at] != null ? outValues[at] : prm.Value;
                try { w.ReturnValue(i, prm.Name, prm.Type.ForOutput(), value); }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
                {
                    Error(w, 8114, "Error converting the value of output parameter " + prm.Name + ": " + e.Message, 16, routine);
                    return false;
                }
            }
            return true;
        }

        // ---- bulk copy ----

        void BulkMetadata(string tableName, TdsWriter w)
        {
            string table = SqlTranslator.LastPart(tableName);
            List<ColumnInfo> cols;
            try
            {
                using (MySqlCommand c = new MySqlCommand("SELECT * FROM `" + table.Replace("`", "``") + "` LIMIT 0", db))
                using (MySqlDataReader rd = c.ExecuteReader())
                    cols = Columns(rd);
            }
            catch (MySqlException e)
            {
                Error(w, 208, "Invalid object name '" + table + "'. (" + e.Message + ")");
                w.Done(TdsWriter.DoneError, 0, 0);
                return;
            }
            // select @@trancount
            w.ColMetadata(new List<ColumnInfo> { new ColumnInfo { Name = "", Type = TypeInfo.IntN(4) } });
            // @@trancount is answered with a fixed 0, while SQL Server reports the number of open
            // transactions in the session.
            w.Byte(0xD1); w.Value(TypeInfo.IntN(4), 0);
            w.Done(TdsWriter.DoneMore | TdsWriter.DoneCount, TdsWriter.CmdSelect, 1);
            // SET FMTONLY ON select * from <table>: the columns, no rows
            w.ColMetadata(cols);
            w.Done(TdsWriter.DoneMore, TdsWriter.CmdSelect, 0);
            // sp_tablecollations_100: one row per column, no collation (all text is sent as Unicode)
            TypeInfo name = TypeInfo.NVarChar(128), bin = TypeInfo.VarBinary(5), id = TypeInfo.IntN(4);
            w.ColMetadata(new List<ColumnInfo> {
                new ColumnInfo { Name = "colid", Type = id }, new ColumnInfo { Name = "name", Type = name },
                new ColumnInfo { Name = "tds_collation_100", Type = bin }, new ColumnInfo { Name = "collation_100", Type = name } });
            for (int i = 0; i < cols.Count; i++)
            {
                // Every column gets null collations, whereas SQL Server returns the collation of
                // each character column.
                w.Byte(0xD1); w.Value(id, i + 1); w.Value(name, cols[i].Name); w.Value(bin, null); w.Value(name, null);
            }
            w.Done(TdsWriter.DoneCount, TdsWriter.CmdSelect, cols.Count);
        }

        void BulkLoad(byte[] payload, TdsWriter w)
        {
            string table = bulkTable; // kept: a copy in batches may send several loads after one INSERT BULK
            if (table == null)
            {
                Error(w, 4801, "Bulk load data arrived without an INSERT BULK statement before it.");
                w.Done(TdsWriter.DoneError, 0, 0);
                return;
            }
            TdsReader r = new TdsReader(payload);
            List<string> names = new List<string>();
            List<TypeInfo> types = new List<TypeInfo>();
            List<object[]> rows = new List<object[]>();
            try
            {
                while (!r.AtEnd)
                {
                    byte token = r.Byte();
                    if (token == 0x81)
                    {
                        int count = r.UShort();
                        for (int i = 0; i < count; i++)
                        {
                            r.UInt(); r.UShort();
                            types.Add(r.TypeInfo(true));
                            names.Add(r.BVarChar());
                        }
                    }
                    else if (token == 0xD1 || token == 0xD2)
                    {
                        byte[] nulls = token == 0xD2 ? r.Bytes((types.Count + 7) / 8) : null;
                        object[] row = new object[types.Count];
                        for (int i = 0; i < types.Count; i++)
                            row[i] = nulls != null && (nulls[i / 8] & (1 << (i % 8))) != 0 ? null : r.Value(types[i], true);
                        rows.Add(row);
                    }
                    else if (token == 0xFD) { r.Pos = r.Length; } // the client ends the data with a DONE token (8 bytes from this client)
                    else throw new TdsProtocolException("unexpected token 0x" + token.ToString("X2") + " in bulk load data");
                }
            }
            catch (TdsProtocolException e)
            {
                if (Program.Debug) Program.Log("[" + spid + "] bulk data unreadable at " + r.Pos + " of " + payload.Length + Dump(payload.Skip(Math.Max(0, r.Pos - 64)).Take(160).ToArray()));
                Error(w, 4815, "The bulk load data could not be read: " + e.Message);
                w.Done(TdsWriter.DoneError, 0, 0);
                return;
            }
            if (!Program.Debug) Program.Log("[" + spid + "] bulk load into " + table + " (" + string.Join(", ", names) + "): " + rows.Count + " rows");
            string head = "INSERT INTO `" + table.Replace("`", "``") + "` (" + string.Join(", ", names.Select(n => "`" + n.Replace("`", "``") + "`")) + ") VALUES ";
            MySqlTransaction own = db.BeginTransaction();
            try
            {
                const int chunk = 500;
                for (int start = 0; start < rows.Count; start += chunk)
                {
                    using (MySqlCommand cmd = new MySqlCommand { Connection = db, Transaction = own })
                    {
                        StringBuilder sql = new StringBuilder(head);
                        for (int j = start; j < Math.Min(rows.Count, start + chunk); j++)
                        {
                            if (j > start) sql.Append(", ");
                            sql.Append('(');
                            for (int i = 0; i < names.Count; i++)
                            {
                                string pn = "@b" + (j - start) + "_" + i;
                                if (i > 0) sql.Append(", ");
                                sql.Append(pn);
                                cmd.Parameters.Add(Parameter(pn, rows[j][i]));
                            }
                            sql.Append(')');
                        }
                        cmd.CommandText = sql.ToString();
                        cmd.ExecuteNonQuery();
                    }
                }
                own.Commit();
            }
            catch (MySqlException e)
            {
                try { own.Rollback(); } catch (Exception) { }
                Error(w, e.Number, e.Message);
                w.Done(TdsWriter.DoneError, 0, 0);
                return;
            }
            w.Done(TdsWriter.DoneCount, TdsWriter.CmdInsert, rows.Count);
        }
    }
}
