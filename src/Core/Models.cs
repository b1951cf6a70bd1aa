/*
 * Plain entities stored by the admin data service. Each one makes its own Guid when it is
 * constructed, and sessions and reports also take the current UTC time, so a new object can be
 * saved without the caller setting either.
 */
namespace RalvaTec.Core.Models;

public sealed class BrowserSessionProfile
{
    public Guid Id { get; set; } = Guid.NewGuid();

    /// <summary>
    /// The migration stores this in an INTEGER column through a long conversion, not as text.
    /// </summary>
    public DateTimeOffset CreatedUtc { get; set; } = DateTimeOffset.UtcNow;

    public string DisplayName { get; set; } = string.Empty;

    public string? StartUrl { get; set; }

    /// <summary>
    /// The name of the session's profile folder under WebViewSessions.
    /// </summary>
    public string FolderName => Id.ToString("N");
}

public sealed class BrowserFavorite
{
    public Guid Id { get; set; } = Guid.NewGuid();

    public string Title { get; set; } = string.Empty;

    public string Url { get; set; } = string.Empty;

    public string Category { get; set; } = string.Empty;

    public int SortOrder { get; set; }
}

public sealed class AiAnalysisHistory
{
    public Guid Id { get; set; } = Guid.NewGuid();

    public DateTimeOffset CreatedUtc { get; set; } = DateTimeOffset.UtcNow;

    public string SourceModule { get; set; } = string.Empty;

    public string Title { get; set; } = string.Empty;

    public string Markdown { get; set; } = string.Empty;
}
