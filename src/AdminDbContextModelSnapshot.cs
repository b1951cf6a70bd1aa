/*
 * Records the AdminDbContext model as of the latest migration. The EF Core tools compare it with
 * the current OnModelCreating configuration when adding a migration and write only the
 * differences. It must match the context's configuration: the same tables, keys, required flags
 * and maximum lengths, with SQLite column types added. If the two drift apart, the next migration
 * will contain spurious changes.
 */
using RalvaTec.Core.Models;
using RalvaTec.Infrastructure.Storage;

#nullable disable

namespace RalvaTec.Infrastructure.Storage;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

[DbContext(typeof(AdminDbContext))]
public sealed class AdminDbContextModelSnapshot : ModelSnapshot
{
    protected override void BuildModel(ModelBuilder modelBuilder)
    {
#pragma warning disable 612, 618
        modelBuilder.HasAnnotation("ProductVersion", "10.0.15");
        modelBuilder.Entity<BrowserSessionProfile>(b =>
            {
                // The Guid keys are stored as TEXT columns.
                b.Property(item => item.Id)
                    .HasColumnType("TEXT");
                // CreatedUtc is stored as INTEGER because of the long conversion configured in
                // AdminDbContext.
                b.Property(item => item.CreatedUtc)
                    .HasConversion<long>()
                    .HasColumnType("INTEGER");
                b.Property(item => item.DisplayName)
                    .IsRequired()
                    .HasMaxLength(120)
                    .HasColumnType("TEXT");
                // StartUrl has no IsRequired call, which keeps it nullable, matching the column
                // that AddBrowserSessionStartUrl adds.
                b.Property(item => item.StartUrl)
                    .HasMaxLength(4096)
                    .HasColumnType("TEXT");

                b.HasKey(item => item.Id);

                // Each table is named after its DbSet property on AdminDbContext.
                b.ToTable("Sessions");
            });

        modelBuilder.Entity<BrowserFavorite>(b =>
            {
                b.Property(item => item.Id)
                    .HasColumnType("TEXT");
                b.Property(item => item.Category)
                    .IsRequired()
                    .HasMaxLength(120)
                    .HasColumnType("TEXT");
                b.Property(item => item.SortOrder)
                    .HasColumnType("INTEGER");
                b.Property(item => item.Title)
                    .IsRequired()
                    .HasMaxLength(300)
                    .HasColumnType("TEXT");
                b.Property(item => item.Url)
                    .IsRequired()
                    .HasMaxLength(4096)
                    .HasColumnType("TEXT");

                b.HasKey(item => item.Id);

                b.ToTable("Favorites");
            });

        modelBuilder.Entity<AiAnalysisHistory>(b =>
            {
                b.Property(item => item.Id)
                    .HasColumnType("TEXT");
                b.Property(item => item.CreatedUtc)
                    .HasConversion<long>()
                    .HasColumnType("INTEGER");
                // Markdown has no maximum length, so report text is limited only by SQLite.
                b.Property(item => item.Markdown)
                    .IsRequired()
                    .HasColumnType("TEXT");
                b.Property(item => item.SourceModule)
                    .IsRequired()
                    .HasMaxLength(120)
                    .HasColumnType("TEXT");
                b.Property(item => item.Title)
                    .IsRequired()
                    .HasMaxLength(300)
                    .HasColumnType("TEXT");

                b.HasKey(item => item.Id);

                // AnalysisHistory is read in CreatedUtc order by GetAnalysisHistoryAsync, so its
                // column must stay the converted INTEGER.
                b.ToTable("AnalysisHistory");
            });
#pragma warning restore 612, 618
    }
}
