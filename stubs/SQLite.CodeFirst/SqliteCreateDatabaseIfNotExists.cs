// Stand-in for SqliteCreateDatabaseIfNotExists<T> of SQLite.CodeFirst, which no registry serves. The EF6 SQLite
// provider cannot create a database, so this initializer writes the tables, keys, foreign keys (with their
// cascades) and indexes of the EF store model as SQLite DDL, then seeds. Only what Soldabex.ColorDb calls.
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure.Annotations;
using System.Linq;

namespace SQLite.CodeFirst
{
    public class SqliteCreateDatabaseIfNotExists<TContext> : IDatabaseInitializer<TContext> where TContext : DbContext
    {
        private const string IndexAnnotationName = "http://schemas.microsoft.com/ado/2013/11/edm/customannotation:Index";

        private readonly DbModelBuilder _modelBuilder;
        private readonly bool _createIndexesOnForeignKeys;

        /// <summary>
        /// The model builder gives the store model to create; createIndexesOnForeignKeys also creates the
        /// non-unique indexes EF puts on foreign key columns.
        /// </summary>
        public SqliteCreateDatabaseIfNotExists(DbModelBuilder modelBuilder, bool createIndexesOnForeignKeys)
        {
            _modelBuilder = modelBuilder;
            _createIndexesOnForeignKeys = createIndexesOnForeignKeys;
        }

        /// <summary>
        /// A database without any table counts as missing: SQLite makes an empty file when it opens one.
        /// </summary>
        public void InitializeDatabase(TContext context)
        {
            if (context.Database.SqlQuery<long>("SELECT count(*) FROM sqlite_master WHERE type = 'table'").Single() > 0)
                return;

            // One model builder serves every database of the context type; Build is not thread-safe.
            EdmModel storeModel;
            lock (_modelBuilder)
                storeModel = _modelBuilder.Build(context.Database.Connection).StoreModel;
            using (var transaction = context.Database.BeginTransaction())
            {
                foreach (var sql in CreateStatements(storeModel.Container))
                    context.Database.ExecuteSqlCommand(sql);
                transaction.Commit();
            }

            Seed(context);
            context.SaveChanges();
        }

        protected virtual void Seed(TContext context)
        {
        }

        private IEnumerable<string> CreateStatements(EntityContainer container)
        {
            foreach (var entitySet in container.EntitySets)
            {
                var entityType = entitySet.ElementType;
                var keys = entityType.KeyProperties;
                // An identity key must be the rowid alias "INTEGER PRIMARY KEY" for SQLite to number it.
                var rowIdKey = keys.Count == 1 && keys[0].StoreGeneratedPattern == StoreGeneratedPattern.Identity ? keys[0] : null;

                var lines = new List<string>();
                foreach (var property in entityType.Properties)
                {
                    if (property == rowIdKey)
                        lines.Add(Quote(property.Name) + " INTEGER PRIMARY KEY");
                    else
                        lines.Add(Quote(property.Name) + " " + property.TypeName + (property.Nullable ? "" : " NOT NULL"));
                }
                if (rowIdKey == null)
                    lines.Add("PRIMARY KEY (" + QuoteAll(keys) + ")");

                var foreignKeys = ForeignKeys(container, entitySet).ToList();
                foreach (var association in foreignKeys)
                {
                    var constraint = association.ElementType.Constraint;
                    var principal = association.AssociationSetEnds[constraint.FromRole.Name].EntitySet;
                    lines.Add("FOREIGN KEY (" + QuoteAll(constraint.ToProperties) + ") REFERENCES " + Quote(principal.Table)
                        + " (" + QuoteAll(constraint.FromProperties) + ")"
                        + (constraint.FromRole.DeleteBehavior == OperationAction.Cascade ? " ON DELETE CASCADE" : ""));
                }

                yield return "CREATE TABLE " + Quote(entitySet.Table) + " (" + string.Join(", ", lines) + ")";

                foreach (var index in Indexes(entitySet))
                {
                    var isForeignKeyIndex = foreignKeys.Any(x => x.ElementType.Constraint.ToProperties.Select(p => p.Name).SequenceEqual(index.Columns));
                    if (!index.IsUnique && isForeignKeyIndex && !_createIndexesOnForeignKeys)
                        continue;
                    yield return "CREATE " + (index.IsUnique ? "UNIQUE " : "") + "INDEX " + Quote(entitySet.Table + "_" + index.Name)
                        + " ON " + Quote(entitySet.Table) + " (" + string.Join(", ", index.Columns.Select(Quote)) + ")";
                }
            }
        }

        /// <summary>
        /// The associations whose dependent end is the given table.
        /// </summary>
        private static IEnumerable<AssociationSet> ForeignKeys(EntityContainer container, EntitySet entitySet)
        {
            return container.AssociationSets.Where(x => x.ElementType.Constraint != null
                && x.AssociationSetEnds[x.ElementType.Constraint.ToRole.Name].EntitySet == entitySet);
        }

        /// <summary>
        /// The index annotations of the table's columns, grouped by index name; the columns in index order.
        /// </summary>
        private static IEnumerable<(string Name, bool IsUnique, List<string> Columns)> Indexes(EntitySet entitySet)
        {
            var columns =
                from property in entitySet.ElementType.Properties
                from annotation in property.MetadataProperties.Where(x => x.Name == IndexAnnotationName)
                from index in ((IndexAnnotation)annotation.Value).Indexes
                select new { Index = index, Name = index.Name ?? "IX_" + property.Name, Column = property.Name };
            return
                from column in columns
                group column by column.Name into index
                select (index.Key, index.Any(x => x.Index.IsUnique), index.OrderBy(x => x.Index.Order).Select(x => x.Column).ToList());
        }

        private static string QuoteAll(IEnumerable<EdmProperty> properties)
        {
            return string.Join(", ", properties.Select(x => Quote(x.Name)));
        }

        private static string Quote(string identifier)
        {
            return "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }
    }
}
