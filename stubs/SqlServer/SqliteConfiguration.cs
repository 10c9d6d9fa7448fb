// Stand-in for SQL Server: Entity Framework works on a SQLite file through System.Data.SQLite.
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;

namespace GestioHospitalaria.SqlServerStandIn
{
    /// <summary>
    /// Gives Entity Framework the provider factory of a SQLite connection, which the netstandard
    /// build of System.Data.SQLite does not return by itself.
    /// </summary>
    public class SqliteConfiguration : DbConfiguration
    {
        public SqliteConfiguration()
        {
            Loaded += (sender, e) => e.ReplaceService<IDbProviderFactoryResolver>(
                (resolver, key) => new FactoryResolver(resolver));
        }

        private class FactoryResolver : IDbProviderFactoryResolver
        {
            private readonly IDbProviderFactoryResolver resolver;

            public FactoryResolver(IDbProviderFactoryResolver resolver)
            {
                this.resolver = resolver;
            }

            public DbProviderFactory ResolveProviderFactory(DbConnection connection)
            {
                if (connection is SQLiteConnection)
                    return SQLiteFactory.Instance;
                return resolver.ResolveProviderFactory(connection);
            }
        }
    }
}
