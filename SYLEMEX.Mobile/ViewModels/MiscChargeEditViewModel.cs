/*
 * Backs the page for adding or editing one miscellaneous charge. It loads lookup lists, rates and
 * recent services, plus the charge itself when there is an id. It then drives the charge and
 * travel pickers, the service lists and the rate, unit and amount fields, and creates, edits or
 * deletes the charge through the misc-charge service. The constructor starts an async load, and
 * when it finishes DidMount builds the picker options on the UI thread before IsAppearing drops to
 * false. Until then the ChargeSelected and ChargeTypeSelected callbacks return early and stored
 * rates are left alone. The MiscCharges record is the shared state every handler reads and writes,
 * and Save copies the on-screen values into it before sending.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using AutoMapper;
using SYLEMEX.Mobile.Models.ApiResponses.MiscCharge;
using SYLEMEX.Mobile.Models.ApiResponses.Service;
using SYLEMEX.Mobile.Models.Common;
using SYLEMEX.Mobile.Resources;
using SYLEMEX.Mobile.Services.Interface;
using SYLEMEX.Mobile.Views;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.ViewModels
{
    public class MiscChargeEditViewModel : BaseViewModel<MiscChargeEditPage>
    {
        /// <summary>
        /// Recent completed services, one per ServiceID after LoadData collapses duplicates; both
        /// service lists are built from this.
        /// </summary>
        private IEnumerable<CompletedServicesModel> _services;
        private IEnumerable<EmployeeLight> _merchandisers;
        private IEnumerable<SystemListItem> _systemList;
        private LabelValueModel _chargeTypeSelected;
        private MiscChargeView _miscCharges;
        private IEnumerable<MiscChargeTypeModel> _miscChargeTypes;
        private LabelValueModel _chargeSelected;
        private MiscChargeRates _miscChargeRates;
        private string _rateText;
        /// <summary>
        /// Displayed rate; CalculateAmount copies it onto the record and multiplies it by
        /// UnitValue.
        /// </summary>
        private decimal? _rateValue;
        private string _unitText;
        private decimal? _unitValue;
        private string _amountText;
        /// <summary>
        /// Displayed amount; Save writes it to the record only when it is not null.
        /// </summary>
        private decimal? _amountValue;
        private bool _isAmountEditingEnabled;
        private bool _isRateEditingDisabled;
        /// <summary>
        /// When true, the rate and unit visibility getters report false whatever their own fields
        /// hold.
        /// </summary>
        private bool _isOtherDisabled;
        private bool _isRateVisible;
        private bool _isUnitVisible;
        private IEnumerable<LabelValueModel> _miscChargeOptions;
        private IEnumerable<LabelValueModel> _chargeTypeOptions;
        private ObservableCollection<LabelValueModel> _serviceOptions;
        private LabelValueModel _serviceSelected;
        private ObservableCollection<LabelValueModel> _currentServiceOptions;
        private bool _isNoJobs;
        
        /// <summary>
        /// Both services are looked up from DependencyService on each access rather than cached.
        /// </summary>
        private IMiscChargeService MiscChargeService => DependencyService.Get<IMiscChargeService>();
        private IMapper Mapper => DependencyService.Get<IMapper>();
        /// <summary>
        /// Id of the charge being edited; it is read with .Value by edit, delete and the load-by-id
        /// request, so those paths need it set.
        /// </summary>
        private int? ChargeId { get; set; }
        /// <summary>
        /// True from construction until the first load's continuation finishes. The picker
        /// callbacks and MiscChargeNameHandler check it, so filling the pickers during load does
        /// not reset units, rates or the travel type.
        /// </summary>
        private bool IsAppearing { get; set; } = true;
        /// <summary>
        /// Chooses create over edit in Save, seeds default ids in LoadData, and makes DidMount
        /// apply the selected travel type.
        /// </summary>
        public bool IsNewCharge { get; set; }

        public MiscChargeEditViewModel() { }

        /// <summary>
        /// Commands exist before the load starts. OnLoadData is not awaited, so the constructor
        /// returns with IsBusy true while data is still loading. It must run on a thread with a
        /// synchronization context, because the load continuation is scheduled on that context and
        /// FromCurrentSynchronizationContext throws without one.
        /// </summary>
        public MiscChargeEditViewModel(int? chargeId, bool isNewCharge = false)
        {
            Title = "Add/Edit Misc Charge";
            ChargeId = chargeId;
            IsNewCharge = isNewCharge;
            SaveCommand = new Command(OnSaveCommand);
            DeleteCommand = new Command(OnDeleteCommand);
            RemoveServiceCommand = new Command(OnRemoveServiceCommand);
            AddNewServiceCommand = new Command(OnAddNewServiceCommand);

            IsAppearing = true;
            OnLoadData(chargeId);
        }

        private async void OnAddNewServiceCommand(object obj)
        {
            // Each command wrapper sets IsBusy, then awaits a ContinueWith continuation that
            // clears it whether the inner task succeeds or faults. The awaited continuation
            // completes normally, so a fault in the inner task is not rethrown here.
            IsBusy = true;
            await AddServiceToMiscCharge().ContinueWith((_) =>
            {
                IsBusy = false;
            });
        }

        private async void OnRemoveServiceCommand(object value)
        {
            IsBusy = true;
            await RemoveService(value).ContinueWith((_) =>
            {
                IsBusy = false;
            });
        }

        private async Task RemoveService(object value)
        {
            // Only an int parameter is handled; any other value skips the move but still refreshes
            // the continuity figures below.
            if (value is int serviceId)
            {
                var serviceItem = CurrentServiceOptions.FirstOrDefault(x => x.Value == serviceId);
                if (serviceItem != null)
                {
                    // Moves the service from the chosen list back to the available list and drops
                    // its id from the record, keeping the two lists disjoint.
                    CurrentServiceOptions.Remove(serviceItem);
                    ServiceOptions.Add(serviceItem);
                    // Replacing the collection with a copy assigns a new reference through the
                    // setter, so bindings get a change for the whole list and not just the added
                    // item.
                    ServiceOptions = new ObservableCollection<LabelValueModel>(ServiceOptions.ToList());
                    MiscCharges.ServiceIds.Remove(serviceId);
                }
            }

            // Continuity amounts depend on the number of services, so rate and amount are
            // recomputed; with two services left and a continuity rate of 10, the amount becomes
            // 20.
            if (ChargeTypeSelected.Label == "Continuity")
            {
                RateLabelAndValueHandler();
            }
            await Task.CompletedTask;
        }

        private async void OnSaveCommand()
        {
            IsBusy = true;
            await Save().ContinueWith((_) =>
            {
                IsBusy = false;
            });
        }

        private async void OnDeleteCommand()
        {
            IsBusy = true;
            await Delete().ContinueWith((_) =>
            {
                IsBusy = false;
            });
        }

        private async Task Delete()
        {
            // Nothing is sent unless the user confirms. Only 204 No Content counts as success, and
            // the page is popped a short pause after the toast; any other status shows the
            // service's error message and the page stays open.
            var isDelete = await Application.Current.MainPage.DisplayAlert(AlertString.Delete, AlertString.DeleteMiscellaneousCharge, AlertString.Yes, AlertString.No);
            if (isDelete)
            {
                var response = await MiscChargeService.DeleteCharge(ChargeId.Value);
                if (response.StatusCode == HttpStatusCode.NoContent)
                {
                    await Application.Current.MainPage.DisplayToastAsync(AlertString.EntityDeleted, 3000);
                    await Task.Delay(200);
                    await Application.Current.MainPage.Navigation.PopAsync();
                }
                else
                {
                    await Application.Current.MainPage.DisplayToastAsync(response.ErrorMessage, 3000);
                }
            }
        }

        private async Task Save()
        {
            // The on-screen values go onto the record first, so the checks below and the request
            // both see them; a null AmountValue keeps the amount already on the record.
            MiscCharges.IsNoJobs = IsNoJobs;
            MiscCharges.MiscChargeId = ChargeSelected.Value;
            MiscCharges.Units = UnitValue;
            MiscCharges.Amount = AmountValue ?? MiscCharges.Amount;

            // Units are required, and must be above zero, for this charge id combined with either
            // of these travel type ids; the new-charge defaults in LoadData use the first pair. A
            // failed check returns before any request.
            if (MiscCharges.MiscChargeId == 4 && 
                (MiscCharges.TravelChargeTypeId == 145 ||
                MiscCharges.TravelChargeTypeId == 146) && 
                (MiscCharges.Units == null || MiscCharges.Units <= 0))
            {
                await Application.Current.MainPage.DisplayAlert(AlertString.Error, AlertString.MiscChargeUnitError, AlertString.Ok);
                return;
            }
            // Zero or negative amounts are rejected; a null Amount makes the lifted comparison
            // false, so this check does not stop it.
            if (MiscCharges.Amount <= 0)
            {
                await Application.Current.MainPage.DisplayAlert(AlertString.Error, AlertString.MiscChargeAmountError, AlertString.Ok);
                return;
            }

            // Creates a new charge, otherwise edits by ChargeId. 200 OK and 201 Created both count
            // as success and close the page, each with its own message; any other status keeps the
            // page open with an error alert.
            var response = IsNewCharge ? 
                await MiscChargeService.CreateCharge(MiscCharges) : 
                await MiscChargeService.EditCharge(ChargeId.Value, MiscCharges);

            if (response.StatusCode == HttpStatusCode.OK)
            {
                await Application.Current.MainPage.DisplayToastAsync(AlertString.SuccessUpdate, 3000);
                await Task.Delay(200);
                await Application.Current.MainPage.Navigation.PopAsync();
            }
            else if (response.StatusCode == HttpStatusCode.Created)
            {
                await Application.Current.MainPage.DisplayToastAsync(AlertString.SuccessCreate, 3000);
                await Task.Delay(200);
                await Application.Current.MainPage.Navigation.PopAsync();
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(AlertString.Error, response.ErrorMessage, AlertString.Ok);
            }
        }

        private async void OnLoadData(int? chargeId)
        {
            IsBusy = true;
            // DidMount fills the pickers' lists, so it runs on the main thread, where the pickers
            // read them.
            await LoadData(chargeId).ContinueWith((t) =>
            {
                // A failed load leaves Services unset and closes the page, so there is nothing to
                // mount.
                if (Services != null)
                {
                    DidMount();
                }
                IsBusy = false;
                // Clearing IsAppearing last means the callbacks fired while DidMount set the
                // pickers still saw the page as loading.
                IsAppearing = false;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public IEnumerable<CompletedServicesModel> Services
        {
            get => _services;
            set => SetProperty(ref _services, value);
        }
        
        public IEnumerable<EmployeeLight> Merchandisers
        {
            get => _merchandisers;
            set => SetProperty(ref _merchandisers, value);
        }
        
        public IEnumerable<SystemListItem> SystemList
        {
            get => _systemList;
            set => SetProperty(ref _systemList, value);
        }
        
        public LabelValueModel ChargeTypeSelected
        {
            get => _chargeTypeSelected;
            set => SetProperty(ref _chargeTypeSelected, value, nameof(ChargeTypeSelected), OnChargeTypeSelected);
        }
        
        private void OnChargeTypeSelected()
        {
            OnChargeTypeSelected(false);
        }

        /// <summary>
        /// The record being edited; every handler reads or writes it, and Save sends it as it
        /// stands.
        /// </summary>
        public MiscChargeView MiscCharges
        {
            get => _miscCharges;
            set => SetProperty(ref _miscCharges, value);
        }
        
        public Command SaveCommand { get; }
        public Command DeleteCommand { get; }
        public Command RemoveServiceCommand { get; }
        public Command AddNewServiceCommand { get; }

        public IEnumerable<MiscChargeTypeModel> MiscChargeTypes
        {
            get => _miscChargeTypes;
            set => SetProperty(ref _miscChargeTypes, value);
        }

        /// <summary>
        /// Setting the charge runs OnChargeState, which reapplies that charge's rate defaults and
        /// visibility once loading is over.
        /// </summary>
        public LabelValueModel ChargeSelected
        {
            get => _chargeSelected;
            set => SetProperty(ref _chargeSelected, value, nameof(ChargeSelected), OnChargeState);
        }

        public MiscChargeRates MiscChargeRates
        {
            get => _miscChargeRates;
            set => SetProperty(ref _miscChargeRates, value);
        }

        public string RateText
        {
            get => _rateText;
            set => SetProperty(ref _rateText, value);
        }

        public decimal? RateValue
        {
            get => _rateValue;
            set => SetProperty(ref _rateValue, value);
        }

        public string UnitText
        {
            get => _unitText;
            set => SetProperty(ref _unitText, value);
        }

        public decimal? UnitValue
        {
            get => _unitValue;
            // Each change to units recalculates rate and amount through CalculateAmount, including
            // assignments made by the handlers themselves.
            set => SetProperty(ref _unitValue, value, nameof(UnitValue), CalculateAmount);
        }

        public string AmountText
        {
            get => _amountText;
            set => SetProperty(ref _amountText, value);
        }

        public decimal? AmountValue
        {
            get => _amountValue;
            set => SetProperty(ref _amountValue, value);
        }

        public bool IsAmountEditingEnabled
        {
            get => _isAmountEditingEnabled;
            set => SetProperty(ref _isAmountEditingEnabled, value);
        }

        public bool IsRateEditingDisabled
        {
            get => _isRateEditingDisabled;
            set => SetProperty(ref _isRateEditingDisabled, value);
        }

        public bool IsOtherDisabled
        {
            get => _isOtherDisabled;
            set
            {
                SetProperty(ref _isOtherDisabled, value);
                // The two visibility properties read this flag, so they change with it.
                OnPropertyChanged(nameof(IsRateVisible));
                OnPropertyChanged(nameof(IsUnitVisible));
            }
        }

        public bool IsRateVisible
        {
            // For example, once a Printing charge sets IsOtherDisabled, setting this to true still
            // reads back false.
            get => _isRateVisible && !_isOtherDisabled;
            set => SetProperty(ref _isRateVisible, value);
        }

        public bool IsUnitVisible
        {
            get => _isUnitVisible && !_isOtherDisabled;
            set => SetProperty(ref _isUnitVisible, value);
        }

        public IEnumerable<LabelValueModel> MiscChargeOptions
        {
            get => _miscChargeOptions;
            set => SetProperty(ref _miscChargeOptions, value);
        }

        public IEnumerable<LabelValueModel> ChargeTypeOptions
        {
            get => _chargeTypeOptions;
            set => SetProperty(ref _chargeTypeOptions, value);
        }

        /// <summary>
        /// Services still available to add; the add, remove and build steps keep it disjoint from
        /// CurrentServiceOptions.
        /// </summary>
        public ObservableCollection<LabelValueModel> ServiceOptions
        {
            get => _serviceOptions;
            set => SetProperty(ref _serviceOptions, value);
        }

        public LabelValueModel ServiceSelected
        {
            get => _serviceSelected;
            set => SetProperty(ref _serviceSelected, value);
        }

        private async Task AddServiceToMiscCharge()
        {
            // ServiceSelected must be set before this runs. The id goes onto the record, the item
            // moves from the available list to the chosen list, and the picker selection is
            // cleared.
            MiscCharges.ServiceIds.Add(ServiceSelected.Value);
            CurrentServiceOptions.Add(ServiceSelected);
            ServiceOptions.Remove(ServiceSelected);
            ServiceSelected = null;
            // The continuity amount is per service, so adding one recomputes it.
            if (ChargeTypeSelected.Label == "Continuity")
            {
                RateLabelAndValueHandler();
            }
            await Task.CompletedTask;
        }
        
        public ObservableCollection<LabelValueModel> CurrentServiceOptions
        {
            get => _currentServiceOptions;
            set => SetProperty(ref _currentServiceOptions, value);
        }
        
        /// <summary>
        /// Loaded from the record in DidMount and written back to it by Save.
        /// </summary>
        public bool IsNoJobs
        {
            get => _isNoJobs;
            set => SetProperty(ref _isNoJobs, value);
        }

        private async Task LoadData(int? chargeId)
        {
            try
            {
                // The four lookups start together and run concurrently; the charge itself, when
                // there is an id, is awaited while they are in flight.
                var listItemsTask = MiscChargeService.GetListItems("MTRTYP", false);
                var miscChargeTypeTask = MiscChargeService.GetMiscChargeTypes(false);
                var miscChargeRatesTask = MiscChargeService.GetRates(null, App.User.Id);
                // The user id is passed only when editing an existing charge; a new charge asks
                // for recent services with a null user.
                var completedServicesTask = MiscChargeService.GetRecentServices(IsNewCharge ? null : (int?)App.User.Id, chargeId);

                MiscChargeServiceResponseModel miscChargeResponse = null;
                if (chargeId != null)
                {
                    miscChargeResponse = await MiscChargeService.GetMiscChargeById(chargeId.Value);
                }
                await Task.WhenAll(completedServicesTask, listItemsTask);
                await Task.WhenAll(miscChargeTypeTask, miscChargeRatesTask);
                
                // Every request must return 200 OK before any property is set; the by-id response
                // is checked only when it exists and the charge is not new.
                if (listItemsTask.Result.StatusCode == HttpStatusCode.OK)
                {
                    if (IsNewCharge || miscChargeResponse == null || miscChargeResponse.StatusCode == HttpStatusCode.OK)
                    {
                        if (miscChargeTypeTask.Result.StatusCode == HttpStatusCode.OK &&
                            miscChargeRatesTask.Result.StatusCode == HttpStatusCode.OK &&
                            completedServicesTask.Result.StatusCode == HttpStatusCode.OK)
                        {
                            SystemList = listItemsTask.Result.SystemListItems;
                            // A new charge starts with an empty service list and the default
                            // charge and travel type ids that Save's unit check also tests; an
                            // existing one is mapped from the response.
                            MiscCharges = IsNewCharge ? new MiscChargeView()
                            {
                                ServiceIds = new List<int>(),
                                MiscChargeId = 4,
                                TravelChargeTypeId = 145
                            } : Mapper.Map<MiscChargeView>(miscChargeResponse.MiscCharge);
                            MiscChargeTypes = miscChargeTypeTask.Result.MiscChargeTypes;
                            MiscChargeRates = miscChargeRatesTask.Result.Rates;
                            // Rows sharing a ServiceID are collapsed to the first, so each service
                            // appears once in the lists.
                            Services = completedServicesTask.Result.CompletedServices.GroupBy(x => x.ServiceID).Select(x => x.First());
                            return;
                        }
                    }
                }
                // If any required lookup fails, the page closes, and OnLoadData skips DidMount.
                await Application.Current.MainPage.Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                // Any exception is logged and the page closes; Services stays null, so DidMount is
                // skipped.
                await Logger.LogException(ex);
                await Application.Current.MainPage.Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Builds the chosen list from the record's service ids that match a loaded service, then
        /// the available list from all services minus the chosen ones. Ids on the record with no
        /// matching service stay on the record but are not shown. Labels join job number, store
        /// number and the completed date as yyyy-MM-dd with hyphens.
        /// </summary>
        private void CurrentMiscChargeServiceHandler()
        {
            var serviceIds = Services.Select(x => x.ServiceID).Intersect(MiscCharges.ServiceIds);
            CurrentServiceOptions = new ObservableCollection<LabelValueModel>(Services.Where(x => serviceIds.Contains(x.ServiceID)).Select((x) => new LabelValueModel()
            {
                Label = $"{x.JobNumber}-{x.StoreNumber}-{(x.CompletedDate).ToString("yyyy-MM-dd")}",
                Value = x.ServiceID
            }));

            ServiceOptions = new ObservableCollection<LabelValueModel>(Services.Select((x) => new LabelValueModel()
            {
                Label = $"{x.JobNumber}-{x.StoreNumber}-{(x.CompletedDate).ToString("yyyy-MM-dd")}",
                Value = x.ServiceID
            }));

            foreach (var service in CurrentServiceOptions)
            {
                var serviceItem = ServiceOptions.FirstOrDefault(x => x.Value == service.Value);
                if (serviceItem != null)
                {
                    ServiceOptions.Remove(serviceItem);
                }
            }
        }
        
        /// <summary>
        /// Runs once after a successful load. Options are built before ChargeSelected is set so the
        /// lookup has something to match. Setting ChargeSelected here, and ChargeTypeSelected
        /// inside MiscChargeNameHandler, fires their callbacks, but IsAppearing is still true, so
        /// they return early and saved rates are kept.
        /// </summary>
        private void DidMount()
        {
            MiscChargeOptions = MiscChargeTypes.Select(x => new LabelValueModel()
            {
                Label = x.Name,
                Value = x.Id
            }).ToList();

            ChargeTypeOptions = SystemList.Select(x => new LabelValueModel()
            {
                Label = x.Value,
                Value = x.Id
            }).ToList();

            ChargeSelected = MiscChargeOptions.FirstOrDefault(x => MiscCharges.MiscChargeId == x.Value);
            // The record's charge name follows the selection and is null when the record's id
            // matches no option.
            MiscCharges.MiscCharge = ChargeSelected?.Label;
            
            IsNoJobs = MiscCharges.IsNoJobs;

            CurrentMiscChargeServiceHandler();
            MiscChargeNameHandler();
            RateLabelAndValueHandler();
            ChargeTypeHandler();
            // For a new charge the travel type callback is forced to run, copying the selected
            // travel type onto the record, zeroing units and recalculating the amount.
            if (IsNewCharge)
            {
                OnChargeTypeSelected(true);
            }
        }

        /// <summary>
        /// Runs when the charge picker changes after loading: reapplies the charge-specific
        /// defaults, then the travel rate when the charge is Travel.
        /// </summary>
        private async void OnChargeState()
        {
            if (IsAppearing) { return; }

            MiscChargeNameHandler();
            ChargeTypeHandler();
            
            await Task.CompletedTask;
        }

        /// <summary>
        /// Resets the rate, unit and amount display from the record's travel type, which
        /// OnChargeTypeSelected keeps in step with the picker. It first shows rate and unit with
        /// rate editing off, and each branch narrows this. Assigning UnitValue runs
        /// CalculateAmount, so the amount copied from the record may be replaced by rate times
        /// units. A travel type matching none of the four labels keeps only those defaults.
        /// </summary>
        private void RateLabelAndValueHandler()
        {
            IsUnitVisible = true;
            IsRateVisible = true;
            IsRateEditingDisabled = true;
            AmountText = "Amount:";
            AmountValue = MiscCharges.Amount;
            if (MiscCharges.TravelChargeType == "Km Only")
            {
                RateText = "Per km rate:";
                UnitText = "KM";
                AmountValue = MiscCharges.Amount;
                // Below the threshold the low km rate applies; at or above it, or when Units is
                // null, the high rate does. With a threshold of 100, 80 km takes the low rate and
                // 100 km the high one.
                MiscCharges.MiscChargeRate = MiscCharges.Units < MiscChargeRates.TravelHighLowKmThreshold ?
                    MiscChargeRates.TravelLowKmRate : MiscChargeRates.TravelHighKmRate;
                RateValue = MiscCharges.MiscChargeRate;
                UnitValue = MiscCharges.Units;
            }
            else if (MiscCharges.TravelChargeType == "Time Only")
            {
                RateText = "Per hour rate:";
                UnitText = "Hours:";
                AmountValue = MiscCharges.Amount;
                RateValue = MiscChargeRates.TravelPerHourRate;
                UnitValue = MiscCharges.Units;
            }
            else if (MiscCharges.TravelChargeType == "Continuity")
            {
                RateText = "Per service rate:";
                RateValue = MiscChargeRates.TravelContinuity;
                // The amount is the per-service rate times the number of service ids, so 3
                // services at a rate of 15 give 45. Units mirror the chosen services and are
                // hidden.
                AmountValue = MiscCharges.ServiceIds.Count() * MiscChargeRates.TravelContinuity;
                
                IsAmountEditingEnabled = false;
                IsRateEditingDisabled = true;
                IsUnitVisible = false;
                UnitValue = CurrentServiceOptions.Count;
            }
            else if (MiscCharges.TravelChargeType == "Flat Rate")
            {
                // Flat Rate hides rate and units and lets the user type the amount; UnitValue is
                // not assigned, so nothing is recalculated here.
                RateText = "Per service rate:";
                RateValue = MiscChargeRates.TravelFlatRate;
                AmountValue = MiscCharges.Amount;
                IsRateVisible = false;
                IsUnitVisible = false;
                IsAmountEditingEnabled = true;
            }
        }

        /// <summary>
        /// Applies per-charge defaults. It resyncs the travel picker from the record's id, then
        /// sets the rate and which fields are shown or editable. Rates are overwritten only after
        /// loading, so a loaded charge keeps its saved rate.
        /// </summary>
        private void MiscChargeNameHandler()
        {
            // This sets ChargeTypeSelected, which also fires OnChargeTypeSelected. Once the first
            // load is over, that resets the units to zero.
            ChargeTypeSelected = ChargeTypeOptions.FirstOrDefault(x => x.Value == MiscCharges.TravelChargeTypeId);

            switch (ChargeSelected?.Label)
            {
                case "Travel":
                    if (!IsAppearing)
                    {
                        // Picking Travel after load sets the record to Km Only, with the km rate
                        // chosen by the current units.
                        MiscCharges.MiscChargeRate = MiscCharges.Units < MiscChargeRates.TravelHighLowKmThreshold ?
                            MiscChargeRates.TravelLowKmRate : MiscChargeRates.TravelHighKmRate;
                        MiscCharges.TravelChargeType = "Km Only";
                    }
                    IsOtherDisabled = false;
                    if (MiscCharges.TravelChargeType == "Flat Rate")
                    {
                        IsAmountEditingEnabled = true;
                    }
                    else
                    {
                        IsAmountEditingEnabled = false;
                    }
                    IsRateVisible = true;
                    IsUnitVisible = true;
                    break;
                case "Printing":
                    if (!IsAppearing)
                    {
                        MiscCharges.MiscChargeRate = MiscChargeRates.PrintPerPageRate;
                    }
                    // Printing and every other charge hide rate and units through IsOtherDisabled
                    // and let the amount be typed; Printing takes the per-page rate and the others
                    // a rate of zero.
                    IsOtherDisabled = true;
                    IsRateVisible = false;
                    IsUnitVisible = false;
                    IsAmountEditingEnabled = true;
                    break;
                default:
                    if (!IsAppearing)
                    {
                        MiscCharges.MiscChargeRate = 0;
                    }
                    IsOtherDisabled = true;
                    IsRateVisible = false;
                    IsUnitVisible = false;
                    IsAmountEditingEnabled = true;
                    break;
            }
        }

        private void ChargeTypeHandler()
        {
            // The travel rates belong to Travel charges only; the hidden travel picker keeps its
            // choice when another charge is picked.
            if (ChargeSelected?.Label != "Travel") { return; }

            // Puts the rate for the selected travel type on the record; Continuity, or no
            // selection, leaves the rate as it is.
            if (ChargeTypeSelected?.Label == "Km Only")
            {
                MiscCharges.MiscChargeRate = MiscCharges.Units < MiscChargeRates.TravelHighLowKmThreshold ?
                    MiscChargeRates.TravelLowKmRate : MiscChargeRates.TravelHighKmRate;
            } 
            else if (ChargeTypeSelected?.Label == "Time Only")
            {
                MiscCharges.MiscChargeRate = MiscChargeRates.TravelPerHourRate;
            } 
            else if (ChargeTypeSelected?.Label == "Flat Rate")
            {
                // Flat Rate puts the travel flat rate on the charge, the rate
                // RateLabelAndValueHandler shows.
                MiscCharges.MiscChargeRate = MiscChargeRates.TravelFlatRate;
            }
        }
        
        /// <summary>
        /// Copies the picked travel type's label and id onto the record, keeping the old ones when
        /// nothing is picked, then refreshes the display and the rate. Units are then set to zero
        /// and the amount recalculated, so changing the travel type clears the entered units. It is
        /// skipped during load unless DidMount forces it for a new charge.
        /// </summary>
        private async void OnChargeTypeSelected(bool isNewMount = false)
        {
            if (IsAppearing && !isNewMount) { return; }
            
            MiscCharges.TravelChargeType = ChargeTypeSelected?.Label ?? MiscCharges.TravelChargeType;
            MiscCharges.TravelChargeTypeId = ChargeTypeSelected?.Value ?? MiscCharges.TravelChargeTypeId;
            
            RateLabelAndValueHandler();
            ChargeTypeHandler();
            UnitValue = 0;
            CalculateAmount();
            await Task.CompletedTask;
        }

        /// <summary>
        /// Derives the rate where it depends on units or services, stores it on the record, and
        /// sets the amount to rate times units. If either is null the amount is null, and Save then
        /// keeps the record's amount. For example, Km Only with 50 km below the threshold and a low
        /// rate of 0.4 gives 20.
        /// </summary>
        private async void CalculateAmount()
        {
            if (ChargeTypeSelected?.Label == "Km Only")
            {
                RateValue = UnitValue < MiscChargeRates.TravelHighLowKmThreshold ?
                    MiscChargeRates.TravelLowKmRate : MiscChargeRates.TravelHighKmRate;
            } else if (ChargeTypeSelected?.Label == "Continuity")
            {
                // Continuity units are the count of chosen services; this assignment goes through
                // the UnitValue setter, which calls back into this method.
                UnitValue = CurrentServiceOptions.Count;
            }
            
            MiscCharges.MiscChargeRate = RateValue;
            AmountValue = RateValue * UnitValue;
            await Task.CompletedTask;
        }
    }
}
