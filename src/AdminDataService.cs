/*
 * Stores browser session profiles, favorites and AI analysis reports through AdminDbContext. Each
 * public method opens its own short-lived context from the factory, so no tracked entities are
 * shared between calls. Creating and deleting a session also creates or removes that session's
 * folder under baseDirectory. Names and URLs are trimmed and normalized before anything is
 * written, and invalid input throws before the database is touched. Reads use no-tracking queries
 * and return their rows in a fixed order.
 */
using RalvaTec.Core.Contracts;
using RalvaTec.Core.Models;
using Microsoft.EntityFrameworkCore;

namespace RalvaTec.Infrastructure.Storage;

public sealed class AdminDataService(
    IDbContextFactory<AdminDbContext> contextFactory,
    string baseDirectory) : IAdminDataService
{
    public async Task<IReadOnlyList<BrowserSessionProfile>> GetSessionsAsync(
        CancellationToken cancellationToken = default)
    {
        await using var context = await contextFactory
            .CreateDbContextAsync(cancellationToken)
            .ConfigureAwait(false);
        // Sorted by name for display. The entities are not tracked, so changing them has no effect
        // unless they are passed back through one of the save methods.
        return await context.Sessions
            .AsNoTracking()
            .OrderBy(session => session.DisplayName)
            .ToListAsync(cancellationToken).ConfigureAwait(false);
    }

    public async Task<BrowserSessionProfile> CreateSessionAsync(
        string displayName,
        string? startUrl = null,
        CancellationToken cancellationToken = default)
    {
        // Both checks run before the folder is created, so bad input leaves nothing on disk.
        displayName = ValidateDisplayName(displayName);
        startUrl = ValidateStartUrl(startUrl);
        var session = new BrowserSessionProfile { DisplayName = displayName, StartUrl = startUrl };
        var profilePath = GetSessionPath(session.Id);
        // The folder is created before the row is saved. If the save fails or is cancelled, the
        // catch block deletes the folder, so no folder is left without a row.
        Directory.CreateDirectory(profilePath);

        try
        {
            await using var context = await contextFactory
                .CreateDbContextAsync(cancellationToken)
                .ConfigureAwait(false);
            context.Sessions.Add(session);
            await context.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
            return session;
        }
        catch
        {
            if (Directory.Exists(profilePath))
                Directory.Delete(profilePath, recursive: true);
            // A bare throw rethrows the original exception with its stack trace after cleanup.
            throw;
        }
    }

    public async Task RenameSessionAsync(
        Guid id,
        string displayName,
        CancellationToken cancellationToken = default)
    {
        displayName = ValidateDisplayName(displayName);
        await using var context = await contextFactory
            .CreateDbContextAsync(cancellationToken)
            .ConfigureAwait(false);
        // SingleAsync throws when no session has this id, so renaming a missing session fails,
        // while deleting one does nothing.
        var session = await context.Sessions
            .SingleAsync(item => item.Id == id, cancellationToken).ConfigureAwait(false);
        session.DisplayName = displayName;
        await context.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
    }

    public async Task DeleteSessionAsync(
        Guid id,
        CancellationToken cancellationToken = default)
    {
        await using var context = await contextFactory
            .CreateDbContextAsync(cancellationToken)
            .ConfigureAwait(false);
        var session = await context.Sessions
            .SingleOrDefaultAsync(item => item.Id == id, cancellationToken).ConfigureAwait(false);
        // A missing id counts as already deleted, so repeated calls are harmless.
        if (session is null)
            return;

        var profilePath = GetSessionPath(id);
        // The folder goes first. An error deleting it, such as a file still in use, stops the
        // method before the row is removed.
        if (Directory.Exists(profilePath))
            Directory.Delete(profilePath, recursive: true);

        context.Sessions.Remove(session);
        await context.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
    }

    public async Task<IReadOnlyList<BrowserFavorite>> GetFavoritesAsync(
        CancellationToken cancellationToken = default)
    {
        await using var context = await contextFactory
            .CreateDbContextAsync(cancellationToken)
            .ConfigureAwait(false);
        // Favorites with the same SortOrder are listed alphabetically by title.
        return await context.Favorites.AsNoTracking()
            .OrderBy(favorite => favorite.SortOrder)
            .ThenBy(favorite => favorite.Title)
            .ToListAsync(cancellationToken).ConfigureAwait(false);
    }

    public async Task SaveFavoriteAsync(
        BrowserFavorite favorite,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(favorite);
        ArgumentException.ThrowIfNullOrWhiteSpace(favorite.Title);
        if (!Uri.TryCreate(favorite.Url, UriKind.Absolute, out var uri)
            || uri.Scheme is not ("http" or "https"))
        {
            throw new ArgumentException(
                "Favorites must use a valid HTTP or HTTPS address.", nameof(favorite));
        }

        // These assignments change the caller's object, so the caller sees the normalized values
        // afterwards.
        favorite.Title = favorite.Title.Trim();
        favorite.Url = uri.AbsoluteUri;
        // A blank or missing category becomes "General"; any other category is trimmed.
        favorite.Category = string.IsNullOrWhiteSpace(favorite.Category)
            ? "General" : favorite.Category.Trim();

        await using var context = await contextFactory
            .CreateDbContextAsync(cancellationToken)
            .ConfigureAwait(false);
        // This is an upsert by Id. If no row has this Id, the caller's object is inserted and
        // becomes tracked. Otherwise its fields are copied onto the tracked row, and the caller's
        // instance stays detached.
        var existing = await context.Favorites
            .SingleOrDefaultAsync(item => item.Id == favorite.Id, cancellationToken).ConfigureAwait(false);
        if (existing is null)
        {
            context.Favorites.Add(favorite);
        }
        else
        {
            existing.Title = favorite.Title;
            existing.Url = favorite.Url;
            existing.Category = favorite.Category;
            existing.SortOrder = favorite.SortOrder;
        }
        await context.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
    }

    public async Task DeleteFavoriteAsync(
        Guid id,
        CancellationToken cancellationToken = default)
    {
        await using var context = await contextFactory
            .CreateDbContextAsync(cancellationToken)
            .ConfigureAwait(false);
        var favorite = await context.Favorites
            .SingleOrDefaultAsync(item => item.Id == id, cancellationToken).ConfigureAwait(false);
        // Deleting an unknown id makes no database call beyond the lookup.
        if (favorite is not null)
        {
            context.Favorites.Remove(favorite);
            await context.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
        }
    }

    public async Task SaveAnalysisAsync(
        AiAnalysisHistory report,
        CancellationToken cancellationToken = default)
    {
        // Only blank values are rejected here. The column length limits in AdminDbContext are not
        // checked in this method.
        ArgumentNullException.ThrowIfNull(report);
        ArgumentException.ThrowIfNullOrWhiteSpace(report.SourceModule);
        ArgumentException.ThrowIfNullOrWhiteSpace(report.Title);
        ArgumentException.ThrowIfNullOrWhiteSpace(report.Markdown);

        await using var context = await contextFactory
            .CreateDbContextAsync(cancellationToken)
            .ConfigureAwait(false);
        context.AnalysisHistory.Add(report);
        await context.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
    }

    public async Task<IReadOnlyList<AiAnalysisHistory>> GetAnalysisHistoryAsync(
        CancellationToken cancellationToken = default)
    {
        await using var context = await contextFactory
            .CreateDbContextAsync(cancellationToken)
            .ConfigureAwait(false);
        // Newest report first.
        return await context.AnalysisHistory.AsNoTracking()
            .OrderByDescending(report => report.CreatedUtc)
            .ToListAsync(cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// The "N" format writes the Guid as 32 hex digits with no hyphens. With baseDirectory
    /// "C:\App", the path becomes "C:\App\WebViewSessions\" followed by those digits.
    /// </summary>
    private string GetSessionPath(Guid id) => Path.Combine(
        baseDirectory, "WebViewSessions", id.ToString("N"));

    /// <summary>
    /// Trims the name and rejects null or whitespace. The 120-character limit matches the
    /// DisplayName column and is counted after trimming, so "  Work  " counts as 4 characters.
    /// </summary>
    private static string ValidateDisplayName(string displayName)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(displayName);
        displayName = displayName.Trim();
        if (displayName.Length > 120)
        {
            throw new ArgumentOutOfRangeException(
                nameof(displayName), "Session names cannot exceed 120 characters.");
        }

        return displayName;
    }

    private static string? ValidateStartUrl(string? startUrl)
    {
        // A blank start page is stored as null, which means the session has no start page.
        if (string.IsNullOrWhiteSpace(startUrl)) return null;
        // The 4096 limit matches the column but is checked on the untrimmed input, so surrounding
        // whitespace counts toward it. The trimmed text must parse as an absolute http or https
        // URI.
        if (startUrl.Length <= 4096
            && Uri.TryCreate(startUrl.Trim(), UriKind.Absolute, out var uri)
            && uri.Scheme is "http" or "https")
        {
            return uri.AbsoluteUri;
        }

        throw new ArgumentException(
            "Browser session start pages must use a valid HTTP or HTTPS address.", nameof(startUrl));
    }
}
