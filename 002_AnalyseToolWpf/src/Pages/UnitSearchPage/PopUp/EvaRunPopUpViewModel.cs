/*
 * Backs a popup that shows one test run and the test plan behind it. The constructor registers
 * text filters for four grids, builds the button commands, hooks its own PropertyChanged and
 * starts InitRunData. The run tab is filled at once. The test-plan tab is filled lazily the first
 * time tab index 1 is selected. Both loaders share _cts and _query, so the Stop command cancels
 * whichever load is running. Every export command reuses one InternalPopUpArgs instance, swapping
 * its Content before opening a modal ExternalWindow.
 */
using AnalyseToolQueryExtension;
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering;
using AnalyseToolWpf.DataObjects;
using AnalyseToolWpf.Logging;
using AnalyseToolWpf.PopUps;
using AnalyseToolWpf.Services;
using CodingSeb.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AnalyseToolWpf.Pages.UnitSearchPage.PopUp
{
	public class EvaRunPopUpViewModel : ViewModelBase
    {
		private string idType;
		public string IdType
		{
			get => idType;
			set
			{
				idType = value;
				OnPropertyChanged("IdType");
			}
		}

		private string runDate;
		public string RunDate
		{
			get => runDate;
			set
			{
				runDate = value;
				OnPropertyChanged("RunDate");
			}
		}

		private UnitResult result;
		public UnitResult Result
		{
			get => result;
			set
			{
				result = value;
				OnPropertyChanged("Result");
			}
		}

		private string material;
		public string Material
		{
			get => material;
			set
			{
				material = value;
				OnPropertyChanged("Material");
			}
		}

		private string testPlan;
		public string TestPlan
		{
			get => testPlan;
			set
			{
				testPlan = value;
				OnPropertyChanged("TestPlan");
			}
		}

		private string testPlanVersion;
		public string TestPlanVersion
		{
			get => testPlanVersion;
			set
			{
				testPlanVersion = value;
				OnPropertyChanged("TestPlanVersion");
			}
		}

		private string station;
		public string Station
		{
			get => station;
			set
			{
				station = value;
				OnPropertyChanged("Station");
			}
		}

		/// <summary>
		/// Computed from GlobalTextRaw and has no backing field, so the setters of GlobalTextRaw
		/// and FormatGlobalText raise its change notification. When formatting is on, " &lt;br&gt;
		/// " with its surrounding spaces becomes a line break and "&lt;BR/&gt;" is dropped. For
		/// example, "a &lt;br&gt; b&lt;BR/&gt;" becomes "a", a newline, then "b". A "&lt;br&gt;"
		/// without spaces is left as is, and a null raw text stays null.
		/// </summary>
		public string GlobalText => FormatGlobalText
					? GlobalTextRaw?.Replace(" <br> ", Environment.NewLine).Replace("<BR/>", "")
					: GlobalTextRaw;

        private string globalTextRaw;
        public string GlobalTextRaw
		{
			get =>globalTextRaw;
			set
			{
                globalTextRaw = value;
				OnPropertyChanged("GlobalTextRaw");
                // GlobalText depends on this value, so bindings to it must be told to re-read as
                // well.
                OnPropertyChanged("GlobalText");
			}
		}

        private string order;
        private bool orderIsTerminated = false;
        private bool orderIsLocked = false;

        public string Order
		{
			get => order;
			set
			{
				order = value;
				OnPropertyChanged("Order");
			}
		}

		public bool OrderIsTerminated
		{
			get => orderIsTerminated;
			set
			{
				orderIsTerminated = value;
				OnPropertyChanged("OrderIsTerminated");
			}
		}

		public bool OrderIsLocked
		{
			get => orderIsLocked;
			set
			{
				orderIsLocked = value;
				OnPropertyChanged("OrderIsLocked");
			}
		}

		private string tsw;
		public string Tsw
		{
			get => tsw;
			set
			{
				tsw = value;
				OnPropertyChanged("Tsw");
			}
		}

		private string tsw_version;
		public string TswVersion
		{
			get => tsw_version;
			set
			{
				tsw_version = value;
				OnPropertyChanged("TswVersion");
			}
		}

		private string tsw_type;
		public string TswType
		{
			get =>tsw_type;
			set
			{
                tsw_type = value;
				OnPropertyChanged("TswType");
			}
		}

		private List<EvaTestInfoViewModel> testRunData;
		public List<EvaTestInfoViewModel> TestRunData
		{
			get =>testRunData;
			set
			{
				testRunData = value;
				OnPropertyChanged("TestRunData");
			}
		}

		/// <summary>
		/// Column keys and value selectors for this set are registered in the constructor; the keys
		/// pair each grid column with the property its text filter reads.
		/// </summary>
		public DataGridFilterSet<EvaTestInfoViewModel> TestRunDataGridFilterSet { get; }
			= new DataGridFilterSet<EvaTestInfoViewModel>();


		private List<EvaTestInfoTextViewModel> testInfoText;
		public List<EvaTestInfoTextViewModel> TestInfoText
		{
			get => testInfoText;
			set
			{
				testInfoText = value;
				OnPropertyChanged("TestInfoText");
			}
		}

		public DataGridFilterSet<EvaTestInfoTextViewModel> TestInfoTextDataGridFilterSet { get; }
			= new DataGridFilterSet<EvaTestInfoTextViewModel>();

		/// <summary>
		/// Guards the lazy test-plan load in the PropertyChanged handler. InitTestPlanData sets it
		/// in its finally block, so it also becomes true after a failed or cancelled load.
		/// </summary>
		public bool TestPlanDataInited { get; set; } = false;

		private string release;
		public string Release
		{
			get =>release;
			set
			{
                release = value;
				OnPropertyChanged("Release");
			}
		}

		private string description;
		public string Description
		{
			get =>description;
			set
			{
				description = value;
				OnPropertyChanged("Description");
			}
		}

		private string name;
		public string Name
		{
			get =>name;
			set
			{
				name = value;
				OnPropertyChanged("Name");
			}
		}

		private string group;
		public string Group
		{
			get =>group;
			set
			{
				group = value;
				OnPropertyChanged("Group");
			}
		}

		private string version;
		public string Version
		{
			get =>version;
			set
			{
				version = value;
				OnPropertyChanged("Version");
			}
		}

		private string access;
		public string Access
		{
			get =>access;
			set
			{
				access = value;
				OnPropertyChanged("Access");
			}
		}

		private List<EvaTestPlanStepViewModel> testPlanSteps;
		public List<EvaTestPlanStepViewModel> TestPlanSteps
		{
			get =>testPlanSteps;
			set
			{
                testPlanSteps = value;
				OnPropertyChanged("TestPlanSteps");
			}
		}

		public DataGridFilterSet<EvaTestPlanStepViewModel> TestPlanStepDataGridFilterSet { get; }
			= new DataGridFilterSet<EvaTestPlanStepViewModel>();


		private List<EvaTestPlanParameterViewModel> testPlanParameters;
		public List<EvaTestPlanParameterViewModel> TestPlanParameters
		{
			get => testPlanParameters;
			set
			{
				testPlanParameters = value;
				OnPropertyChanged("TestPlanParameters");
			}
		}

		private List<EvaTestPlanAttributeViewModel> testPlanAttributes;
		public List<EvaTestPlanAttributeViewModel> TestPlanAttributes
		{
			get => testPlanAttributes;
			set
			{
                testPlanAttributes = value;
				OnPropertyChanged("TestPlanAttributes");
			}
		}

		public DataGridFilterSet<EvaTestPlanAttributeViewModel> TestPlanAttributeDataGridFilterSet { get; }
			= new DataGridFilterSet<EvaTestPlanAttributeViewModel>();

		private bool isBusy = false;
		public bool IsBusy
		{
			get => isBusy;
			set
			{
				isBusy = value;
				OnPropertyChanged("IsBusy");
			}
		}

		private bool formatGlobalText = true;
		public bool FormatGlobalText
		{
			get => formatGlobalText;
			set
			{
				formatGlobalText = value;
                // Raised before FormatGlobalText so a bound view picks up the newly formatted or
                // raw text.
                OnPropertyChanged("GlobalText");
				OnPropertyChanged("FormatGlobalText");
			}
		}

        private int selectedTabIndex = 0;
        public int SelectedTabIndex
        {
            get =>selectedTabIndex;
            set
            {
				selectedTabIndex = value;
                OnPropertyChanged("SelectedTabIndex");
            }
        }

        public ICommand OrderInfoButtonCommand { get; }
        public ICommand StopSearchButtonCommand { get; }
        public ICommand ExportTestStepsButtonCommand { get; }
        public ICommand ExportTestInfoTextButtonCommand { get; }
        public ICommand ExportTestPlanButtonCommand { get; }
        public ICommand ExportTestPlanAttributesButtonCommand { get; }

        /// <summary>
        /// Replaced by each loader at its start and set to null by the Stop command.
        /// </summary>
        private Query _query;

		/// <summary>
		/// Shared by both loaders. InitRunData always replaces it, while InitTestPlanData reuses it
		/// unless it is null or already cancelled.
		/// </summary>
		private CancellationTokenSource _cts;
		/// <summary>
		/// One instance serves every export command. Only Content changes per export, and
		/// ShowDialog is modal, so one export window is open at a time.
		/// </summary>
		private InternalPopUpArgs _externalArgs = new InternalPopUpArgs() {
            VerticalContentAlignment = VerticalAlignment.Stretch,
            HorizontalContentAlignment = HorizontalAlignment.Stretch,
            ExternalModeEnabled = true,
            IsExternal = true,
            ExternalWindowButtons = PopUpExternalWindowButtons.All,
            ExternalWindowHeight = 600,
            ExternalWindowWidth = 900,
            MinHeight = 600,
            MinWidth = 600,
        };

        public EvaRunPopUpViewModel(EvaInfo eva)
        {
            // Keys name grid columns. For the run grid, TEST_STEP reads TestId and UNIT reads
            // ValueType, so a key and its property name need not match.
            TestRunDataGridFilterSet.RegisterText("TEST_STEP", x => x.TestId);
            TestRunDataGridFilterSet.RegisterText("DESCRIPTION", x => x.Description);
            TestRunDataGridFilterSet.RegisterText("VALUE", x => x.Value);
            TestRunDataGridFilterSet.RegisterText("MIN_VALUE", x => x.MinValue);
            TestRunDataGridFilterSet.RegisterText("MAX_VALUE", x => x.MaxValue);
            TestRunDataGridFilterSet.RegisterText("UNIT", x => x.ValueType);
            TestRunDataGridFilterSet.RegisterText("ATTRIBUTE", x => x.Attribute);

            TestInfoTextDataGridFilterSet.RegisterText("TEST_STEP", x => x.TestId);
            TestInfoTextDataGridFilterSet.RegisterText("DESCRIPTION", x => x.Description);
            TestInfoTextDataGridFilterSet.RegisterText("COMMENT", x => x.Comment);

            TestPlanStepDataGridFilterSet.RegisterText("TEST_STEP", x => x.Name);
            TestPlanStepDataGridFilterSet.RegisterText("DESCRIPTION", x => x.Description);
            TestPlanStepDataGridFilterSet.RegisterText("DATA_TYPE", x => x.DataType);
            TestPlanStepDataGridFilterSet.RegisterText("MIN_VALUE", x => x.LowerLimit);
            TestPlanStepDataGridFilterSet.RegisterText("MAX_VALUE", x => x.UpperLimit);
            TestPlanStepDataGridFilterSet.RegisterText("UNIT", x => x.Unit);

            TestPlanAttributeDataGridFilterSet.RegisterText("DESCRIPTION", x => x.Description);
            TestPlanAttributeDataGridFilterSet.RegisterText("FLOW_RESULT", x => x.FlowResult);
            TestPlanAttributeDataGridFilterSet.RegisterText("NAME", x => x.Name);
            TestPlanAttributeDataGridFilterSet.RegisterText("GROUP_DESCRIPTION", x => x.GroupDescription);

            // Does nothing when the run has no order. Otherwise it navigates to the order info
            // page at index 1, passing the order string as SrcTag.
            OrderInfoButtonCommand = new RelayCommand((_) =>
            {
                if (String.IsNullOrEmpty(Order))
                    return;

                PagesHost.GoToPage(this, typeof(Pages.OrderSearchPage.OrderInfoPage),
                    new Pages.OrderSearchPage.OrderPageArgContext()
                    {
                        PageIndex = 1,
                        SrcTag = Order,
                    }
                );
            });

			// Cancels the shared token, drops the query and clears IsBusy at once rather than
			// waiting for the loader's finally block.
			StopSearchButtonCommand = new RelayCommand((_) =>
			{
                _cts?.Cancel();
                _query = null;
                IsBusy = false;
            });

            // The view model listens to its own notifications. Selecting tab index 1 starts the
            // test-plan load only while TestPlanDataInited is false. That flag is set only when
            // the load ends, so selecting tab 1 again before then starts another load.
            PropertyChanged += (s, e) => 
            {
                switch (e.PropertyName)
                {
                    case "SelectedTabIndex":
						if (SelectedTabIndex == 1 && !TestPlanDataInited) 
						{
							InitTestPlanData(eva);
                        }
                        break;
                }
            };

            // The command parameter must be the DataGrid to export; any other parameter makes the
            // command a no-op. Two ExportColumnOption entries numbered 0 and 1 are passed, with
            // labels from Loc.Tr that fall back to the given text when no translation exists.
            ExportTestStepsButtonCommand = new RelayCommand(dg =>
            {
                if (dg is not DataGrid d)
                    return;

                ExportColumnOption[] exportColumnOptions = new[] { 
                    new ExportColumnOption(0, Loc.Tr("Pages.UnitSearch.PopUps.EvaRunsPopUp.TestRunGrid.Sequence", "Sorrend"), null, true),
                    new ExportColumnOption(1, Loc.Tr("Pages.UnitSearch.PopUps.EvaRunsPopUp.TestRunGrid.SubSequence", "Alsorrend"), null, true)
                };

                var c = new DataGridExportPopUp("EVA_TEST_STEPS", d, exportColumnOptions);
				_externalArgs.Content = c;
				new ExternalWindow(_externalArgs).ShowDialog();
            });

			// Passes no column options, unlike the other three exports.
			ExportTestInfoTextButtonCommand = new RelayCommand(dg =>
			{
				if (dg is not DataGrid d)
					return;

				var c = new DataGridExportPopUp("EVA_TEST_PLAN_STEPS", d, null);
				_externalArgs.Content = c;
				new ExternalWindow(_externalArgs).ShowDialog();
			});

			ExportTestPlanButtonCommand = new RelayCommand(dg =>
			{
				if (dg is not DataGrid d)
					return;

				ExportColumnOption[] exportColumnOptions = new[] {
                    new ExportColumnOption(0, Loc.Tr("Pages.UnitSearch.PopUps.EvaRunsPopUp.TestPlanGrid.Sequence", "Sorrend"), null, true),
                    new ExportColumnOption(1, Loc.Tr("Pages.UnitSearch.PopUps.EvaRunsPopUp.TestPlanGrid.SubSequence", "Alsorrend"), null, true)
                };

				var c = new DataGridExportPopUp("EVA_TEST_PLAN_STEPS", d, exportColumnOptions);
				_externalArgs.Content = c;
				new ExternalWindow(_externalArgs).ShowDialog();
			});

			// Only the option numbered 0 is passed for the attribute grid.
			ExportTestPlanAttributesButtonCommand = new RelayCommand(dg =>
			{
				if (dg is not DataGrid d)
					return;

				ExportColumnOption[] exportColumnOptions = new[] {
                    new ExportColumnOption(0, Loc.Tr("Pages.UnitSearch.PopUps.EvaRunsPopUp.TestPlanGrid.Sequence", "Sorrend"), null, true)
                };

				var c = new DataGridExportPopUp("EVA_TEST_PLAN_STEPS", d, exportColumnOptions);
				_externalArgs.Content = c;
				new ExternalWindow(_externalArgs).ShowDialog();
			});

            // Runs last, after the commands and handler exist. Because InitRunData is async void,
            // the constructor returns before any data arrives.
            InitRunData(eva);
        }

		/// <summary>
		/// Sets IsBusy, cancels any earlier token and makes a new token and Query. It then runs
		/// three queries one after another for the unit id, run key and run sequence. The
		/// properties are assigned only after all three return, so a failure leaves the earlier
		/// values in place.
		/// </summary>
		public async void InitRunData(EvaInfo evaInfo)
		{
			IsBusy = true;
			// Cancelling first makes an earlier load still awaiting its queries stop on its old
			// token.
			_cts?.Cancel();
			_cts = new CancellationTokenSource();
			_query = new Query(_cts.Token);

			try
			{
				// Each call reads the _query field rather than a local copy. A later call
				// therefore goes through whichever Query is current, and once Stop has set it to
				// null the next call throws and ends up in the catch.
				var etr = await _query.GetEvaTestRunInfo(evaInfo.UnitId, evaInfo.RunKey, evaInfo.RunSeq);
				var gti = await _query.GetEvaGlobalTextInfo(evaInfo.UnitId, evaInfo.RunKey, evaInfo.RunSeq);
				var tit = await _query.GetEvaTestInfoText(evaInfo.UnitId, evaInfo.RunKey, evaInfo.RunSeq);

				IdType = evaInfo.UnitIdType;
				// Formatted as year-month-day with 24-hour time and seconds; a null RunDate leaves
				// the property null.
				RunDate = evaInfo.RunDate?.ToString("yyyy-MM-dd HH:mm:ss");
				Result = evaInfo.Result;
				Material = evaInfo.Material;
				TestPlan = evaInfo.TestPlan;
				TestPlanVersion = evaInfo.TestPlanVersion;
				Station = evaInfo.Station;
				GlobalTextRaw = gti.Value;
				Order = evaInfo.Order;

				Tsw = evaInfo.TestSoftware;
				TswVersion = evaInfo.TestSoftwareVersion;
				TswType = evaInfo.TestSoftwareType;

				// Each returned value is wrapped in its row view model, giving fresh lists that
				// replace the grids' sources in one assignment.
				TestRunData = etr.Values.Select(ti => new EvaTestInfoViewModel(ti)).ToList();
				TestInfoText = tit.Values.Select(x => new EvaTestInfoTextViewModel(x)).ToList();
			}
			catch (Exception ex)
			{
				// Failures, including cancellation, are only logged under the "App" logger with
				// the "EvaRun" tag and are not rethrown. Rethrowing from an async void method
				// would reach the dispatcher.
				LogManager.For("App").Error("EvaRun", ex.Message, ex);
			}
			finally
			{
				IsBusy = false;
			}
		}

		/// <summary>
		/// Loads header, parameters, steps and attributes for the run key and sequence, one after
		/// another, and assigns them only after all four return. A run-data load that is still in
		/// progress goes on, on the same token.
		/// </summary>
		public async void InitTestPlanData(EvaInfo evaInfo)
		{
			// Stays true until the finally block below, or until Stop clears it earlier.
			IsBusy = true;
			// The token of a still running InitRunData is kept, so the run tab still fills and Stop
			// cancels both. A new one is made only when there is none or Stop has cancelled it.
			if (_cts == null || _cts.IsCancellationRequested)
				_cts = new CancellationTokenSource();
			// Replacing the field also redirects the remaining calls of a running InitRunData to
			// this Query, which carries the same token.
			_query = new Query(_cts.Token);

			try
			{
				// All four requests use only the run key and sequence; the unit id plays no part
				// in the test-plan data.
				var tph = await _query.GetTestPlanHeader(evaInfo.RunKey, evaInfo.RunSeq);
				var tpp = await _query.GetTestPlanParameters(evaInfo.RunKey, evaInfo.RunSeq);
				var tps = await _query.GetTestPlanTestSteps(evaInfo.RunKey, evaInfo.RunSeq);
				var tpa = await _query.GetTestPlanAttributes(evaInfo.RunKey, evaInfo.RunSeq);

				Release = tph.Release;
				Description = tph.Description;
				Name = tph.Name;
				Group = tph.Group;
				Version = tph.Version;
				Access = tph.AccessGroup;
				// Steps, parameters and attributes are each wrapped in their row view models.
				// Parameters have no filter set, unlike the other three lists.
				TestPlanSteps = tps.Values.Select(x => new EvaTestPlanStepViewModel(x)).ToList();
				TestPlanParameters = tpp.Values.Select(x => new EvaTestPlanParameterViewModel(x)).ToList();
				TestPlanAttributes = tpa.Values.Select(x => new EvaTestPlanAttributeViewModel(x)).ToList();
			}
			catch (Exception ex)
			{
				// As in InitRunData, the error is logged and swallowed, leaving the header fields
				// and lists unchanged.
				LogManager.For("App").Error("EvaRun", ex.Message, ex);
			}
			finally
			{
				IsBusy = false;
				// Set here in finally so that success, failure and cancellation all stop the tab
				// handler from starting this load again.
				TestPlanDataInited = true;
			}
		}
	}
}
