// Stand-in written for this project for the Entity Framework 6 provider for MySQL
// (MySql.Data.EntityFramework), which no registry here serves: provider services and DDL.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;
using MySql.Data.MySqlClient;

namespace MySql.Data.EntityFramework
{
    /// <summary>EF 6 provider services for MySQL/MariaDB; all ADO.NET work goes to MySql.Data.</summary>
    public class MySqlProviderServices : DbProviderServices
    {
        /// <summary>The provider invariant name this provider is registered under.</summary>
        public const string ProviderInvariantName = "MySql.Data.MySqlClient";

        public static readonly MySqlProviderServices Instance = new MySqlProviderServices();

        /// <summary>
        /// Always returns "5.7" without opening or querying the connection, whatever server it
        /// points to, unlike MySql.Data.EntityFramework, which reads the server's version to choose
        /// the manifest token.
        /// </summary>
        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "5.7";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return new MySqlProviderManifest(manifestToken ?? "5.7");
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var gen = new MySqlSqlGenerator();
            var types = new List<Type>();
            string sql;
            var query = commandTree as DbQueryCommandTree;
            if (query != null)
            {
                sql = gen.GenerateQuery(query, types);
            }
            else if (commandTree is DbModificationCommandTree)
            {
                sql = gen.GenerateDml((DbModificationCommandTree)commandTree, types);
            }
            else
            {
                throw new NotSupportedException("Command tree " + commandTree.GetType().Name + " is not supported.");
            }
            return new MySqlEFCommandDefinition(sql, gen.Params, types.ToArray(), gen.Steps);
        }

        /// <summary>A connection to the server of the given connection without selecting its database.</summary>
        private static MySqlConnection ServerConnection(DbConnection connection, out string database)
        {
            var b = new MySqlConnectionStringBuilder(connection.ConnectionString);
            database = b.Database;
            if (string.IsNullOrEmpty(database))
            {
                throw new InvalidOperationException("The connection string names no database.");
            }
            b.Database = "";
            b.Pooling = false;
            var c = new MySqlConnection(b.ConnectionString);
            c.Open();
            return c;
        }

        private static void Exec(MySqlConnection c, string sql, int? timeout, params MySqlParameter[] ps)
        {
            using (var cmd = new MySqlCommand(sql, c))
            {
                if (timeout.HasValue) cmd.CommandTimeout = timeout.Value;
                cmd.Parameters.AddRange(ps);
                cmd.ExecuteNonQuery();
            }
        }

        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            string db = null;
            var open = connection.State == System.Data.ConnectionState.Open ? connection as MySqlConnection : null;
            using (var c = open == null ? ServerConnection(connection, out db) : null)
            using (var cmd = new MySqlCommand("SELECT COUNT(*) FROM information_schema.SCHEMATA WHERE SCHEMA_NAME = @name", c ?? open))
            {
                db = open == null ? db : open.Database;
                if (commandTimeout.HasValue) cmd.CommandTimeout = commandTimeout.Value;
                cmd.Parameters.AddWithValue("@name", db);
                return Convert.ToInt64(cmd.ExecuteScalar()) > 0;
            }
        }

        protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            string db;
            using (var c = ServerConnection(connection, out db))
            {
                Exec(c, "CREATE DATABASE " + MySqlSqlGenerator.Q(db) + " CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci", commandTimeout);
                Exec(c, "USE " + MySqlSqlGenerator.Q(db), commandTimeout);
                foreach (var s in Ddl(storeItemCollection))
                {
                    Exec(c, s, commandTimeout);
                }
            }
        }

        protected override void DbDeleteDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            string db;
            using (var c = ServerConnection(connection, out db))
            {
                Exec(c, "DROP DATABASE IF EXISTS " + MySqlSqlGenerator.Q(db), commandTimeout);
            }
            MySqlConnection.ClearAllPools();
        }

        protected override string DbCreateDatabaseScript(string providerManifestToken, StoreItemCollection storeItemCollection)
        {
            return string.Join(";\n", Ddl(storeItemCollection)) + ";";
        }

        private static string Name64(string name)
        {
            if (name.Length <= 64) return name;
            return name.Substring(0, 55) + "_" + ((uint)name.GetHashCode()).ToString("x8");
        }

        /// <summary>CREATE TABLE for every entity set, then the foreign keys of the association sets.</summary>
        internal static List<string> Ddl(StoreItemCollection items)
        {
            var q = (Func<string, string>)MySqlSqlGenerator.Q;
            var list = new List<string>();
            var containers = items.GetItems<EntityContainer>();
            foreach (var set in containers.SelectMany(c => c.BaseEntitySets.OfType<EntitySet>()))
            {
                var keys = set.ElementType.KeyMembers.Select(k => k.Name).ToList();
                var cols = set.ElementType.Properties.Select(p =>
                    q(p.Name) + " " + MySqlProviderManifest.DdlType(p.TypeUsage, keys.Contains(p.Name)) +
                    (p.Nullable && !keys.Contains(p.Name) ? " NULL" : " NOT NULL") +
                    (p.StoreGeneratedPattern == StoreGeneratedPattern.Identity ? " AUTO_INCREMENT" : "")).ToList();
                if (keys.Count > 0) cols.Add("PRIMARY KEY (" + string.Join(", ", keys.Select(q)) + ")");
                list.Add("CREATE TABLE " + q(MySqlSqlGenerator.TableName(set)) + " (" + string.Join(", ", cols) + ") ENGINE=InnoDB");
            }
            foreach (var set in containers.SelectMany(c => c.BaseEntitySets.OfType<AssociationSet>()))
            {
                foreach (var rc in set.ElementType.ReferentialConstraints)
                {
                    var principal = set.AssociationSetEnds[rc.FromRole.Name].EntitySet;
                    var dependent = set.AssociationSetEnds[rc.ToRole.Name].EntitySet;
                    bool cascade = ((AssociationEndMember)rc.FromRole).DeleteBehavior == OperationAction.Cascade;
                    list.Add("ALTER TABLE " + q(MySqlSqlGenerator.TableName(dependent)) + " ADD CONSTRAINT " + q(Name64("FK_" + set.Name)) +
                             " FOREIGN KEY (" + string.Join(", ", rc.ToProperties.Select(p => q(p.Name))) + ") REFERENCES " +
                             q(MySqlSqlGenerator.TableName(principal)) + " (" + string.Join(", ", rc.FromProperties.Select(p => q(p.Name))) + ")" +
                             (cascade ? " ON DELETE CASCADE" : ""));
                }
            }
            return list;
        }
    }
}
