using System;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// An image the BrandImageDownloader keeps on disk: saved under ImageName, fetched again from
    /// Url when UpdatedAt is newer than the saved file.
    /// </summary>
    public interface IBrandImage
    {
        string ImageName { get; }
        string Url { get; }
        DateTime UpdatedAt { get; }
    }
}
