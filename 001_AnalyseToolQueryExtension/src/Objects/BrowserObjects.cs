using System;
using System.Collections.Generic;
using System.Linq;

namespace AnalyseToolQueryExtension.Objects
{
    /// <summary>
    /// Generic interface for query objects 
    /// </summary>
    public interface IQueryClass
    {
        /// <summary>
        /// Read-only contract; implementers decide which database and time window a query targets.
        /// </summary>
        string Name { get; }
        string Description { get; }
        ConnectionType ConnectionType { get; }
        DateTime QueryStart { get; }
        DateTime QueryEnd { get; }
    }

    public enum ConnectionType 
    {
        /// <summary>
        /// Default value of the enum, so an unset ConnectionType means the MES database.
        /// </summary>
        MesDataBase,
        ProductAnalyseDataBase
    }

    /// <summary>
	/// Description of QueryLocator.
	/// </summary>
	/// 
	public enum QueryLocator
    {
        /// <summary>
        /// None stays first so a default-initialised field means no location was chosen.
        /// </summary>
        None,		// By default
        Online,	    // Get online data only
        History,	// Get historical data only
        All		    // Get online and historical data together
    }


    /// <summary>
    /// List multiple result data could be sorted by this criterea
    /// </summary>
    public enum QueryOrderType
    {
        /// <summary>
        /// Ascending is value 0, so an unassigned order type sorts ascending.
        /// </summary>
        Asc,	// By Default
        Desc
    }

    /// <summary>
    /// Additional field that is used for SubDevice add on Row, come from a sql view and has a several fixed localation in Unit back end tables (WipUnit, WipUnitHistory, MamaUnit)
    /// </summary>
    public enum UnitLocation
    {
        /// <summary>
        /// Combined values such as WipMama name rows that span two unit tables, not a bit mask.
        /// </summary>
        None,			// By default
        Wip, 			// WIPUNIT
        WipHistory, 	// WIPUNITHISTORY
        Mama, 			// MAMAUNIT
        WipMama,		// WIPUNIT-MAMAUNIT
        Scrap,			// SCRAP
        WipHistoryMama,	// WIPUNITHISTORY-MAMAUNIT
    }

    /// <summary>
    /// Final unit Result on current step
    /// This value has priority, if 0 wasn't found to unit this unit was considered as CheckIn (Active)
    /// </summary>
    public enum UnitResult
    {
        /// <summary>
        /// None is 0 and is what an unset result reads as; CheckIn comes last so appending keeps
        /// stored values stable.
        /// </summary>
        None,   //By default
        Pass,
        Fail,
        Scrap,
        CheckIn,
        Learning,
    }

	/// <summary>
	/// Description of OrderStepFlowType.
	/// </summary>
	public enum OrderStepFlowType
	{
        None, // By default
        Yield,
        Fail,
        YieldAndFail
	}

    /// <summary>
    /// Specific enum for tranction flow in MAMA processing. Could be one of two BuildType.Part or BuildType.Semi.
    /// </summary>
    public enum BuildType
    {
        /// <summary>
        /// None marks a transaction that is neither Part nor Semi.
        /// </summary>
        None,
        Part,
        Semi
    }
}
