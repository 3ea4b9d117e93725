/*
 * Gathers feedback text, an optional attachment and page context into a Feedback record and sends
 * it for the current patient. OnFileSelection fills the form's file fields, and SubmitForm later
 * reads them, attaching the file only when both name and data are present. Whether sending
 * succeeds or fails, the page scrolls to the main element and shows a localized toast.
 */
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using DorneNo.Model;
using DorneNo.Services;
using DorneNo.Web.Common;
using DorneNo.Web.wwwroot.Resources;

namespace DorneNo.Web.Shared.ReageerKnop;

public partial class ReageerKnop : ComponentBase
{
    [Inject] private IJSRuntime JsRuntime { get; set; }
    [Inject] private IToastService toastService { get; set; }
    [Inject] private IStringLocalizer<AppResources> translator { get; set; }
    [Inject] private AppState AppState { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private IFeedbackService FeedbackService { get; set; }
    [Inject] private IConfiguration Configuration { get; set; }

    [Parameter] public string CurrentPage { get; set; } = "";
    [Parameter] public string EntityId { get; set; } = "";
    private Pages.ReageerKnop.ReageerForm _feedback { get; set; } = new();

    private async Task SubmitForm()
    {
        // The page title is read from the shared AppState at submit time, and EntityId ties the
        // feedback to an entity.
        var feedback = new Feedback
        {
            GebruikersEmail = _feedback.GebruikersEmail,
            FeedbackInhoud = _feedback.FeedbackInhoud,
            Tab = AppState.CurrentPageTitle,
            Type = "FeedbackDTO",
            EntiteitId = EntityId
        };

        // A blank name or null data sends the feedback without an attachment.
        if (!string.IsNullOrWhiteSpace(_feedback.BestandNaam) && _feedback.BestandData != null)
        {
            feedback.BijlageNaam = _feedback.BestandNaam;
            feedback.Bijlage = _feedback.BestandData;
        }

        // AppState.CurrentPatient must be set before submitting, because its Insz identifies the
        // patient.
        var succes = await FeedbackService.SendFeedback(AppState.CurrentPatient.Insz, feedback);

        if (succes)
        {
            await JsRuntime.InvokeVoidAsync("anchorLink.scrollIntoView", "main");
            toastService.ShowSuccess(translator["FeedbackVerstuurdLabel"] + ": " +
                translator["FeedbackVerstuurdTekst"]);
        }
        else
        {
            await JsRuntime.InvokeVoidAsync("anchorLink.scrollIntoView", "main");
            toastService.ShowError(translator["ErGingIetsMisVerzendenFeedbackError"]);
        }
    }

    async Task OnFileSelection(InputFileChangeEventArgs e)
    {
        var file = e.File;
        // The buffer has the reported file size, and ReadExactlyAsync must fill it completely.
        byte[] buffer = new byte[file.Size];
        try
        {
            // MaxFileSizeBuffer caps the stream, so reading a larger file throws IOException.
            await using var stream = file.OpenReadStream(long.Parse(Configuration["MaxFileSizeBuffer"]));
            await stream.ReadExactlyAsync(buffer);
        }
        catch (IOException)
        {
            // After a failed read, the data becomes MaxFileSize + 1 bytes of value 32, one byte
            // over the configured maximum, and the file name is left unchanged.
            _feedback.BestandData = Enumerable.Repeat<byte>(32, int.Parse(Configuration["MaxFileSize"]) + 1).ToArray();
            return;
        }

        _feedback.BestandNaam = file.Name;
        _feedback.BestandData = buffer;
    }
}
