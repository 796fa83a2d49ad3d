namespace SyreFen.ViewModels
{
    /// <summary>
    /// One entry of the licence overview: a licence of the customer or an app he can buy.
    /// </summary>
    class LicenseViewModel
    {
        public LicenseViewModel(int index, bool isLast)
        {
            Index = index;
            IsLast = isLast;
        }

        /// <summary>
        /// Position in its list, counted from 0.
        /// </summary>
        public int Index { get; }

        public bool IsLast { get; }

        public string Id { get; set; }

        public string Name { get; set; }

        public string InfoLink { get; set; }

        public string Price { get; set; }

        public string BuyLink { get; set; }

        public bool Bought { get; set; }

        /// <summary>
        /// Whether the entry is shown: true unless its licence condition says otherwise.
        /// </summary>
        public bool Visibility { get; set; } = true;
    }
}
