/*
 * Flattens a CarrierInfo into display strings for a view, and keeps the source object in
 * CarrierInfo. Dates become "yyyy-MM-dd HH:mm:ss" text, deleted carriers are drawn at half
 * opacity, capacity values are combined into one string, and long positions are shortened.
 */
using AnalyseToolQueryExtension.Objects;


namespace AnalyseToolWpf.ViewModels
{
    public class CarrierInfoViewModel
    {

        public string CarrierId { get; set; }
        public string CarrierIdType { get; set; }
        public string CarrierType { get; set; }
        public CarrierInfo CarrierInfo { get; set; }

        public string DeletedDate { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// Computed from IsDeleted on every read: 0.5 for deleted carriers, 1.0 otherwise.
        /// </summary>
        public double ViewOpacity => IsDeleted ? 0.5 : 1.0;

        public string CreatedDate { get; set; }
        public string Capacity { get; set; }
        public string UseCount { get; set; }
        public string Status { get; set; }
        public string DescriptionShort { get; set; }
        public string DescriptionLong { get; set; }
        public string Position { get; set; }

        public bool IsTemporary { get; set; }

        public CarrierInfoViewModel() { }

        public CarrierInfoViewModel(CarrierInfo carrierInfo)
        {
            CarrierInfo = carrierInfo;
            CarrierId = carrierInfo.CarrierId;
            CarrierIdType = carrierInfo.CarrierIdType;
            CarrierType = carrierInfo.CarrierType;
            // A missing date gives null rather than an empty string.
            DeletedDate = carrierInfo.Deleted?.ToString("yyyy-MM-dd HH:mm:ss");
            CreatedDate = carrierInfo.Created?.ToString("yyyy-MM-dd HH:mm:ss");
            IsDeleted = carrierInfo.HasDeleted;
            IsTemporary = carrierInfo.IsTemporary;
            // Capacity shows whichever value exists. With both present, the line below overwrites
            // it: Max 10 and Actual 4 give "10/4". With neither, it stays null.
            if (carrierInfo.MaxCapacity.HasValue) { Capacity = carrierInfo.MaxCapacity.ToString(); }
            if (carrierInfo.ActualCapacity.HasValue) { Capacity = carrierInfo.ActualCapacity.ToString(); }

            if (carrierInfo.MaxCapacity.HasValue && carrierInfo.ActualCapacity.HasValue)
            { Capacity = $"{carrierInfo.MaxCapacity}/{carrierInfo.ActualCapacity}"; }
            UseCount = carrierInfo.UseCount.ToString();
            Status = carrierInfo.Status;
            DescriptionShort = carrierInfo.ShortDescription;
            DescriptionLong = carrierInfo.LongDescription;
            // Keeps four characters and adds an ellipsis: "ABCDEF" becomes "ABCD...", while "ABCD"
            // stays as is. Position must not be null.
            Position = carrierInfo.Position.Length > 4 ? carrierInfo.Position.Substring(0, 4) + "..." : carrierInfo.Position;
        }
    }

}
