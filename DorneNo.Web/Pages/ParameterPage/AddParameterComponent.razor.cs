using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Microsoft.Extensions.Localization;
using DorneNo.Model;
using DorneNo.Services;
using DorneNo.Web.Common;
using DorneNo.Web.wwwroot.Resources;
using System.ComponentModel.DataAnnotations;

namespace DorneNo.Web.Pages.ParameterPage
{
    /// <summary>
    /// Model as defined in the .NET code.
    /// </summary>
    public class AddParameterForm
    {
        /// <summary>
        /// The parametertype id chosen from the whitelist.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(AppResources),
        ErrorMessageResourceName = nameof(AppResources.GelieveEenWaardeTeSelecterenLabel))]
        public string? SelectedParameterWhitelist { get; set; }

        /// <summary>
        /// The kwalificator of the parameter.
        /// </summary>
        public string? SelectedKwalificator { get; set; }

        /// <summary>
        /// The value of the parameter.
        /// </summary>
        [Range(0, float.MaxValue, ErrorMessageResourceType = typeof(AppResources),
        ErrorMessageResourceName = nameof(AppResources.GelieveEenPositiefGetalInTeVoeren))]
        public float Waarde { get; set; }


        /// <summary>
        /// The bovendruk value of the parameter when the user selects the "blood pressure parameter".
        /// </summary>
        [Range(0, float.MaxValue, ErrorMessageResourceType = typeof(AppResources),
        ErrorMessageResourceName = nameof(AppResources.GelieveEenPositiefGetalInTeVoeren))]
        public float Bovendruk { get; set; }

        /// <summary>
        /// The onderdruk value of the parameter when the user selects the "blood pressure parameter".
        /// </summary>
        [Range(0, float.MaxValue, ErrorMessageResourceType = typeof(AppResources),
        ErrorMessageResourceName = nameof(AppResources.GelieveEenPositiefGetalInTeVoeren))]
        public float Onderdruk { get; set; }

        /// <summary>
        /// The "Tijdstip" when the parameter is created.
        /// </summary>
        [Required]
        [DateInThePast(ErrorMessageResourceType = typeof(AppResources),
        ErrorMessageResourceName = nameof(AppResources.DatumMoetInVerledenLiggenLabel))]
        public DateTime DatumMeting { get; set; }

        [Required(ErrorMessageResourceType = typeof(AppResources),
        ErrorMessageResourceName = nameof(AppResources.TijdstipIsVerplichtLabel))]
        public DateTime TijdstipMeting { get; set; }

        /// <summary>
        /// An optional comment by the user to provide a description of the parameter.
        /// </summary>
        public string? Opmerking { get; set; }

        /// <summary>
        /// Splits one timestamp into a date part and a time part. For 14:37:52 on a given day,
        /// DatumMeting becomes midnight of that day and TijdstipMeting becomes 14:37:00.
        /// Milliseconds are kept in both values.
        /// </summary>
        public AddParameterForm(DateTime timestampMeting)
        {
            var dateNoTime = timestampMeting.Add(TimeSpan.FromHours(-timestampMeting.Hour));
            dateNoTime = dateNoTime.Add(TimeSpan.FromMinutes(-timestampMeting.Minute));
            dateNoTime = dateNoTime.Add(TimeSpan.FromSeconds(-timestampMeting.Second));
            DatumMeting = dateNoTime;
            TijdstipMeting = timestampMeting.Add(TimeSpan.FromSeconds(-timestampMeting.Second));
        }
    }
    /// <summary>
    /// A helper class that represents a "DateInThePast" as a custom validation class.
    /// </summary>
    public class DateInThePastAttribute : ValidationAttribute
    {
        public DateInThePastAttribute()
        {

        }

        /// <summary>
        /// The method that checks if value is in the past.
        /// </summary>
        /// <param name="value">The value that needs to be in the past before it is valid</param>
        /// <returns>A boolean indicating if the value is valid</returns>
        public override bool IsValid(object? value)
        {
            // The cast throws when value is null or is not a DateTime. The comparison uses local
            // time, so a measurement dated exactly now or later is rejected.
            if ((DateTime)value! < DateTime.Now)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// The code behind of the add parameter form.
    /// </summary>
    public partial class AddParameterComponent
    {
        /// <summary>
        /// The blood pressure option is identified by this parametertype id. For this id, the
        /// onderdruk reading is sent separately under _onderdrukParameterId.
        /// </summary>
        private const string _bloeddrukParameterId = "1";
        private const string _onderdrukParameterId = "2";

        /// <summary>
        /// The whitelist of parameters that are possible to select.
        /// </summary>
        [Parameter]
        public List<ParameterWhitelist>? Whitelist { get; set; }

        /// <summary>
        /// Raised after a parameter has been saved, so the page reloads its values.
        /// </summary>
        [Parameter]
        public EventCallback ParameterAdded { get; set; }
        #region DI properties
        /// <summary>
        /// The __.NET__ `IToastService` injected dependency added as a _private_ property, which is an instance of type `ToastService`.
        /// </summary>
        [Inject]
        private IToastService toastService { get; set; } = default!;

        /// <summary>
        /// The __.NET__ `IJSRuntime` injected dependency added as a _private_ property, which is an instance of type `IJSRuntime`.
        /// </summary>
        [Inject]
        private IJSRuntime JS { get; set; } = default!;
        /// <summary>
        /// The __.NET__ `IStringLocalizer` injected dependency added as a _private_ property.
        /// </summary>
        [Inject]
        private IStringLocalizer<AppResources> translator { get; set; } = default!;

        /// <summary>
        /// The __.NET__ `AppState` injected dependency added as a _private_ property, which is an instance of type `AppState`.
        /// </summary>
        [Inject]
        private AppState AppState { get; set; } = default!;

        /// <summary>
        /// The __.NET__ `NavigationManager` injected dependency added as a _private_ property.
        /// </summary>
        [Inject]
        private NavigationManager NavigationManager { get; set; } = default!;

        /// <summary>
        /// The __.NET__ `ParameterService` injected dependency added as a _private_ property, which is an instance of type `ParameterService`.
        /// </summary>
        [Inject]
        private IParameterService ParameterService { get; set; } = default!;



        #endregion

        /// <summary>
        /// The default timestamp is the moment the component is created, so the date and time
        /// fields are prefilled with now.
        /// </summary>
        private AddParameterForm FormValues { get; set; } = new AddParameterForm(DateTime.Now);

        /// <summary>
        /// Sends the data to the __.NET API__. For the blood pressure parameter both the bovendruk and the onderdruk are sent.
        /// When it succeeds the form is reset and the page reloads, otherwise an error is shown.
        /// </summary>
        private async Task SubmitForm()
        {
            // Holds one entry for an ordinary parameter, or two entries (bovendruk, then
            // onderdruk) for blood pressure.
            var teDossierToegevoegdLijst = new List<ExterneParameter>();
            var onderdrukParameter = new ExterneParameter();
            // Tijdstip combines the date of DatumMeting with the hours and minutes of
            // TijdstipMeting, and the seconds are always ":00". For example, "2023-05-04" and
            // 14:37 give "2023-05-04T14:37:00".
            ExterneParameter teDossierToegevoegd = new()
            {
                Tijdstip = FormValues.DatumMeting.ToString("yyyy-MM-dd") + "T" +
                FormValues.TijdstipMeting.ToString("HH:mm") + ":00",
                KwalificatorTypeId = FormValues.SelectedKwalificator!,
                ParameterTypeId = FormValues.SelectedParameterWhitelist!,
                Opmerking = FormValues.Opmerking
            };


            if (FormValues.SelectedParameterWhitelist == _bloeddrukParameterId)
            {
                // Float ToString follows the current culture, so the decimal separator depends on
                // the user's locale.
                onderdrukParameter.Waarde = FormValues.Onderdruk.ToString();
                onderdrukParameter.ParameterTypeId = _onderdrukParameterId;
                onderdrukParameter.Tijdstip = FormValues.DatumMeting.ToString("yyyy-MM-dd") + "T" +
                FormValues.TijdstipMeting.ToString("HH:mm") + ":00";
                // SelectedKwalificator has no Required attribute and may be null here, despite the
                // null-forgiving operator.
                onderdrukParameter.KwalificatorTypeId = FormValues.SelectedKwalificator!;
                onderdrukParameter.Opmerking = FormValues.Opmerking;
                teDossierToegevoegd.Waarde = FormValues.Bovendruk.ToString();


                // Bovendruk is added first and onderdruk second; both carry the same timestamp,
                // kwalificator and comment.
                teDossierToegevoegdLijst.Add(teDossierToegevoegd);
                teDossierToegevoegdLijst.Add(onderdrukParameter);
            }
            else
            {
                teDossierToegevoegd.Waarde = FormValues.Waarde.ToString();
                teDossierToegevoegdLijst.Add(teDossierToegevoegd);
            }

            if ( await ParameterService.CreateParameter(AppState.CurrentPatient.Insz!, teDossierToegevoegdLijst))
            {
                // Replacing the model resets the form to an empty selection and the current time.
                FormValues = new AddParameterForm(DateTime.Now);
                await JS.InvokeVoidAsync("anchorLink.scrollIntoView", "main");
                toastService.ShowSuccess(translator["ExterneParameterGemaaktLabel"] + ": " + translator["ParameterOpmerkingLabel"]);
                await ParameterAdded.InvokeAsync();
            }
            else
            {
                toastService.ShowError(translator["ErGingIetsMisError"]);
            }


        }

        /// <summary>
        /// Indicates the options of the kwalificator in a select element.
        /// </summary>
        /// <param name="selectedParameterWhitelist">A string to compare with the ParameterWhitelist</param>
        /// <returns>A Kwalificator array that matches selectedParameterWhitelist with ParameterWhitelist</returns>
        public Kwalificator[] KwalificatorOptions(string selectedParameterWhitelist)
        {
            // Returns an empty array when Whitelist is null or the id is not found, so the razor
            // markup can check Length without a null test.
            return Whitelist?.Where(x => x.ParametertypeId == selectedParameterWhitelist).FirstOrDefault()?.Kwalificators ?? Array.Empty<Kwalificator>();
        }
    }
}
