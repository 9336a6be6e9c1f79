namespace Assets.Scripts.UI
{
    /// <summary>
    /// Page dots under the mobile lobby banner.
    /// </summary>
    public class BannerCount : ScrollSwipeDot
    {
    }

    /// <summary>
    /// Page dots under the PC lobby banner.
    /// </summary>
    public class BannerCountPC : ScrollSwipeDot
    {
        public DelegateDotClick Dotclick
        {
            get { return OnClickSwipeDot; }
            set { OnClickSwipeDot = value; }
        }
    }
}
