/*
 * Abstracts an EF Core context that exposes three entity sets and an asynchronous save.
 */
using Microsoft.EntityFrameworkCore;
using RalvaTec.Core.Models;

namespace RalvaTec.Infrastructure.Storage;

public interface IAppDbContext
{
    DbSet<BrowserSessionProfile> Sessions { get; }
    DbSet<BrowserFavorite> Favorites { get; }
    DbSet<AiAnalysisHistory> AnalysisHistory { get; }
    /// <summary>
    /// This has the same signature as DbContext.SaveChangesAsync, so a derived context fulfils it
    /// without extra code.
    /// </summary>
    Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
}
