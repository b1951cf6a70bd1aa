/*
 * Declares the storage operations a host uses for browser session profiles, favorites and analysis
 * reports. Each method is asynchronous and takes an optional cancellation token. Sessions are
 * created from a name and an optional start page instead of from a caller-built object, while
 * favorites and reports are passed in whole. The lists come back read-only.
 */
using RalvaTec.Core.Models;

namespace RalvaTec.Core.Contracts;

public interface IAdminDataService
{
    Task<IReadOnlyList<BrowserSessionProfile>> GetSessionsAsync(
        CancellationToken cancellationToken = default);

    Task<BrowserSessionProfile> CreateSessionAsync(
        string displayName,
        string? startUrl = null,
        CancellationToken cancellationToken = default);

    Task RenameSessionAsync(Guid id, string displayName, CancellationToken cancellationToken = default);

    Task DeleteSessionAsync(Guid id, CancellationToken cancellationToken = default);

    Task<IReadOnlyList<BrowserFavorite>> GetFavoritesAsync(CancellationToken cancellationToken = default);

    Task SaveFavoriteAsync(BrowserFavorite favorite, CancellationToken cancellationToken = default);

    Task DeleteFavoriteAsync(Guid id, CancellationToken cancellationToken = default);

    Task SaveAnalysisAsync(AiAnalysisHistory report, CancellationToken cancellationToken = default);

    Task<IReadOnlyList<AiAnalysisHistory>> GetAnalysisHistoryAsync(
        CancellationToken cancellationToken = default);
}
