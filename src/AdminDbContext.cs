/*
 * Defines the EF Core context that AdminDataService uses for sessions, favorites and analysis
 * reports. OnModelCreating sets each entity's key, required columns and maximum lengths. These
 * settings must match the migrations and the model snapshot, which record the same limits and
 * store the CreatedUtc values as 64-bit integers.
 */
using RalvaTec.Core.Models;
using Microsoft.EntityFrameworkCore;

namespace RalvaTec.Infrastructure.Storage;

public sealed class AdminDbContext(DbContextOptions<AdminDbContext> options)
    : DbContext(options), IAppDbContext
{
    /// <summary>
    /// Each access calls Set&lt;T&gt;(), so there is no backing field; EF Core supplies the set for
    /// the entity type.
    /// </summary>
    public DbSet<BrowserSessionProfile> Sessions => Set<BrowserSessionProfile>();

    public DbSet<BrowserFavorite> Favorites => Set<BrowserFavorite>();

    public DbSet<AiAnalysisHistory> AnalysisHistory => Set<AiAnalysisHistory>();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<BrowserSessionProfile>(entity =>
        {
            entity.HasKey(session => session.Id);
            // CreatedUtc is converted to a long and stored in an INTEGER column, not as text.
            entity.Property(session => session.CreatedUtc).HasConversion<long>();
            entity.Property(session => session.DisplayName).HasMaxLength(120).IsRequired();
            // StartUrl is not marked required, so it stays nullable, as the migration creates it.
            entity.Property(session => session.StartUrl).HasMaxLength(4096);
            // FolderName is excluded from the model, so it has no column and is never loaded from
            // the database.
            entity.Ignore(session => session.FolderName);
        });

        modelBuilder.Entity<BrowserFavorite>(entity =>
        {
            entity.HasKey(favorite => favorite.Id);
            entity.Property(favorite => favorite.Title).HasMaxLength(300).IsRequired();
            entity.Property(favorite => favorite.Url).HasMaxLength(4096).IsRequired();
            entity.Property(favorite => favorite.Category).HasMaxLength(120).IsRequired();
        });

        modelBuilder.Entity<AiAnalysisHistory>(entity =>
        {
            entity.HasKey(report => report.Id);
            entity.Property(report => report.CreatedUtc).HasConversion<long>();
            entity.Property(report => report.SourceModule).HasMaxLength(120).IsRequired();
            entity.Property(report => report.Title).HasMaxLength(300).IsRequired();
            entity.Property(report => report.Markdown).IsRequired();
        });
    }
}
