/*
 * Renders one card for a single division's contacts as a list item. The card has a header with
 * title and subtitle, then, for each contact, the name and function, an optional access-rights
 * checkbox, an optional remark, and phone, mobile and mail links. The render tree is built by
 * hand, with translated labels taken from the injected localizer. Changing a checkbox runs
 * ToegangsRechtenUpdated. It asks for confirmation in a dialog, calls the access-rights service to
 * grant or remove that contact's access for the current patient, and then raises
 * onToegangsRechtenChanged.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DorneNo.Model;
using DorneNo.Services;
using DorneNo.Web.Common;
using Radzen;
using Blazored.Toast.Services;
using Microsoft.Extensions.Localization;
using DorneNo.Web.wwwroot.Resources;

namespace DorneNo.Web.Shared
{
    public class ContactGegevensCard : ComponentBase
    {
        /// <summary>
        /// Added as a valueless attribute to every element this component opens, and also written
        /// inside the icon markup below, so the inline SVG elements carry the same token.
        /// </summary>
        private const string Scope = "b-5hk5wk59f3";

        /// <summary>
        /// Raw SVG inserted unencoded through AddMarkupContent; it matches SmallPhoneIcon except
        /// for its 30 by 30 size instead of 20 by 20, and marks the landline link.
        /// </summary>
        private const string LargePhoneIcon = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"30\" height=\"30\" viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"1\" stroke-linecap=\"round\" stroke-linejoin=\"round\" class=\"feather feather-phone\" b-5hk5wk59f3><path d=\"M22 16.92v3a2 2 0 0 1-2.18 2 19.79 19.79 0 0 1-8.63-3.07 19.5 19.5 0 0 1-6-6 19.79 19.79 0 0 1-3.07-8.67A2 2 0 0 1 4.11 2h3a2 2 0 0 1 2 1.72 12.84 12.84 0 0 0 .7 2.81 2 2 0 0 1-.45 2.11L8.09 9.91a16 16 0 0 0 6 6l1.27-1.27a2 2 0 0 1 2.11-.45 12.84 12.84 0 0 0 2.81.7A2 2 0 0 1 22 16.92z\" b-5hk5wk59f3></path></svg>";

        private const string SmallPhoneIcon = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"20\" height=\"20\" viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"1\" stroke-linecap=\"round\" stroke-linejoin=\"round\" class=\"feather feather-phone\" b-5hk5wk59f3><path d=\"M22 16.92v3a2 2 0 0 1-2.18 2 19.79 19.79 0 0 1-8.63-3.07 19.5 19.5 0 0 1-6-6 19.79 19.79 0 0 1-3.07-8.67A2 2 0 0 1 4.11 2h3a2 2 0 0 1 2 1.72 12.84 12.84 0 0 0 .7 2.81 2 2 0 0 1-.45 2.11L8.09 9.91a16 16 0 0 0 6 6l1.27-1.27a2 2 0 0 1 2.11-.45 12.84 12.84 0 0 0 2.81.7A2 2 0 0 1 22 16.92z\" b-5hk5wk59f3></path></svg>";

        /// <summary>
        /// The embedded line break and indentation inside this string become part of the emitted
        /// markup.
        /// </summary>
        private const string MailIcon = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"20\" height=\"20\" viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"1\" stroke-linecap=\"round\" stroke-linejoin=\"round\" class=\"feather feather-mail\" b-5hk5wk59f3><path d=\"M4 4h16c1.1 0 2 .9 2 2v12c0 1.1-.9 2-2 2H4c-1.1 0-2-.9-2-2V6c0-1.1.9-2 2-2z\" b-5hk5wk59f3></path>\r\n                                <polyline points=\"22,6 12,13 2,6\" b-5hk5wk59f3></polyline></svg>";

        [Parameter]
        public ContactPerDivisionForView contacts { get; set; } = null!;

        [Parameter]
        public EventCallback onToegangsRechtenChanged { get; set; }

        [Inject]
        private AppState _appState { get; set; } = null!;

        [Inject]
        private IToegangsRechtenService _toegangsRechtenService { get; set; } = null!;

        [Inject]
        private IToastService toastService { get; set; } = null!;

        [Inject]
        protected DialogService _dialogService { get; set; } = null!;

        [Inject]
        private IStringLocalizer<AppResources> translator { get; set; } = null!;

        [Inject]
        private AppState AppState { get; set; } = null!;

        /// <summary>
        /// Sequence numbers are fixed per source position, not per loop pass, so every contact
        /// reuses 18–79. The renderer diffs by these numbers; they must stay constant and
        /// increasing for a given position.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "li");
            builder.AddAttribute(1, "class", "wgkcard contactgegevens_card");
            builder.AddAttribute(2, Scope);

            builder.OpenElement(3, "header");
            builder.AddAttribute(4, Scope);
            builder.OpenElement(5, "h3");
            builder.AddAttribute(6, "id", "onderwerplabel");
            builder.AddAttribute(7, "class", "text-info font-weight-bold m-0");
            builder.AddAttribute(8, Scope);
            // Title goes in as encoded text, while SubTitle on the h4 below is cast to
            // MarkupString and inserted as raw HTML.
            builder.AddContent(9, contacts?.Title);
            builder.CloseElement();
            builder.AddMarkupContent(10, "\r\n        ");
            builder.OpenElement(11, "h4");
            builder.AddAttribute(12, "class", "text-info m-0");
            builder.AddAttribute(13, Scope);
            builder.AddContent(14, (MarkupString)contacts?.SubTitle);
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(15, "\r\n    ");
            builder.OpenElement(16, "ul");
            builder.AddAttribute(17, Scope);
            // Each contact becomes one li inside this ul; an empty list still renders the header
            // and an empty ul.
            foreach (var item in contacts?.ContactForViews!)
            {
                // Looked up once per contact and used only to build the title and aria-label text
                // of the links below.
                string callLabel = translator["BelLabel"];
                string mailLabel = translator["MailLabel"];

                builder.OpenElement(18, "li");
                builder.AddAttribute(19, "class", "content");
                builder.AddAttribute(20, Scope);

                builder.OpenElement(21, "p");
                builder.AddAttribute(22, "class", "font-weight-bold");
                builder.AddAttribute(23, Scope);
                builder.AddContent(24, item?.VoledigeNaam);
                builder.CloseElement();
                builder.AddMarkupContent(25, "\r\n                ");
                builder.OpenElement(26, "p");
                builder.AddAttribute(27, Scope);
                builder.AddContent(28, item?.Functie);
                builder.CloseElement();

                // Every entry must be non-null, because ManageAccessRights is read through the
                // null-forgiving operator; the checkbox block appears only when that flag is true.
                if (item!.ManageAccessRights)
                {
                    builder.OpenElement(29, "div");
                    builder.AddAttribute(30, "class", "remark");
                    builder.AddAttribute(31, Scope);
                    builder.OpenElement(32, "label");
                    // Appending Insz gives each contact's label and checkbox the same id: for
                    // example, Insz "123" yields "IsVertrouwensPersoon123" on both, so clicking
                    // the label toggles that contact's own checkbox.
                    builder.AddAttribute(33, "for", "IsVertrouwensPersoon" + item.Insz);
                    builder.AddAttribute(34, Scope);
                    builder.AddContent(35, translator["HeefttoegangtotuwgegevensLabel"]);
                    builder.CloseElement();
                    builder.AddMarkupContent(36, "\r\n                        ");
                    builder.OpenElement(37, "input");
                    builder.AddAttribute(38, "type", "checkbox");
                    // A boolean attribute: true renders disabled and false omits it, so
                    // AccessRights true locks the checkbox.
                    builder.AddAttribute(39, "disabled", item.AccessRights);
                    builder.AddAttribute(40, "id", "IsVertrouwensPersoon" + item.Insz);
                    // Reflects IsTrustedPerson at render time; the handler reads that same value
                    // to choose between removing and granting access.
                    builder.AddAttribute(41, "checked", item.IsTrustedPerson);
                    // The lambda captures this iteration's item, so each checkbox reports its own
                    // contact; the change event's value is ignored.
                    builder.AddAttribute(42, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => ToegangsRechtenUpdated(item)));
                    builder.AddAttribute(43, Scope);
                    builder.CloseElement();
                    builder.CloseElement();
                }

                // The remark paragraph appears only for a non-empty Opmerking, rendered as the
                // translated label, ": " and the text.
                if (!string.IsNullOrEmpty(item?.Opmerking))
                {
                    builder.OpenElement(44, "p");
                    builder.AddAttribute(45, "class", "remark");
                    builder.AddAttribute(46, Scope);
                    builder.AddContent(47, translator["OpmerkingenLabel"]);
                    builder.AddContent(48, ": ");
                    builder.AddContent(49, item?.Opmerking);
                    builder.CloseElement();
                }

                builder.OpenElement(50, "address");
                builder.AddAttribute(51, "class", "m-0");
                builder.AddAttribute(52, Scope);

                if (!string.IsNullOrEmpty(item?.Telefoon))
                {
                    // For example, with callLabel "C", VoledigeNaam "N" and Telefoon "012", the
                    // title is "C N 012"; it serves as both tooltip and accessible name.
                    var phoneTitle = callLabel + " " + item?.VoledigeNaam + " " + item!.Telefoon;
                    builder.OpenElement(53, "a");
                    builder.AddAttribute(54, "class", "mr-1");
                    builder.AddAttribute(55, "href", "tel:" + item.Telefoon);
                    builder.AddAttribute(56, "title", phoneTitle);
                    builder.AddAttribute(57, "aria-label", phoneTitle);
                    builder.AddAttribute(58, Scope);
                    builder.AddContent(59, item.Telefoon);
                    builder.AddMarkupContent(60, "\r\n                            ");
                    builder.AddMarkupContent(61, LargePhoneIcon);
                    builder.CloseElement();
                }

                // The mobile link is independent of the landline one, so a contact with both
                // numbers gets two tel: links, each with its own icon size.
                if (!string.IsNullOrEmpty(item?.Gsm))
                {
                    var mobileTitle = callLabel + " " + item?.VoledigeNaam + " " + item!.Gsm;
                    builder.OpenElement(62, "a");
                    builder.AddAttribute(63, "class", "mr-1");
                    builder.AddAttribute(64, "href", "tel:" + item.Gsm);
                    builder.AddAttribute(65, "title", mobileTitle);
                    builder.AddAttribute(66, "aria-label", mobileTitle);
                    builder.AddAttribute(67, Scope);
                    builder.AddContent(68, item.Gsm);
                    builder.AddMarkupContent(69, "\r\n                            ");
                    builder.AddMarkupContent(70, SmallPhoneIcon);
                    builder.CloseElement();
                }

                // Unlike the phone titles, the mail title holds only the label and the address,
                // without the contact's name.
                if (!string.IsNullOrEmpty(item!.Email))
                {
                    var mailTitle = mailLabel + " " + item.Email;
                    builder.OpenElement(71, "a");
                    builder.AddAttribute(72, "class");
                    builder.AddAttribute(73, "href", "mailto:" + item.Email);
                    builder.AddAttribute(74, "title", mailTitle);
                    builder.AddAttribute(75, "aria-label", mailTitle);
                    builder.AddAttribute(76, Scope);
                    builder.AddContent(77, item.Email);
                    builder.AddMarkupContent(78, "\r\n                            ");
                    builder.AddMarkupContent(79, MailIcon);
                    builder.CloseElement();
                }

                // The first close ends the address element, the second ends this contact's li.
                builder.CloseElement();
                builder.CloseElement();
            }
            // Closes the ul, then the outer card li opened at the start.
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Returns VoledigeNaam, or the translated DezePersoon text when the name is null or empty;
        /// the result fills the placeholder of the confirmation messages.
        /// </summary>
        private string GetName(ContactForView contact)
        {
            var result = string.Empty;
            if (!string.IsNullOrEmpty(contact.VoledigeNaam))
            {
                result = contact.VoledigeNaam;
            }
            else
            {
                result = translator["DezePersoon"];
            }
            return result;
        }
        /// <summary>
        /// The direction follows the contact's current IsTrustedPerson. A trusted contact is
        /// offered removal of the access right identified by ToegangsrechtId. Any other contact is
        /// offered a grant built from the current patient and the contact's Insz.
        /// </summary>
        private async void ToegangsRechtenUpdated(ContactForView contact)
        {

            // Starts true, so a cancelled dialog, where no service call runs, shows no error
            // toast.
            var apiResult = true;
            if (contact.IsTrustedPerson)
            {
                // The translated message is used as a format string, with GetName's result as its
                // first argument.
                var dialogResult = await _dialogService.Confirm(string.Format(translator["BevestigingNietVertrouwensPersoon"], GetName(contact)),
                translator["KeuzeBevestiging"]!, new ConfirmOptions() { OkButtonText = translator["JaLabel"]!, CancelButtonText = translator["NeeLabel"]! });
                // Confirm yields a nullable bool; only an explicit true counts as consent, so
                // closing the dialog without choosing acts like No.
                if (dialogResult.HasValue && dialogResult.Value)
                {
                    apiResult = await _toegangsRechtenService.RemoveToegangsRecht(contact.ToegangsrechtId);
                }
            }
            else
            {
                var dialogResult = await _dialogService.Confirm(string.Format(translator["BevestigingVertrouwensPersoon"], GetName(contact)),
                translator["KeuzeBevestiging"]!, new ConfirmOptions() { OkButtonText = translator["JaLabel"]!, CancelButtonText = translator["NeeLabel"]! });
                if (dialogResult.HasValue && dialogResult.Value)
                {
                    apiResult = await _toegangsRechtenService.UpdateToegangsRechten(new ToegangsRechten()
                    {
                        PatientId = new PatientId()
                        {
                            Id = _appState.CurrentPatient.Id,
                            Insz = _appState.CurrentPatient.Insz
                        },
                        Insz = contact.Insz,
                    });
                }
            }
            // The parent is notified before any error toast is shown, including when nothing was
            // changed.
            await onToegangsRechtenChanged.InvokeAsync();
            if (!apiResult)
            {
                toastService.ShowError(translator["ErGingIetsMisError"]);
            }
        }
    }
}
