// Stand-in written for this project for the Entity Framework 6 provider for MySQL
// (MySql.Data.EntityFramework), which no registry here serves: the command EF runs and the reader
// that hands each column back as the CLR type the command tree declares.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Globalization;
using System.Linq;
using MySql.Data.MySqlClient;

namespace MySql.Data.EntityFramework
{
    /// <summary>The prepared SQL, parameters, expected column types and APPLY steps of one tree.</summary>
    internal sealed class MySqlEFCommandDefinition : DbCommandDefinition
    {
        private readonly string sql;
        private readonly List<MySqlParameter> parameters;
        private readonly Type[] types;
        private readonly List<ApplyStep> steps;

        public MySqlEFCommandDefinition(string sql, List<MySqlParameter> parameters, Type[] types, List<ApplyStep> steps)
        {
            this.sql = sql;
            this.parameters = parameters;
            this.types = types;
            this.steps = steps;
        }

        public override DbCommand CreateCommand()
        {
            var c = new MySqlCommand(sql);
            foreach (var p in parameters)
            {
                c.Parameters.Add(((ICloneable)p).Clone());
            }
            return new MySqlEFCommand(c, types, steps);
        }
    }

    /// <summary>A DbCommand over a MySqlCommand: runs APPLY steps first and converts result columns.</summary>
    internal sealed class MySqlEFCommand : DbCommand
    {
        private readonly MySqlCommand inner;
        private readonly Type[] types;
        private readonly List<ApplyStep> steps;

        internal MySqlEFCommand(MySqlCommand inner, Type[] types, List<ApplyStep> steps)
        {
            this.inner = inner;
            this.types = types;
            this.steps = steps ?? new List<ApplyStep>();
        }

        public override string CommandText { get { return inner.CommandText; } set { inner.CommandText = value; } }
        public override int CommandTimeout { get { return inner.CommandTimeout; } set { inner.CommandTimeout = value; } }
        public override CommandType CommandType { get { return inner.CommandType; } set { inner.CommandType = value; } }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get { return inner.UpdatedRowSource; } set { inner.UpdatedRowSource = value; } }
        protected override DbConnection DbConnection { get { return inner.Connection; } set { inner.Connection = (MySqlConnection)value; } }
        protected override DbParameterCollection DbParameterCollection { get { return inner.Parameters; } }
        protected override DbTransaction DbTransaction { get { return inner.Transaction; } set { inner.Transaction = (MySqlTransaction)value; } }
        public override void Cancel() { inner.Cancel(); }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() { return inner.CreateParameter(); }

        public override int ExecuteNonQuery()
        {
            var temps = RunSteps();
            try
            {
                return inner.ExecuteNonQuery();
            }
            finally
            {
                Drop(temps);
            }
        }

        public override object ExecuteScalar()
        {
            using (var r = ExecuteDbDataReader(CommandBehavior.Default))
            {
                return r.Read() ? r.GetValue(0) : null;
            }
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            var temps = RunSteps();
            try
            {
                // SequentialAccess is removed here, unlike the MySql.Data EF command, which passes
                // the behavior on unchanged. This lets the converting reader fetch columns in any
                // order.
                var r = inner.ExecuteReader(behavior & ~CommandBehavior.SequentialAccess);
                return new ConvertingReader(r, types, () => Drop(temps));
            }
            catch
            {
                Drop(temps);
                throw;
            }
        }

        private List<string> RunSteps()
        {
            var temps = new List<string>();
            if (steps.Count == 0)
            {
                return temps;
            }
            string text = inner.CommandText;
            try
            {
                Run(steps, temps);
            }
            catch
            {
                inner.CommandText = text;
                Drop(temps);
                throw;
            }
            inner.CommandText = text;
            return temps;
        }

        private static readonly bool Trace = Environment.GetEnvironmentVariable("MYSQL_EF_TRACE") == "1";

        private void Exec(string sql)
        {
            if (Trace)
            {
                Console.Error.WriteLine("-- apply step: " + sql);
            }
            inner.CommandText = sql;
            inner.ExecuteNonQuery();
        }

        private void Run(List<ApplyStep> list, List<string> temps)
        {
            foreach (var s in list)
            {
                foreach (var t in new[] { s.TableA, s.TableB })
                {
                    Exec("DROP TEMPORARY TABLE IF EXISTS `" + t + "`");
                    if (!temps.Contains(t))
                    {
                        temps.Add(t);
                    }
                }
                Exec(s.CreateA);
                Exec(s.CreateB);
                var rows = new List<object[]>();
                inner.CommandText = "SELECT * FROM `" + s.TableA + "` ORDER BY `_rid`";
                using (var r = inner.ExecuteReader())
                {
                    while (r.Read())
                    {
                        var row = new object[r.FieldCount];
                        r.GetValues(row);
                        rows.Add(row);
                    }
                }
                foreach (var row in rows)
                {
                    inner.Parameters[s.RidParam].Value = row[0];
                    for (int i = 0; i < s.RowParams.Count; i++)
                    {
                        inner.Parameters[s.RowParams[i]].Value = row[i + 1];
                    }
                    Run(s.RightSteps, temps);
                    Exec(s.InsertB);
                }
            }
        }

        private void Drop(List<string> temps)
        {
            if (temps.Count == 0 || inner.Connection == null || inner.Connection.State != ConnectionState.Open)
            {
                return;
            }
            using (var c = new MySqlCommand("DROP TEMPORARY TABLE IF EXISTS " + string.Join(", ", temps.Select(t => "`" + t + "`")), inner.Connection, inner.Transaction))
            {
                try
                {
                    c.ExecuteNonQuery();
                }
                catch (MySqlException)
                {
                }
            }
            temps.Clear();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>Reads a MySqlDataReader, converting each value to the type EF's materializer expects.</summary>
    internal sealed class ConvertingReader : DbDataReader
    {
        private readonly DbDataReader r;
        private readonly Type[] types;
        private Action onClose;

        public ConvertingReader(DbDataReader reader, Type[] types, Action onClose)
        {
            r = reader;
            this.types = types;
            this.onClose = onClose;
        }

        private Type Expected(int i)
        {
            return types != null && i < types.Length && r.FieldCount == types.Length ? types[i] : null;
        }

        internal static object ConvertTo(object v, Type t)
        {
            if (t == null || v == null || v is DBNull || t == typeof(object) || t.IsInstanceOfType(v))
            {
                return v;
            }
            if (t == typeof(bool))
            {
                if (v is string) return (string)v != "0" && (string)v != "" && !((string)v).Equals("false", StringComparison.OrdinalIgnoreCase);
                if (v is byte[]) return ((byte[])v).Any(b => b != 0);
                return Convert.ToDecimal(v, CultureInfo.InvariantCulture) != 0;
            }
            if (t == typeof(Guid))
            {
                return v is byte[] ? new Guid((byte[])v) : new Guid(v.ToString());
            }
            if (t == typeof(byte[]))
            {
                return v is string ? System.Text.Encoding.UTF8.GetBytes((string)v) : v is Guid ? ((Guid)v).ToByteArray() : v;
            }
            if (t == typeof(string))
            {
                return v is byte[] ? System.Text.Encoding.UTF8.GetString((byte[])v) : Convert.ToString(v, CultureInfo.InvariantCulture);
            }
            if (t == typeof(TimeSpan))
            {
                return v is DateTime ? ((DateTime)v).TimeOfDay : TimeSpan.Parse(v.ToString(), CultureInfo.InvariantCulture);
            }
            if (t == typeof(DateTimeOffset))
            {
                return new DateTimeOffset(Convert.ToDateTime(v, CultureInfo.InvariantCulture));
            }
            if (v is bool)
            {
                v = (bool)v ? 1 : 0;
            }
            if (v is byte[] && t.IsPrimitive)
            {
                ulong n = 0;
                foreach (var b in (byte[])v) n = (n << 8) | b;
                v = n;
            }
            var mdt = v as MySql.Data.Types.MySqlDateTime?;
            if (mdt.HasValue)
            {
                v = mdt.Value.IsValidDateTime ? mdt.Value.GetDateTime() : DateTime.MinValue;
            }
            return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        }

        public override object GetValue(int i) { return ConvertTo(r.GetValue(i), Expected(i)); }
        private T Get<T>(int i) { return (T)ConvertTo(r.GetValue(i), typeof(T)); }

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++) values[i] = GetValue(i);
            return n;
        }

        public override Type GetFieldType(int i) { return Expected(i) ?? r.GetFieldType(i); }
        public override bool GetBoolean(int i) { return Get<bool>(i); }
        public override byte GetByte(int i) { return Get<byte>(i); }
        public override char GetChar(int i) { return Get<char>(i); }
        public override DateTime GetDateTime(int i) { return Get<DateTime>(i); }
        public override decimal GetDecimal(int i) { return Get<decimal>(i); }
        public override double GetDouble(int i) { return Get<double>(i); }
        public override float GetFloat(int i) { return Get<float>(i); }
        public override Guid GetGuid(int i) { return Get<Guid>(i); }
        public override short GetInt16(int i) { return Get<short>(i); }
        public override int GetInt32(int i) { return Get<int>(i); }
        public override long GetInt64(int i) { return Get<long>(i); }
        public override string GetString(int i) { return Get<string>(i); }

        public override long GetBytes(int i, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            var b = Get<byte[]>(i);
            if (buffer == null) return b.Length;
            int n = (int)Math.Max(0, Math.Min(length, b.Length - dataOffset));
            Array.Copy(b, dataOffset, buffer, bufferOffset, n);
            return n;
        }

        public override long GetChars(int i, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            var s = Get<string>(i);
            if (buffer == null) return s.Length;
            int n = (int)Math.Max(0, Math.Min(length, s.Length - dataOffset));
            s.CopyTo((int)dataOffset, buffer, bufferOffset, n);
            return n;
        }

        public override object this[int i] { get { return GetValue(i); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
        public override int Depth { get { return r.Depth; } }
        public override int FieldCount { get { return r.FieldCount; } }
        public override bool HasRows { get { return r.HasRows; } }
        public override bool IsClosed { get { return r.IsClosed; } }
        public override int RecordsAffected { get { return r.RecordsAffected; } }
        public override string GetDataTypeName(int i) { return r.GetDataTypeName(i); }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
        public override string GetName(int i) { return r.GetName(i); }
        public override int GetOrdinal(string name) { return r.GetOrdinal(name); }
        public override bool IsDBNull(int i) { return r.IsDBNull(i); }
        public override bool NextResult() { return r.NextResult(); }
        public override bool Read() { return r.Read(); }
        public override DataTable GetSchemaTable() { return r.GetSchemaTable(); }

        public override void Close()
        {
            r.Close();
            var a = onClose;
            onClose = null;
            if (a != null) a();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
            base.Dispose(disposing);
        }
    }
}
