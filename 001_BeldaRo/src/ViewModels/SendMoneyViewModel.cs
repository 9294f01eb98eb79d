/*
 * Drives the send-money step, where the user picks a destination country, currency, delivery
 * method, delivery style and amounts, and sees a live fee and rate quote. Property setters form a
 * chain: a country fills the currencies, a currency reloads delivery methods and styles through
 * GetDelivery_Methods, and the style or method choice calls GetFees_Rates, whose reply rewrites
 * the amounts, the rate label and the payment method lists. The flags DeliveryInProcess,
 * FeesRatesInProcess and fromMethod keep this chain from starting overlapping server calls. Every
 * choice is mirrored into SqlData, which NextCommandExecute saves to the SQLite flow table, and
 * for ways 0 and 1 also into the shared AppShell.DataInProcess draft. OnAppearing must run first
 * so InitialLoad can fetch states and countries and restore earlier choices before any edit.
 */
using BeldaRo.Abstractions;
using BeldaRo.Data;
using BeldaRo.Data.Configuration.CountriesOutput;
using BeldaRo.Data.Pricing;
using BeldaRo.Data.Senders.ProfileOutput;
using BeldaRo.Data.SQLite;
using BeldaRo.Localization;
using BeldaRo.Models;
using BeldaRo.Services;
using BeldaRo.Utils;
using BeldaRo.Views;
using BeldaRo.Views.PopUps;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Plugin.DeviceInfo;
using BeldaRo.Data.Pricing.FeeRatesOutput;
using BeldaRo.Data.Pricing.DeliveryMethodsOutput;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BeldaRo.ViewModels
{
    public class SendMoneyViewModel : BaseViewModel
    {
        /// <summary>
        /// Analytics event prefix, giving names such as "SendMoneyViewModel-Constructor" or
        /// "SendMoneyViewModel-GetCountries-FillCountries".
        /// </summary>
        public static string TAG = nameof(SendMoneyViewModel);
        /// <summary>
        /// Transaction type id as text, chosen in GetFees_Rates from the delivery layout and
        /// emptied at the start of every fetch. NextCommandExecute logs delivery analytics only
        /// when it is non-empty, so it also marks whether a fetch got past the guard.
        /// </summary>
        private string _tranTypeId = string.Empty;
        /// <summary>
        /// Delivery method code paired with _tranTypeId; both are sent to the pricing call, and
        /// this one is copied into SqlData.DeliveryType and the backup delivery method.
        /// </summary>
        private string _deliveryMethod = string.Empty;

        //Propiedades y definiciones
        #region Properties and attributes

        bool otherProcessNotRunning = true;
        /// <summary>
        /// The finally block of every GetFees_Rates run sets it to true, and it also starts true.
        /// </summary>
        public bool OtherProcessNotRunning
        {
            get => otherProcessNotRunning;
            set => SetProperty(ref otherProcessNotRunning, value);
        }

        bool initialLoadFinished;
        /// <summary>
        /// False while InitialLoad restores saved choices. The setters read it to skip the loading
        /// dialog, and SelectedCountry reads it to leave the currency choice to InitialLoad. It
        /// turns true in the SelectedCurrency setter, or directly on a first visit.
        /// </summary>
        public bool InitialLoadFinished
        {
            get => initialLoadFinished;
            set => SetProperty(ref initialLoadFinished, value);
        }

        /// <summary>
        /// Set during a delivery reload so the method setter does not start one fee fetch per
        /// intermediate assignment.
        /// </summary>
        bool fromMethod = false;
        int way;
        /// <summary>
        /// Which flow filled the page, set in InitialLoad: 0 is a first visit with a new draft, 1
        /// is a return with an existing draft, and 2 covers shortcut, summary edit and
        /// validate-info, which are backed by the stored SQLite row. Only ways below 2 mirror
        /// selections into AppShell.DataInProcess.
        /// </summary>
        public int Way
        {
            get => way;
            set => SetProperty(ref way, value);
        }

        int? level;
        /// <summary>
        /// Used only for routing. A value of 2 returns to SummaryPage and any other value goes to
        /// ValidateWireTransferPage. In NextCommandExecute a positive value enables the edit-return
        /// path and is passed on to the recipient pages.
        /// </summary>
        public int? Level
        {
            get => level;
            set => SetProperty(ref level, value);
        }

        bool fromValidateInfo;
        /// <summary>
        /// True when the page edits a transfer that is already being validated. Back and Close then
        /// restore the backup and return instead of resetting the flow, and GetFees_Rates resends
        /// the stored amount, payment method and payer code.
        /// </summary>
        public bool FromValidateInfo
        {
            get => fromValidateInfo;
            set => SetProperty(ref fromValidateInfo, value);
        }

        bool isEnabledNxtBtn;
        /// <summary>
        /// Written only by ValidateNecesaryData, which runs after every relevant setter.
        /// </summary>
        public bool IsEnabledNxtBtn
        {
            get => isEnabledNxtBtn;
            set => SetProperty(ref isEnabledNxtBtn, value);
        }

        bool changeLanguage;
        /// <summary>
        /// While true, a style pick refetches fees even when a fetch is already marked as running.
        /// GetFees_Rates clears it in its finally block, so it forces at most one such refetch.
        /// </summary>
        public bool ChangeLanguage
        {
            get => changeLanguage;
            set => SetProperty(ref changeLanguage, value);
        }

        public Command HelpCommand { get; set; }
        public Command BackCommand { get; set; }
        public Command CloseCommand { get; set; }
        public Command NextCommand { get; set; }
        public Command ClearCommand { get; set; }
        /// <summary>
        /// Created as a Command&lt;CountriesOutput&gt;, so the bound parameter is the country that
        /// was tapped in the list.
        /// </summary>
        public Command SelectCountryCommand { get; set; }

        /// <summary>
        /// Working copy of the transaction row. GetFees_Rates writes every pricing input into it,
        /// and NextCommandExecute saves it. In way 2 RecoverySQLData replaces it with the stored
        /// row, which can be null when no row matches.
        /// </summary>
        TransactionFlow sqlData = new TransactionFlow();
        public TransactionFlow SqlData
        {
            get => sqlData;
            set => SetProperty(ref sqlData, value);
        }

        /// <summary>
        /// Peppermint while no real country is chosen and white once one is; only the
        /// SelectedCountry setter switches it.
        /// </summary>
        Color bgColor = (Color)Application.Current.Resources["Peppermint"];
        public Color BgColor
        {
            get => bgColor;
            set => SetProperty(ref bgColor, value);
        }

        string optionDelivery;
        /// <summary>
        /// Name of the active cash or bank option in the two-method layout. It is set at the end of
        /// that branch in GetDelivery_Methods from the current toggle side.
        /// </summary>
        public string OptionDelivery
        {
            get => optionDelivery;
            set => SetProperty(ref optionDelivery, value);
        }

        /// <summary>
        /// Starts at 1.00 so a first fee quote has a positive origin amount to price.
        /// </summary>
        double? originAmount = 1.00;
        /// <summary>
        /// Both amount setters call SetProperty first and then ValidateNecesaryData, so a server
        /// amount, or the 0 written after a failed fetch, updates the Next button at once. A change
        /// here does not reprice by itself; that happens in Amount_Unfocused or in the selection
        /// setters.
        /// </summary>
        public double? OriginAmount
        {
            get => originAmount;
            set
            {
                SetProperty(ref originAmount, value);
                ValidateNecesaryData();
            }
        }

        double? destinationAmount;
        /// <summary>
        /// Holds either the user's typed destination amount or the server's computed one.
        /// Amount_Unfocused reprices from it when the field loses focus with a positive value.
        /// </summary>
        public double? DestinationAmount
        {
            get => destinationAmount;
            set
            {
                SetProperty(ref destinationAmount, value);
                ValidateNecesaryData();
            }
        }

        string laberRate;
        /// <summary>
        /// Rate line built from the fee reply, and set to an empty string when a fetch fails.
        /// </summary>
        public string LaberRate
        {
            get => laberRate;
            set => SetProperty(ref laberRate, value);
        }
        string laberTimeDelivery;
        /// <summary>
        /// Arrival text: the localized prefix followed by the chosen style's DeliveryTxt, or "--"
        /// once the style is cleared.
        /// </summary>
        public string LaberTimeDelivery
        {
            get => laberTimeDelivery;
            set => SetProperty(ref laberTimeDelivery, value);
        }

        string currentStateName = "";
        /// <summary>
        /// Display name of CurrentState, looked up by code in the States setter when the list
        /// arrives.
        /// </summary>
        public string CurrentStateName
        {
            get => currentStateName;
            set => SetProperty(ref currentStateName, value);
        }

        /// <summary>
        /// Setting the origin state stores it in the draft for ways 0/1, then reprices when the
        /// style, country and currency are already chosen. PreparationId is a Guid, so its string
        /// is never empty and that check always passes.
        /// </summary>
        string currentState;
        public string CurrentState
        {
            get => currentState;
            set
            {
                SetProperty(ref currentState, value);
                ValidateNecesaryData();
                if (Way < 2 && AppShell.DataInProcess != null)
                {
                    // Keeping the origin state code in the draft lets a way 1 return restore it in
                    // InitialLoad.
                    AppShell.DataInProcess.currentStateCode = value;
                }

                // Repricing from here needs a style, a country and a currency already chosen and
                // no fetch running, so during InitialLoad, while these are still empty, setting
                // the state only stores it.
                if (!FeesRatesInProcess && SelectedStyleOption != null && SelectedCountry != null && SelectedCurrency != null && !string.IsNullOrEmpty(value))
                {
                    if (!string.IsNullOrEmpty(SqlData.PreparationId.ToString()))
                    {
                        // Both current amounts are passed and GetFees_Rates picks the direction:
                        // in the fresh flow the origin amount is priced whenever it is set, and
                        // otherwise the destination amount.
                        GetFees_Rates(OriginAmount, DestinationAmount);
                    }
                }
            }
        }

        ObservableCollection<StyleOptionViewModel> styleOptions;
        /// <summary>
        /// Built in GetDelivery_Methods from the server's style list. The first item flagged
        /// IsDefault there becomes SelectedStyleOption, and that assignment starts the fee fetch.
        /// </summary>
        public ObservableCollection<StyleOptionViewModel> StyleOptions
        {
            get => styleOptions;
            set => SetProperty(ref styleOptions, value);
        }

        /// <summary>
        /// True while GetDelivery_Methods is loading. It blocks a second delivery load, and it
        /// keeps the SelectedDeliveryMethod setter from fetching fees in the middle of a reload.
        /// </summary>
        bool DeliveryInProcess = false;
        /// <summary>
        /// Set just before the pricing request and cleared on every exit of GetFees_Rates. A call
        /// that arrives while it is true gets past no guard and only closes the loading dialog.
        /// </summary>
        bool feesRatesInProcess = false;
        public bool FeesRatesInProcess
        {
            get => feesRatesInProcess;
            set => SetProperty(ref feesRatesInProcess, value);
        }

        /// <summary>
        /// Style change. While no fetch is running, or after a language change, or when the saved
        /// style differs, fees are fetched again. Otherwise, during a running fetch, payment
        /// methods are refiltered from the cached Fees for the new style.
        /// </summary>
        StyleOptionViewModel selectedStyleOption;
        public StyleOptionViewModel SelectedStyleOption
        {
            get => selectedStyleOption;
            set
            {
                SetProperty(ref selectedStyleOption, value);

                if (value != null)
                {
                    // The localized prefix is joined directly to the style's DeliveryTxt, with no
                    // separator added here.
                    LaberTimeDelivery = AppResources.TransferStylesAndAmount_ArrivesLabel + value.DeliveryTxt;
                    // The backup style follows the user's pick only in the fresh flow. Edit flows
                    // keep the original to detect a style change on Next.
                    if (!FromValidateInfo && !AppShell.ShortCut)
                    {
                        GlobalValues.BKStyleId = value.StyleId;
                    }

                    if (!FeesRatesInProcess || ChangeLanguage || (SqlData != null && SqlData.StyleId > 0 && SqlData.StyleId != SelectedStyleOption.StyleId))
                    {
                        // The dialog is opened only after initial load, because during restore the
                        // one opened by OnAppearing is still showing.
                        if (InitialLoadFinished)
                            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                        GetFees_Rates(OriginAmount, DestinationAmount);
                    }
                    else
                    {
                        // Rebuilds the visible payment lists from the cached full list of the last
                        // reply instead of calling the server. The same English and Spanish
                        // keyword rules as in GetFees_Rates choose the bank or card icon.
                        ObservableCollection<PaymentMethodViewModel> _payments = new ObservableCollection<PaymentMethodViewModel>();
                        if (Fees != null && Fees.PaymentMethods != null)
                        {
                            foreach (var item in Fees.PaymentMethods)
                            {
                                if (item.StyleId == value.StyleId)
                                {
                                    _payments.Add(new PaymentMethodViewModel
                                    {
                                        StyleId = item.StyleId,
                                        SenderPaymentMethodId = item.SenderPaymentMethodId,
                                        SenderPaymentMethodName = item.SenderPaymentMethodName,
                                        IsAvailable = item.IsAvailable,
                                        AvailableLabel = AppResources.TransferStylesAndAmount_NotAvailableLabel,
                                        SenderPaymentMethodOrder = item.SenderPaymentMethodOrder,
                                        FeeAmount = item.FeeAmount,
                                        FeeAmountLabel = $"USD ${item.FeeAmount}",
                                        BankImg = "ic_bank",
                                        CardImg = "ic_credit_card",
                                        ShowBankImg = item.SenderPaymentMethodName.ToUpper().Contains("BANK")
                                        || item.SenderPaymentMethodName.ToUpper().Contains("BANCO")
                                        || item.SenderPaymentMethodName.ToUpper().Contains("ACH")
                                        || item.SenderPaymentMethodName.ToUpper().Contains("BANCARIA"),
                                        ShowCardImg = item.SenderPaymentMethodName.ToUpper().Contains("CARD")
                                        || item.SenderPaymentMethodName.ToUpper().Contains("TARJETA"),
                                        ColorAvailable = item.IsAvailable ? (Color)Application.Current.Resources["CharcoalGray"] : (Color)Application.Current.Resources["CharcoalGray40"]
                                    });
                                }
                            }
                            // Available and unavailable methods go into two separate lists. Both
                            // are replaced only when Fees holds a cached list; otherwise the
                            // earlier lists stay.
                            PaymentOptions = new ObservableCollection<PaymentMethodViewModel>(_payments.Where(w => w.IsAvailable));
                            PaymentOptionsNotAvailables = new ObservableCollection<PaymentMethodViewModel>(_payments.Where(w => !w.IsAvailable));
                        }
                        // Hidden only when no fetch is pending; otherwise the fetch closes the
                        // dialog itself.
                        if (!FeesRatesInProcess)
                            UserDialogs.Instance.HideLoading();
                    }
                }
                else
                {
                    LaberTimeDelivery = AppResources.TransferStylesAndAmount_ArrivesLabel + "--";
                }

                ValidateNecesaryData();
                // Only ways 0 and 1 copy the style into the draft, after validation has run.
                if (Way < 2 && AppShell.DataInProcess != null && value != null)
                {
                    AppShell.DataInProcess.styleId = value.StyleId;
                }
            }
        }

        FeeViewModel fees;
        /// <summary>
        /// Summary of the last fee reply. Its PaymentMethods holds the methods of every style,
        /// sorted by order, so a style change can refilter locally. A failed fetch sets it to null.
        /// </summary>
        public FeeViewModel Fees
        {
            get => fees;
            set
            {
                SetProperty(ref fees, value);
            }
        }

        ObservableCollection<PaymentMethodViewModel> paymentOptions;
        /// <summary>
        /// Available payment methods of the selected style only.
        /// </summary>
        public ObservableCollection<PaymentMethodViewModel> PaymentOptions
        {
            get => paymentOptions;
            set => SetProperty(ref paymentOptions, value);
        }

        ObservableCollection<PaymentMethodViewModel> paymentOptionsNotAvailables;
        /// <summary>
        /// Unavailable methods of the selected style, drawn apart in CharcoalGray40.
        /// </summary>
        public ObservableCollection<PaymentMethodViewModel> PaymentOptionsNotAvailables
        {
            get => paymentOptionsNotAvailables;
            set => SetProperty(ref paymentOptionsNotAvailables, value);
        }

        /// <summary>
        /// States setter. value is dereferenced after the null test (&amp;&amp;), so a null list
        /// throws. Otherwise the state description is looked up by code, and throws when the code
        /// is not in the list.
        /// </summary>
        ObservableCollection<PricingStateOutput> states = new ObservableCollection<PricingStateOutput>();
        public ObservableCollection<PricingStateOutput> States
        {
            get => states;
            set
            {
                SetProperty(ref states, value);
                if (value == null && value.Count <= 0)
                {
                    CurrencyList = null;
                    SelectedCurrency = null;
                    SelectedStateFlag = false;
                    SelectedCountryFlag = false;
                    SelectedCurrencyFlag = false;
                }
                else if (!string.IsNullOrEmpty(CurrentState) && value != null && value.Count > 0)
                {
                    // The match ignores case: for example a CurrentState of "tx" finds the entry
                    // whose code is "TX".
                    CurrentStateName = value.Where(w => w.code.ToUpper().Equals(CurrentState.ToUpper())).FirstOrDefault().description;
                }
            }
        }

        ObservableCollection<CountriesOutput> countries = new ObservableCollection<CountriesOutput>();
        /// <summary>
        /// The list the picker shows, which is the filtered result while searching. The setter
        /// keeps SelectedStateFlag in step with whether a list and an origin state exist, except
        /// during search.
        /// </summary>
        public ObservableCollection<CountriesOutput> Countries
        {
            get => countries;
            set
            {
                SetProperty(ref countries, value);
                // While searching, an empty filter result must not clear the state flag shown
                // outside search mode.
                if (value == null || value.Count <= 0)
                {
                    if (!IsSearchMode)
                    {
                        SelectedStateFlag = false;
                    }
                }

                // Outside search, a non-empty list together with a known origin state marks the
                // state step as done.
                if (value != null && value.Count > 0 && !string.IsNullOrEmpty(CurrentState) && !IsSearchMode)
                {
                    SelectedStateFlag = true;
                }
            }
        }

        ObservableCollection<CountriesOutput> countriesBk = new ObservableCollection<CountriesOutput>();
        /// <summary>
        /// Full country list sorted by code, filled only by GetCountries. Every search filters from
        /// it and every reset copies it back, so it must never be replaced with a filtered list.
        /// </summary>
        public ObservableCollection<CountriesOutput> CountriesBk
        {
            get => countriesBk;
            set => SetProperty(ref countriesBk, value);
        }

        ObservableCollection<CountriesOutput> popularCountries = new ObservableCollection<CountriesOutput>();
        /// <summary>
        /// Countries found in GetCountries by description keywords, kept in the server's order
        /// rather than sorted.
        /// </summary>
        public ObservableCollection<CountriesOutput> PopularCountries
        {
            get => popularCountries;
            set => SetProperty(ref popularCountries, value);
        }

        string searchText;
        public string SearchText
        {
            get => searchText;
            set
            {
                // Because SetProperty runs first, the filter below uses the new text.
                SetProperty(ref searchText, value);
                // Search filters the full backup list by case-insensitive substring of the
                // description. Clearing the text in search mode restores the full list.
                if (!string.IsNullOrEmpty(value) && IsSearchMode)
                {
                    IsSearching = true;
                    IsSearchModeWithResults = true;
                    // Both sides are upper-cased before Contains, so for example "sal" keeps a
                    // description such as "EL SALVADOR".
                    Countries = new ObservableCollection<CountriesOutput>(CountriesBk.Where(w => w.Description.ToUpper().Contains(value.ToUpper())));
                }
                else if (CountriesBk != null && CountriesBk.Count > 0 && IsSearchMode)
                {
                    IsSearching = false;
                    IsSearchModeWithResults = false;
                    Countries = new ObservableCollection<CountriesOutput>(CountriesBk);
                }
                else if (!string.IsNullOrEmpty(value) && !IsSearchMode)
                {
                    // Outside search mode a non-empty text, as written when a country is picked,
                    // only copies the full list back into Countries and filters nothing.
                    Countries = new ObservableCollection<CountriesOutput>(CountriesBk);
                }
            }
        }

        CountriesOutput selectedCountry;
        /// <summary>
        /// A country code of "0" or empty counts as no selection. Selecting a real country clears
        /// the style and the single option, so stale pricing cannot carry over.
        /// </summary>
        public CountriesOutput SelectedCountry
        {
            get => selectedCountry;
            set
            {
                SetProperty(ref selectedCountry, value);
                // For example a code of "0", as in a placeholder row, goes to the else branch and
                // counts as no country.
                if (value != null && !string.IsNullOrEmpty(value.Code) && !value.Code.ToLower().Equals("0"))
                {
                    SelectedStyleOption = null;
                    UniqueOption = null;

                    SelectedCountryFlag = true;
                    BgColor = Color.White;
                    // The not-configured message is prepared now with the country's name, ready
                    // for when GetDelivery_Methods finds no methods for this corridor.
                    LabelConfigurationNotAvailable = string.Format(AppResources.SendMoney_NoConfiguration, value.Description);

                    // Before initial load finishes, currencies are set by InitialLoad itself so it
                    // can pick the saved currency instead of the first.
                    if (initialLoadFinished)
                    {
                        // The currencies come from the country object itself; no server call is
                        // made.
                        CurrencyList = new ObservableCollection<Currency>(value.Currencies);
                        if (CurrencyList != null && CurrencyList.Count > 0)
                        {
                            // Picking the first currency runs its setter, which reloads delivery
                            // methods and styles for the new corridor.
                            SelectedCurrency = CurrencyList.FirstOrDefault();
                        }

                    }
                    // SelectedStyleOption was set to null above, so this fetch never runs from
                    // here; pricing comes from the currency → delivery → style chain instead.
                    if (SelectedDeliveryMethod != null && SelectedStyleOption != null)
                    {
                        GetFees_Rates();
                    }
                }
                else
                {
                    // No real country clears both step flags and restores the empty-state color,
                    // but the current currency and method objects stay assigned.
                    SelectedCountryFlag = false;
                    SelectedCurrencyFlag = false;
                    BgColor = (Color)Application.Current.Resources["Peppermint"];
                }
                ValidateNecesaryData();
                if (Way < 2 && AppShell.DataInProcess != null && value != null)
                {
                    // Only the code is kept in the draft; InitialLoad later matches it against
                    // Countries by trimmed, upper-cased code.
                    AppShell.DataInProcess.destCountryAbbr = value.Code;
                }
            }
        }

        FeeRatesOutput feeRates;
        public FeeRatesOutput FeeRates
        {
            get => feeRates;
            set => SetProperty(ref feeRates, value);
        }

        ObservableCollection<Currency> currencyList = new ObservableCollection<Currency>();
        /// <summary>
        /// A currency picker appears only with more than one currency; a single currency is fixed.
        /// </summary>
        public ObservableCollection<Currency> CurrencyList
        {
            get => currencyList;
            set
            {
                SetProperty(ref currencyList, value);
                // For example a country with two currencies shows the picker, while a single
                // currency or an empty list hides it.
                if (value != null && value.Count > 1)
                {
                    ShowPickerStates = true;
                }
                else
                {
                    ShowPickerStates = false;
                }
            }
        }

        Currency selectedCurrency;
        /// <summary>
        /// A currency change clears the method and style and reloads delivery options, which then
        /// pick both again. InitialLoadFinished turns true on the first currency set.
        /// </summary>
        public Currency SelectedCurrency
        {
            get => selectedCurrency;
            set
            {
                SetProperty(ref selectedCurrency, value);
                if (value != null)
                {
                    // The dialog opened here is closed by the delivery load or by the fee fetch
                    // that follows, depending on which finishes the chain.
                    if (InitialLoadFinished)
                        UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                    SelectedCurrencyFlag = true;
                    // FlagUrl is read without a null check; a currency without a flag throws here.
                    DestinyFlag = value.FlagUrl.ToString();
                    // Clearing the method and style before the reload makes GetDelivery_Methods
                    // pick both from SqlData, the draft or the defaults, instead of re-matching
                    // the previous corridor's choice.
                    SelectedDeliveryMethod = null;
                    SelectedStyleOption = null;
                    Call_OnMainUIThreadGetDelivery_Methods();
                    // Set after the reload is queued, so the reload started during InitialLoad
                    // captured false and keeps the saved choices, while every later currency
                    // change passes true and uses the server defaults.
                    InitialLoadFinished = true;
                }
                else
                {
                    SelectedCurrencyFlag = false;
                    DestinyFlag = string.Empty;
                }
                ValidateNecesaryData();
                if (Way < 2 && AppShell.DataInProcess != null && value != null)
                {
                    // Stored so that a way 1 return can select this currency again.
                    AppShell.DataInProcess.destCurrencyCode = value.Code;
                }
            }
        }

        string originFlag;
        public string OriginFlag
        {
            get => originFlag;
            set => SetProperty(ref originFlag, value);
        }

        string destinyFlag;
        /// <summary>
        /// Flag image of the selected currency; NextCommandExecute copies it to
        /// GlobalValues.DestinyFlag.
        /// </summary>
        public string DestinyFlag
        {
            get => destinyFlag;
            set => SetProperty(ref destinyFlag, value);
        }

        bool isSenderVisible;
        public bool IsSenderVisible
        {
            get => isSenderVisible;
            set => SetProperty(ref isSenderVisible, value);
        }

        bool showPickerStates;
        /// <summary>
        /// Written only by the CurrencyList setter: true when more than one currency is offered.
        /// </summary>
        public bool ShowPickerStates
        {
            get => showPickerStates;
            set => SetProperty(ref showPickerStates, value);
        }

        DeliveryMethodsList uniqueOption;
        /// <summary>
        /// Holds the only method when the server returns exactly one, and is null otherwise.
        /// GetFees_Rates uses it when MoreThanTwoDeliveryOptions is false.
        /// </summary>
        public DeliveryMethodsList UniqueOption
        {
            get => uniqueOption;
            set => SetProperty(ref uniqueOption, value);
        }

        DeliveryMethodsList cashOption;
        /// <summary>
        /// First method of a two-method list, the toggle's false side. Reloads re-match it by type
        /// and method so that it keeps pointing at the same option.
        /// </summary>
        public DeliveryMethodsList CashOption
        {
            get => cashOption;
            set => SetProperty(ref cashOption, value);
        }

        DeliveryMethodsList bankOption;
        /// <summary>
        /// Last method of a two-method list, the toggle's true side, re-matched on reload like
        /// CashOption.
        /// </summary>
        public DeliveryMethodsList BankOption
        {
            get => bankOption;
            set => SetProperty(ref bankOption, value);
        }
        /// <summary>
        /// Cash/bank toggle (false is cash, true is bank). FeesRatesInProcess is forced false first
        /// so the fetch below is not blocked by a stale flag.
        /// </summary>
        bool isPaymentOptionToogled;
        public bool IsPaymentOptionToogled
        {
            get => isPaymentOptionToogled;
            set
            {
                // The result of SetProperty is ignored, so the body runs even when the value does
                // not change; reassigning the same side after a reload still reapplies the method
                // and can reprice.
                SetProperty(ref isPaymentOptionToogled, value);
                try
                {
                    FeesRatesInProcess = false;

                    // The toggle drives the method only in the two-option layout, or during
                    // initial load.
                    if (!MoreThanTwoDeliveryOptions && UniqueOption == null && DeliveryListMethods != null && DeliveryListMethods.Count == 2)
                    {
                        SelectedDeliveryMethod = (!value) ? CashOption : BankOption;
                    }
                    else if(!InitialLoadFinished)
                    {
                        // During initial load the toggle sets the method whatever the layout, so a
                        // restored toggle value decides the restored method.
                        SelectedDeliveryMethod = (!value) ? CashOption : BankOption;
                    }

                    // Repricing needs all four selections here, and GetFees_Rates still applies
                    // its own guard on top of this.
                    if (SelectedCountry != null && SelectedCurrency != null && SelectedDeliveryMethod != null && SelectedStyleOption != null)
                    {
                        GetFees_Rates(OriginAmount, DestinationAmount);
                    }
                }
                catch (Exception ex)
                {
                    // The error is wrapped with a message naming this setter and then tracked; the
                    // toggle keeps its new value.
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(new Exception("Error in SendMoneyViewModel over set \"IsPaymentOptionToogled\"",ex));
                }
            }
        }

        StyleOptionList deliveryOptionOne;
        public StyleOptionList DeliveryOptionOne
        {
            get => deliveryOptionOne;
            set => SetProperty(ref deliveryOptionOne, value);
        }

        StyleOptionList deliveryOptionTwo;
        public StyleOptionList DeliveryOptionTwo
        {
            get => deliveryOptionTwo;
            set => SetProperty(ref deliveryOptionTwo, value);
        }

        StyleOptionList deliveryOptionThree;
        public StyleOptionList DeliveryOptionThree
        {
            get => deliveryOptionThree;
            set => SetProperty(ref deliveryOptionThree, value);
        }

        bool selectedStateFlag;
        /// <summary>
        /// True when the country list and an origin state are both present; it is cleared when the
        /// list empties outside search.
        /// </summary>
        public bool SelectedStateFlag
        {
            get => selectedStateFlag;
            set => SetProperty(ref selectedStateFlag, value);
        }

        bool selectedCountryFlag;
        /// <summary>
        /// Marks the country step as done. The SelectedCountry setter sets it, and leaving search
        /// sets it again.
        /// </summary>
        public bool SelectedCountryFlag
        {
            get => selectedCountryFlag;
            set => SetProperty(ref selectedCountryFlag, value);
        }

        bool selectedCurrencyFlag;
        public bool SelectedCurrencyFlag
        {
            get => selectedCurrencyFlag;
            set
            {
                SetProperty(ref selectedCurrencyFlag, value);
                // A currency counting as selected hides the not-configured message.
                // GetDelivery_Methods sets that message before it clears this flag, so in that
                // case the message stays on screen.
                if (value)
                {
                    ConfigurationNotAvailable = false;
                }
            }
        }

        bool configurationNotAvailable;
        /// <summary>
        /// Set to true only when the delivery method call returns no methods, and cleared by a
        /// selected currency.
        /// </summary>
        public bool ConfigurationNotAvailable
        {
            get => configurationNotAvailable;
            set => SetProperty(ref configurationNotAvailable, value);
        }

        string labelConfigurationNotAvailable;
        /// <summary>
        /// Formatted with the country's description whenever a real country is selected.
        /// </summary>
        public string LabelConfigurationNotAvailable
        {
            get => labelConfigurationNotAvailable;
            set => SetProperty(ref labelConfigurationNotAvailable, value);
        }

        bool moreThanTwoDeliveryOptions;
        /// <summary>
        /// True for three or more methods; GetFees_Rates then takes the type from
        /// SelectedDeliveryMethod instead of UniqueOption or the toggle.
        /// </summary>
        public bool MoreThanTwoDeliveryOptions
        {
            get => moreThanTwoDeliveryOptions;
            set => SetProperty(ref moreThanTwoDeliveryOptions, value);
        }

        ObservableCollection<DeliveryMethodsList> deliveryListMethods;
        /// <summary>
        /// Replacing the list reselects a method: after load, from the draft (way 1) or SqlData;
        /// before load, the first method unless in shortcut mode. The delivery method strings are
        /// compared without a null check.
        /// </summary>
        public ObservableCollection<DeliveryMethodsList> DeliveryListMethods
        {
            get => deliveryListMethods;
            set
            {
                SetProperty(ref deliveryListMethods, value);
                if (value != null)
                {
                    if (InitialLoadFinished)
                    {
                        // For example, a draft with type 1 and method "w" selects the item with
                        // TranTypeId 1 and DeliveryMethod "W", since both sides are upper-cased.
                        SelectedDeliveryMethod = Way == 1 ? value.FirstOrDefault(f => f.TranTypeId == AppShell.DataInProcess.tranTypeId && f.DeliveryMethod.ToUpper().Equals(AppShell.DataInProcess.deliveryMethod.ToUpper()))
                        : value.FirstOrDefault(f => f.TranTypeId == SqlData.TranTypeId && f.DeliveryMethod.ToUpper().Equals(SqlData.DeliveryType.ToUpper()));
                    }
                    else
                    {
                        // These assignments run while GetDelivery_Methods holds fromMethod true,
                        // so they start no fee fetch; that method then overrides the pick.
                        SelectedDeliveryMethod = (!AppShell.ShortCut)
                            ? value.FirstOrDefault()
                            : value.FirstOrDefault(f => f.TranTypeId == SqlData.TranTypeId && f.DeliveryMethod.ToUpper().Equals(SqlData.DeliveryType.ToUpper()));
                    }
                }
            }
        }

        DeliveryMethodsList selectedDeliveryMethod;
        public DeliveryMethodsList SelectedDeliveryMethod
        {
            get => selectedDeliveryMethod;
            set
            {
                // While the list is rebuilt (fromMethod) or a delivery load runs, no fetch starts
                // here; the style selection that follows triggers it.
                SetProperty(ref selectedDeliveryMethod, value);
                // A new method reprices immediately only outside a delivery reload, for example
                // when the user picks from the full list of three or more methods.
                if(value != null)
                {
                    if(!fromMethod && !DeliveryInProcess)
                    {
                        GetFees_Rates(OriginAmount, DestinationAmount);
                    }
                }
                else if (!AppShell.ShortCut && !FromValidateInfo)
                {
                    // Clearing the method resets the stored type so Next stays disabled.
                    // Reassigning SqlData to itself raises change notification for bindings.
                    SqlData.TranTypeId = 0;
                    SqlData.DeliveryType = string.Empty;
                    SqlData = SqlData;
                }

                ValidateNecesaryData();
                // Type and method are stored together, so a later reload can find the same item by
                // both values.
                if (Way < 2 && AppShell.DataInProcess != null && value != null)
                {
                    AppShell.DataInProcess.tranTypeId = value.TranTypeId;
                    AppShell.DataInProcess.deliveryMethod = value.DeliveryMethod;
                }
            }
        }

        bool isSearching;
        /// <summary>
        /// True while a non-empty search text is filtering the list.
        /// </summary>
        public bool IsSearching
        {
            get => isSearching;
            set => SetProperty(ref isSearching, value);
        }

        bool isSearchMode;
        /// <summary>
        /// True while the country search is open. Back and Close first leave search mode, and only
        /// navigate when it is already off.
        /// </summary>
        public bool IsSearchMode
        {
            get => isSearchMode;
            set => SetProperty(ref isSearchMode, value);
        }

        bool isSearchModeWithResults;
        public bool IsSearchModeWithResults
        {
            get => isSearchModeWithResults;
            set => SetProperty(ref isSearchModeWithResults, value);
        }

        int colSpan = 1;
        /// <summary>
        /// Header layout values. Picking a country, Back and Close all reset them to these same
        /// starting values.
        /// </summary>
        public int ColSpan
        {
            get => colSpan;
            set => SetProperty(ref colSpan, value);
        }

        string destinationCountryLabel = AppResources.TransferStylesAndAmount_DestinationCountryPicker_Title;
        public string DestinationCountryLabel
        {
            get => destinationCountryLabel;
            set => SetProperty(ref destinationCountryLabel, value);
        }

        string imageHeader = "ic_close";
        public string ImageHeader
        {
            get => imageHeader;
            set => SetProperty(ref imageHeader, value);
        }

        bool getCountriesInProcess;
        public bool GetCountriesInProcess
        {
            get => getCountriesInProcess;
            set => SetProperty(ref getCountriesInProcess, value);
        }

        Thickness customMargin = new Thickness(0, -5, 0, 0);
        public Thickness CustomMargin
        {
            get => customMargin;
            set => SetProperty(ref customMargin, value);
        }

        Thickness customCursorPadding = new Thickness(5, 0, 0, 0);
        public Thickness CustomCursorPadding
        {
            get => customCursorPadding;
            set => SetProperty(ref customCursorPadding, value);
        }

        bool isEnableCountry;
        /// <summary>
        /// Turned off while a country is applied or the search closes. GetDelivery_Methods and
        /// GetFees_Rates turn it back on when they end.
        /// </summary>
        public bool IsEnableCountry
        {
            get => isEnableCountry;
            set => SetProperty(ref isEnableCountry, value);
        }

        int heightStyles = 180;
        public int HeightStyles
        {
            get => heightStyles;
            set => SetProperty(ref heightStyles, value);
        }

        bool feesNotAvailables;
        /// <summary>
        /// True when the last fee reply had no payment methods at all.
        /// </summary>
        public bool FeesNotAvailables
        {
            get => feesNotAvailables;
            set => SetProperty(ref feesNotAvailables, value);
        }
        #endregion

        #region Constructor

        public SendMoneyViewModel()
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(TAG + "-Constructor");
            // The constructor only wires commands; no data is loaded until OnAppearing.
            NextCommand = new Command(() => NextCommandExecute());
            BackCommand = new Command(() => BackCommandExecute());
            HelpCommand = new Command(() => HelpCommandExecute());
            CloseCommand = new Command(() => CloseCommandExecute());
            ClearCommand = new Command(() => ClearCommandExecute());
            SelectCountryCommand = new Command<CountriesOutput>(country => SelectCountryCommandExecute(country));
        }
        #endregion

        #region General functions
        //Funcion inicial de correr servicios y mostrar valores previamente seleccionados
        internal async void InitialLoad()
        {
            // Cleared first so that the setters triggered during restore leave the currency and
            // delivery choice to this method and do not open their own loading dialog.
            InitialLoadFinished = false;
            //Get services information
            await GetServicesInfo();

            //Create or get instance of the datainprocess
            if (AppShell.DataInProcess == null && !AppShell.ShortCut && !AppShell.SummaryEdit && !FromValidateInfo) // First Tap in page
            {
                // Way 0 creates an empty draft, so later setters have somewhere to mirror each
                // choice.
                Way = 0;
                AppShell.DataInProcess = new StylesAndAmountPageModel();
                // Setting CurrentState can start a fee fetch, but with nothing selected yet the
                // setter's guard skips it.
                CurrentState = Preferences.Get("tempActualState", "");
            }
            else if (AppShell.DataInProcess != null && !AppShell.ShortCut && !AppShell.SummaryEdit && !FromValidateInfo) // Back tapped
            {
                // Way 1 reuses the existing draft and takes the origin state from it.
                Way = 1;
                CurrentState = AppShell.DataInProcess.currentStateCode;
            }
            else
            {
                // Way 2 loads the saved row before anything else reads SqlData.
                Way = 2;
                // This must finish before CurrentState is set, because that setter and
                // GetFees_Rates both read SqlData.
                await RecoverySQLData();
                if(SqlData != null && !string.IsNullOrWhiteSpace(SqlData.OriStateAbbr))
                {
                    // The row's origin state is preferred; otherwise the stored "tempActualState"
                    // preference is used.
                    CurrentState = SqlData.OriStateAbbr;
                }
                else
                {
                    CurrentState = Preferences.Get("tempActualState", "");
                }
            }

            // Countries are fetched after states and after the row is loaded, so the restore below
            // can match the saved country code.
            await GetCountries();

            try
            {
                // Only return visits and edits restore a saved selection; on a first visit the
                // code goes straight to the finished state.
                if (Way > 0)
                {
                    // Amounts are restored before the country, so the fee fetch started later by
                    // the selections sends the saved amounts.
                    Microsoft.AppCenter.Analytics.Analytics.TrackEvent(TAG + "-SetInitAmounts");
                    // Restoring amounts before the country means the fee fetch started by the
                    // later selections uses the saved amounts.
                    OriginAmount = (Way == 1) ? AppShell.DataInProcess.oriAmount : SqlData.OriAmount;
                    DestinationAmount = (Way == 1) ? AppShell.DataInProcess.destAmount : SqlData.DestAmount;
                    if (States == null || States.Count <= 0)
                    {
                        // The dialog is closed before the error handler runs, so it does not stay
                        // over the error.
                        UserDialogs.Instance.HideLoading();
                        await HandleError.GetErrors(Navigation, "Error al obtener Estados");
                    }
                    else if (!string.IsNullOrWhiteSpace(CurrentState) && Countries != null && Countries.Count > 0)
                    {
                        // For way 1 the draft's country is used only when SqlData has none. When
                        // SqlData is null this falls through to SqlData.DestCountryAbbr and
                        // throws, which the catch logs.
                        var countryAbbrTmp = (Way == 1 && SqlData != null && string.IsNullOrWhiteSpace(SqlData.DestCountryAbbr)) ? AppShell.DataInProcess.destCountryAbbr : SqlData.DestCountryAbbr;
                        if (!string.IsNullOrWhiteSpace(countryAbbrTmp) && Countries != null && Countries.Count > 0)
                        {
                            // The match uses the trimmed, upper-cased code. It gives null when the
                            // saved country is no longer offered, and then nothing else is
                            // restored.
                            SelectedCountry = Countries.FirstOrDefault(f => !string.IsNullOrWhiteSpace(f.Code) && !string.IsNullOrWhiteSpace(countryAbbrTmp) && f.Code.ToUpper().Trim().Equals(countryAbbrTmp.ToUpper().Trim()));

                            if (SelectedCountry != null && !string.IsNullOrWhiteSpace(SelectedCountry.Code) && !string.IsNullOrWhiteSpace(countryAbbrTmp))
                            {
                                // Shows the country's name in the search box; outside search mode
                                // this only copies the full list back into Countries.
                                SearchText = SelectedCountry.Description.ToUpper();
                                Microsoft.AppCenter.Analytics.Analytics.TrackEvent(TAG + "-SetCurrencies");
                                // Done here directly because the SelectedCountry setter only fills
                                // currencies after InitialLoadFinished, which is still false at
                                // this point.
                                CurrencyList = new ObservableCollection<Currency>(SelectedCountry.Currencies);
                                string currencyCodeTmp = (Way == 1 && SqlData != null && string.IsNullOrWhiteSpace(SqlData.DestCurrency)) ? AppShell.DataInProcess.destCurrencyCode : SqlData.DestCurrency;
                                // An empty currency list leaves the currency unselected and
                                // loading unfinished.
                                if (CurrencyList != null && CurrencyList.Count > 0)
                                {
                                    Microsoft.AppCenter.Analytics.Analytics.TrackEvent(TAG + "-SetCurrency");
                                    // Selecting the currency starts the delivery reload and sets
                                    // InitialLoadFinished to true. If no code matches, the
                                    // selection stays null and loading is never marked finished.
                                    SelectedCurrency = CurrencyList.FirstOrDefault(f => f.Code.ToUpper().Trim().Equals(currencyCodeTmp.ToUpper().Trim()));
                                }
                            }
                        }
                    }
                    else
                    {
                        UserDialogs.Instance.HideLoading();
                        // Reached when there is no origin state or no country list to restore
                        // from.
                        await HandleError.GetErrors(Navigation, "Error al obtener Paises");
                    }
                }
                else
                {
                    // On the first visit nothing is restored, so loading is finished immediately
                    // and later selections show the loading dialog.
                    InitialLoadFinished = true;
                }
            }
            catch (Exception ex)
            {
                // Any exception during restore is tracked and the dialog is closed, and
                // InitialLoadFinished keeps whatever value it had.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(new Exception("Error in SendMoneyViewModel -> InitialLoad",ex));
                UserDialogs.Instance.HideLoading();
            }
        }
        /// <summary>
        /// InitialLoad is posted to the UI thread, so its property changes fire there.
        /// The loading dialog shown here is closed by whichever step finishes or fails later.
        /// </summary>
        internal async void OnAppearing()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            Device.BeginInvokeOnMainThread(() =>
            {
                // InitialLoad is async void, so this lambda returns before the load finishes.
                InitialLoad();
            });
        }

        /// <summary>
        /// Guid.Parse throws if "PreparationId" is missing or empty. The returned row may be null,
        /// which callers must check.
        /// </summary>
        internal async Task RecoverySQLData()
        {
            var prepId = Guid.Parse(Preferences.Get("PreparationId", "").ToString());

            // The stored row is the one whose PreparationId equals the id kept in preferences.
            var _data = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);

            // SqlData may become null here; InitialLoad checks it before reading the origin state.
            SqlData = _data;
        }

        #endregion
        #region Commands

        /// <summary>
        /// Applies a country tapped in the search list: it closes search mode, restores the header
        /// layout, writes the name into the search box and then selects the country.
        /// </summary>
        public void SelectCountryCommandExecute(CountriesOutput country)
        {
            try
            {
                // A null tap parameter is ignored and nothing changes.
                if (country != null)
                {
                    IsEnableCountry = false;
                    DestinationCountryLabel = AppResources.TransferStylesAndAmount_DestinationCountryPicker_Title;
                    ColSpan = 1;
                    CustomMargin = new Thickness(0, -5, 0, 0);
                    CustomCursorPadding = new Thickness(5, 0, 0, 0);
                    IsSearchMode = false;
                    IsSearching = false;
                    IsSearchModeWithResults = false;
                    // SearchText is set after IsSearchMode is already false, so it does not
                    // filter. SelectedCountry then runs its setter and the currency chain.
                    SearchText = country.Description.ToUpper();
                    SelectedCountry = country;
                    ImageHeader = "ic_close";
                }

            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                // A failure in the setter chain is tracked and any dialog opened by that chain is
                // closed.
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// In search mode Back only closes the search and sets the step flags again. Otherwise it
        /// resets the whole flow to the home page, or, from validate-info, restores the backup and
        /// returns to the edit step.
        /// </summary>
        private async void BackCommandExecute()
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(TAG + "-BackCommandExecute");
            // Cleared so that no reload flag is left set when the page is left.
            fromMethod = false;
            if (IsSearchMode)
            {
                IsEnableCountry = false;
                // In this branch the dialog is shown and hidden within the same synchronous block.
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                ImageHeader = "ic_close";
                ColSpan = 1;
                CustomMargin = new Thickness(0, -5, 0, 0);
                CustomCursorPadding = new Thickness(5, 0, 0, 0);
                IsSearchMode = false;
                IsSearching = false;
                IsSearchModeWithResults = false;
                if (SelectedCountry != null)
                {
                    // The name goes back into the box unchanged; outside search mode the setter
                    // only restores the full list.
                    SearchText = SelectedCountry.Description;
                    SelectedCountryFlag = true;
                }
                if (SelectedCurrency != null)
                {
                    SelectedCurrencyFlag = true;
                }
                UserDialogs.Instance.HideLoading();
                IsEnableCountry = true;
            }
            else
            {
                if (!AppShell.ShortCut && !FromValidateInfo)
                {
                    // Leaving the fresh flow zeroes both amounts, which also disables Next through
                    // the setters, and marks that no send is in progress.
                    OriginAmount = 0.00;
                    DestinationAmount = 0.00;
                    GlobalValues.IsSendMoney = false;
                }

                if (!FromValidateInfo)
                {
                    if (AppShell.DataInProcess != null)
                    {
                        // The shared draft is reset only when one exists.
                        await AppShell.resetFlowToSendMoney();
                    }

                    // The stack is copied first because removing pages while enumerating the live
                    // stack would fail. Everything is cleared before jumping to the root.
                    var navigationStack = Navigation.NavigationStack.ToList();
                    // Removing every stacked page before the absolute Shell route makes AboutPage
                    // the only page left.
                    if (navigationStack != null && navigationStack.Count > 0)
                        foreach (var item in navigationStack)
                        {
                            if (item != null)
                                Navigation.RemovePage(item);
                        }
                    // The leading "//" makes this an absolute Shell route, which replaces the
                    // current navigation stack.
                    await Xamarin.Forms.Shell.Current.GoToAsync(
                        $"//{nameof(AboutPage)}");
                }
                else
                {
                    UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

                    // Returning to the validate/summary step: if anything differs from the backup
                    // snapshot, the snapshot is restored to SqlData, the draft and the globals,
                    // and fees are priced again so the stored pricing matches.
                    if (SelectedCountry != null && SelectedCurrency != null && SelectedDeliveryMethod != null && SelectedStyleOption != null)
                    {
                        // Validate change in values
                        if (AppShell.sqlDataBK != null && SqlData != null &&
                            SqlData.PreparationId != null && !string.IsNullOrWhiteSpace(SqlData.DestCountryAbbr)
                            && !string.IsNullOrWhiteSpace(AppShell.sqlDataBK.DestCountryAbbr)
                            && SelectedCountry.Code?.ToUpper().Trim().Equals(AppShell.sqlDataBK.DestCountryAbbr.ToUpper().Trim()) == false
                            || (AppShell.sqlDataBK.TranTypeId > 0 && SqlData.TranTypeId.Equals(AppShell.sqlDataBK.TranTypeId).Equals(false))
                            || (!string.IsNullOrWhiteSpace(AppShell.sqlDataBK.DeliveryType) && SqlData.DeliveryType.Equals(AppShell.sqlDataBK.DeliveryType).Equals(false))
                            || (AppShell.sqlDataBK.StyleId > 0 && SqlData.StyleId.Equals(AppShell.sqlDataBK.StyleId).Equals(false))
                            || (AppShell.sqlDataBK.OriAmount > 0 && SqlData.OriAmount.Equals(AppShell.sqlDataBK.OriAmount).Equals(false))
                            || (AppShell.sqlDataBK.DestAmount > 0 && SqlData.DestAmount.Equals(AppShell.sqlDataBK.DestAmount).Equals(false))
                            )
                        {
                            // The backup row replaces SqlData as a whole, and its style, type and
                            // method become the baseline that later comparisons use.
                            SqlData = AppShell.sqlDataBK;
                            GlobalValues.BKStyleId = SqlData.StyleId;
                            GlobalValues.BKTranTypeId = SqlData.TranTypeId;
                            GlobalValues.BKDeliveryMethod = SqlData.DeliveryType;
                            // Payer and branch names go back to their backups only when a backup
                            // name exists.
                            GlobalValues.PayerName = (!string.IsNullOrWhiteSpace(GlobalValues.PayerNameBK)) ? GlobalValues.PayerNameBK : GlobalValues.PayerName;
                            GlobalValues.BranchName = (!string.IsNullOrWhiteSpace(GlobalValues.BranchNameBK)) ? GlobalValues.BranchNameBK : GlobalValues.BranchName;

                            // Save original values
                            if (AppShell.DataInProcess != null)
                            {
                                // The draft is restored field by field from the backup, so a way 1
                                // return sees the original choices.
                                AppShell.DataInProcess.currentStateCode = AppShell.sqlDataBK.OriStateAbbr;
                                AppShell.DataInProcess.destCountryAbbr = AppShell.sqlDataBK.DestCountryAbbr;
                                AppShell.DataInProcess.destCurrencyCode = AppShell.sqlDataBK.DestCurrency;
                                AppShell.DataInProcess.oriAmount = AppShell.sqlDataBK.OriAmount;
                                AppShell.DataInProcess.destAmount = AppShell.sqlDataBK.DestAmount;
                                AppShell.DataInProcess.tranTypeId = AppShell.sqlDataBK.TranTypeId;
                                AppShell.DataInProcess.deliveryMethod = AppShell.sqlDataBK.DeliveryType;
                                AppShell.DataInProcess.styleId = AppShell.sqlDataBK.StyleId;
                            }

                            try // Call again get fee and rates to update data in DB
                            {
                                // The request repeats the backup's pricing inputs: preparation id,
                                // destination country and currency, origin country and state,
                                // style, type, method, origin currency, two fixed arguments,
                                // origin amount, no destination amount, the payment method id
                                // (null for 0), the payer code (null if empty) and the language (1
                                // for en-US, else 2).
                                await RestApiClient.PricingApiService.GetFeeRates(SqlData.PreparationId.ToString()
                                , SqlData.DestCountryAbbr.Trim()
                                , SqlData.DestCurrency
                                , "USA"
                                , SqlData.OriStateAbbr
                                , SqlData.StyleId.ToString()
                                , SqlData.TranTypeId.ToString()
                                , SqlData.DeliveryType
                                , "USD"
                                , "17"
                                , "YOUR_API_AUTHORIZATION_KEY"
                                , SqlData.OriAmount.ToString()
                                , null
                                , (SqlData.SenderPaymentMethodId != 0) ? (int?)SqlData.SenderPaymentMethodId : null
                                , string.IsNullOrEmpty(SqlData.AgPayerCode) ? null : SqlData.AgPayerCode
                                , (Preferences.Get("Language", "en-MX") == "en-US") ? 1 : 2);

                                // The fee response is discarded; only the restored SqlData is
                                // written back.
                                await App.TransactionFlowDatabase.Update(SqlData);
                            }
                            catch (Refit.ApiException aex)
                            {
                                Microsoft.AppCenter.Crashes.Crashes.TrackError(aex);
                                // An API failure stays on this screen without navigating.
                                await HandleError.GetErrors(Navigation, aex.Content);
                                return;
                            }
                            catch (Exception ex)
                            {
                                // Any other failure is only tracked, and navigation continues
                                // below.
                                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                            }
                        }
                    }

                    // Level 2 returns to the summary; any other level, including null, goes to the
                    // wire validation page.
                    if (Level != null && Level == 2)
                    {
                        await Navigation.PushAsync(new SummaryPage());
                    }
                    else
                    {
                        await Navigation.PushAsync(new ValidateWireTransferPage());
                    }
                }
            }
        }

        /// <summary>
        /// Next: needs a complete draft. It saves the draft to SQLite (replacing any other rows),
        /// logs analytics, then routes to profile completion, recipients, or back to the edit step.
        /// Selections are cleared afterwards so a return rebuilds them.
        /// </summary>
        private async void NextCommandExecute()
        {
            try
            {
                // Cleared at the start, so a reload flag left over from an earlier delivery load
                // cannot block method changes later.
                fromMethod = false;
                Dictionary<string, string> analyticParams;

                // These globals are read by the later steps: the transfer is marked as a
                // send-money flow and both flag images are recorded.
                GlobalValues.IsSendMoney = true;
                GlobalValues.OriginFlag = "ic_usa.png";
                GlobalValues.DestinyFlag = DestinyFlag;

                Microsoft.AppCenter.Analytics.Analytics.TrackEvent(TAG + "-NextCommandExecute");

                // PreparationId's string is never empty for a Guid, so that clause always passes.
                // The button is disabled unless the rest holds.
                if (!string.IsNullOrEmpty(SqlData.PreparationId.ToString()) &&
                    !string.IsNullOrEmpty(SqlData.DestCountryAbbr) &&
                    SqlData.TranTypeId > 0 && !string.IsNullOrEmpty(SqlData.DeliveryType) &&
                    SqlData.OriAmount > 0 &&
                    SqlData.DestAmount > 0 &&
                    !string.IsNullOrEmpty(SqlData.OriCurrency) &&
                    !string.IsNullOrEmpty(SqlData.DestCurrency))
                {
                    if (AppShell.SummaryEdit && AppShell.sqlDataBK != null && SqlData != null)
                    {
                        // While the summary is being edited, an amount change marks the transfer
                        // for revalidation; for example an origin amount changed from 100 to 120
                        // sets it true.
                        AppShell.ValidateByEditigInfo = (AppShell.sqlDataBK.OriAmount != SqlData.OriAmount)
                        || (AppShell.sqlDataBK.DestAmount != SqlData.DestAmount);
                    }
                    // SelectedStyleOption is assumed non-null; the Next button requires it.
                    SqlData.StyleId = SelectedStyleOption.StyleId;

                    // A fresh transfer wipes recipient and payer data left from an earlier flow.
                    if (!AppShell.SummaryEdit && !AppShell.FromValidate)
                    {
                        GlobalValues.CompSenderIdRecordId = 0;
                        GlobalValues.PayerName = string.Empty;
                        GlobalValues.BranchName = string.Empty;
                        GlobalValues.PayerNameBK = string.Empty;
                        GlobalValues.BranchNameBK = string.Empty;
                        GlobalValues.PinNumber = string.Empty;
                        GlobalValues.userPaymentMethodInfoId = 0;
                        GlobalValues.AdditionalInfoInput = null;
                        GlobalValues.AdditionalInfoInputBK = null;
                        GlobalValues.OptionalInfo = null;
                        GlobalValues.OptionalInfoBK = null;
                        GlobalValues.WireValidateOutput = null;
                    }

                    // A style change while editing a summary clears the payer and bank selections,
                    // which depend on style. The old names are kept as backup for a later restore.
                    if (AppShell.SummaryEdit && GlobalValues.BKStyleId != SqlData.StyleId)
                    {
                        GlobalValues.PayerNameBK = GlobalValues.PayerName;
                        GlobalValues.BranchNameBK = GlobalValues.BranchName;
                        GlobalValues.PayerName = string.Empty;
                        GlobalValues.BranchName = string.Empty;
                        SqlData.RecipientSelectedBank = string.Empty;
                        SqlData.SenderSelectedBank = string.Empty;
                        if (AppShell.SummaryEdit)
                        {
                            AppShell.ValidateByEditigInfo = true;
                        }
                        GlobalValues.BKStyleId = SqlData.StyleId;
                    }

                    if (!FromValidateInfo && !AppShell.ShortCut)
                    {
                        // The fresh flow clears any branch left from an earlier transfer.
                        SqlData.BranchId = "";
                    }

                    // Throws when the preference is missing or empty; the outer catch then tracks
                    // it, and the save and navigation are skipped.
                    var prepId = Guid.Parse(Preferences.Get("PreparationId", "").ToString());
                    var _data = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);

                    // A row matching the current id is updated in place.
                    if (_data != null && !string.IsNullOrEmpty(_data.PreparationId.ToString()))
                    {
                        await App.TransactionFlowDatabase.Update(SqlData);
                    }
                    else
                    {
                        // Only one draft row is kept: with no row matching the current id, all
                        // rows are deleted before inserting.
                        var resultDB = await App.TransactionFlowDatabase.Get();
                        if (resultDB != null && resultDB.Count <= 0)
                        {
                            // No rows yet, so the draft is simply inserted.
                            await App.TransactionFlowDatabase.Insert(SqlData);
                        }
                        else if (resultDB != null && resultDB.Count > 0)
                        {
                            foreach (var item in resultDB)
                            {
                                // Old rows belonging to other ids are removed one at a time before
                                // the insert.
                                await App.TransactionFlowDatabase.Delete(item);
                            }

                            await App.TransactionFlowDatabase.Insert(SqlData);
                        }
                        else
                        {
                            // Reached when Get returned null.
                            await App.TransactionFlowDatabase.Insert(SqlData);
                        }
                    }

                    // Signed-out and signed-in users send the same analytics under different event
                    // names, each to App Center, firebaseAnalytics and BranchService.
                    if (!AppShell.IsLogged)
                    {
                        if (OriginAmount != null && OriginAmount > 0 && DestinationAmount != null && DestinationAmount > 0)
                        {
                            analyticParams = new Dictionary<string, string>();
                            // Amounts are logged with their currency, for example "100 USD" and
                            // "1725 MXN".
                            analyticParams.Add("OriAmount", OriginAmount + " USD");
                            analyticParams.Add("DestAmount", DestinationAmount + " " + SelectedCurrency.Code);
                            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Amount_to_send_by_unregistered_customers", analyticParams);
                            firebaseAnalytics.LogEvent("Amount_to_send_by_unregistered_customers", analyticParams);
                            // The event key embeds the time down to the ten-thousandth of a
                            // second, so each logged amount gets its own key.
                            BranchService.TrackEventExtraData("Amount_to_send_by_unregistered_customers", "amountsend_" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_USD", null, null, (float)OriginAmount.Value);
                        }
                        if (SelectedCountry != null)
                        {
                            analyticParams = new Dictionary<string, string>();
                            analyticParams.Add("DestCountry", SelectedCountry.Description.Trim());
                            analyticParams.Add("DestCountryAbbr", SelectedCountry.Code.Trim());
                            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Country_selected_by_unregistered_customers", analyticParams);
                            firebaseAnalytics.LogEvent("Country_selected_by_unregistered_customers", analyticParams);
                            // The country event key is "country_" followed by the description,
                            // with the code passed as a separate argument.
                            BranchService.TrackEventExtraData("Country_selected_by_unregistered_customers", $"country_{SelectedCountry.Description}", SelectedCountry.Code, null, null, null, null, null);
                        }
                        // _tranTypeId is set by GetFees_Rates, so delivery analytics is skipped if
                        // no fetch ran this session.
                        if (SelectedDeliveryMethod != null && !string.IsNullOrEmpty(_tranTypeId))
                        {
                            // Logged by name and method code, taken from the selected method
                            // rather than from _tranTypeId.
                            string _tranTypeIdT = SelectedDeliveryMethod.TranTypeName;
                            string _deliveryMethodT = SelectedDeliveryMethod.DeliveryMethod;
                            analyticParams = new Dictionary<string, string>();
                            analyticParams.Add("TranTypeName", _tranTypeIdT);
                            analyticParams.Add("DeliveryMethod", _deliveryMethodT);
                            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Receive_option_to_send_by_unregistered_customers", analyticParams);
                            firebaseAnalytics.LogEvent("Receive_option_to_send_by_unregistered_customers", analyticParams);
                            // TranTypeName, not the id, is compared with "1" here.
                            BranchService.TrackEventExtraData("Receive_option_to_send_by_unregistered_customers", _tranTypeIdT.Equals("1") && _deliveryMethodT.Equals("W") ? "receive_Cash Pickup"
                                : _tranTypeIdT.Equals("1") && _deliveryMethodT.Equals("D") ? "receive_Home Delivery" : "receive_Bank Deposit", null);
                        }
                        if (SelectedStyleOption != null)
                        {
                            analyticParams = new Dictionary<string, string>();
                            analyticParams.Add("StyleName", SelectedStyleOption.DeliveryTxt);
                            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Send_Option_by_unregistered_customers", analyticParams);
                            firebaseAnalytics.LogEvent("Send_Option_by_unregistered_customers", analyticParams);
                            // Style ids map to labels: 3 and 2 each have their own label, and any
                            // other id is logged as lowest fees.
                            BranchService.TrackEventExtraData("Send_Option_by_unregistered_customers",
                                SelectedStyleOption.StyleId == 3 ? "soption_BEST FX RATES"
                                : SelectedStyleOption.StyleId == 2 ? "soption_FAST DELIVER"
                                : "soption_LOWEST FEES", null);
                        }
                    }
                    else
                    {
                        if (OriginAmount != null && OriginAmount > 0 && DestinationAmount != null && DestinationAmount > 0)
                        {
                            analyticParams = new Dictionary<string, string>();
                            analyticParams.Add("OriAmount", OriginAmount + " USD");
                            analyticParams.Add("DestAmount", DestinationAmount + " " + SelectedCurrency.Code);
                            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Amount_to_send", analyticParams);
                            firebaseAnalytics.LogEvent("Amount_to_send", analyticParams);
                            BranchService.TrackEventExtraData("Amount_to_send", "amountsend_" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_USD", null, null, (float)OriginAmount.Value);
                        }
                        if (SelectedCountry != null)
                        {
                            analyticParams = new Dictionary<string, string>();
                            analyticParams.Add("DestCountry", SelectedCountry.Description.Trim());
                            analyticParams.Add("DestCountryAbbr", SelectedCountry.Code.Trim());
                            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Country_selected", analyticParams);
                            firebaseAnalytics.LogEvent("Country_selected", analyticParams);
                            // The signed-in country event also carries the extra parameter list.
                            List<string> otherparameters = new List<string> { "Pais" };
                            BranchService.TrackEventExtraData("Country_selected", $"country_{SelectedCountry.Description}", SelectedCountry.Code, null, null, null, null, otherparameters);
                        }
                        // Same rules as the signed-out branch above, under the signed-in event
                        // name.
                        if (SelectedDeliveryMethod != null && !string.IsNullOrEmpty(_tranTypeId))
                        {
                            string _tranTypeIdT = SelectedDeliveryMethod.TranTypeName;
                            string _deliveryMethodT = SelectedDeliveryMethod.DeliveryMethod;
                            analyticParams = new Dictionary<string, string>();
                            analyticParams.Add("TranTypeName", _tranTypeIdT);
                            analyticParams.Add("DeliveryMethod", _deliveryMethodT);
                            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Receive_option", analyticParams);
                            firebaseAnalytics.LogEvent("Receive_option", analyticParams);
                            BranchService.TrackEventExtraData("Receive_option", _tranTypeIdT.Equals("1") && _deliveryMethodT.Equals("W") ? "receive_Cash Pickup"
                                : _tranTypeIdT.Equals("1") && _deliveryMethodT.Equals("D") ? "receive_Home Delivery" : "receive_Bank Deposit");
                        }
                        // Same style-to-label mapping as the signed-out branch above.
                        if (SelectedStyleOption != null)
                        {
                            analyticParams = new Dictionary<string, string>();
                            analyticParams.Add("StyleName", SelectedStyleOption.DeliveryTxt);
                            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Send_Option", analyticParams);
                            firebaseAnalytics.LogEvent("Send_Option", analyticParams);
                            BranchService.TrackEventExtraData("Send_Option",
                                SelectedStyleOption.StyleId == 3 ? "soption_BEST FX RATES"
                                : SelectedStyleOption.StyleId == 2 ? "soption_FAST DELIVER"
                                : "soption_LOWEST FEES");
                        }
                    }

                    // A signed-in user with a stored bearer token has the profile checked before
                    // continuing; anyone else goes to sign-in.
                    if (AppShell.IsLogged && !string.IsNullOrEmpty(Preferences.Get("BearerToken", "")))
                    {
                        // The profile request sends the bearer token, the device id from
                        // CrossDeviceInfo and the language flag.
                        ProfileOutput profileOut = await RestApiClient.SendersApiService.GetProfile("YOUR_API_AUTHORIZATION_KEY",
                        Preferences.Get("BearerToken", ""),
                        CrossDeviceInfo.Current.Id,
                        (Preferences.Get("Language", "en-MX") == "en-US") ? 1 : 2);

                        // Check user data
                        if (string.IsNullOrEmpty(profileOut.FirstName) || profileOut.FirstName.ToLower().Equals("unknown")
                            || string.IsNullOrEmpty(profileOut.Last1) || profileOut.Last1.ToLower().Equals("unknown"))
                        {
                            // Missing or "unknown" fields are handled in order: first name or
                            // first last name, then address, city, state or zip, then phone. Last2
                            // is set to an empty string when blank before the profile goes to the
                            // matching edit page.
                            if (string.IsNullOrWhiteSpace(profileOut.Last2))
                            {
                                profileOut.Last2 = string.Empty;
                            }
                            GlobalValues.IsNotNewAccount = true;
                            await Navigation.PushAsync(new EditSenderNamePage(profileOut));
                        }
                        else if (string.IsNullOrEmpty(profileOut.Address) || profileOut.Address.ToLower().Equals("unknown")
                            || string.IsNullOrEmpty(profileOut.City) || profileOut.City.ToLower().Equals("unknown")
                            || string.IsNullOrEmpty(profileOut.State) || profileOut.State.ToLower().Equals("unknown")
                            || string.IsNullOrEmpty(profileOut.Zip) || profileOut.Zip.ToLower().Equals("unknown"))
                        {
                            if (string.IsNullOrWhiteSpace(profileOut.Last2))
                            {
                                profileOut.Last2 = string.Empty;
                            }
                            GlobalValues.IsNotNewAccount = true;
                            await Navigation.PushAsync(new EditSenderAddressPage(profileOut));
                        }
                        else if (string.IsNullOrEmpty(profileOut.Phone) || profileOut.Phone.ToLower().Equals("unknown"))
                        {
                            if (string.IsNullOrWhiteSpace(profileOut.Last2))
                            {
                                profileOut.Last2 = string.Empty;
                            }
                            GlobalValues.IsNotNewAccount = true;
                            await Navigation.PushAsync(new EditSenderPhoneSecondStepPage(profileOut));
                        }
                        else
                        {
                            // Only a complete profile continues the transfer itself.
                            if (!FromValidateInfo)
                            {
                                // The fresh flow continues to recipient selection.
                                await Navigation.PushAsync(new RecipientsPage(true));
                            }
                            else if (Level != null && Level > 0)
                            {
                                // ApplyFeesAndRates is set for the screens reached from this edit
                                // return.
                                AppShell.ApplyFeesAndRates = true;
                                // A changed transaction type or method invalidates recipient data,
                                // so the user re-enters it on the page that fits type 1
                                // (cash/home) or bank.
                                if (GlobalValues.BKTranTypeId != SqlData.TranTypeId || !GlobalValues.BKDeliveryMethod.Equals(SqlData.DeliveryType))
                                {
                                    // Reset recipient data
                                    if (AppShell.SummaryEdit)
                                    {
                                        AppShell.ValidateByEditigInfo = true;
                                    }
                                    // The new values become the baseline, so a second Next without
                                    // changes goes straight to the validation screens.
                                    GlobalValues.BKStyleId = SqlData.StyleId;
                                    GlobalValues.BKTranTypeId = SqlData.TranTypeId;
                                    GlobalValues.BKDeliveryMethod = SqlData.DeliveryType;

                                    if (SqlData.TranTypeId == (int)PaymentWayEnum.CashPickup)
                                    {
                                        // IsCPPage is true for cash pickup with method "W"; other
                                        // methods of that type open the same page with false.
                                        bool IsCPPage = ((SqlData.TranTypeId == (int)PaymentWayEnum.CashPickup && SqlData.DeliveryType.Equals("W")));
                                        await Navigation.PushAsync(new CashPickupHomeDeliveryPage(IsCPPage, true, false, Level));
                                    }
                                    else
                                    {
                                        // Any other transaction type needs bank recipient data.
                                        await Navigation.PushAsync(new RecipientBankPage(true, Level));
                                    }
                                }
                                else
                                {
                                    // The method is unchanged, so the recipient data stays and the
                                    // user returns to the step they came from.
                                    if (Level == 2)
                                    {
                                        await Navigation.PushAsync(new SummaryPage());
                                    }
                                    else
                                    {
                                        await Navigation.PushAsync(new ValidateWireTransferPage());
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Signed-out users are sent to sign in or sign up before the transfer can
                        // continue.
                        await Navigation.PushAsync(new SignInSignUpPage(true));
                    }

                    // Clearing selections runs the setters; with ShortCut or FromValidateInfo off,
                    // this also zeroes SqlData's type, which was already saved above.
                    SelectedCountry = null;
                    SelectedCurrency = null;
                    SelectedDeliveryMethod = null;
                    SelectedStyleOption = null;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a failed profile request, is only tracked. The page
                // stays, and the selections are not cleared.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                var msg = ex.Message;
            }
        }

        /// <summary>
        /// Close mirrors Back: it leaves search mode, resets to the root in the fresh flow, or
        /// restores the backup and returns to the edit step.
        /// </summary>
        private async void CloseCommandExecute()
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(TAG + "-CloseCommandExecute");
            fromMethod = false;
            // Leaving search mode here works exactly as in BackCommandExecute.
            if (IsSearchMode)
            {
                IsEnableCountry = false;
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                ImageHeader = "ic_close";
                ColSpan = 1;
                CustomMargin = new Thickness(0, -5, 0, 0);
                CustomCursorPadding = new Thickness(5, 0, 0, 0);
                IsSearchMode = false;
                IsSearching = false;
                IsSearchModeWithResults = false;
                if (SelectedCountry != null)
                {
                    SearchText = SelectedCountry.Description;
                    SelectedCountryFlag = true;
                }
                if (SelectedCurrency != null)
                {
                    SelectedCurrencyFlag = true;
                }
                UserDialogs.Instance.HideLoading();
                IsEnableCountry = true;
            }
            else
            {
                // Outside search, the header layout is reset and the loading dialog shown before
                // the page is left.
                IsEnableCountry = false;
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                DestinationCountryLabel = AppResources.TransferStylesAndAmount_DestinationCountryPicker_Title;
                ColSpan = 1;
                CustomMargin = new Thickness(0, -5, 0, 0);
                CustomCursorPadding = new Thickness(5, 0, 0, 0);
                IsSearchMode = false;
                IsSearching = false;
                IsSearchModeWithResults = false;
                ImageHeader = "ic_close";
                if (!FromValidateInfo)
                {
                    if (AppShell.DataInProcess != null)
                    {
                        // As in Back, the draft is reset and the stack cleared before going to
                        // AboutPage.
                        await AppShell.resetFlowToSendMoney();
                    }
                    var navigationStack = Navigation.NavigationStack.ToList();
                    if (navigationStack != null && navigationStack.Count > 0)
                        foreach (var item in navigationStack)
                        {
                            if (item != null)
                                Navigation.RemovePage(item);
                        }
                    await Xamarin.Forms.Shell.Current.GoToAsync(
                        $"//{nameof(AboutPage)}");
                }
                else
                {
                    // Validate change in values
                    if (AppShell.sqlDataBK != null && SqlData != null &&
                        SqlData.PreparationId != null && !string.IsNullOrWhiteSpace(SqlData.DestCountryAbbr)
                        && !string.IsNullOrWhiteSpace(AppShell.sqlDataBK.DestCountryAbbr)
                        && SelectedCountry != null && !string.IsNullOrWhiteSpace(SelectedCountry.Code)
                        && SelectedCountry.Code.ToUpper().Trim().Equals(AppShell.sqlDataBK.DestCountryAbbr.ToUpper().Trim()).Equals(false)
                        || (AppShell.sqlDataBK.TranTypeId > 0 && SqlData.TranTypeId.Equals(AppShell.sqlDataBK.TranTypeId).Equals(false))
                        || (!string.IsNullOrWhiteSpace(AppShell.sqlDataBK.DeliveryType) && SqlData.DeliveryType.Equals(AppShell.sqlDataBK.DeliveryType).Equals(false))
                        || (AppShell.sqlDataBK.StyleId > 0 && SqlData.StyleId.Equals(AppShell.sqlDataBK.StyleId).Equals(false))
                        || (AppShell.sqlDataBK.OriAmount > 0 && SqlData.OriAmount.Equals(AppShell.sqlDataBK.OriAmount).Equals(false))
                        || (AppShell.sqlDataBK.DestAmount > 0 && SqlData.DestAmount.Equals(AppShell.sqlDataBK.DestAmount).Equals(false))
                        )
                    {
                        // Unlike Back, this restore is not skipped when selections are missing,
                        // and the country clause also needs a selected country with a code. The
                        // rest of the restore is the same.
                        SqlData = AppShell.sqlDataBK;
                        GlobalValues.BKStyleId = SqlData.StyleId;
                        GlobalValues.BKTranTypeId = SqlData.TranTypeId;
                        GlobalValues.BKDeliveryMethod = SqlData.DeliveryType;
                        GlobalValues.PayerName = (!string.IsNullOrWhiteSpace(GlobalValues.PayerNameBK)) ? GlobalValues.PayerNameBK : GlobalValues.PayerName;
                        GlobalValues.BranchName = (!string.IsNullOrWhiteSpace(GlobalValues.BranchNameBK)) ? GlobalValues.BranchNameBK : GlobalValues.BranchName;

                        // Save original values
                        if (AppShell.DataInProcess != null)
                        {
                            AppShell.DataInProcess.currentStateCode = AppShell.sqlDataBK.OriStateAbbr;
                            AppShell.DataInProcess.destCountryAbbr = AppShell.sqlDataBK.DestCountryAbbr;
                            AppShell.DataInProcess.destCurrencyCode = AppShell.sqlDataBK.DestCurrency;
                            AppShell.DataInProcess.oriAmount = AppShell.sqlDataBK.OriAmount;
                            AppShell.DataInProcess.destAmount = AppShell.sqlDataBK.DestAmount;
                            AppShell.DataInProcess.tranTypeId = AppShell.sqlDataBK.TranTypeId;
                            AppShell.DataInProcess.deliveryMethod = AppShell.sqlDataBK.DeliveryType;
                            AppShell.DataInProcess.styleId = AppShell.sqlDataBK.StyleId;
                        }
                        try // Call again get fee and rates to update data in DB
                        {
                            // Same repricing request as in Back, built from the restored row.
                            await RestApiClient.PricingApiService
                                .GetFeeRates(SqlData.PreparationId.ToString()
                                , SqlData.DestCountryAbbr.Trim()
                                , SqlData.DestCurrency
                                , "USA"
                                , SqlData.OriStateAbbr
                                , SqlData.StyleId.ToString()
                                , SqlData.TranTypeId.ToString()
                                , SqlData.DeliveryType
                                , "USD"
                                , "17"
                                , "YOUR_API_AUTHORIZATION_KEY"
                                , SqlData.OriAmount.ToString()
                                , null
                                , (SqlData.SenderPaymentMethodId != 0) ? (int?)SqlData.SenderPaymentMethodId : null
                                , string.IsNullOrEmpty(SqlData.AgPayerCode) ? null : SqlData.AgPayerCode
                                , (Preferences.Get("Language", "en-MX") == "en-US") ? 1 : 2);

                            // Only the restored row is written to the database.
                            await App.TransactionFlowDatabase.Update(SqlData);
                        }
                        catch (Refit.ApiException aex)
                        {
                            // An API failure shows the server message and stays on this screen.
                            Microsoft.AppCenter.Crashes.Crashes.TrackError(aex);
                            await HandleError.GetErrors(Navigation, aex.Content);
                            return;
                        }
                        catch (Exception ex)
                        {
                            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                        }
                    }

                    // Same routing by Level as in Back.
                    if (Level != null && Level == 2)
                    {
                        await Navigation.PushAsync(new SummaryPage());
                    }
                    else
                    {
                        await Navigation.PushAsync(new ValidateWireTransferPage());
                    }
                }
            }
        }

        /// <summary>
        /// Opens the help popup; a failure is only tracked.
        /// </summary>
        private void HelpCommandExecute()
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(TAG + "-HelpCommandExecute");
            try
            {
                Navigation.ShowPopup(new HelpPopUp());
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// In search mode, emptying the text runs the SearchText setter, which restores the full
        /// list; IsSearching ends false even if that throws.
        /// </summary>
        public void ClearCommandExecute()
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(TAG + "-ClearCommandExecute");
            try
            {
                SearchText = string.Empty;
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            finally
            {
                IsSearching = false;
            }
        }
        #endregion

        #region Services
        /// <summary>
        /// Fetches the origin country's states. An existing non-empty States list is kept, so the
        /// first list loaded by this view model is never replaced.
        /// </summary>
        internal async Task GetServicesInfo()
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(TAG + "-GetServicesInfo");
            try
            {
                // The language argument is 1 for en-US and 2 otherwise, the same rule every server
                // call here uses.
                var statesTmp = await RestApiClient.PricingApiServiceTest.GetPricingStates("USA", "YOUR_API_AUTHORIZATION_KEY", (Preferences.Get("Language", "en-MX") == "en-US") ? 1 : 2);

                if (statesTmp != null && statesTmp.Count > 0)
                {
                    if (States == null || States.Count == 0)
                    {
                        States = new ObservableCollection<PricingStateOutput>(statesTmp);
                    }
                }
                else if (!AppShell.SummaryEdit)
                {
                    // An empty reply closes the dialog except during a summary edit; InitialLoad
                    // then reports missing states for ways 1 and 2.
                    UserDialogs.Instance.HideLoading();
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Reentry is blocked by GetCountriesInProcess, which the finally clause always clears.
        /// CountriesBk holds the full sorted list used for searching; Countries is what is shown.
        /// </summary>
        internal async Task GetCountries()
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(TAG + "-GetCountries");
            try
            {
                if (!GetCountriesInProcess)
                {
                    // Step flags are cleared before the call, so while reloading the screen shows
                    // no country or currency as chosen.
                    GetCountriesInProcess = true;
                    SelectedCountryFlag = false;
                    SelectedCurrencyFlag = false;
                    var ln = (Preferences.Get("Language", "en-MX") == "en-US") ? 1 : 2;

                    Microsoft.AppCenter.Analytics.Analytics.TrackEvent(TAG + "-GetCountries-ReadyCallService");
                    // The request sends the origin country and the language only.
                    var countriesTmp = await RestApiClient.PricingApiServiceTest.GetCountries("USA", "YOUR_API_AUTHORIZATION_KEY", ln);
                    Microsoft.AppCenter.Analytics.Analytics.TrackEvent(TAG + "-GetCountries-CallServiceResponse");

                    // An empty or null reply leaves all three lists as they were.
                    if (countriesTmp != null && countriesTmp.Count > 0)
                    {
                        try
                        {
                            var dictParams = new Dictionary<string, string>();
                            // The whole reply is serialized into one analytics property; if
                            // serializing fails, a different event is logged and loading goes on.
                            dictParams.Add("Countries", JsonConvert.SerializeObject(countriesTmp));
                            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(TAG + "-GetCountries-CallServiceResponseWithData", dictParams);
                        }
                        catch (Exception)
                        {
                            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(TAG + "-GetCountries-Unserialize");
                        }

                        ObservableCollection<CountriesOutput> countriesTmp2 = new ObservableCollection<CountriesOutput>();
                        ObservableCollection<CountriesOutput> countriesAllTmp = new ObservableCollection<CountriesOutput>();
                        // Every country goes into the full list, and the keyword matches also go
                        // into the popular list.
                        countriesTmp.ForEach(country =>
                        {
                            // Popular countries are picked by English substrings of the
                            // description, so a localized description may not match.
                            if (country != null && !string.IsNullOrWhiteSpace(country.Description) && (country.Description.ToLower().Contains("mexico") || country.Description.ToLower().Contains("guatemala") || country.Description.ToLower().Contains("honduras") || country.Description.ToLower().Contains("colombia") || country.Description.ToLower().Contains("el salvador")))
                            {
                                countriesTmp2.Add(country);
                            }
                            countriesAllTmp.Add(country);
                        });
                        Microsoft.AppCenter.Analytics.Analytics.TrackEvent(TAG + "-GetCountries-FillPopularCountries");
                        PopularCountries = new ObservableCollection<CountriesOutput>(countriesTmp2);
                        Microsoft.AppCenter.Analytics.Analytics.TrackEvent(TAG + "-GetCountries-FillCountriesBk");
                        // The backup and the shown list are separate collections sorted by code,
                        // not by the shown description, so filtering Countries never alters the
                        // backup.
                        CountriesBk = new ObservableCollection<CountriesOutput>(countriesAllTmp.OrderBy(country => country.Code));
                        Microsoft.AppCenter.Analytics.Analytics.TrackEvent(TAG + "-GetCountries-FillCountries");
                        Countries = new ObservableCollection<CountriesOutput>(countriesAllTmp.OrderBy(country => country.Code));
                    }

                    // In summary-edit flow the dialog stays up for the selections that follow.
                    if (!AppShell.SummaryEdit)
                    {
                        UserDialogs.Instance.HideLoading();
                    }
                }
            }
            catch (Refit.ApiException aex)
            {
                // API errors close the dialog and show the server's message.
                UserDialogs.Instance.HideLoading();

                await HandleError.GetErrors(Navigation, aex.Content);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
            }
            finally
            {
                // Always released, so a failed fetch never blocks the next one.
                GetCountriesInProcess = false;
            }
        }

        /// <summary>
        /// The delivery reload is posted to the UI thread, with the refresh flag read when posted.
        /// The reload waits for nothing and its result
        /// is not awaited.
        /// </summary>
        public void Call_OnMainUIThreadGetDelivery_Methods()
        {
            // Read now, before the caller may change InitialLoadFinished, so the queued reload
            // sees the value from the moment it was requested.
            var hasToRefresh = InitialLoadFinished;
            Device.BeginInvokeOnMainThread(async () =>
            {
                await GetDelivery_Methods(hasToRefresh);
            });
        }

        /// <summary>
        /// Loads delivery methods and style options for the selected country, currency and origin
        /// state. DeliveryInProcess blocks reentry and is reset on every exit path inside the
        /// guard. The selected method is restored from SqlData (way 2), from the in-memory draft,
        /// or falls back to the first entry.
        /// </summary>
        public async Task GetDelivery_Methods(bool hasToRefresh = false)
        {
            var styleIdDefault = 0;
            // Country, currency and origin state are all required; without them only
            // IsEnableCountry changes.
            if (!DeliveryInProcess && (SelectedCountry != null && SelectedCurrency != null) && !string.IsNullOrEmpty(CurrentState))
            {
                // Set before the first await, so a second request arriving during the call is
                // turned away.
                DeliveryInProcess = true;
                try
                {
                    var ln = (Preferences.Get("Language", "en-MX") == "en-US") ? 1 : 2;

                    ObservableCollection<StyleOptionViewModel> _styleOptions = new ObservableCollection<StyleOptionViewModel>();

                    // The request sends the origin country and currency, the trimmed destination
                    // country code, the destination currency and the origin state.
                    DeliveryMethodsOutput deliveryMethodsOutput = await RestApiClient.PricingApiService.GetDeliveryMethodOptions(
                        "USA", "USD", SelectedCountry.Code?.Trim(),
                        SelectedCurrency.Code, CurrentState,
                        "YOUR_API_AUTHORIZATION_KEY", (Preferences.Get("Language", "en-MX") == "en-US") ? 1 : 2);

                    // A list with at least one method drives the layout; an empty or missing list
                    // means the corridor is not configured.
                    if (deliveryMethodsOutput != null
                        && deliveryMethodsOutput.DeliveryMethodsList != null
                        && deliveryMethodsOutput.DeliveryMethodsList.Count > 0)
                    {
                        // fromMethod keeps the SelectedDeliveryMethod setter from starting a fee
                        // fetch for each intermediate assignment while the list is rebuilt. It is
                        // cleared once selection has settled.
                        fromMethod = true;
                        // The list setter picks a method first, and the branches below then
                        // replace that pick.
                        DeliveryListMethods = new ObservableCollection<DeliveryMethodsList>(deliveryMethodsOutput.DeliveryMethodsList);

                        if (!hasToRefresh)
                        {
                            // With no current method, way 2 matches SqlData, other ways match the
                            // draft when it holds a type and method, and otherwise the first entry
                            // is taken.
                            if (SelectedDeliveryMethod == null)
                            {
                                // long.Parse(ToString()) just widens SqlData.TranTypeId to compare
                                // with the long id. Way 0/1 reads AppShell.DataInProcess without a
                                // null check.
                                SelectedDeliveryMethod = (Way == 2) ? deliveryMethodsOutput.DeliveryMethodsList.FirstOrDefault(f => f.TranTypeId == long.Parse(SqlData.TranTypeId.ToString()) && f.DeliveryMethod.ToUpper().Trim().Equals(SqlData.DeliveryType.ToUpper().Trim()))
                                : (AppShell.DataInProcess.tranTypeId > 0) && !string.IsNullOrWhiteSpace(AppShell.DataInProcess.deliveryMethod) ? deliveryMethodsOutput.DeliveryMethodsList.FirstOrDefault(f => f.TranTypeId == AppShell.DataInProcess.tranTypeId && f.DeliveryMethod.ToUpper().Trim().Equals(AppShell.DataInProcess.deliveryMethod.ToUpper().Trim()))
                                : deliveryMethodsOutput.DeliveryMethodsList.FirstOrDefault();
                            }
                            else
                            {
                                // Re-finds the current method in the new list by type and method
                                // (case- and space-insensitive). If it no longer exists this
                                // yields null, and the fallback below picks the first method.
                                SelectedDeliveryMethod = deliveryMethodsOutput.DeliveryMethodsList.FirstOrDefault(f => f.TranTypeId == SelectedDeliveryMethod.TranTypeId && f.DeliveryMethod.ToUpper().Trim().Equals(SelectedDeliveryMethod.DeliveryMethod.ToUpper().Trim()));
                            }
                        }
                        else
                        {
                            if (SelectedDeliveryMethod == null)
                            {
                                // Same selection rules as the branch above.
                                SelectedDeliveryMethod = (Way == 2) ? deliveryMethodsOutput.DeliveryMethodsList.FirstOrDefault(f => f.TranTypeId == long.Parse(SqlData.TranTypeId.ToString()) && f.DeliveryMethod.ToUpper().Trim().Equals(SqlData.DeliveryType.ToUpper().Trim()))
                                    : (AppShell.DataInProcess.tranTypeId > 0) && !string.IsNullOrWhiteSpace(AppShell.DataInProcess.deliveryMethod) ? deliveryMethodsOutput.DeliveryMethodsList.FirstOrDefault(f => f.TranTypeId == AppShell.DataInProcess.tranTypeId && f.DeliveryMethod.ToUpper().Trim().Equals(AppShell.DataInProcess.deliveryMethod.ToUpper().Trim()))
                                    : deliveryMethodsOutput.DeliveryMethodsList.FirstOrDefault();
                            }
                            else
                            {
                                SelectedDeliveryMethod = deliveryMethodsOutput.DeliveryMethodsList.FirstOrDefault(f => f.TranTypeId == SelectedDeliveryMethod.TranTypeId && f.DeliveryMethod.ToUpper().Trim().Equals(SelectedDeliveryMethod.DeliveryMethod.ToUpper().Trim()));
                            }
                        }

                        // Fallback, so that a non-empty list always ends with a method selected.
                        if(SelectedDeliveryMethod == null)
                        {
                            SelectedDeliveryMethod = deliveryMethodsOutput.DeliveryMethodsList.FirstOrDefault();
                        }

                        // Cleared before the layout switch, but DeliveryInProcess is still true,
                        // so the method setter still does not fetch.
                        fromMethod = false;

                        // The number of methods picks the UI: 1 gives a fixed label, 2 gives a
                        // cash/bank toggle, more gives a full list. MoreThanTwoDeliveryOptions and
                        // UniqueOption then steer which source GetFees_Rates uses.
                        switch (deliveryMethodsOutput.DeliveryMethodsList.Count)
                        {
                            case 1:
                                MoreThanTwoDeliveryOptions = false;
                                // With a single method, GetFees_Rates takes the type from
                                // UniqueOption.
                                UniqueOption = deliveryMethodsOutput.DeliveryMethodsList.FirstOrDefault();
                                break;
                            case 2:
                                MoreThanTwoDeliveryOptions = false;
                                UniqueOption = null;
                                if (CashOption == null)
                                {
                                    // With two methods the first is treated as cash and the last
                                    // as bank. Existing picks are re-matched so the toggle keeps
                                    // its meaning across reloads.
                                    CashOption = deliveryMethodsOutput.DeliveryMethodsList.FirstOrDefault();
                                }
                                else
                                {
                                    // The re-match keeps the same type and method when still
                                    // offered, and otherwise takes the first entry.
                                    CashOption = deliveryMethodsOutput.DeliveryMethodsList.FirstOrDefault(f => f.TranTypeId == CashOption.TranTypeId && f.DeliveryMethod.ToUpper().Trim().Equals(CashOption.DeliveryMethod.ToUpper().Trim()))
                                        ?? deliveryMethodsOutput.DeliveryMethodsList.FirstOrDefault();
                                }

                                if (BankOption == null)
                                {
                                    BankOption = deliveryMethodsOutput.DeliveryMethodsList.LastOrDefault();
                                }
                                else
                                {
                                    // Same re-match for the bank side, falling back to the last
                                    // entry.
                                    BankOption = deliveryMethodsOutput.DeliveryMethodsList.FirstOrDefault(f => f.TranTypeId == BankOption.TranTypeId && f.DeliveryMethod.ToUpper().Trim().Equals(BankOption.DeliveryMethod.ToUpper().Trim()))
                                        ?? deliveryMethodsOutput.DeliveryMethodsList.LastOrDefault();
                                }

                                // Setting the toggle runs its setter, which may reassign
                                // SelectedDeliveryMethod and start a fee fetch. DeliveryInProcess
                                // is still true here, so the method setter itself does not fetch.
                                if (SelectedDeliveryMethod != null && SelectedDeliveryMethod.TranTypeId == CashOption.TranTypeId && SelectedDeliveryMethod.DeliveryMethod.ToUpper().Trim().Equals(CashOption.DeliveryMethod.ToUpper().Trim()))
                                {
                                    // The toggle side follows the method that was just selected,
                                    // so a restored bank method shows the toggle as on.
                                    IsPaymentOptionToogled = false;
                                }
                                else
                                {
                                    IsPaymentOptionToogled = true;
                                }

                                // Label of the side the toggle now shows.
                                OptionDelivery = (!IsPaymentOptionToogled) ? CashOption.TranTypeName : BankOption.TranTypeName;
                                break;
                            default:
                                MoreThanTwoDeliveryOptions = true;
                                // With three or more methods, UniqueOption is cleared and
                                // GetFees_Rates takes the picked method.
                                UniqueOption = null;
                                break;
                        }

                        // The style to preselect: on a fresh load (hasToRefresh false) the saved
                        // style wins; on a refresh, 0 means use the server's IsDefault flags.
                        switch (Way)
                        {
                            case 0:
                            case 1:
                                // For example in way 1, with no style chosen yet and a draft
                                // holding style 2, style 2 is preselected; with hasToRefresh true
                                // the value is 0 and the server default wins.
                                styleIdDefault = (!hasToRefresh && (SelectedStyleOption == null || SelectedStyleOption.StyleId <= 0) && AppShell.DataInProcess.styleId > 0) ? (int)AppShell.DataInProcess.styleId
                            : (!hasToRefresh && SelectedStyleOption != null && SelectedStyleOption.StyleId > 0) ? (int)SelectedStyleOption.StyleId : 0;
                                break;
                            case 2:
                                // Way 2 reads the saved style from SqlData instead of the draft.
                                styleIdDefault = (!hasToRefresh && (SelectedStyleOption == null || SelectedStyleOption.StyleId <= 0) && SqlData.StyleId > 0) ? (int)SqlData.StyleId
                            : (!hasToRefresh && SelectedStyleOption != null && SelectedStyleOption.StyleId > 0) ? (int)SelectedStyleOption.StyleId : 0;
                                break;
                        }

                        foreach (var item in deliveryMethodsOutput.StyleOptionList)
                        {
                            // Each server style becomes a view model. The preferred style, or the
                            // server default when none is preferred, is drawn in Primary and the
                            // others in CharcoalGray, and unavailable styles get 30% opacity.
                            StyleOptionViewModel styleOption = new StyleOptionViewModel
                            {
                                StyleId = item.StyleId,
                                StyleName = item.StyleName,
                                PaymentMethodTxt = item.PaymentMethodTxt,
                                DeliveryTxt = item.DeliveryTxt,
                                IsAvailable = item.IsAvailable,
                                IsDefault = (styleIdDefault == 0) ? item.IsDefault : (styleIdDefault == item.StyleId),
                                TextColor = (styleIdDefault == 0) ?
                                (item.IsDefault) ? (Color)Application.Current.Resources["Primary"] : (Color)Application.Current.Resources["CharcoalGray"]
                                : (item.StyleId == styleIdDefault) ? (Color)Application.Current.Resources["Primary"] : (Color)Application.Current.Resources["CharcoalGray"],
                                BankImg = "ic_bank",
                                CardImg = "ic_credit_card",
                                ShowBankImg = item.PaymentMethodTxt.ToUpper().Contains("BANK")
                                        || item.PaymentMethodTxt.ToUpper().Contains("BANCO")
                                        || item.PaymentMethodTxt.ToUpper().Contains("ACH")
                                        || item.PaymentMethodTxt.ToUpper().Contains("BANCARIA"),
                                ShowCardImg = item.PaymentMethodTxt.ToUpper().Contains("CARD")
                                        || item.PaymentMethodTxt.ToUpper().Contains("TARJETA"),
                                Opacity = (item.IsAvailable) ? 1.00 : 0.30,
                            };

                            _styleOptions.Add(styleOption);
                        }

                        // If no option is the default, the first available one becomes the default
                        if (_styleOptions != null && _styleOptions.Count > 0)
                        {
                            if (_styleOptions.Any(a => a.IsDefault) == false)
                            {
                                // Throws NullReferenceException when no style is available; the
                                // catch then clears StyleOptions and the delivery list.
                                _styleOptions.FirstOrDefault(f => f.IsAvailable).IsDefault = true;
                            }
                        }

                        StyleOptions = new ObservableCollection<StyleOptionViewModel>(_styleOptions);

                        if (_styleOptions != null && _styleOptions.Count > 0)
                        {
                            // Assigning the style runs its setter, which normally starts the fee
                            // fetch that follows a delivery reload.
                            SelectedStyleOption = StyleOptions.FirstOrDefault(f => f.IsDefault);
                        }
                        else
                        {
                            // With no styles nothing will fetch fees, so the dialog is closed
                            // here.
                            UserDialogs.Instance.HideLoading();
                        }
                        // Released only after the style has been set, so the style setter's fee
                        // fetch runs while the method setter stays quiet.
                        DeliveryInProcess = false;
                    }
                    else
                    {
                        // An empty method list means this corridor has no configuration. The "not
                        // available" label is shown and the currency is marked unselected.
                        ConfigurationNotAvailable = true;
                        DeliveryInProcess = false;
                        SelectedCurrencyFlag = false;
                        UserDialogs.Instance.HideLoading();
                    }
                }
                catch (Exception ex)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    // Any failure drops the styles and methods so that no stale options remain;
                    // assigning null skips the list setter's reselection.
                    StyleOptions = null;
                    DeliveryListMethods = null;
                    DeliveryInProcess = false;
                    UserDialogs.Instance.HideLoading();
                }
            }
            // Runs even when the guard skipped the load, so the picker is re-enabled on every
            // call.
            IsEnableCountry = true;
        }

        /// <summary>
        /// Fee/rate fetch. Runs only when style, country, currency, state and a stored
        /// PreparationId are all present and no other fetch is in flight (FeesRatesInProcess).
        /// Which amount is sent depends on which argument is non-null: origin only, destination
        /// only, neither (falls back to OriginAmount or "1"), or both (origin wins). Async void, so
        /// callers never wait for it; results land on properties later.
        /// </summary>
        public async void GetFees_Rates(double? OriAmount = null, double? DestAmount = null)
        {
            try
            {
                // With no PreparationId in preferences nothing can be priced, so the loading
                // dialog is closed and the call ends before any state changes.
                var prepId = Preferences.Get("PreparationId", "").ToString();
                // The check runs before any state changes, so with no draft id the call leaves
                // everything as it was.
                if (string.IsNullOrEmpty(prepId))
                {
                    UserDialogs.Instance.HideLoading();
                    return;
                }
                else
                {
                    // Guid.Parse throws on a non-empty value that is not a GUID; the general catch
                    // below then clears amounts and fees.
                    SqlData.PreparationId = Guid.Parse(prepId);
                }

                if (!FeesRatesInProcess && SelectedStyleOption != null && SelectedCountry != null && SelectedCurrency != null && !string.IsNullOrEmpty(CurrentState) && !string.IsNullOrEmpty(SqlData?.PreparationId.ToString()))
                {
                    UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                    // Set before the first await, so a call arriving during the request hits the
                    // guard and backs off.
                    FeesRatesInProcess = true;
                    // Emptied so that NextCommandExecute can tell whether this fetch chose a type.
                    _tranTypeId = string.Empty;
                    _deliveryMethod = string.Empty;
                    FeeRatesOutput _fee = null;

                    // The transaction type comes from one of three shapes of the delivery list:
                    // more than two methods (the picked one), exactly one (UniqueOption), or
                    // exactly two (cash/bank toggle). If none applies, the fetch stops and the
                    // in-process flag is released so later calls are not blocked.
                    if (MoreThanTwoDeliveryOptions && SelectedDeliveryMethod != null && SelectedDeliveryMethod.TranTypeId > 0)
                    {
                        _tranTypeId = SelectedDeliveryMethod.TranTypeId.ToString();
                        _deliveryMethod = SelectedDeliveryMethod.DeliveryMethod;
                    }
                    else if (UniqueOption != null && UniqueOption.TranTypeId > 0)
                    {
                        // A single-method corridor always uses its only method.
                        _tranTypeId = UniqueOption.TranTypeId.ToString();
                        _deliveryMethod = UniqueOption.DeliveryMethod;
                    }
                    else if (CashOption != null && CashOption.TranTypeId > 0)
                    {
                        // In the two-option case the toggle decides: false means cash, true means
                        // bank. BankOption is read without a null check here.
                        _tranTypeId = (IsPaymentOptionToogled) ? BankOption.TranTypeId.ToString() : CashOption.TranTypeId.ToString();
                        _deliveryMethod = (!IsPaymentOptionToogled) ? CashOption.DeliveryMethod : BankOption.DeliveryMethod;
                    }
                    else
                    {
                        FeesRatesInProcess = false;
                        return;
                    }

                    // 1 for en-US, 2 otherwise.
                    var ln = (Preferences.Get("Language", "en-MX") == "en-US") ? 1 : 2;
                    // Only the fresh and shortcut flows refresh the backup type and method here; a
                    // validate-info edit keeps the originals to compare against.
                    if (!FromValidateInfo)
                    {
                        // Outside the validate-info path the chosen type and method become the
                        // backup values that later screens compare against to detect a change of
                        // delivery method.
                        GlobalValues.BKTranTypeId = long.Parse(_tranTypeId);
                        GlobalValues.BKDeliveryMethod = _deliveryMethod;
                    }

                    SqlData.OriStateAbbr = CurrentState;
                    // A blank code, name or currency is stored as "", which fails the check below,
                    // so no request is sent.
                    SqlData.DestCountryAbbr = !string.IsNullOrWhiteSpace(SelectedCountry.Code) ? SelectedCountry.Code.Trim() : "";
                    SqlData.DestCountry = !string.IsNullOrWhiteSpace(SelectedCountry.Description) ? SelectedCountry.Description.Trim() : "";
                    SqlData.DestCurrency = !string.IsNullOrWhiteSpace(SelectedCurrency.Code) ? SelectedCurrency.Code : "";
                    // The origin side is always USD from "USA"; only the destination side varies.
                    SqlData.OriCurrency = "USD";

                    if(!string.IsNullOrWhiteSpace(_tranTypeId))
                    {
                        // Convert.ToInt32 throws if the id exceeds int range even though it came
                        // from a long; that lands in the general catch.
                        SqlData.TranTypeId = Convert.ToInt32(_tranTypeId);
                    }
                    else
                    {
                        // Releases the flag when no type was found, so later calls are not
                        // blocked.
                        FeesRatesInProcess = false;
                        return;
                    }

                    // Style and method are stored before the request, so the row matches what was
                    // priced even when the reply fails.
                    SqlData.DeliveryType = _deliveryMethod;
                    SqlData.StyleId = SelectedStyleOption.StyleId;

                    // SqlData is dereferenced before this null check, so the check on SqlData
                    // itself never changes the outcome.
                    if (!string.IsNullOrWhiteSpace(SqlData.DestCountryAbbr) && !string.IsNullOrWhiteSpace(SqlData.DestCurrency) && SqlData != null && SqlData.StyleId > 0)
                    {
                        // Fresh flow: amounts come from the arguments. Editing or shortcut flow
                        // (else branch): the stored OriAmount is resent together with the saved
                        // payment method and payer code.
                        if (!FromValidateInfo && !AppShell.ShortCut)
                        {
                            // Origin only, as after leaving the origin field: GetFees_Rates(150)
                            // sends "150" and the server works out the destination amount.
                            if (OriAmount != null && DestAmount == null)
                            {
                                _fee = await RestApiClient.PricingApiService.GetFeeRates(SqlData.PreparationId.ToString()
                               , SqlData.DestCountryAbbr
                               , SqlData.DestCurrency
                               , "USA"
                               , CurrentState
                               , SqlData.StyleId.ToString()
                               , _tranTypeId
                               , _deliveryMethod
                               , "USD"
                               , "17"
                               , "YOUR_API_AUTHORIZATION_KEY"
                               , OriAmount.ToString()
                               , null
                               , null
                               , null
                               , ln);
                            }
                            else if (DestAmount != null && OriAmount == null)
                            {
                                // Destination only, as after leaving the destination field: the
                                // server works out the origin amount.
                                _fee = await RestApiClient.PricingApiService.GetFeeRates(SqlData.PreparationId.ToString()
                                , SqlData.DestCountryAbbr
                                , SqlData.DestCurrency
                                , "USA"
                                , CurrentState
                                , SqlData.StyleId.ToString()
                                , _tranTypeId
                                , _deliveryMethod
                                , "USD"
                                , "17"
                                , "YOUR_API_AUTHORIZATION_KEY"
                                , null
                                , DestAmount.ToString()
                                , null
                                , null
                                , ln);
                            }
                            else if (DestAmount == null && OriAmount == null)
                            {
                                // No arguments: the current OriginAmount is sent when positive,
                                // and otherwise "1", so the request always carries an amount.
                                _fee = await RestApiClient.PricingApiService.GetFeeRates(SqlData.PreparationId.ToString()
                                , SqlData.DestCountryAbbr
                                , SqlData.DestCurrency
                                , "USA"
                                , CurrentState
                                , SqlData.StyleId.ToString()
                                , _tranTypeId
                                , _deliveryMethod
                                , "USD"
                                , "17"
                                , "YOUR_API_AUTHORIZATION_KEY"
                                , (OriginAmount != null && OriginAmount > 0) ? OriginAmount.ToString() : "1"
                                , null
                                , null
                                , null
                                , ln);
                            }
                            else
                            {
                                // Both amounts non-null: the origin amount is used and the
                                // destination is recomputed by the server, so origin takes
                                // precedence.
                                _fee = await RestApiClient.PricingApiService.GetFeeRates(SqlData.PreparationId.ToString()
                                , SqlData.DestCountryAbbr
                                , SqlData.DestCurrency
                                , "USA"
                                , CurrentState
                                , SqlData.StyleId.ToString()
                                , _tranTypeId
                                , _deliveryMethod
                                , "USD"
                                , "17"
                                , "YOUR_API_AUTHORIZATION_KEY"
                                , (OriAmount != null && OriAmount > 0) ? OriAmount.ToString() : "1"
                                , null
                                , null
                                , null
                                , ln);
                            }
                        }
                        else
                        {
                            // The saved payment method and payer code are kept only while the
                            // style is unchanged from the backup style. After a style switch they
                            // are dropped so the server does not price a method that belongs to
                            // another style.
                            var senderPaymentMethodId = (SqlData == null || (SqlData.SenderPaymentMethodId != 0 && GlobalValues.BKStyleId == SqlData.StyleId)) ? (int?)SqlData.SenderPaymentMethodId : null;
                            var agPayerCode = (SqlData == null || (!string.IsNullOrEmpty(SqlData.AgPayerCode) && GlobalValues.BKStyleId == SqlData.StyleId)) ? SqlData.AgPayerCode : null;
                            // The edit path always sends the stored SqlData.OriAmount and ignores
                            // the arguments, which is why Amount_Unfocused copies the new amount
                            // into SqlData first in way 2.
                            _fee = await RestApiClient.PricingApiService.GetFeeRates(SqlData.PreparationId.ToString()
                                , SqlData.DestCountryAbbr
                                , SqlData.DestCurrency
                                , "USA"
                                , CurrentState
                                , SqlData.StyleId.ToString()
                                , _tranTypeId
                                , _deliveryMethod
                                , "USD"
                                , "17"
                                , "YOUR_API_AUTHORIZATION_KEY"
                                , SqlData.OriAmount.ToString()
                                , null
                                , senderPaymentMethodId
                                , agPayerCode
                                , ln);
                        }
                    }

                    // A null _fee (no call made) leaves the previous amounts and fees untouched.
                    if (_fee != null)
                    {
                        // These setters each run ValidateNecesaryData, so the Next button state
                        // follows the server's amounts.
                        OriginAmount = _fee.OrigAmount;
                        // For example, a reply with 100 origin and 1725 destination fills both
                        // fields and the draft, and enables Next if every selection is present.
                        DestinationAmount = _fee.DestAmount;

                        if (Way < 2 && AppShell.DataInProcess != null)
                        {
                            // Ways 0 and 1 keep amounts in the in-memory draft; way 2 relies only
                            // on SqlData.
                            AppShell.DataInProcess.oriAmount = OriginAmount ?? 0;
                            AppShell.DataInProcess.destAmount = DestinationAmount ?? 0;
                        }
                        // A null amount is stored as 0, which fails the positive-amount check in
                        // NextCommandExecute.
                        SqlData.OriAmount = OriginAmount ?? 0;
                        SqlData.DestAmount = DestinationAmount ?? 0;

                        var tempList = new ObservableCollection<PaymentMethodViewModel>();
                        var tempTotalList = new ObservableCollection<PaymentMethodViewModel>();

                        // A new FeeViewModel replaces the old one, so the previous reply's methods
                        // are gone unless this reply brings a non-empty list.
                        Fees = new FeeViewModel();
                        Fees.Rate = _fee.Rate;
                        Fees.OrigAmount = _fee.OrigAmount;
                        Fees.DestAmount = _fee.DestAmount;
                        Fees.FeeAmount = _fee.FeeAmount;
                        Fees.TotalAmount = _fee.TotalAmount;
                        Fees.FxDisclaimer = _fee.FxDisclaimer;
                        // DollarEquals equals Rate; for example a rate of 17.25 shows "1 USD =
                        // 17.25 MXN**".
                        Fees.DollarEquals = 1.0 * _fee.Rate;

                        // TotalAmount is optional in the reply; when it is missing, the stored
                        // total keeps its old value.
                        if (_fee.TotalAmount != null)
                        {
                            SqlData.TotalAmount = (double)_fee.TotalAmount;
                        }
                        LaberRate = "1 USD = " + Fees.DollarEquals + " " + SelectedCurrency.Code + "**";

                        if (_fee.PaymentMethods != null && _fee.PaymentMethods.Count > 0)
                        {
                            // The flag is cleared only when this reply brings methods.
                            FeesNotAvailables = false;
                            foreach (var item in _fee.PaymentMethods)
                            {
                                // Fees are formatted to two decimals, for example 4.5 becomes
                                // "$4.50" and "USD $4.50"; a null fee gives "$" and "USD $".
                                PaymentMethodViewModel newItem = new PaymentMethodViewModel
                                {
                                    StyleId = item.StyleId,
                                    SenderPaymentMethodId = item?.SenderPaymentMethodId,
                                    SenderPaymentMethodName = item?.SenderPaymentMethodName,
                                    IsAvailable = item.IsAvailable,
                                    AvailableLabel = AppResources.TransferStylesAndAmount_NotAvailableLabel,
                                    SenderPaymentMethodOrder = item?.SenderPaymentMethodOrder,
                                    FeeAmount = $"${item?.FeeAmount?.ToString("F2")}",
                                    FeeAmountLabel = $"USD ${item?.FeeAmount?.ToString("F2")}",
                                    BankImg = "ic_bank",
                                    CardImg = "ic_credit_card",
                                    ShowBankImg = !string.IsNullOrWhiteSpace(item.SenderPaymentMethodName) && 
                                        (item.SenderPaymentMethodName.ToUpper().Contains("BANK")
                                        || item.SenderPaymentMethodName.ToUpper().Contains("BANCO")
                                        || item.SenderPaymentMethodName.ToUpper().Contains("ACH")
                                        || item.SenderPaymentMethodName.ToUpper().Contains("BANCARIA")),
                                    ShowCardImg = !string.IsNullOrWhiteSpace(item.SenderPaymentMethodName) && 
                                        (item.SenderPaymentMethodName.ToUpper().Contains("CARD")
                                        || item.SenderPaymentMethodName.ToUpper().Contains("TARJETA")),
                                    ColorAvailable = (item.IsAvailable) ? (Color)Application.Current.Resources["CharcoalGray"] : (Color)Application.Current.Resources["CharcoalGray40"]
                                };

                                // Every style's methods go into the full list, which is kept for
                                // local refiltering.
                                tempTotalList.Add(newItem);

                                // Only methods of the selected style are shown now. The full list
                                // is kept in Fees.PaymentMethods, so a style change can refilter
                                // it without another call (see the SelectedStyleOption setter).
                                if (item.StyleId == SelectedStyleOption.StyleId)
                                {
                                    tempList.Add(newItem);
                                }
                            }

                            // When no method matches the style, the previous PaymentOptions stay
                            // on screen.
                            if (tempList.Count > 0)
                            {
                                // Split into available and unavailable lists for the selected
                                // style.
                                PaymentOptions = new ObservableCollection<PaymentMethodViewModel>(tempList.Where(w => w.IsAvailable));
                                PaymentOptionsNotAvailables = new ObservableCollection<PaymentMethodViewModel>(tempList.Where(w => !w.IsAvailable));
                            }

                            // Ordered by SenderPaymentMethodOrder; null orders sort first.
                            Fees.PaymentMethods = new ObservableCollection<PaymentMethodViewModel>(tempTotalList.OrderBy(o => o.SenderPaymentMethodOrder));
                        }
                        else
                        {
                            // With no payment methods at all, the flag is raised and
                            // Fees.PaymentMethods stays empty.
                            FeesNotAvailables = true;
                        }
                    }

                    // Released and the dialog closed on success; the catch blocks do the same on
                    // failure.
                    FeesRatesInProcess = false;
                    UserDialogs.Instance.HideLoading();
                }
                else
                {
                    // The guard failed, for example because a fetch is already running, so only
                    // the dialog is closed.
                    UserDialogs.Instance.HideLoading();
                }
            }
            catch (Refit.ApiException aex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(aex);
                // A failure clears the quote and zeroes both amounts, which disables Next through
                // the amount setters.
                FeesRatesInProcess = false;
                Fees = null;
                PaymentOptions = null;
                LaberRate = "";
                OriginAmount = 0.00;
                DestinationAmount = 0.00;
                UserDialogs.Instance.HideLoading();

                // API errors also show the server's message after the state has been reset.
                await HandleError.GetErrors(Navigation, aex.Content);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                // Other failures, such as a bad id or an out-of-range type, reset the same state
                // without showing a message.
                FeesRatesInProcess = false;
                Fees = null;
                PaymentOptions = null;
                LaberRate = "";
                OriginAmount = 0.00;
                DestinationAmount = 0.00;
                UserDialogs.Instance.HideLoading();
            }
            finally
            {
                // Runs on every path, including the early returns, so the country picker is always
                // re-enabled.
                IsEnableCountry = true;
                // Cleared on every path, so only one style pick after a language change forces a
                // refetch.
                ChangeLanguage = false;
                OtherProcessNotRunning = true;
            }
        }

        #endregion
        #region Components

        /// <summary>
        /// On leaving an amount field, a positive amount is repriced in that direction. A zero,
        /// negative or empty field does nothing.
        /// </summary>
        internal void Amount_Unfocused(bool fromOriginAmount)
        {
            if(fromOriginAmount)
            {
                // A null amount compares false with 0d, so an empty field does nothing.
                if (OriginAmount > 0d)
                {
                    if(Way == 2 && InitialLoadFinished)
                    {
                        // In way 2 the stored amount is updated first because the edit-path fetch
                        // sends SqlData.OriAmount, not the argument.
                        SqlData.OriAmount = OriginAmount ?? 1;
                    }
                    // The origin edit passes only the origin amount, so the fresh flow prices from
                    // the origin side.
                    GetFees_Rates(OriginAmount);
                }
            }
            else if(DestinationAmount > 0d)
            {
                if (Way == 2 && InitialLoadFinished)
                {
                    // Stored for way 2, but the edit-path fetch sends SqlData.OriAmount, not this
                    // value.
                    SqlData.DestAmount = DestinationAmount ?? 1;
                }
                // A null origin argument selects the destination-only request in the fresh flow.
                GetFees_Rates(null, DestinationAmount);
            }
        }

        /// <summary>
        /// Enables Next only when every selection and both amounts are present and positive. It
        /// runs from many setters, so the button updates as each piece arrives.
        /// </summary>
        internal void ValidateNecesaryData()
        {
            // The preference is read only to check that it exists; an empty id keeps Next
            // disabled.
            var prepId = Preferences.Get("PreparationId", "");
            // For example, with country, currency, a method of type 1, style 2, a state and an
            // origin amount of 100 but a destination amount of 0, Next stays off until the quote
            // fills the destination.
            if (SelectedCountry != null && SelectedCurrency != null && SelectedDeliveryMethod != null &&
                 SelectedStyleOption != null
                && !string.IsNullOrEmpty(CurrentState)
                && !string.IsNullOrEmpty(prepId)
                && !string.IsNullOrEmpty(SelectedCountry.Code) && !string.IsNullOrEmpty(SelectedCurrency.Code)
                && SelectedDeliveryMethod.TranTypeId > 0 && !string.IsNullOrEmpty(SelectedDeliveryMethod.DeliveryMethod)
                && SelectedStyleOption.StyleId > 0 && OriginAmount > 0 && DestinationAmount > 0)
            {
                IsEnabledNxtBtn = true;
            }
            else
            {
                IsEnabledNxtBtn = false;
            }
        }
        #endregion
    }
}
