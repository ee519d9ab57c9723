/*
 * Configures Entity Framework migrations for ColorDbSqlServerContext, letting model changes update
 * the schema without explicit migration classes.
 */
using System.Data.Entity.Migrations;

namespace Soldabex.ColorDb.Migrations
{
    internal sealed class Configuration : DbMigrationsConfiguration<ColorDbSqlServerContext>
    {
        public Configuration()
        {
            AutomaticMigrationsEnabled = true;
        }


        /// <summary>
        /// Left empty, so updating the database inserts no seed rows.
        /// </summary>
        protected override void Seed(ColorDbSqlServerContext context)
        {
        }
    }
}
