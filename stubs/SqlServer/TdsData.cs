// Stand-in for Microsoft SQL Server: reads and writes the TDS data formats (tokens, TYPE_INFO,
// values) that a SQL Server client exchanges with the server; the work itself is done by MariaDB.
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.IO;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>TDS data type codes.</summary>
    public static class TdsType
    {
        public const byte Null = 0x1F, Int1 = 0x30, Bit = 0x32, Int2 = 0x34, Int4 = 0x38, DateTim4 = 0x3A, Flt4 = 0x3B,
            Money = 0x3C, DateTime = 0x3D, Flt8 = 0x3E, Money4 = 0x7A, Int8 = 0x7F,
            Guid = 0x24, IntN = 0x26, Decimal = 0x37, Numeric = 0x3F, BitN = 0x68, DecimalN = 0x6A, NumericN = 0x6C,
            FltN = 0x6D, MoneyN = 0x6E, DateTimeN = 0x6F, Char = 0x2F, VarChar = 0x27, Binary = 0x2D, VarBinary = 0x25,
            Date = 0x28, Time = 0x29, DateTime2 = 0x2A, DateTimeOffset = 0x2B,
            BigVarBinary = 0xA5, BigVarChar = 0xA7, BigBinary = 0xAD, BigChar = 0xAF, NVarChar = 0xE7, NChar = 0xEF,
            Image = 0x22, Text = 0x23, NText = 0x63, Xml = 0xF1, Udt = 0xF0, Variant = 0x62, Tvp = 0xF3;
    }

    /// <summary>A TYPE_INFO as a client sends or a server announces it.</summary>
    public class TypeInfo
    {
        public byte Type;
        public int MaxLength;       // bytes; 0xFFFF for PLP (max) types
        public byte Precision, Scale;
        public byte[] Collation;

        public bool IsPlp { get { return MaxLength == 0xFFFF && (Type == TdsType.NVarChar || Type == TdsType.BigVarChar || Type == TdsType.BigVarBinary || Type == TdsType.NChar || Type == TdsType.BigChar || Type == TdsType.BigBinary); } }
        public bool IsString { get { return Type == TdsType.NVarChar || Type == TdsType.NChar || Type == TdsType.BigVarChar || Type == TdsType.BigChar || Type == TdsType.Char || Type == TdsType.VarChar || Type == TdsType.Text || Type == TdsType.NText || Type == TdsType.Xml; } }

        /// <summary>
        /// String types that carry no collation of their own are announced with this one fixed
        /// collation, whatever the data in MariaDB uses, while SQL Server reports each column's own
        /// collation.
        /// </summary>
        public static readonly byte[] DefaultCollation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS

        public static TypeInfo IntN(int size) { return new TypeInfo { Type = TdsType.IntN, MaxLength = size }; }
        public static TypeInfo BitN() { return new TypeInfo { Type = TdsType.BitN, MaxLength = 1 }; }
        public static TypeInfo FltN(int size) { return new TypeInfo { Type = TdsType.FltN, MaxLength = size }; }
        public static TypeInfo DateTimeN() { return new TypeInfo { Type = TdsType.DateTimeN, MaxLength = 8 }; }
        public static TypeInfo TimeN() { return new TypeInfo { Type = TdsType.Time, Scale = 7 }; }
        public static TypeInfo GuidN() { return new TypeInfo { Type = TdsType.Guid, MaxLength = 16 }; }
        public static TypeInfo DecimalN(int precision, int scale)
        {
            if (precision < 1) precision = 38;
            if (precision > 38) precision = 38;
            if (scale < 0) scale = 0;
            if (scale > precision) scale = precision;
            return new TypeInfo { Type = TdsType.DecimalN, MaxLength = DecimalLength(precision), Precision = (byte)precision, Scale = (byte)scale };
        }
        public static TypeInfo NVarChar(long chars)
        {
            return new TypeInfo { Type = TdsType.NVarChar, MaxLength = chars <= 0 || chars > 4000 ? 0xFFFF : (int)chars * 2, Collation = DefaultCollation };
        }
        public static TypeInfo VarBinary(long bytes)
        {
            return new TypeInfo { Type = TdsType.BigVarBinary, MaxLength = bytes <= 0 || bytes > 8000 ? 0xFFFF : (int)bytes };
        }

        static int DecimalLength(int precision)
        {
            return precision <= 9 ? 5 : precision <= 19 ? 9 : precision <= 28 ? 13 : 17;
        }

        /// <summary>The .NET type values of this TDS type are read as.</summary>
        public Type ClrType
        {
            get
            {
                switch (Type)
                {
                    case TdsType.Int1: return typeof(byte);
                    case TdsType.Int2: return typeof(short);
                    case TdsType.Int4: return typeof(int);
                    case TdsType.Int8: return typeof(long);
                    case TdsType.IntN: return MaxLength == 1 ? typeof(byte) : MaxLength == 2 ? typeof(short) : MaxLength == 4 ? typeof(int) : typeof(long);
                    case TdsType.Bit: case TdsType.BitN: return typeof(bool);
                    case TdsType.Flt4: return typeof(float);
                    case TdsType.Flt8: return typeof(double);
                    case TdsType.FltN: return MaxLength == 4 ? typeof(float) : typeof(double);
                    case TdsType.Money: case TdsType.Money4: case TdsType.MoneyN:
                    case TdsType.Decimal: case TdsType.Numeric: case TdsType.DecimalN: case TdsType.NumericN: return typeof(decimal);
                    case TdsType.DateTime: case TdsType.DateTim4: case TdsType.DateTimeN: case TdsType.Date: case TdsType.DateTime2: return typeof(DateTime);
                    case TdsType.DateTimeOffset: return typeof(DateTimeOffset);
                    case TdsType.Time: return typeof(TimeSpan);
                    case TdsType.Guid: return typeof(Guid);
                    case TdsType.BigVarBinary: case TdsType.BigBinary: case TdsType.Binary: case TdsType.VarBinary: case TdsType.Image: return typeof(byte[]);
                    default: return typeof(string);
                }
            }
        }

        /// <summary>The type to announce for a value of the given .NET type (column metadata, output parameters).</summary>
        public static TypeInfo ForClrType(Type t, long size, int precision, int scale)
        {
            if (t == typeof(bool)) return BitN();
            if (t == typeof(byte)) return IntN(1);
            if (t == typeof(sbyte) || t == typeof(short)) return IntN(2);
            if (t == typeof(ushort) || t == typeof(int)) return IntN(4);
            if (t == typeof(uint) || t == typeof(long)) return IntN(8);
            if (t == typeof(ulong)) return DecimalN(20, 0);
            if (t == typeof(float)) return FltN(4);
            if (t == typeof(double)) return FltN(8);
            if (t == typeof(decimal)) return DecimalN(precision, scale);
            // A datetimeoffset is announced as plain datetime, so its offset is dropped; datetime2
            // and date values read through ClrType also come back as datetime, with 1/300-second
            // precision, where SQL Server keeps the original type.
            if (t == typeof(DateTime) || t == typeof(DateTimeOffset)) return DateTimeN();
            if (t == typeof(TimeSpan)) return TimeN();
            if (t == typeof(Guid)) return GuidN();
            if (t == typeof(byte[])) return VarBinary(size);
            return NVarChar(size);
        }

        /// <summary>The type to answer for an output parameter the client declared with this type.</summary>
        public TypeInfo ForOutput()
        {
            switch (Type)
            {
                case TdsType.DecimalN: case TdsType.NumericN: case TdsType.Decimal: case TdsType.Numeric: return DecimalN(Precision, Scale);
                // A money or smallmoney output parameter is answered as decimal(19,4), not as
                // money, which is the declared type SQL Server would return.
                case TdsType.Money: case TdsType.Money4: case TdsType.MoneyN: return DecimalN(19, 4);
                default:
                    Type t = ClrType;
                    // String output parameters come back as nvarchar(4000), or nvarchar(max) when
                    // declared max, whatever length or varchar/char type the client declared. SQL
                    // Server answers with the declared type.
                    return ForClrType(t, t == typeof(string) ? (MaxLength == 0xFFFF ? -1 : 4000) : -1, 0, 0);
            }
        }
    }

    /// <summary>Reads a TDS message body.</summary>
    public class TdsReader
    {
        readonly byte[] buf;
        public int Pos;
        public TdsReader(byte[] buffer, int start = 0) { buf = buffer; Pos = start; }
        public int Length { get { return buf.Length; } }
        public bool AtEnd { get { return Pos >= buf.Length; } }

        void Need(int n) { if (Pos + n > buf.Length) throw new TdsProtocolException("message ends early"); }
        public byte Byte() { Need(1); return buf[Pos++]; }
        public byte Peek() { Need(1); return buf[Pos]; }
        public ushort UShort() { Need(2); ushort v = BitConverter.ToUInt16(buf, Pos); Pos += 2; return v; }
        public short Short() { Need(2); short v = BitConverter.ToInt16(buf, Pos); Pos += 2; return v; }
        public int Int() { Need(4); int v = BitConverter.ToInt32(buf, Pos); Pos += 4; return v; }
        public uint UInt() { Need(4); uint v = BitConverter.ToUInt32(buf, Pos); Pos += 4; return v; }
        public long Long() { Need(8); long v = BitConverter.ToInt64(buf, Pos); Pos += 8; return v; }
        public ulong ULong() { Need(8); ulong v = BitConverter.ToUInt64(buf, Pos); Pos += 8; return v; }
        public byte[] Bytes(int n) { Need(n); byte[] b = new byte[n]; Buffer.BlockCopy(buf, Pos, b, 0, n); Pos += n; return b; }
        public void Skip(int n) { Need(n); Pos += n; }
        public string Unicode(int chars) { Need(chars * 2); string s = Encoding.Unicode.GetString(buf, Pos, chars * 2); Pos += chars * 2; return s; }
        public string BVarChar() { return Unicode(Byte()); }
        public string USVarChar() { return Unicode(UShort()); }

        /// <summary>Skips ALL_HEADERS at the start of a SQL batch or RPC request.</summary>
        public void SkipAllHeaders()
        {
            if (buf.Length - Pos < 4) return;
            int total = BitConverter.ToInt32(buf, Pos);
            if (total >= 4 && total <= buf.Length - Pos) Pos += total;
        }

        public TypeInfo TypeInfo(bool inColMetadata)
        {
            TypeInfo ti = new TypeInfo { Type = Byte() };
            switch (ti.Type)
            {
                case TdsType.Null: case TdsType.Int1: case TdsType.Bit: case TdsType.Int2: case TdsType.Int4:
                case TdsType.DateTim4: case TdsType.Flt4: case TdsType.Money: case TdsType.DateTime: case TdsType.Flt8:
                case TdsType.Money4: case TdsType.Int8: case TdsType.Date:
                    break;
                case TdsType.Guid: case TdsType.IntN: case TdsType.BitN: case TdsType.FltN: case TdsType.MoneyN:
                case TdsType.DateTimeN: case TdsType.Binary: case TdsType.VarBinary:
                    ti.MaxLength = Byte(); break;
                case TdsType.Char: case TdsType.VarChar:
                    ti.MaxLength = Byte(); break;
                case TdsType.Decimal: case TdsType.Numeric: case TdsType.DecimalN: case TdsType.NumericN:
                    ti.MaxLength = Byte(); ti.Precision = Byte(); ti.Scale = Byte(); break;
                case TdsType.Time: case TdsType.DateTime2: case TdsType.DateTimeOffset:
                    ti.Scale = Byte(); break;
                case TdsType.BigVarBinary: case TdsType.BigBinary:
                    ti.MaxLength = UShort(); break;
                case TdsType.BigVarChar: case TdsType.BigChar: case TdsType.NVarChar: case TdsType.NChar:
                    ti.MaxLength = UShort(); ti.Collation = Bytes(5); break;
                case TdsType.Text: case TdsType.NText: case TdsType.Image:
                    ti.MaxLength = Int();
                    if (ti.Type != TdsType.Image) ti.Collation = Bytes(5);
                    if (inColMetadata) { int parts = Byte(); for (int i = 0; i < parts; i++) USVarChar(); }
                    break;
                case TdsType.Xml:
                    ti.MaxLength = 0xFFFF;
                    if (Byte() != 0) { BVarChar(); BVarChar(); USVarChar(); }
                    break;
                // sql_variant, UDT and table-valued parameter types fall through to here and are
                // rejected, while SQL Server accepts them.
                default:
                    throw new TdsProtocolException("unsupported data type 0x" + ti.Type.ToString("X2"));
            }
            return ti;
        }

        /// <summary>Reads a value of the given type (RPC parameter or bulk-load row); null for NULL.</summary>
        public object Value(TypeInfo ti, bool inRow)
        {
            switch (ti.Type)
            {
                case TdsType.Null: return null;
                case TdsType.Int1: return Byte();
                case TdsType.Bit: return Byte() != 0;
                case TdsType.Int2: return Short();
                case TdsType.Int4: return Int();
                case TdsType.Int8: return Long();
                case TdsType.Flt4: return BitConverter.Int32BitsToSingle(Int());
                case TdsType.Flt8: return BitConverter.Int64BitsToDouble(Long());
                case TdsType.Money: return Money8();
                case TdsType.Money4: return (decimal)Int() / 10000m;
                case TdsType.DateTime: return DateTime8();
                case TdsType.DateTim4: { ushort days = UShort(); ushort mins = UShort(); return new DateTime(1900, 1, 1).AddDays(days).AddMinutes(mins); }
                case TdsType.Xml:
                case TdsType.BigVarChar: case TdsType.BigChar: case TdsType.NVarChar: case TdsType.NChar:
                case TdsType.BigVarBinary: case TdsType.BigBinary:
                    {
                        byte[] data;
                        if (ti.IsPlp || ti.Type == TdsType.Xml) data = Plp();
                        else { ushort len = UShort(); data = len == 0xFFFF ? null : Bytes(len); }
                        return Decode(ti, data);
                    }
                case TdsType.Text: case TdsType.NText: case TdsType.Image:
                    {
                        if (inRow)
                        {
                            int ptr = Byte();
                            if (ptr == 0) return null;
                            Skip(ptr + 8);
                        }
                        int len = Int();
                        return len < 0 ? null : Decode(ti, Bytes(len));
                    }
                case TdsType.Date:
                    { int len = Byte(); if (len == 0) return null; return DateOf(Bytes(len), 0); }
                case TdsType.Time: case TdsType.DateTime2: case TdsType.DateTimeOffset:
                    {
                        int len = Byte();
                        if (len == 0) return null;
                        byte[] b = Bytes(len);
                        int tlen = len - (ti.Type == TdsType.Time ? 0 : ti.Type == TdsType.DateTime2 ? 3 : 5);
                        long units = 0;
                        for (int i = tlen - 1; i >= 0; i--) units = (units << 8) | b[i];
                        for (int i = ti.Scale; i < 7; i++) units *= 10;
                        TimeSpan time = new TimeSpan(units);
                        if (ti.Type == TdsType.Time) return time;
                        DateTime dt = DateOf(b, tlen).Add(time);
                        if (ti.Type == TdsType.DateTime2) return dt;
                        short offset = BitConverter.ToInt16(b, tlen + 3);
                        return new DateTimeOffset(dt.AddMinutes(offset), TimeSpan.FromMinutes(offset));
                    }
                default:
                    {
                        int len = Byte();
                        if (len == 0) return null;
                        switch (ti.Type)
                        {
                            case TdsType.IntN:
                                return len == 1 ? Byte() : len == 2 ? Short() : len == 4 ? (object)Int() : Long();
                            case TdsType.BitN: return Byte() != 0;
                            case TdsType.FltN: return len == 4 ? (object)BitConverter.Int32BitsToSingle(Int()) : BitConverter.Int64BitsToDouble(Long());
                            case TdsType.MoneyN: return len == 4 ? (decimal)Int() / 10000m : Money8();
                            case TdsType.DateTimeN:
                                if (len == 4) { ushort days = UShort(); ushort mins = UShort(); return new DateTime(1900, 1, 1).AddDays(days).AddMinutes(mins); }
                                return DateTime8();
                            case TdsType.Guid: return new Guid(Bytes(16));
                            case TdsType.Decimal: case TdsType.Numeric: case TdsType.DecimalN: case TdsType.NumericN:
                                {
                                    bool positive = Byte() == 1;
                                    byte[] mag = Bytes(len - 1);
                                    BigInteger v = new BigInteger(mag, isUnsigned: true, isBigEndian: false);
                                    decimal d = (decimal)v / Pow10(ti.Scale);
                                    return positive ? d : -d;
                                }
                            default: return Decode(ti, Bytes(len));
                        }
                    }
            }
        }

        static decimal Pow10(int n) { decimal p = 1; for (int i = 0; i < n; i++) p *= 10; return p; }

        decimal Money8() { int hi = Int(); uint lo = UInt(); return (decimal)(((long)hi << 32) | lo) / 10000m; }

        DateTime DateTime8()
        {
            int days = Int(); uint ticks = UInt();
            return new DateTime(1900, 1, 1).AddDays(days).AddTicks((long)Math.Round(ticks * (10000000m / 300m)));
        }

        static DateTime DateOf(byte[] b, int at)
        {
            int days = b[at] | (b[at + 1] << 8) | (b[at + 2] << 16);
            return new DateTime(1, 1, 1).AddDays(days);
        }

        byte[] Plp()
        {
            ulong total = ULong();
            if (total == 0xFFFFFFFFFFFFFFFF) return null;
            MemoryStream ms = new MemoryStream();
            while (true)
            {
                int chunk = Int();
                if (chunk == 0) break;
                ms.Write(Bytes(chunk), 0, chunk);
            }
            return ms.ToArray();
        }

        static object Decode(TypeInfo ti, byte[] data)
        {
            if (data == null) return null;
            switch (ti.Type)
            {
                case TdsType.NVarChar: case TdsType.NChar: case TdsType.NText: case TdsType.Xml:
                    return Encoding.Unicode.GetString(data);
                case TdsType.BigVarChar: case TdsType.BigChar: case TdsType.Char: case TdsType.VarChar: case TdsType.Text:
                    return CodePage(ti.Collation).GetString(data);
                default:
                    return data;
            }
        }

        /// <summary>The code page of a collation's LCID, for varchar data.</summary>
        public static Encoding CodePage(byte[] collation)
        {
            int lcid = collation == null ? 0x409 : (collation[0] | (collation[1] << 8) | ((collation[2] & 0x0F) << 16));
            try
            {
                int cp = lcid == 0 ? 1252 : new System.Globalization.CultureInfo(lcid).TextInfo.ANSICodePage;
                return Encoding.GetEncoding(cp <= 0 ? 1252 : cp);
            }
            catch (Exception) { return Encoding.GetEncoding(1252); }
        }
    }

    public class TdsProtocolException : Exception
    {
        public TdsProtocolException(string message) : base(message) { }
    }

    /// <summary>Builds the tokens of a server response.</summary>
    public class TdsWriter
    {
        public readonly MemoryStream Stream = new MemoryStream();

        public const ushort DoneFinal = 0x00, DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttn = 0x20;
        public const ushort CmdSelect = 0xC1, CmdInsert = 0xC3;

        public void Byte(byte b) { Stream.WriteByte(b); }
        public void Bytes(byte[] b) { Stream.Write(b, 0, b.Length); }
        public void UShort(int v) { Bytes(BitConverter.GetBytes((ushort)v)); }
        public void Int(int v) { Bytes(BitConverter.GetBytes(v)); }
        public void UInt(uint v) { Bytes(BitConverter.GetBytes(v)); }
        public void Long(long v) { Bytes(BitConverter.GetBytes(v)); }
        public void Unicode(string s) { Bytes(Encoding.Unicode.GetBytes(s)); }
        public void BVarChar(string s) { s = s ?? ""; Byte((byte)s.Length); Unicode(s); }
        public void USVarChar(string s) { s = s ?? ""; UShort(s.Length); Unicode(s); }

        static byte[] BVarCharBytes(string s)
        {
            s = s ?? "";
            byte[] b = new byte[1 + s.Length * 2];
            b[0] = (byte)s.Length;
            Encoding.Unicode.GetBytes(s, 0, s.Length, b, 1);
            return b;
        }

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            byte[] n = BVarCharBytes(newValue), o = BVarCharBytes(oldValue);
            Byte(0xE3); UShort(1 + n.Length + o.Length); Byte(type); Bytes(n); Bytes(o);
        }

        public void EnvChangeCollation(byte[] collation)
        {
            Byte(0xE3); UShort(1 + 1 + collation.Length + 1); Byte(7); Byte((byte)collation.Length); Bytes(collation); Byte(0);
        }

        public void LoginAck(uint tdsVersion, string progName)
        {
            byte[] name = BVarCharBytes(progName);
            Byte(0xAD); UShort(1 + 4 + name.Length + 4);
            Byte(1);
            Byte((byte)(tdsVersion >> 24)); Byte((byte)(tdsVersion >> 16)); Byte((byte)(tdsVersion >> 8)); Byte((byte)tdsVersion);
            Bytes(name);
            // The version reported is always 13.0.5000, whatever TDS version is passed in, unlike
            // a real server, which reports its own build.
            Byte(13); Byte(0); Byte(0x13); Byte(0x88); // 13.0.5000
        }

        public void Message(bool error, int number, byte state, byte cls, string text, string server, string proc, int line)
        {
            text = text ?? "";
            if (text.Length > 4000) text = text.Substring(0, 4000);
            byte[] srv = BVarCharBytes(server), prc = BVarCharBytes(proc);
            Byte(error ? (byte)0xAA : (byte)0xAB);
            UShort(4 + 1 + 1 + 2 + text.Length * 2 + srv.Length + prc.Length + 4);
            Int(number); Byte(state); Byte(cls); USVarChar(text); Bytes(srv); Bytes(prc); Int(line);
        }

        public void Done(byte token, int status, int curCmd, long rowCount)
        {
            Byte(token); UShort(status); UShort(curCmd); Long(rowCount);
        }
        public void Done(int status, int curCmd, long rowCount) { Done(0xFD, status, curCmd, rowCount); }
        public void DoneInProc(int status, int curCmd, long rowCount) { Done(0xFF, status, curCmd, rowCount); }
        public void DoneProc(int status, int curCmd, long rowCount) { Done(0xFE, status, curCmd, rowCount); }

        public void ReturnStatus(int value) { Byte(0x79); Int(value); }

        public void TypeInfo(TypeInfo ti)
        {
            Byte(ti.Type);
            switch (ti.Type)
            {
                case TdsType.IntN: case TdsType.BitN: case TdsType.FltN: case TdsType.DateTimeN: case TdsType.Guid: case TdsType.MoneyN:
                    Byte((byte)ti.MaxLength); break;
                case TdsType.DecimalN: case TdsType.NumericN:
                    Byte((byte)ti.MaxLength); Byte(ti.Precision); Byte(ti.Scale); break;
                case TdsType.Time: case TdsType.DateTime2: case TdsType.DateTimeOffset:
                    Byte(ti.Scale); break;
                case TdsType.BigVarBinary: case TdsType.BigBinary:
                    UShort(ti.MaxLength); break;
                case TdsType.NVarChar: case TdsType.NChar: case TdsType.BigVarChar: case TdsType.BigChar:
                    UShort(ti.MaxLength); Bytes(ti.Collation ?? global::SqlServerStandIn.TypeInfo.DefaultCollation); break;
                case TdsType.Date: break;
                // Only the types listed above can be announced; int, datetime, text, ntext, image,
                // xml and sql_variant column types throw here, while SQL Server can send columns
                // of those types.
                default: throw new InvalidOperationException("cannot announce type 0x" + ti.Type.ToString("X2"));
            }
        }

        /// <summary>COLMETADATA for the given columns.</summary>
        public void ColMetadata(IList<ColumnInfo> columns)
        {
            Byte(0x81); UShort(columns.Count);
            foreach (ColumnInfo c in columns)
            {
                UInt(0);
                UShort(c.Flags);
                TypeInfo(c.Type);
                BVarChar(c.Name);
            }
        }

        /// <summary>Writes a value in the format of an announced type (ROW, RETURNVALUE).</summary>
        public void Value(TypeInfo ti, object v)
        {
            if (v is DBNull) v = null;
            switch (ti.Type)
            {
                case TdsType.IntN:
                    if (v == null) { Byte(0); break; }
                    Byte((byte)ti.MaxLength);
                    long l = Convert.ToInt64(v);
                    if (ti.MaxLength == 1) Byte((byte)l);
                    else if (ti.MaxLength == 2) Bytes(BitConverter.GetBytes((short)l));
                    else if (ti.MaxLength == 4) Int((int)l);
                    else Long(l);
                    break;
                case TdsType.BitN:
                    if (v == null) { Byte(0); break; }
                    Byte(1); Byte(Convert.ToBoolean(v) ? (byte)1 : (byte)0); break;
                case TdsType.FltN:
                    if (v == null) { Byte(0); break; }
                    Byte((byte)ti.MaxLength);
                    if (ti.MaxLength == 4) Bytes(BitConverter.GetBytes(Convert.ToSingle(v)));
                    else Bytes(BitConverter.GetBytes(Convert.ToDouble(v)));
                    break;
                case TdsType.DateTimeN:
                    {
                        if (v == null) { Byte(0); break; }
                        DateTime dt = v is DateTimeOffset dto ? dto.DateTime : Convert.ToDateTime(v);
                        // Dates before 1753-01-01 are silently raised to that date, while SQL
                        // Server rejects such a value as out of range for datetime.
                        if (dt < new DateTime(1753, 1, 1)) dt = new DateTime(1753, 1, 1);
                        TimeSpan since = dt - new DateTime(1900, 1, 1);
                        int days = (int)Math.Floor(since.TotalDays);
                        long restTicks = (dt - new DateTime(1900, 1, 1).AddDays(days)).Ticks;
                        uint t300 = (uint)Math.Round(restTicks * 300m / TimeSpan.TicksPerSecond);
                        if (t300 >= 25920000) { days++; t300 = 0; }
                        Byte(8); Int(days); UInt(t300);
                        break;
                    }
                case TdsType.Time:
                    {
                        if (v == null) { Byte(0); break; }
                        long ticks = ((TimeSpan)v).Ticks;
                        Byte(5);
                        for (int i = 0; i < 5; i++) Byte((byte)(ticks >> (8 * i)));
                        break;
                    }
                case TdsType.Guid:
                    if (v == null) { Byte(0); break; }
                    Byte(16); Bytes(v is Guid g ? g.ToByteArray() : new Guid(v.ToString()).ToByteArray()); break;
                case TdsType.DecimalN: case TdsType.NumericN:
                    {
                        if (v == null) { Byte(0); break; }
                        SqlDecimal d = SqlDecimal.ConvertToPrecScale(new SqlDecimal(Convert.ToDecimal(v)), ti.Precision, ti.Scale);
                        Byte((byte)ti.MaxLength);
                        Byte(d.IsPositive ? (byte)1 : (byte)0);
                        int[] data = d.Data;
                        for (int i = 0; i < (ti.MaxLength - 1) / 4; i++) Int(data[i]);
                        break;
                    }
                case TdsType.NVarChar: case TdsType.NChar:
                    Var(ti, v == null ? null : Encoding.Unicode.GetBytes(v is byte[] bs ? Encoding.UTF8.GetString(bs) : Text(v)));
                    break;
                case TdsType.BigVarChar: case TdsType.BigChar:
                    Var(ti, v == null ? null : TdsReader.CodePage(ti.Collation).GetBytes(Text(v)));
                    break;
                case TdsType.BigVarBinary: case TdsType.BigBinary:
                    Var(ti, v == null ? null : v as byte[] ?? Encoding.UTF8.GetBytes(Text(v)));
                    break;
                default: throw new InvalidOperationException("cannot write type 0x" + ti.Type.ToString("X2"));
            }
        }

        static string Text(object v)
        {
            if (v is DateTime dt) return dt.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF").TrimEnd('.');
            return Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
        }

        void Var(TypeInfo ti, byte[] data)
        {
            if (ti.MaxLength == 0xFFFF)
            {
                if (data == null) { Long(-1); return; }
                Long(data.Length);
                if (data.Length > 0) { Int(data.Length); Bytes(data); }
                Int(0);
            }
            else
            {
                if (data == null) { UShort(0xFFFF); return; }
                UShort(data.Length); Bytes(data);
            }
        }

        public void ReturnValue(int ordinal, string name, TypeInfo ti, object value)
        {
            Byte(0xAC); UShort(ordinal); BVarChar(name); Byte(1); UInt(0); UShort(1);
            TypeInfo(ti); Value(ti, value);
        }
    }

    public class ColumnInfo
    {
        public string Name;
        public TypeInfo Type;
        public ushort Flags = 0x01 | 0x08; // nullable, updatability unknown
    }
}
