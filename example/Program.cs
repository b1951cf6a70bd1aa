/*
 * Drives the admin data service through sessions, favorites and analysis reports against a SQLite
 * file named admin.db. A single pooled factory serves both the migration step and the service. The
 * migration has to finish before the service is built, because every later call needs the tables
 * to exist.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using RalvaTec.Core.Models;
using RalvaTec.Infrastructure.Storage;

// Stands in for the host program: it opens the database in the data folder named on the command
// line, brings its schema up to date, and goes once through each job of the service.
if (args.Length != 1)
{
    Console.Error.WriteLine("Usage: dotnet run --project example -- <data folder>");
    return 1;
}

// CreateDirectory also accepts a folder that already exists, and FullName makes the path absolute,
// so the database file and the service's base directory point at the same place. A rerun on the
// same folder reuses the file, so earlier sessions, favorites and reports stay and show up in the
// listings.
var folder = Directory.CreateDirectory(args[0]).FullName;
var factory = new PooledDbContextFactory<AdminDbContext>(new DbContextOptionsBuilder<AdminDbContext>()
    .UseSqlite($"Data Source={Path.Combine(folder, "admin.db")}")
    .Options);
await using (var context = await factory.CreateDbContextAsync())
    await context.Database.MigrateAsync();
var service = new AdminDataService(factory, folder);

var work = await service.CreateSessionAsync("Work", "https://example.com/");
var scratch = await service.CreateSessionAsync("Scratch");
Console.WriteLine($"Created session {work.DisplayName} with start page {work.StartUrl}");
Console.WriteLine($"Created session {scratch.DisplayName}");
await service.RenameSessionAsync(work.Id, $"Work {work.CreatedUtc:u}");
await service.DeleteSessionAsync(scratch.Id);
var sessions = await service.GetSessionsAsync();
foreach (var session in sessions)
{
    Console.WriteLine(
        $"Session {session.DisplayName}: folder {session.FolderName}, start page {session.StartUrl ?? "none"}");
}

await service.SaveFavoriteAsync(new BrowserFavorite { Title = "Example", Url = "https://example.com/" });
foreach (var favorite in await service.GetFavoritesAsync())
    Console.WriteLine($"Favorite {favorite.Title}: {favorite.Url} in {favorite.Category}");

await service.SaveAnalysisAsync(new AiAnalysisHistory
{
    SourceModule = "Example",
    Title = $"Sessions at {DateTimeOffset.UtcNow:u}",
    Markdown = $"# Sessions\n{sessions.Count} stored",
});
foreach (var report in await service.GetAnalysisHistoryAsync())
    Console.WriteLine($"Report {report.Title} from {report.SourceModule}:\n{report.Markdown}");
return 0;
