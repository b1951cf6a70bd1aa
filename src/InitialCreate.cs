/*
 * Defines the first EF Core migration for the SQLite admin database. Up creates the Sessions,
 * Favorites and AnalysisHistory tables, each keyed by a Guid held as TEXT, with creation times
 * held as INTEGER. Down drops the same three tables. BuildTargetModel records how the entities
 * mapped at this point, so EF has a model to work from when later migrations are reverted down to
 * this one. The attributes tie the migration to AdminDbContext and give the id under which it is
 * applied, and the tests target it by the name InitialCreate.
 */
using RalvaTec.Core.Models;

#nullable disable

namespace RalvaTec.Infrastructure.Storage;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

/// <summary>
/// Creates the three tables; the sessions' start page column comes with the next migration.
/// </summary>
[DbContext(typeof(AdminDbContext))]
[Migration("20261120155000_InitialCreate")]
public sealed class InitialCreate : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.CreateTable(
            name: "Sessions",
            columns: table => new
            {
                Id = table.Column<Guid>(type: "TEXT", nullable: false),
                CreatedUtc = table.Column<long>(type: "INTEGER", nullable: false),
                DisplayName = table.Column<string>(type: "TEXT", maxLength: 120, nullable: false)
            },
            constraints: table => table.PrimaryKey("PK_Sessions", item => item.Id));

        migrationBuilder.CreateTable(
            name: "Favorites",
            columns: table => new
            {
                Id = table.Column<Guid>(type: "TEXT", nullable: false),
                Title = table.Column<string>(type: "TEXT", maxLength: 300, nullable: false),
                Url = table.Column<string>(type: "TEXT", maxLength: 4096, nullable: false),
                Category = table.Column<string>(type: "TEXT", maxLength: 120, nullable: false),
                SortOrder = table.Column<int>(type: "INTEGER", nullable: false)
            },
            constraints: table => table.PrimaryKey("PK_Favorites", item => item.Id));

        migrationBuilder.CreateTable(
            name: "AnalysisHistory",
            columns: table => new
            {
                Id = table.Column<Guid>(type: "TEXT", nullable: false),
                CreatedUtc = table.Column<long>(type: "INTEGER", nullable: false),
                SourceModule = table.Column<string>(type: "TEXT", maxLength: 120, nullable: false),
                Title = table.Column<string>(type: "TEXT", maxLength: 300, nullable: false),
                Markdown = table.Column<string>(type: "TEXT", nullable: false)
            },
            constraints: table => table.PrimaryKey("PK_AnalysisHistory", item => item.Id));
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // No table references another, so the three drops can run in any order.
        migrationBuilder.DropTable(name: "Sessions");
        migrationBuilder.DropTable(name: "Favorites");
        migrationBuilder.DropTable(name: "AnalysisHistory");
    }

    /// <summary>
    /// The model as it stood after this migration: rolling back the start page migration rebuilds
    /// the sessions table from it, since SQLite cannot drop a column in place.
    /// </summary>
    protected override void BuildTargetModel(ModelBuilder modelBuilder)
    {
#pragma warning disable 612, 618
        modelBuilder.HasAnnotation("ProductVersion", "10.0.15");
        modelBuilder.Entity<BrowserSessionProfile>(b =>
            {
                // Each property here must match the column Up created for it, in type, length and
                // nullability; if they differed, rebuilding Sessions during a rollback would
                // produce columns unlike those Up made.
                b.Property(item => item.Id)
                    .HasColumnType("TEXT");
                b.Property(item => item.CreatedUtc)
                    .HasConversion<long>()
                    .HasColumnType("INTEGER");
                b.Property(item => item.DisplayName)
                    .IsRequired()
                    .HasMaxLength(120)
                    .HasColumnType("TEXT");

                b.HasKey(item => item.Id);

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
                // Required but without HasMaxLength, matching the unbounded Markdown column in Up.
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

                b.ToTable("AnalysisHistory");
            });
#pragma warning restore 612, 618
    }
}
