using System;

namespace AnalyseToolQueryExtension.Objects
{
    public class ProductAnalyzeAllInfo : QueryResult
    {
        #region Detection

        /// <summary>
        /// Gets or sets the detection date.
        /// </summary>
        public DateTime? DetectionDate { get; set; } = default;

        /// <summary>
        /// Gets the detection date as a string.
        /// </summary>
        public string DetectionDateString => DetectionDate.HasValue ? DetectionDate.Value.ToString("yyyy.MM.dd HH:mm:ss") : string.Empty;

        /// <summary>
        /// Gets or sets the plant.
        /// </summary>


        public string Plant { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the building.
        /// </summary>
        public string Building { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the focus factory.
        /// </summary>
        public string FocusFactory { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the product family.
        /// </summary>
        public string ProductFamily { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the accounting product family.
        /// </summary>
        public string AccountingProductFamily { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the unit ID.
        /// </summary>
        public string UnitId { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the unit ID type.
        /// </summary>
        public string UnitIdType { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the subset ID.
        /// </summary>
        public string SubsetId { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the material.
        /// </summary>
        public string Material { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        public string Location { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the order.
        /// </summary>
        public string Order { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the production version.
        /// </summary>
        public string ProductionVersion { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the customer.
        /// </summary>
        public string Customer { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the product type.
        /// </summary>
        public string ProductType { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the subgroup.
        /// </summary>
        public string Subgroup { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the detection production.
        /// </summary>
        public string DetectionProduction { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the detection line.
        /// </summary>
        public string DetectionLine { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the detection station.
        /// </summary>
        public string DetectionStation { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the detection operation number.
        /// </summary>
        public string DetectionOperationNumber { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the detection work center group.
        /// </summary>
        public string DetectionWorkCenterGroup { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the detected fault.
        /// </summary>
        public string DetectedFault { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the detection parameters.
        /// </summary>
        public string DetectionParams { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the shift.
        /// </summary>
        public string Shift { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the week.
        /// </summary>
        public int? Week { get; set; } = default;


        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        public string Message { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the causer building.
        /// </summary>
        public string CauserBuilding { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the causer production.
        /// </summary>
        public string CauserProduction { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the causer line.
        /// </summary>
        public string CauserLine { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the causer station.
        /// </summary>
        public string CauserStation { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the causer fault.
        /// </summary>
        public string CauserFault { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the causer parameters.
        /// </summary>
        public string CauserParams { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        public string Status { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the analyze state.
        /// </summary>
        public string AnalyzeState { get; set; } = string.Empty;

        #endregion

        #region Remedy

        /// <summary>
        /// Gets or sets the date 2.
        /// </summary>
        public DateTime? Date2 { get; set; } = default;


        /// <summary>
        /// Gets or sets the protocol.
        /// </summary>
        public string Protocol { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the protocol type.
        /// </summary>
        public string ProtocolType { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the cost collector.
        /// </summary>
        public string CostCollector { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the price.
        /// </summary>
        public string Price { get; set; } = string.Empty;


        /// <summary>
        /// Gets the price value as a double.
        /// </summary>
        public double? PriceValue => double.TryParse(Price, out var value) ? value : null;


        /// <summary>
        /// Gets the price as a string with 2 decimal places and "Ft" suffix.
        /// </summary>
        public string PriceValueString => PriceValue.HasValue ? $"{PriceValue.Value:F2} Ft" : string.Empty;


        /// <summary>
        /// Gets or sets the computer name.
        /// </summary>
        public string ComputerName { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the user name.
        /// </summary>
        public string UserName { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the user full name.
        /// </summary>
        public string UserFullName { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the user name 2.
        /// </summary>
        public string UserName2 { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the user full name 2.
        /// </summary>
        public string UserFullName2 { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the MES date.
        /// </summary>
        public DateTime? MesDate { get; set; } = default;


        /// <summary>
        /// Gets the last record date.
        /// </summary>
        public DateTime? LastRecordDate => Date2 ?? DetectionDate;


        /// <summary>
        /// Gets or sets the MES station.
        /// </summary>
        public string MesStation { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the status 2.
        /// </summary>
        public string Status2 { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the predicted price.
        /// </summary>
        public string PredictedPrice { get; set; } = string.Empty;

        #endregion

        #region Tracking

        /// <summary>
        /// Gets or sets the carrier ID.
        /// </summary>
        public string CarrierId { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the carrier position.
        /// </summary>
        public string CarrierPosition { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the transaction type.
        /// </summary>
        public string TransactionType { get; set; } = string.Empty;

        #endregion
    }
}
