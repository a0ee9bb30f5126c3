/*
 * View model for an order details page. It loads an order's header and operation steps into
 * `Model`, and fills a filterable, exportable integrations grid. `InitDataAsync` loads each new
 * order once, and `RefreshDataAsync` forces it to load again. `IntegrationsChanged` reloads the
 * grid list for the current `SelectedIntegrationType`. Both loading paths set and reset
 * `IsLoading`.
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
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AnalyseToolWpf.Pages.OrderSearchPage.OrderInfoPageSubPages
{
	public class OrderDetailsPageViewModel : ViewModelBase
	{
		private OrderDetailsDataModel _model;

		/// <summary>
		/// The order whose data is currently shown. `InitDataAsync` compares against it to skip
		/// reloading the same order.
		/// </summary>
		private string _order;

		public OrderDetailsDataModel Model
		{
			get
			{
				return _model;
			}
			set
			{
				_model = value;
				OnPropertyChanged("Model");
			}
		}

		private bool _isLoading = false;

		public bool IsLoading
		{
			get
			{
				return _isLoading;
			}
			set
			{
				_isLoading = value;
				OnPropertyChanged("IsLoading");
			}
		}

		public DataGridFilterSet<OrderIntegrationViewModel> IntegrationGridFilterSet { get; } = new DataGridFilterSet<OrderIntegrationViewModel>();
		private List<OrderIntegrationViewModel> _integrations;

		public List<OrderIntegrationViewModel> Integrations
		{
			get
			{
				return _integrations;
			}
			set
			{
				_integrations = value;
				OnPropertyChanged("Integrations");
			}
		}

		private int _selectedIntegrationType = 0;

		public int SelectedIntegrationType
		{
			get
			{
				return _selectedIntegrationType;
			}
			set
			{
				// Returning early keeps an unchanged value from querying again. `InitDataAsync`
				// relies on a real change here to trigger the reload.
				if (_selectedIntegrationType == value)
				{
					return;
				}
				_selectedIntegrationType = value;
				OnPropertyChanged("SelectedIntegrationType");
				IntegrationsChanged();
			}
		}

		public ICommand ExportIntegrationsButtonCommand { get; }

		public OrderDetailsPageViewModel()
		{
			// Each key is tied to the row property its text filter matches against.
			IntegrationGridFilterSet.RegisterText("ID", (OrderIntegrationViewModel x) => x.Step);
			IntegrationGridFilterSet.RegisterText("MATERIAL", (OrderIntegrationViewModel x) => x.Material);
			IntegrationGridFilterSet.RegisterText("TYPE", (OrderIntegrationViewModel x) => x.MaterialType);
			IntegrationGridFilterSet.RegisterText("DESCRIPTION", (OrderIntegrationViewModel x) => x.MaterialName);
			IntegrationGridFilterSet.RegisterText("GROUP", (OrderIntegrationViewModel x) => x.MaterialGroup);
			IntegrationGridFilterSet.RegisterText("QTY", (OrderIntegrationViewModel x) => x.Qty);
			ExportIntegrationsButtonCommand = new RelayCommand(delegate (object dg)
			{
				// The command parameter must be the grid being exported; any other parameter does
				// nothing.
				DataGrid dataGrid = dg as DataGrid;
				if (dataGrid != null)
				{
					PopUpHelper.ShowPopUp(new InternalPopUpArgs
					{
						VerticalContentAlignment = VerticalAlignment.Stretch,
						HorizontalContentAlignment = HorizontalAlignment.Stretch,
						ExternalWindowButtons = PopUpExternalWindowButtons.All,
						ExternalWindowHeight = 600.0,
						ExternalWindowWidth = 900.0,
						MinHeight = 600.0,
						MinWidth = 600.0,
						Content = new DataGridExportPopUp("ORDER_INFO_INTEGRATIONS", dataGrid, new ExportColumnOption[]
						{
							new ExportColumnOption(0, Loc.Tr("Pages.OrderSearch.Info.IntegrationsGrid.Sequence", "Sorrend"), null, true)
						})
					});
				}
			});
		}

		/// <summary>
		/// Builds `Model` from the order info and steps; `steps` is null when the query returned no
		/// result.
		/// </summary>
		public void InitData(OrderInfo orderInfo, List<OrderStep> steps, List<OrderIntegration> integrations)
		{
			Model = new OrderDetailsDataModel(orderInfo, steps);
		}

		public async Task InitDataAsync(string order)
		{
			IsLoading = true;
			OrderInfoPageHelper.SetPageProgressIndicator(true);
			try
			{
				if (order != _order)
				{
					// Clears the previous order's data and grid filters before the queries, so
					// stale rows are not shown while loading.
					Model = null;
					Integrations = null;
					IntegrationGridFilterSet.ClearAllFilters(true);
					OrderInfo orderInfo = await new Query().GetOrderInfo(order);
					ArrayResult<OrderStep> steps = await new Query().GetOrderOperationFlow(order);
					ArrayResult<OrderIntegration> integrations = await new Query().GetOrderAllIntegrations(order);
					InitData(orderInfo, steps?.Values?.ToList(), integrations?.Values?.ToList());
					// When the type is already 0, the setter would not fire, so the list is
					// reloaded directly. For example, if the user was viewing type 1 when a new
					// order arrives, setting 0 fires the setter, which calls `IntegrationsChanged`
					// and loads all integrations for the new order.
					switch (SelectedIntegrationType)
					{
					case 0:
						IntegrationsChanged();
						break;
					case 1:
						SelectedIntegrationType = 0;
						break;
					default:
						SelectedIntegrationType = 0;
						break;
					}
					// Stored only after a successful load; if a query throws, the error is logged and the
					// next call retries the same order.
					_order = order;
				}
			}
			catch (Exception ex)
			{
				// Only the exception message is logged, and `_order` keeps its old value.
				LogManager.For("App").Error("OrderDetails", ex.Message);
			}
			finally
			{
				IsLoading = false;
				OrderInfoPageHelper.SetPageProgressIndicator(false);
			}
		}

		public async Task RefreshDataAsync()
		{
			// Clearing `_order` makes the order comparison in `InitDataAsync` succeed, so the same
			// order is queried again. If no order was ever loaded, both values are null and
			// nothing loads.
			string order = this._order;
			this._order = null;
			await this.InitDataAsync(order);
		}

		/// <summary>
		/// An async void method, so callers cannot await it and exceptions are handled here.
		/// Without a `Model` or order number, it returns at once and `finally` still clears
		/// `IsLoading`.
		/// </summary>
		public async void IntegrationsChanged()
		{
			IsLoading = true;
			try
			{
				if (Model == null || string.IsNullOrWhiteSpace(Model.Order))
				{
					return;
				}
				switch (SelectedIntegrationType)
				{
				// Type 0 queries by order number and type 1 by the order's material; any other
				// value leaves `Integrations` as it was.
				case 0:
				{
					ArrayResult<OrderIntegration> allIntegrations = await new Query().GetOrderAllIntegrations(Model.Order);
					// A null result or null `Values` sets `Integrations` to null, which empties
					// the grid.
					Integrations = allIntegrations?.Values?.ToList().Select((OrderIntegration integration) => new OrderIntegrationViewModel(integration)).ToList();
					break;
				}
				case 1:
				{
					ArrayResult<OrderIntegration> bomIntegrations = await new Query().GetOrderBomIntegrations(Model.Material);
					Integrations = bomIntegrations?.Values?.ToList().Select((OrderIntegration integration) => new OrderIntegrationViewModel(integration)).ToList();
					break;
				}
				}
			}
			catch (Exception ex)
			{
				LogManager.For("App").Error("OrderDetails", ex.Message);
			}
			finally
			{
				IsLoading = false;
			}
		}
	}
}
