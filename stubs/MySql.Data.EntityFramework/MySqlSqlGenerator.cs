// Stand-in written for this project for the Entity Framework 6 provider for MySQL
// (MySql.Data.EntityFramework), which no registry here serves: the SQL generator for query trees.
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Globalization;
using System.Linq;
using MySql.Data.MySqlClient;

namespace MySql.Data.EntityFramework
{
    /// <summary>A piece of generated SQL: a scalar, a record of pieces, or a SELECT statement.</summary>
    internal abstract class Frag
    {
    }

    internal sealed class Sql : Frag
    {
        public readonly string Text;
        public Sql(string text) { Text = text; }
    }

    internal sealed class Rec : Frag
    {
        public readonly Dictionary<string, Frag> M = new Dictionary<string, Frag>();
    }

    /// <summary>One SELECT statement under construction; Elem says how its element is expressed.</summary>
    internal sealed class Sel : Frag
    {
        public string From;
        public List<string> Where = new List<string>();
        public List<string> GroupBy;
        public List<KeyValuePair<string, bool>> OrderBy = new List<KeyValuePair<string, bool>>();
        public string Limit, Offset;
        public bool Distinct;
        public Frag Elem;
        public TypeUsage ElemType;
        public bool Paged { get { return Limit != null || Offset != null; } }
    }

    /// <summary>An APPLY run in steps: left rows into a temporary table, the right side once per row.</summary>
    internal sealed class ApplyStep
    {
        public string TableA, TableB, CreateA, CreateB, InsertB;
        public string RidParam;
        public List<string> RowParams = new List<string>();
        public List<ApplyStep> RightSteps = new List<ApplyStep>();
    }

    /// <summary>Turns EF command trees into MySQL/MariaDB SQL; every value becomes a parameter.</summary>
    internal sealed class MySqlSqlGenerator : DbExpressionVisitor<Frag>
    {
        public readonly List<MySqlParameter> Params = new List<MySqlParameter>();
        public List<ApplyStep> Steps = new List<ApplyStep>();
        private readonly List<KeyValuePair<string, Frag>> scope = new List<KeyValuePair<string, Frag>>();
        private readonly HashSet<string> bareParams = new HashSet<string>();
        private int aliasCount, tempCount;
        private readonly string tempPrefix = "ef" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public static string Q(string name) { return "`" + name.Replace("`", "``") + "`"; }

        // ---- entry points ----

        /// <summary>SQL of a query tree; columnTypes gets the CLR type EF expects per column.</summary>
        public string GenerateQuery(DbQueryCommandTree tree, List<Type> columnTypes)
        {
            AddTreeParams(tree.Parameters);
            var sel = R(tree.Query);
            var texts = new List<string>();
            var types = new List<TypeUsage>();
            var names = new List<string>();
            Flatten(sel.Elem, sel.ElemType, texts, types, names, "");
            columnTypes.AddRange(types.Select(ClrType));
            var cols = texts.Select((t, i) => t + " AS " + Q(names[i])).ToList();
            return SelectText(sel, cols, true);
        }

        public string GenerateDml(DbModificationCommandTree tree, List<Type> columnTypes)
        {
            AddTreeParams(tree.Parameters);
            var scan = (DbScanExpression)tree.Target.Expression;
            string table = Q(TableName(scan.Target));
            var target = new Rec();
            foreach (var p in ((EntityType)scan.Target.ElementType).Properties)
            {
                target.M[p.Name] = new Sql(Q(p.Name));
            }
            Push(tree.Target.VariableName, target);
            string sql;
            DbExpression returning = null;
            string returnWhere = null;
            var insert = tree as DbInsertCommandTree;
            var update = tree as DbUpdateCommandTree;
            if (insert != null)
            {
                var cols = new List<string>();
                var vals = new List<string>();
                var keyVals = new Dictionary<string, string>();
                foreach (DbSetClause c in insert.SetClauses)
                {
                    string col = ((DbPropertyExpression)c.Property).Property.Name;
                    string v = S(c.Value);
                    cols.Add(Q(col));
                    vals.Add(v);
                    keyVals[col] = v;
                }
                sql = "INSERT INTO " + table + " (" + string.Join(", ", cols) + ") VALUES (" + string.Join(", ", vals) + ")";
                returning = insert.Returning;
                returnWhere = string.Join(" AND ", scan.Target.ElementType.KeyMembers.Select(k =>
                    Q(k.Name) + " = " + (keyVals.ContainsKey(k.Name) ? keyVals[k.Name] : "LAST_INSERT_ID()")));
            }
            else if (update != null)
            {
                var sets = update.SetClauses.Cast<DbSetClause>()
                    .Select(c => Q(((DbPropertyExpression)c.Property).Property.Name) + " = " + S(c.Value)).ToList();
                if (sets.Count == 0)
                {
                    string k = Q(scan.Target.ElementType.KeyMembers[0].Name);
                    sets.Add(k + " = " + k);
                }
                returnWhere = S(update.Predicate);
                sql = "UPDATE " + table + " SET " + string.Join(", ", sets) + " WHERE " + returnWhere;
                returning = update.Returning;
            }
            else
            {
                sql = "DELETE FROM " + table + " WHERE " + S(((DbDeleteCommandTree)tree).Predicate);
            }
            if (returning != null)
            {
                var f = returning.Accept(this);
                var texts = new List<string>();
                var types = new List<TypeUsage>();
                var names = new List<string>();
                Flatten(f, returning.ResultType, texts, types, names, "");
                columnTypes.AddRange(types.Select(ClrType));
                sql += ";\nSELECT " + string.Join(", ", texts.Select((t, i) => t + " AS " + Q(names[i]))) +
                       " FROM " + table + " WHERE ROW_COUNT() > 0 AND " + returnWhere;
            }
            scope.Clear();
            return sql;
        }

        public static string TableName(EntitySetBase set)
        {
            var es = set as EntitySet;
            return es != null && !string.IsNullOrEmpty(es.Table) ? es.Table : set.Name;
        }

        // ---- parameters ----

        private void AddTreeParams(IEnumerable<KeyValuePair<string, TypeUsage>> ps)
        {
            foreach (var kv in ps)
            {
                var p = new MySqlParameter { ParameterName = kv.Key, Value = DBNull.Value };
                var dt = DbTypeOf(kv.Value);
                if (dt.HasValue)
                {
                    p.DbType = dt.Value;
                }
                Params.Add(p);
            }
        }

        private string Param(object value, TypeUsage type)
        {
            if (value is Enum)
            {
                value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), CultureInfo.InvariantCulture);
            }
            string name = "gp" + Params.Count;
            var p = new MySqlParameter { ParameterName = name };
            var dt = DbTypeOf(type);
            if (dt.HasValue)
            {
                p.DbType = dt.Value;
            }
            p.Value = value ?? DBNull.Value;
            Params.Add(p);
            bareParams.Add("@" + name);
            return "@" + name;
        }

        internal static System.Data.DbType? DbTypeOf(TypeUsage t)
        {
            var pt = t.EdmType as PrimitiveType;
            if (pt == null)
            {
                return null;
            }
            switch (pt.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Boolean: return System.Data.DbType.Boolean;
                case PrimitiveTypeKind.Byte: return System.Data.DbType.Byte;
                case PrimitiveTypeKind.SByte: return System.Data.DbType.SByte;
                case PrimitiveTypeKind.Int16: return System.Data.DbType.Int16;
                case PrimitiveTypeKind.Int32: return System.Data.DbType.Int32;
                case PrimitiveTypeKind.Int64: return System.Data.DbType.Int64;
                case PrimitiveTypeKind.Decimal: return System.Data.DbType.Decimal;
                case PrimitiveTypeKind.Double: return System.Data.DbType.Double;
                case PrimitiveTypeKind.Single: return System.Data.DbType.Single;
                case PrimitiveTypeKind.String: return System.Data.DbType.String;
                case PrimitiveTypeKind.DateTime: return System.Data.DbType.DateTime;
                case PrimitiveTypeKind.Time: return System.Data.DbType.Time;
                case PrimitiveTypeKind.Guid: return System.Data.DbType.Guid;
                case PrimitiveTypeKind.Binary: return System.Data.DbType.Binary;
                default: return null;
            }
        }

        // ---- type helpers ----

        internal static Type ClrType(TypeUsage t)
        {
            var pt = t.EdmType as PrimitiveType;
            if (pt == null)
            {
                var et = t.EdmType as EnumType;
                return et != null ? et.UnderlyingType.ClrEquivalentType : typeof(object);
            }
            return pt.ClrEquivalentType;
        }

        private static IList<EdmProperty> Props(TypeUsage t)
        {
            var st = t.EdmType;
            if (st is RowType) return ((RowType)st).Properties;
            if (st is EntityType) return ((EntityType)st).Properties;
            if (st is ComplexType) return ((ComplexType)st).Properties;
            return null;
        }

        private static TypeUsage ElemOf(TypeUsage t)
        {
            return ((CollectionType)t.EdmType).TypeUsage;
        }

        private static void Flatten(Frag f, TypeUsage t, List<string> texts, List<TypeUsage> types, List<string> names, string name)
        {
            var props = Props(t);
            if (props == null)
            {
                var s = f as Sql;
                if (s == null && f is Rec && ((Rec)f).M.Count == 1)
                {
                    s = ((Rec)f).M.Values.First() as Sql;
                }
                texts.Add(s != null ? s.Text : "NULL");
                types.Add(t);
                names.Add(name);
                return;
            }
            var r = f as Rec;
            foreach (var p in props)
            {
                Frag m;
                if (r == null || !r.M.TryGetValue(p.Name, out m))
                {
                    m = new Sql("NULL");
                }
                Flatten(m, p.TypeUsage, texts, types, names, name.Length == 0 ? p.Name : name + "_" + p.Name);
            }
        }

        private static List<string> Leaves(Frag f, TypeUsage t)
        {
            var texts = new List<string>();
            Flatten(f, t, texts, new List<TypeUsage>(), new List<string>(), "");
            return texts;
        }

        private static Frag Unflatten(TypeUsage t, Func<int, string> leaf, ref int k)
        {
            var props = Props(t);
            if (props == null)
            {
                return new Sql(leaf(k++));
            }
            var r = new Rec();
            foreach (var p in props)
            {
                r.M[p.Name] = Unflatten(p.TypeUsage, leaf, ref k);
            }
            return r;
        }

        private static Frag Unflatten(TypeUsage t, Func<int, string> leaf)
        {
            int k = 0;
            return Unflatten(t, leaf, ref k);
        }

        // ---- statement text ----

        private string NewAlias() { return "t" + aliasCount++; }

        private string SelectText(Sel s, List<string> cols, bool keepOrder)
        {
            var b = new System.Text.StringBuilder("SELECT ");
            if (s.Distinct) b.Append("DISTINCT ");
            b.Append(cols.Count == 0 ? "1" : string.Join(", ", cols));
            if (s.From != null) b.Append(" FROM ").Append(s.From);
            else if (s.Where.Count > 0) b.Append(" FROM DUAL");
            if (s.Where.Count > 0) b.Append(" WHERE ").Append(string.Join(" AND ", s.Where));
            if (s.GroupBy != null && s.GroupBy.Count > 0) b.Append(" GROUP BY ").Append(string.Join(", ", s.GroupBy));
            if ((keepOrder || s.Paged) && s.OrderBy.Count > 0)
            {
                b.Append(" ORDER BY ").Append(string.Join(", ", s.OrderBy.Select(o => o.Key + (o.Value ? " DESC" : " ASC"))));
            }
            if (s.Limit != null) b.Append(" LIMIT ").Append(s.Limit);
            else if (s.Offset != null) b.Append(" LIMIT 18446744073709551615");
            if (s.Offset != null) b.Append(" OFFSET ").Append(s.Offset);
            return b.ToString();
        }

        /// <summary>Makes s a derived table of a new statement, carrying its order keys out.</summary>
        private Sel Wrap(Sel s)
        {
            var cols = Leaves(s.Elem, s.ElemType).Select((t, i) => t + " AS `c" + i + "`").ToList();
            string a = NewAlias();
            var n = new Sel { ElemType = s.ElemType, Elem = Unflatten(s.ElemType, i => Q(a) + ".`c" + i + "`") };
            if (!s.Distinct && s.GroupBy == null)
            {
                for (int i = 0; i < s.OrderBy.Count; i++)
                {
                    cols.Add(s.OrderBy[i].Key + " AS `o" + i + "`");
                    n.OrderBy.Add(new KeyValuePair<string, bool>(Q(a) + ".`o" + i + "`", s.OrderBy[i].Value));
                }
            }
            n.From = "(" + SelectText(s, cols, false) + ") AS " + Q(a);
            return n;
        }

        private string SubQuery(Sel s)
        {
            return "(" + SelectText(s, Leaves(s.Elem, s.ElemType), true) + ")";
        }

        // ---- scope and dispatch ----

        private void Push(string name, Frag f) { scope.Add(new KeyValuePair<string, Frag>(name, f)); }
        private void Pop(int n = 1) { scope.RemoveRange(scope.Count - n, n); }

        private string S(DbExpression e)
        {
            var f = e.Accept(this);
            var s = f as Sql;
            if (s != null) return s.Text;
            var sel = f as Sel;
            if (sel != null) return SubQuery(sel);
            var r = (Rec)f;
            if (r.M.Count == 1) return ((Sql)r.M.Values.First()).Text;
            throw new NotSupportedException("A structured value where a scalar is needed.");
        }

        private Sel R(DbExpression e)
        {
            var f = e.Accept(this);
            var sel = f as Sel;
            if (sel == null) throw new NotSupportedException("Expression kind " + e.ExpressionKind + " as a collection.");
            return sel;
        }

        private Sel Input(DbExpressionBinding b, Func<Sel, bool> canMerge)
        {
            var sel = R(b.Expression);
            if (!canMerge(sel)) sel = Wrap(sel);
            Push(b.VariableName, sel.Elem);
            return sel;
        }

        private static bool Plain(Sel s) { return !s.Paged && !s.Distinct && s.GroupBy == null; }

        private List<KeyValuePair<string, bool>> Keys(IList<DbSortClause> keys)
        {
            return keys.Select(k => new KeyValuePair<string, bool>(S(k.Expression), !k.Ascending))
                .Where(k => !bareParams.Contains(k.Key)).ToList();
        }

        public override Frag Visit(DbExpression e)
        {
            throw new NotSupportedException("Expression kind " + e.ExpressionKind + " is not supported.");
        }

        // ---- relational ----

        public override Frag Visit(DbScanExpression e)
        {
            string a = NewAlias();
            var r = new Rec();
            foreach (var p in ((EntityType)e.Target.ElementType).Properties)
            {
                r.M[p.Name] = new Sql(Q(a) + "." + Q(p.Name));
            }
            return new Sel { From = Q(TableName(e.Target)) + " AS " + Q(a), Elem = r, ElemType = ElemOf(e.ResultType) };
        }

        public override Frag Visit(DbFilterExpression e)
        {
            var sel = Input(e.Input, Plain);
            sel.Where.Add(S(e.Predicate));
            Pop();
            return sel;
        }

        public override Frag Visit(DbProjectExpression e)
        {
            var sel = Input(e.Input, s => !s.Distinct);
            sel.Elem = e.Projection.Accept(this);
            if (sel.Elem is Sel) sel.Elem = new Sql(SubQuery((Sel)sel.Elem));
            sel.ElemType = e.Projection.ResultType;
            Pop();
            return sel;
        }

        public override Frag Visit(DbSortExpression e)
        {
            var sel = Input(e.Input, Plain);
            sel.OrderBy = Keys(e.SortOrder);
            Pop();
            return sel;
        }

        public override Frag Visit(DbSkipExpression e)
        {
            var sel = Input(e.Input, Plain);
            sel.OrderBy = Keys(e.SortOrder);
            Pop();
            sel.Offset = S(e.Count);
            return sel;
        }

        public override Frag Visit(DbLimitExpression e)
        {
            var sel = R(e.Argument);
            if (sel.Limit != null) sel = Wrap(sel);
            sel.Limit = S(e.Limit);
            return sel;
        }

        public override Frag Visit(DbDistinctExpression e)
        {
            var sel = R(e.Argument);
            if (sel.Paged) sel = Wrap(sel);
            sel.Distinct = true;
            sel.OrderBy.Clear();
            return sel;
        }

        public override Frag Visit(DbGroupByExpression e)
        {
            var sel = R(e.Input.Expression);
            bool distinctLeaf = FoldDistinct(sel);
            if (!Plain(sel)) sel = Wrap(sel);
            sel.OrderBy.Clear();
            Push(e.Input.VariableName, sel.Elem);
            Push(e.Input.GroupVariableName, sel.Elem);
            var row = ElemOf(e.ResultType);
            var props = Props(row);
            var r = new Rec();
            var keys = new List<string>();
            for (int i = 0; i < e.Keys.Count; i++)
            {
                string k = S(e.Keys[i]);
                r.M[props[i].Name] = new Sql(k);
                if (!bareParams.Contains(k)) keys.Add(k);
            }
            if (e.Keys.Count > 0 && keys.Count == 0) keys.Add("NULL");
            for (int i = 0; i < e.Aggregates.Count; i++)
            {
                r.M[props[e.Keys.Count + i].Name] = new Sql(Aggregate(e.Aggregates[i], distinctLeaf ? Leaves(sel.Elem, sel.ElemType)[0] : null));
            }
            Pop(2);
            sel.GroupBy = keys;
            sel.Elem = r;
            sel.ElemType = row;
            return sel;
        }

        /// <summary>
        /// A DISTINCT over one column under an aggregate is folded into the aggregate (no derived table,
        /// which MariaDB could not correlate with an outer query).
        /// </summary>
        private static bool FoldDistinct(Sel sel)
        {
            if (!sel.Distinct || sel.Paged || sel.GroupBy != null || Props(sel.ElemType) != null && Props(sel.ElemType).Count != 1) return false;
            sel.Distinct = false;
            return true;
        }

        private string Aggregate(DbAggregate agg, string distinctLeaf)
        {
            var fa = agg as DbFunctionAggregate;
            if (fa == null) throw new NotSupportedException("Group aggregates (GroupBy with elements) are not supported.");
            string arg = string.Join(", ", fa.Arguments.Select(S));
            return DistinctAggregate(fa.Function.Name, arg, fa.Distinct, distinctLeaf);
        }

        private string DistinctAggregate(string fn, string arg, bool distinct, string distinctLeaf)
        {
            if (distinctLeaf == null || fn == "Min" || fn == "Max") return AggregateCall(fn, arg, distinct);
            if ((fn == "Count" || fn == "BigCount") && bareParams.Contains(arg))
            {
                return "COALESCE(COUNT(DISTINCT " + distinctLeaf + ") + MAX(" + distinctLeaf + " IS NULL), 0)";
            }
            return AggregateCall(fn, arg, true);
        }

        private static string AggregateCall(string fn, string arg, bool distinct)
        {
            string name;
            switch (fn)
            {
                case "Count":
                case "BigCount": name = "COUNT"; break;
                case "Sum": name = "SUM"; break;
                case "Min": name = "MIN"; break;
                case "Max": name = "MAX"; break;
                case "Avg": name = "AVG"; break;
                case "StDev": name = "STDDEV_SAMP"; break;
                case "StDevP": name = "STDDEV_POP"; break;
                case "Var": name = "VAR_SAMP"; break;
                case "VarP": name = "VAR_POP"; break;
                default: throw new NotSupportedException("Aggregate " + fn + " is not supported.");
            }
            return name + "(" + (distinct ? "DISTINCT " : "") + arg + ")";
        }

        private Sel JoinLeft(DbExpressionBinding b)
        {
            var sel = R(b.Expression);
            if (!Plain(sel) || sel.From == null) sel = Wrap(sel);
            sel.OrderBy.Clear();
            return sel;
        }

        /// <summary>A join's right input as a FROM item; its WHERE conditions go to extra.</summary>
        private string JoinRight(DbExpressionBinding b, List<string> extra, out Frag elem, bool nullable = false)
        {
            var sel = R(b.Expression);
            // On the nullable side of an outer join a computed column (such as EF's constant
            // marker for DefaultIfEmpty) must be read from a derived table, so it turns NULL too.
            if (!Plain(sel) || sel.From == null ||
                (nullable && Leaves(sel.Elem, sel.ElemType).Any(t => !System.Text.RegularExpressions.Regex.IsMatch(t, "^`[^`]+`\\.`[^`]+`$"))))
                sel = Wrap(sel);
            extra.AddRange(sel.Where);
            elem = sel.Elem;
            return sel.From.Contains(" JOIN ") ? "(" + sel.From + ")" : sel.From;
        }

        public override Frag Visit(DbJoinExpression e)
        {
            if (e.ExpressionKind == DbExpressionKind.FullOuterJoin)
                throw new NotSupportedException("FULL OUTER JOIN is not supported by MySQL.");
            var left = JoinLeft(e.Left);
            var cond = new List<string>();
            Frag relem;
            string right = JoinRight(e.Right, cond, out relem, e.ExpressionKind == DbExpressionKind.LeftOuterJoin);
            Push(e.Left.VariableName, left.Elem);
            Push(e.Right.VariableName, relem);
            cond.Insert(0, S(e.JoinCondition));
            Pop(2);
            left.From += (e.ExpressionKind == DbExpressionKind.LeftOuterJoin ? " LEFT OUTER JOIN " : " INNER JOIN ") +
                         right + " ON " + string.Join(" AND ", cond);
            var r = new Rec();
            r.M[e.Left.VariableName] = left.Elem;
            r.M[e.Right.VariableName] = relem;
            left.Elem = r;
            left.ElemType = ElemOf(e.ResultType);
            return left;
        }

        public override Frag Visit(DbCrossJoinExpression e)
        {
            var left = JoinLeft(e.Inputs[0]);
            var r = new Rec();
            r.M[e.Inputs[0].VariableName] = left.Elem;
            for (int i = 1; i < e.Inputs.Count; i++)
            {
                var cond = new List<string>();
                Frag elem;
                string right = JoinRight(e.Inputs[i], cond, out elem);
                left.From += " INNER JOIN " + right + " ON " + (cond.Count == 0 ? "1 = 1" : string.Join(" AND ", cond));
                r.M[e.Inputs[i].VariableName] = elem;
            }
            left.Elem = r;
            left.ElemType = ElemOf(e.ResultType);
            return left;
        }

        /// <summary>CROSS/OUTER APPLY in steps (MariaDB has no LATERAL): see ApplyStep.</summary>
        public override Frag Visit(DbApplyExpression e)
        {
            var left = R(e.Input.Expression);
            var ltype = left.ElemType;
            var lt = Leaves(left.Elem, ltype);
            var step = new ApplyStep { TableA = tempPrefix + "a" + tempCount, TableB = tempPrefix + "b" + tempCount };
            int id = tempCount++;
            string rn = "ROW_NUMBER() OVER (" + (left.OrderBy.Count > 0
                ? "ORDER BY " + string.Join(", ", left.OrderBy.Select(o => o.Key + (o.Value ? " DESC" : " ASC"))) : "") + ")";
            var cols = new List<string> { rn + " AS `_rid`" };
            cols.AddRange(lt.Select((t, i) => t + " AS `c" + i + "`"));
            step.CreateA = "CREATE TEMPORARY TABLE " + Q(step.TableA) + " AS " + SelectText(left, cols, false);

            step.RidParam = "ap" + id + "_rid";
            Params.Add(new MySqlParameter(step.RidParam, DBNull.Value));
            for (int i = 0; i < lt.Count; i++)
            {
                step.RowParams.Add("ap" + id + "_" + i);
                Params.Add(new MySqlParameter(step.RowParams[i], DBNull.Value));
            }
            var outer = Unflatten(ltype, i => "@" + step.RowParams[i]);
            var saved = Steps;
            Steps = step.RightSteps;
            Push(e.Input.VariableName, outer);
            var right = R(e.Apply.Expression);
            Pop();
            Steps = saved;

            var rtexts = new List<string>();
            var rtypes = new List<TypeUsage>();
            Flatten(right.Elem, right.ElemType, rtexts, rtypes, new List<string>(), "");
            step.CreateB = "CREATE TEMPORARY TABLE " + Q(step.TableB) + " (`_seq` BIGINT AUTO_INCREMENT PRIMARY KEY, `_rid` BIGINT" +
                string.Concat(rtypes.Select((t, i) => ", `c" + i + "` " + MySqlProviderManifest.TempColumnType(t) + " NULL")) + ")";
            var rcols = new List<string> { "@" + step.RidParam };
            rcols.AddRange(rtexts);
            step.InsertB = "INSERT INTO " + Q(step.TableB) + " (`_rid`" + string.Concat(rtexts.Select((t, i) => ", `c" + i + "`")) + ") " +
                SelectText(right, rcols, true);
            Steps.Add(step);

            string a = NewAlias(), b = NewAlias();
            var sel = new Sel
            {
                From = Q(step.TableA) + " AS " + Q(a) + (e.ExpressionKind == DbExpressionKind.CrossApply ? " INNER JOIN " : " LEFT OUTER JOIN ") +
                       Q(step.TableB) + " AS " + Q(b) + " ON " + Q(a) + ".`_rid` = " + Q(b) + ".`_rid`",
                ElemType = ElemOf(e.ResultType)
            };
            var r = new Rec();
            r.M[e.Input.VariableName] = Unflatten(ltype, i => Q(a) + ".`c" + i + "`");
            r.M[e.Apply.VariableName] = Unflatten(right.ElemType, i => Q(b) + ".`c" + i + "`");
            sel.Elem = r;
            sel.OrderBy.Add(new KeyValuePair<string, bool>(Q(a) + ".`_rid`", false));
            sel.OrderBy.Add(new KeyValuePair<string, bool>(Q(b) + ".`_seq`", false));
            return sel;
        }

        private Frag SetOp(DbBinaryExpression e, string op)
        {
            var l = R(e.Left);
            var r = R(e.Right);
            var lc = Leaves(l.Elem, l.ElemType).Select((t, i) => t + " AS `c" + i + "`").ToList();
            var rc = Leaves(r.Elem, r.ElemType);
            string a = NewAlias();
            var type = ElemOf(e.ResultType);
            return new Sel
            {
                From = "((" + SelectText(l, lc, false) + ") " + op + " (" + SelectText(r, rc, false) + ")) AS " + Q(a),
                ElemType = type,
                Elem = Unflatten(type, i => Q(a) + ".`c" + i + "`")
            };
        }

        public override Frag Visit(DbUnionAllExpression e) { return SetOp(e, "UNION ALL"); }
        public override Frag Visit(DbIntersectExpression e) { return SetOp(e, "INTERSECT"); }
        public override Frag Visit(DbExceptExpression e) { return SetOp(e, "EXCEPT"); }

        public override Frag Visit(DbNewInstanceExpression e)
        {
            if (e.ResultType.EdmType is CollectionType)
            {
                var type = ElemOf(e.ResultType);
                var parts = e.Arguments.Select(x => "SELECT " + string.Join(", ", Leaves(x.Accept(this), type)
                    .Select((t, i) => t + " AS `c" + i + "`"))).ToList();
                if (parts.Count == 0)
                {
                    var texts = new List<string>();
                    var types = new List<TypeUsage>();
                    Flatten(new Rec(), type, texts, types, new List<string>(), "");
                    parts.Add("SELECT " + string.Join(", ", types.Select((t, i) => NullOf(t) + " AS `c" + i + "`")) + " FROM DUAL WHERE 1 = 0");
                }
                string a = NewAlias();
                return new Sel
                {
                    From = "(" + string.Join(" UNION ALL ", parts) + ") AS " + Q(a),
                    ElemType = type,
                    Elem = Unflatten(type, i => Q(a) + ".`c" + i + "`")
                };
            }
            var props = Props(e.ResultType);
            var r = new Rec();
            for (int i = 0; i < e.Arguments.Count; i++)
            {
                var f = e.Arguments[i].Accept(this);
                if (f is Sel) f = new Sql(SubQuery((Sel)f));
                r.M[props[i].Name] = f;
            }
            return r;
        }

        // ---- scalar ----

        public override Frag Visit(DbConstantExpression e) { return new Sql(Param(e.Value, e.ResultType)); }
        public override Frag Visit(DbNullExpression e) { return new Sql(NullOf(e.ResultType)); }
        public override Frag Visit(DbParameterReferenceExpression e) { return new Sql("@" + e.ParameterName); }

        public override Frag Visit(DbVariableReferenceExpression e)
        {
            for (int i = scope.Count - 1; i >= 0; i--)
            {
                if (scope[i].Key == e.VariableName) return scope[i].Value;
            }
            throw new InvalidOperationException("Unbound variable " + e.VariableName);
        }

        public override Frag Visit(DbPropertyExpression e)
        {
            var inst = e.Instance.Accept(this) as Rec;
            Frag f;
            if (inst == null || !inst.M.TryGetValue(e.Property.Name, out f))
                throw new NotSupportedException("Property " + e.Property.Name + " on an unsupported instance.");
            return f;
        }

        private static string NullOf(TypeUsage t)
        {
            return t.EdmType is PrimitiveType ? "CAST(NULL AS " + CastType(t) + ")" : "NULL";
        }

        internal static string CastType(TypeUsage t)
        {
            var pt = t.EdmType as PrimitiveType;
            switch (pt == null ? PrimitiveTypeKind.Int32 : pt.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Boolean:
                case PrimitiveTypeKind.Byte:
                case PrimitiveTypeKind.SByte:
                case PrimitiveTypeKind.Int16:
                case PrimitiveTypeKind.Int32:
                case PrimitiveTypeKind.Int64: return "SIGNED";
                case PrimitiveTypeKind.Decimal:
                    Facet p, s;
                    bool hp = t.Facets.TryGetValue("Precision", false, out p) && p.Value != null;
                    bool hs = t.Facets.TryGetValue("Scale", false, out s) && s.Value != null;
                    return "DECIMAL(" + (hp ? p.Value : 65) + ", " + (hs ? s.Value : 30) + ")";
                case PrimitiveTypeKind.Double:
                case PrimitiveTypeKind.Single: return "DOUBLE";
                case PrimitiveTypeKind.DateTime: return "DATETIME(6)";
                case PrimitiveTypeKind.Time: return "TIME(6)";
                case PrimitiveTypeKind.Guid: return "CHAR(36)";
                case PrimitiveTypeKind.Binary: return "BINARY";
                default: return "CHAR";
            }
        }

        private Frag Bin(DbBinaryExpression e, string op) { return new Sql("(" + S(e.Left) + " " + op + " " + S(e.Right) + ")"); }
        public override Frag Visit(DbAndExpression e) { return Bin(e, "AND"); }
        public override Frag Visit(DbOrExpression e) { return Bin(e, "OR"); }
        public override Frag Visit(DbNotExpression e) { return new Sql("(NOT " + S(e.Argument) + ")"); }

        public override Frag Visit(DbComparisonExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Equals: return Bin(e, "=");
                case DbExpressionKind.NotEquals: return Bin(e, "<>");
                case DbExpressionKind.LessThan: return Bin(e, "<");
                case DbExpressionKind.LessThanOrEquals: return Bin(e, "<=");
                case DbExpressionKind.GreaterThan: return Bin(e, ">");
                default: return Bin(e, ">=");
            }
        }

        public override Frag Visit(DbArithmeticExpression e)
        {
            var a = e.Arguments;
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.UnaryMinus: return new Sql("(-" + S(a[0]) + ")");
                case DbExpressionKind.Plus: return new Sql("(" + S(a[0]) + " + " + S(a[1]) + ")");
                case DbExpressionKind.Minus: return new Sql("(" + S(a[0]) + " - " + S(a[1]) + ")");
                case DbExpressionKind.Multiply: return new Sql("(" + S(a[0]) + " * " + S(a[1]) + ")");
                case DbExpressionKind.Modulo: return new Sql("(" + S(a[0]) + " % " + S(a[1]) + ")");
                default:
                    var k = ClrType(e.ResultType);
                    bool integral = k == typeof(int) || k == typeof(long) || k == typeof(short) || k == typeof(byte) || k == typeof(sbyte);
                    return new Sql("(" + S(a[0]) + (integral ? " DIV " : " / ") + S(a[1]) + ")");
            }
        }

        public override Frag Visit(DbCaseExpression e)
        {
            var b = new System.Text.StringBuilder("CASE");
            for (int i = 0; i < e.When.Count; i++)
            {
                b.Append(" WHEN ").Append(S(e.When[i])).Append(" THEN ").Append(S(e.Then[i]));
            }
            b.Append(" ELSE ").Append(S(e.Else)).Append(" END");
            return new Sql(b.ToString());
        }

        public override Frag Visit(DbCastExpression e)
        {
            string x = S(e.Argument);
            var pt = e.ResultType.EdmType as PrimitiveType;
            if (pt != null && pt.PrimitiveTypeKind == PrimitiveTypeKind.Boolean) return new Sql("(" + x + " <> 0)");
            return new Sql("CAST(" + x + " AS " + CastType(e.ResultType) + ")");
        }

        public override Frag Visit(DbIsNullExpression e)
        {
            var f = e.Argument.Accept(this);
            if (f is Sel) return new Sql("(" + SubQuery((Sel)f) + " IS NULL)");
            var leaves = Leaves(f, e.Argument.ResultType);
            return new Sql("(" + string.Join(" AND ", leaves.Select(l => l + " IS NULL")) + ")");
        }

        public override Frag Visit(DbLikeExpression e)
        {
            string esc = e.Escape is DbNullExpression ? "" : " ESCAPE " + S(e.Escape);
            return new Sql("(" + S(e.Argument) + " LIKE " + S(e.Pattern) + esc + ")");
        }

        public override Frag Visit(DbInExpression e)
        {
            if (e.List.Count == 0) return new Sql("(1 = 0)");
            return new Sql("(" + S(e.Item) + " IN (" + string.Join(", ", e.List.Select(S)) + "))");
        }

        public override Frag Visit(DbIsEmptyExpression e) { return new Sql("(NOT EXISTS " + SubQuery(R(e.Argument)) + ")"); }

        public override Frag Visit(DbQuantifierExpression e)
        {
            var sel = Input(e.Input, Plain);
            string p = S(e.Predicate);
            Pop();
            bool all = e.ExpressionKind == DbExpressionKind.All;
            sel.Where.Add(all ? "NOT COALESCE(" + p + ", 0)" : p);
            return new Sql("(" + (all ? "NOT " : "") + "EXISTS " + SubQuery(sel) + ")");
        }

        public override Frag Visit(DbElementExpression e)
        {
            var sel = R(e.Argument);
            var leaves = Leaves(sel.Elem, sel.ElemType);
            if (leaves.Count == 1) return new Sql("(" + SelectText(sel, leaves, true) + ")");
            return Unflatten(sel.ElemType, i => "(" + SelectText(sel, new List<string> { leaves[i] }, true) + ")");
        }

        public override Frag Visit(DbFunctionExpression e)
        {
            var f = e.Function;
            if (f.NamespaceName != "Edm")
            {
                return new Sql(Q(f.Name) + "(" + string.Join(", ", e.Arguments.Select(S)) + ")");
            }
            if (e.Arguments.Count == 1 && e.Arguments[0].ResultType.EdmType is CollectionType)
            {
                var sel = R(e.Arguments[0]);
                bool folded = FoldDistinct(sel);
                if (!Plain(sel)) sel = Wrap(sel);
                var leaf = Leaves(sel.Elem, sel.ElemType)[0];
                return new Sql("(" + SelectText(sel, new List<string> { DistinctAggregate(f.Name, leaf, false, folded ? leaf : null) }, false) + ")");
            }
            var a = e.Arguments.Select(S).ToList();
            return new Sql(Canonical(f.Name, a));
        }

        private static string Canonical(string name, List<string> a)
        {
            Func<string, string> call = fn => fn + "(" + string.Join(", ", a) + ")";
            Func<string, string> add = unit => "DATE_ADD(" + a[0] + ", INTERVAL " + a[1] + " " + unit + ")";
            Func<string, string> diff = unit => "TIMESTAMPDIFF(" + unit + ", " + a[0] + ", " + a[1] + ")";
            switch (name)
            {
                case "Contains": return "(LOCATE(" + a[1] + ", " + a[0] + ") > 0)";
                case "StartsWith": return "(LOCATE(" + a[1] + ", " + a[0] + ") = 1)";
                case "EndsWith": return "(RIGHT(" + a[0] + ", CHAR_LENGTH(" + a[1] + ")) = " + a[1] + ")";
                case "IndexOf": return "LOCATE(" + a[0] + ", " + a[1] + ")";
                case "Length": return call("CHAR_LENGTH");
                case "ToLower": return call("LOWER");
                case "ToUpper": return call("UPPER");
                case "Trim": return call("TRIM");
                case "LTrim": return call("LTRIM");
                case "RTrim": return call("RTRIM");
                case "Substring": return call("SUBSTRING");
                case "Concat": return call("CONCAT");
                case "Replace": return call("REPLACE");
                case "Left": return call("LEFT");
                case "Right": return call("RIGHT");
                case "Reverse": return call("REVERSE");
                case "Year": return call("YEAR");
                case "Month": return call("MONTH");
                case "Day": return call("DAYOFMONTH");
                case "Hour": return call("HOUR");
                case "Minute": return call("MINUTE");
                case "Second": return call("SECOND");
                case "Millisecond": return "(MICROSECOND(" + a[0] + ") DIV 1000)";
                case "DayOfYear": return call("DAYOFYEAR");
                case "CurrentDateTime": return "NOW(6)";
                case "CurrentUtcDateTime": return "UTC_TIMESTAMP(6)";
                case "CreateDateTime":
                    return "(MAKEDATE(" + a[0] + ", 1) + INTERVAL (" + a[1] + " - 1) MONTH + INTERVAL (" + a[2] + " - 1) DAY + INTERVAL " +
                           a[3] + " HOUR + INTERVAL " + a[4] + " MINUTE + INTERVAL CAST(" + a[5] + " * 1000000 AS SIGNED) MICROSECOND)";
                case "TruncateTime": return "CAST(DATE(" + a[0] + ") AS DATETIME)";
                case "AddYears": return add("YEAR");
                case "AddMonths": return add("MONTH");
                case "AddDays": return add("DAY");
                case "AddHours": return add("HOUR");
                case "AddMinutes": return add("MINUTE");
                case "AddSeconds": return add("SECOND");
                case "AddMilliseconds": return "DATE_ADD(" + a[0] + ", INTERVAL (" + a[1] + ") * 1000 MICROSECOND)";
                case "DiffDays": return "DATEDIFF(" + a[1] + ", " + a[0] + ")";
                case "DiffYears": return diff("YEAR");
                case "DiffMonths": return diff("MONTH");
                case "DiffHours": return diff("HOUR");
                case "DiffMinutes": return diff("MINUTE");
                case "DiffSeconds": return diff("SECOND");
                case "Abs": return call("ABS");
                case "Round": return call("ROUND");
                case "Floor": return call("FLOOR");
                case "Ceiling": return call("CEILING");
                case "Truncate": return call("TRUNCATE");
                case "Power": return call("POW");
                case "BitwiseAnd": return "(" + a[0] + " & " + a[1] + ")";
                case "BitwiseOr": return "(" + a[0] + " | " + a[1] + ")";
                case "BitwiseXor": return "(" + a[0] + " ^ " + a[1] + ")";
                case "BitwiseNot": return "(~" + a[0] + ")";
                case "NewGuid": return "UUID()";
                default: throw new NotSupportedException("Canonical function Edm." + name + " is not supported.");
            }
        }

        // ---- unsupported kinds ----

        public override Frag Visit(DbDerefExpression e) { return Visit((DbExpression)e); }
        public override Frag Visit(DbEntityRefExpression e) { return Visit((DbExpression)e); }
        public override Frag Visit(DbRefKeyExpression e) { return Visit((DbExpression)e); }
        public override Frag Visit(DbRefExpression e) { return Visit((DbExpression)e); }
        public override Frag Visit(DbRelationshipNavigationExpression e) { return Visit((DbExpression)e); }
        public override Frag Visit(DbIsOfExpression e) { return Visit((DbExpression)e); }
        public override Frag Visit(DbOfTypeExpression e) { return Visit((DbExpression)e); }
        public override Frag Visit(DbTreatExpression e) { return Visit((DbExpression)e); }
        public override Frag Visit(DbLambdaExpression e) { return Visit((DbExpression)e); }
    }
}
