// Stand-in written for this project for the Entity Framework 6 provider for MySQL
// (MySql.Data.EntityFramework), which no registry here serves: the provider manifest (store types).
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.IO;
using System.Linq;
using System.Xml;

namespace MySql.Data.EntityFramework
{
    /// <summary>MySQL/MariaDB store types and their mapping to and from EDM primitive types.</summary>
    internal sealed class MySqlProviderManifest : DbXmlEnabledProviderManifest
    {
        private const string Ns = "http://schemas.microsoft.com/ado/2006/04/edm/providermanifest";
        private const int MaxVarchar = 1000;
        private Dictionary<string, PrimitiveType> byName;

        public MySqlProviderManifest(string token)
            : base(XmlReader.Create(new StringReader(BuildXml(token))))
        {
        }

        /// <summary>
        /// Declares only eighteen store types, so any other MySQL column type has no entry in the
        /// manifest; the MySql.Data.EntityFramework manifest also lists types such as text,
        /// mediumtext, blob and timestamp.
        /// </summary>
        private static string BuildXml(string token)
        {
            Func<string, string, string, string> type = (name, kind, facets) =>
                "<Type Name=\"" + name + "\" PrimitiveTypeKind=\"" + kind + "\">" +
                (facets == null ? "" : "<FacetDescriptions>" + facets + "</FacetDescriptions>") + "</Type>";
            string prec6 = "<Precision Minimum=\"0\" Maximum=\"6\" DefaultValue=\"6\" Constant=\"false\" />";
            Func<bool, bool, string> str = (fixedLen, bounded) =>
                (bounded ? "<MaxLength Minimum=\"1\" Maximum=\"65535\" DefaultValue=\"255\" Constant=\"false\" />"
                         : "<MaxLength DefaultValue=\"2147483647\" Constant=\"true\" />") +
                "<FixedLength DefaultValue=\"" + (fixedLen ? "true" : "false") + "\" Constant=\"true\" />";
            string uni = "<Unicode DefaultValue=\"true\" Constant=\"true\" />";
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><ProviderManifest Namespace=\"MySql\" xmlns=\"" + Ns + "\"><Types>" +
                   type("bool", "Boolean", null) +
                   type("tinyint", "SByte", null) +
                   type("utinyint", "Byte", null) +
                   type("smallint", "Int16", null) +
                   type("int", "Int32", null) +
                   type("bigint", "Int64", null) +
                   type("float", "Single", null) +
                   type("double", "Double", null) +
                   type("decimal", "Decimal", "<Precision Minimum=\"1\" Maximum=\"65\" DefaultValue=\"18\" Constant=\"false\" />" +
                                              "<Scale Minimum=\"0\" Maximum=\"30\" DefaultValue=\"2\" Constant=\"false\" />") +
                   type("datetime", "DateTime", prec6) +
                   type("time", "Time", prec6) +
                   type("guid", "Guid", null) +
                   type("varchar", "String", str(false, true) + uni) +
                   type("char", "String", str(true, true) + uni) +
                   type("longtext", "String", str(false, false) + uni) +
                   type("varbinary", "Binary", str(false, true)) +
                   type("binary", "Binary", str(true, true)) +
                   type("longblob", "Binary", str(false, false)) +
                   "</Types></ProviderManifest>";
        }

        private PrimitiveType Store(string name)
        {
            if (byName == null)
            {
                byName = GetStoreTypes().ToDictionary(t => t.Name, StringComparer.OrdinalIgnoreCase);
            }
            return byName[name];
        }

        /// <summary>
        /// Throws for every information type, including the store schema definition and mapping,
        /// unlike MySql.Data.EntityFramework, which supplies them so that tools can read an
        /// existing database's schema.
        /// </summary>
        protected override XmlReader GetDbInformation(string informationType)
        {
            throw new NotSupportedException("Store schema information is not available from this provider.");
        }

        private static T? Facet<T>(TypeUsage t, string name) where T : struct
        {
            Facet f;
            if (t.Facets.TryGetValue(name, false, out f) && f.Value != null && !f.IsUnbounded)
            {
                return (T)Convert.ChangeType(f.Value, typeof(T));
            }
            return null;
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            var name = storeType.EdmType.Name.ToLowerInvariant();
            var kind = ((PrimitiveType)storeType.EdmType).PrimitiveTypeKind;
            var edm = PrimitiveType.GetEdmPrimitiveType(kind);
            switch (name)
            {
                case "varchar":
                case "char":
                    return TypeUsage.CreateStringTypeUsage(edm, true, name == "char", Facet<int>(storeType, "MaxLength") ?? 255);
                case "longtext":
                    return TypeUsage.CreateStringTypeUsage(edm, true, false);
                case "varbinary":
                case "binary":
                    return TypeUsage.CreateBinaryTypeUsage(edm, name == "binary", Facet<int>(storeType, "MaxLength") ?? 255);
                case "longblob":
                    return TypeUsage.CreateBinaryTypeUsage(edm, false);
                case "decimal":
                    return TypeUsage.CreateDecimalTypeUsage(edm, Facet<byte>(storeType, "Precision") ?? 18, Facet<byte>(storeType, "Scale") ?? 2);
                case "datetime":
                    return TypeUsage.CreateDateTimeTypeUsage(edm, Facet<byte>(storeType, "Precision"));
                case "time":
                    return TypeUsage.CreateTimeTypeUsage(edm, Facet<byte>(storeType, "Precision"));
                default:
                    return TypeUsage.CreateDefaultTypeUsage(edm);
            }
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            var pt = edmType.EdmType as PrimitiveType;
            if (pt == null)
            {
                throw new NotSupportedException("No store type for " + edmType.EdmType.FullName);
            }
            switch (pt.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Boolean: return TypeUsage.CreateDefaultTypeUsage(Store("bool"));
                case PrimitiveTypeKind.SByte: return TypeUsage.CreateDefaultTypeUsage(Store("tinyint"));
                case PrimitiveTypeKind.Byte: return TypeUsage.CreateDefaultTypeUsage(Store("utinyint"));
                case PrimitiveTypeKind.Int16: return TypeUsage.CreateDefaultTypeUsage(Store("smallint"));
                case PrimitiveTypeKind.Int32: return TypeUsage.CreateDefaultTypeUsage(Store("int"));
                case PrimitiveTypeKind.Int64: return TypeUsage.CreateDefaultTypeUsage(Store("bigint"));
                case PrimitiveTypeKind.Single: return TypeUsage.CreateDefaultTypeUsage(Store("float"));
                case PrimitiveTypeKind.Double: return TypeUsage.CreateDefaultTypeUsage(Store("double"));
                case PrimitiveTypeKind.Guid: return TypeUsage.CreateDefaultTypeUsage(Store("guid"));
                case PrimitiveTypeKind.Decimal:
                    return TypeUsage.CreateDecimalTypeUsage(Store("decimal"), Facet<byte>(edmType, "Precision") ?? 18, Facet<byte>(edmType, "Scale") ?? 2);
                case PrimitiveTypeKind.DateTime:
                    return TypeUsage.CreateDateTimeTypeUsage(Store("datetime"), Facet<byte>(edmType, "Precision"));
                case PrimitiveTypeKind.Time:
                    return TypeUsage.CreateTimeTypeUsage(Store("time"), Facet<byte>(edmType, "Precision"));
                case PrimitiveTypeKind.String:
                case PrimitiveTypeKind.Binary:
                {
                    bool isString = pt.PrimitiveTypeKind == PrimitiveTypeKind.String;
                    int? max = Facet<int>(edmType, "MaxLength");
                    bool fixedLen = Facet<bool>(edmType, "FixedLength") ?? false;
                    if (max.HasValue && max.Value <= MaxVarchar)
                    {
                        var st = Store(isString ? (fixedLen ? "char" : "varchar") : (fixedLen ? "binary" : "varbinary"));
                        return isString ? TypeUsage.CreateStringTypeUsage(st, true, fixedLen, max.Value)
                                        : TypeUsage.CreateBinaryTypeUsage(st, fixedLen, max.Value);
                    }
                    return isString ? TypeUsage.CreateStringTypeUsage(Store("longtext"), true, false)
                                    : TypeUsage.CreateBinaryTypeUsage(Store("longblob"), false);
                }
                default:
                    throw new NotSupportedException("No MySQL store type for " + pt.PrimitiveTypeKind);
            }
        }

        public override bool SupportsEscapingLikeArgument(out char escapeCharacter)
        {
            escapeCharacter = '~';
            return true;
        }

        public override string EscapeLikeArgument(string argument)
        {
            return argument.Replace("~", "~~").Replace("%", "~%").Replace("_", "~_");
        }

        public override bool SupportsInExpression()
        {
            return true;
        }

        /// <summary>Column type in DDL for a store type usage; key columns of text/blob get a length.</summary>
        internal static string DdlType(TypeUsage t, bool isKey)
        {
            string name = t.EdmType.Name.ToLowerInvariant();
            int? max = Facet<int>(t, "MaxLength");
            byte? prec = Facet<byte>(t, "Precision");
            switch (name)
            {
                case "bool": return "tinyint(1)";
                case "utinyint": return "tinyint unsigned";
                case "guid": return "char(36)";
                case "decimal": return "decimal(" + (prec ?? 18) + "," + (Facet<byte>(t, "Scale") ?? 2) + ")";
                case "datetime":
                case "time": return (prec ?? 6) > 0 ? name + "(" + (prec ?? 6) + ")" : name;
                case "varchar":
                case "char":
                case "varbinary":
                case "binary": return name + "(" + (max ?? 255) + ")";
                case "longtext": return isKey ? "varchar(255)" : "longtext";
                case "longblob": return isKey ? "varbinary(255)" : "longblob";
                default: return name;
            }
        }

        /// <summary>Column type of a temporary table holding values of the given (store or EDM) type.</summary>
        internal static string TempColumnType(TypeUsage t)
        {
            var pt = t.EdmType as PrimitiveType;
            switch (pt == null ? PrimitiveTypeKind.Int64 : pt.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Boolean: return "tinyint(1)";
                case PrimitiveTypeKind.Byte: return "tinyint unsigned";
                case PrimitiveTypeKind.SByte: return "tinyint";
                case PrimitiveTypeKind.Int16: return "smallint";
                case PrimitiveTypeKind.Int32: return "int";
                case PrimitiveTypeKind.Int64: return "bigint";
                case PrimitiveTypeKind.Decimal: return MySqlSqlGenerator.CastType(t).ToLowerInvariant();
                case PrimitiveTypeKind.Double: return "double";
                case PrimitiveTypeKind.Single: return "float";
                case PrimitiveTypeKind.DateTime: return "datetime(6)";
                case PrimitiveTypeKind.Time: return "time(6)";
                case PrimitiveTypeKind.Guid: return "char(36)";
                case PrimitiveTypeKind.Binary: return "longblob";
                default: return "longtext";
            }
        }
    }
}
