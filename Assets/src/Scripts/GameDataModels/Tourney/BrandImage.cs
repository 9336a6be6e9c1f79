/*
 * Builds a cached local file name for a tourney brand image from its id, type and Url.
 */
using System;
using System.Linq;
using Assets.Scripts.UI;

namespace Assets.Scripts.GameDataModels.Tourney
{
    public class BrandImage : IBrandImage
    {
        public int Id;
        public TourneyBrandImageType TourneyBrandImageType;

        public string Url { get; set; }
        public DateTime UpdatedAt { get; set; }

        private string _imageName;
        public string ImageName
        {
            get
            {
                // Computed once on first read and cached, so later Url changes are ignored. Takes
                // the last path segment's text before its first dot and the lower-cased text after
                // Url's last dot.
                return _imageName ?? (_imageName = string.Format("tourney_{0}_{1}_{2}.{3}", Id, TourneyBrandImageType, Url.Split('/').Last().Split('.').First(), Url.Split('.').Last().ToLower()));
            }
        }
    }

}
