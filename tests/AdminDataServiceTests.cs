/*
 * Checks AdminDataService end to end against a real migrated SQLite file. The tests fix its
 * behaviour: trimming and lower-casing of input, the sort order of each list, input rejected
 * before any row or folder is written, how unknown ids are handled, and migrations that can be
 * stepped down and up without losing session rows. xUnit builds a new instance of the class for
 * every test, so tests share no database.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using RalvaTec.Core.Models;
using RalvaTec.Infrastructure.Storage;
using Xunit;

namespace RalvaTec.Infrastructure.Storage.Tests;

/// <summary>
/// Each test gets a temporary folder holding a SQLite file made by the migrations, and uses that
/// folder as the service's base directory, as a host would.
/// </summary>
public sealed class AdminDataServiceTests : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory("ralvatec-").FullName;
    private readonly PooledDbContextFactory<AdminDbContext> factory;
    private readonly AdminDataService service;

    public AdminDataServiceTests()
    {
        factory = new(new DbContextOptionsBuilder<AdminDbContext>()
            .UseSqlite($"Data Source={Path.Combine(folder, "admin.db")}")
            .Options);
        // The constructor cannot await, so the synchronous Migrate runs here, and the context goes
        // back to the pool before the service starts using the factory.
        using (var context = factory.CreateDbContext())
            context.Database.Migrate();
        service = new AdminDataService(factory, folder);
    }

    public void Dispose()
    {
        // Pooled connections keep admin.db open, so they are cleared first; otherwise deleting the
        // folder can fail on the locked file.
        SqliteConnection.ClearAllPools();
        Directory.Delete(folder, recursive: true);
    }

    private string SessionsFolder => Path.Combine(folder, "WebViewSessions");

    [Fact]
    public async Task Sessions_are_created_listed_renamed_and_deleted_with_their_folders()
    {
        var work = await service.CreateSessionAsync("  Work  ", " HTTPS://Example.COM/start ");
        var home = await service.CreateSessionAsync("Home");
        Assert.True(Directory.Exists(Path.Combine(SessionsFolder, work.FolderName)));
        Assert.True(Directory.Exists(Path.Combine(SessionsFolder, home.FolderName)));

        var sessions = await service.GetSessionsAsync();
        // Sessions come back sorted by name, so Home is index 0 with no start page and Work is
        // index 1.
        Assert.Equal(["Home", "Work"], sessions.Select(session => session.DisplayName));
        Assert.Equal(("https://example.com/start", null),
            (sessions[1].StartUrl, sessions[0].StartUrl));

        await service.RenameSessionAsync(home.Id, "Zoo");
        await service.DeleteSessionAsync(work.Id);

        var left = Assert.Single(await service.GetSessionsAsync());
        Assert.Equal((home.Id, "Zoo"), (left.Id, left.DisplayName));
        // Deleting Work removed its folder, while renaming Home kept its folder, because
        // FolderName comes from the Id and not from the name.
        Assert.Equal([home.FolderName],
            Directory.GetDirectories(SessionsFolder).Select(Path.GetFileName));
    }

    [Fact]
    public async Task Favorites_are_inserted_updated_listed_and_deleted()
    {
        var news = new BrowserFavorite
        {
            Title = " News ", Url = "HTTP://Example.COM/news", Category = " ", SortOrder = 2,
        };
        await service.SaveFavoriteAsync(news);
        await service.SaveFavoriteAsync(new BrowserFavorite
        {
            Title = "Docs", Url = "https://docs.example.com/", Category = "Work", SortOrder = 2,
        });

        var favorites = await service.GetFavoritesAsync();
        // Both favorites have SortOrder 2 and Docs is expected first; after the update, Headlines
        // with SortOrder 1 goes before Docs, which shows SortOrder ranks ahead of Title.
        Assert.Equal(["Docs", "News"], favorites.Select(favorite => favorite.Title));
        Assert.Equal(("http://example.com/news", "General"),
            (favorites[1].Url, favorites[1].Category));

        // A new object carrying the existing Id updates that row instead of inserting a second
        // one.
        await service.SaveFavoriteAsync(new BrowserFavorite
        {
            Id = news.Id, Title = "Headlines", Url = "https://example.com/", Category = "Press",
            SortOrder = 1,
        });
        favorites = await service.GetFavoritesAsync();
        Assert.Equal(["Headlines", "Docs"], favorites.Select(favorite => favorite.Title));
        Assert.Equal((news.Id, "https://example.com/", "Press"),
            (favorites[0].Id, favorites[0].Url, favorites[0].Category));

        await service.DeleteFavoriteAsync(news.Id);
        Assert.Equal(["Docs"],
            (await service.GetFavoritesAsync()).Select(favorite => favorite.Title));
    }

    [Fact]
    public async Task Analysis_history_lists_newest_first()
    {
        var now = DateTimeOffset.UtcNow;
        // The reports are saved out of order, 1 hour, 0 hours and 24 hours old, so only sorting by
        // CreatedUtc, newest first, gives New, Old, Oldest.
        foreach (var (title, age) in new[] { ("Old", 1), ("New", 0), ("Oldest", 24) })
        {
            await service.SaveAnalysisAsync(new AiAnalysisHistory
            {
                SourceModule = "Sessions", Title = title, Markdown = $"# {title}",
                CreatedUtc = now.AddHours(-age),
            });
        }

        var history = await service.GetAnalysisHistoryAsync();
        Assert.Equal(["New", "Old", "Oldest"], history.Select(report => report.Title));
        Assert.Equal("# New", history[0].Markdown);
    }

    [Fact]
    public async Task Invalid_sessions_are_refused_before_any_folder_is_made()
    {
        await Assert.ThrowsAsync<ArgumentException>(() => service.CreateSessionAsync("   "));
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(
            () => service.CreateSessionAsync(new string('a', 121)));
        await Assert.ThrowsAsync<ArgumentException>(
            () => service.CreateSessionAsync("Ftp", "ftp://example.com/"));
        await Assert.ThrowsAsync<ArgumentException>(
            () => service.CreateSessionAsync("Relative", "/start"));
        // All four refused calls left no WebViewSessions folder, so validation runs before any
        // folder is created.
        Assert.False(Directory.Exists(SessionsFolder));

        // Two spaces on each side make 124 characters, and the call succeeds, so the 120 limit is
        // checked after trimming; the failed rename then leaves the stored name at 120.
        var padded = await service.CreateSessionAsync($"  {new string('a', 120)}  ");
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(
            () => service.RenameSessionAsync(padded.Id, new string('b', 121)));
        Assert.Equal(120, Assert.Single(await service.GetSessionsAsync()).DisplayName.Length);
    }

    [Fact]
    public async Task Unknown_ids_fail_on_rename_and_are_ignored_on_delete()
    {
        // Renaming an unknown id throws, while deleting an unknown session or favorite returns
        // without error.
        await Assert.ThrowsAsync<InvalidOperationException>(
            () => service.RenameSessionAsync(Guid.NewGuid(), "Gone"));
        await service.DeleteSessionAsync(Guid.NewGuid());
        await service.DeleteFavoriteAsync(Guid.NewGuid());
    }

    [Fact]
    public async Task Invalid_favorites_and_reports_are_not_saved()
    {
        // A mailto scheme, a relative URL and a blank title are each refused.
        foreach (var (title, url) in new[]
            { ("Mail", "mailto:someone@example.com"), ("Relative", "news/today"), (" ", "https://example.com/") })
        {
            await Assert.ThrowsAsync<ArgumentException>(
                () => service.SaveFavoriteAsync(new BrowserFavorite { Title = title, Url = url }));
        }
        await Assert.ThrowsAsync<ArgumentException>(() => service.SaveAnalysisAsync(
            new AiAnalysisHistory { SourceModule = "Sessions", Title = "Empty", Markdown = " " }));

        Assert.Empty(await service.GetFavoritesAsync());
        Assert.Empty(await service.GetAnalysisHistoryAsync());
    }

    [Fact]
    public async Task Migrations_keep_session_rows_when_the_start_page_column_is_added_and_dropped()
    {
        using var context = factory.CreateDbContext();
        var database = context.Database;
        // The constructor already applied every migration, so this step goes down to InitialCreate
        // and removes the start page column. The interpolated ExecuteSql then sends the row's
        // values as parameters.
        database.Migrate("InitialCreate");
        database.ExecuteSql(
            $"INSERT INTO Sessions (Id, CreatedUtc, DisplayName) VALUES ({Guid.NewGuid()}, {0L}, {"Kept"})");

        database.Migrate("AddBrowserSessionStartUrl");
        var session = Assert.Single(await service.GetSessionsAsync());
        Assert.Equal(("Kept", null), (session.DisplayName, session.StartUrl));

        database.Migrate("InitialCreate");
        Assert.Equal(["Id", "CreatedUtc", "DisplayName"],
            database.SqlQuery<string>($"SELECT name AS Value FROM pragma_table_info('Sessions')").ToList());
        // The column list and this row count together show the table was rebuilt without the start
        // page column and that its row was copied across.
        Assert.Equal(1, database.SqlQuery<int>($"SELECT COUNT(*) AS Value FROM Sessions").Single());
        Assert.False(database.HasPendingModelChanges());
    }
}
