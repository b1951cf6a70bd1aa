/*
 * A design-time factory that lets the EF Core tools build AdminDbContext against an in-memory
 * SQLite database, so they need no database file to add migrations.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;

namespace RalvaTec.Infrastructure.Storage;

public sealed class AdminDbContextFactory : IDesignTimeDbContextFactory<AdminDbContext>
{
    public AdminDbContext CreateDbContext(string[] args)
    {
        var options = new DbContextOptionsBuilder<AdminDbContext>()
            .UseSqlite("Data Source=:memory:")
            .Options;
        return new AdminDbContext(options);
    }
}
