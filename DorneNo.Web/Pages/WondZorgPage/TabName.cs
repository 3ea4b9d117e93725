namespace DorneNo.Web.Pages.WondZorgPage
{
    /// <summary>
    /// The tabs of the wound-care page; BEHANDELING, the default, is the one checked at the start.
    /// </summary>
    public enum TabName
    {
        BEHANDELING,
        TIME,
        FOTOS,
        PARAMETERS,
        DOCUMENTEN
    }

    // Wound care shows the treatment, photos and documents as infusion therapy does.
    public class BehandelingPage : InfuusTherapie.BehandelingPage
    {
    }

    public class FotoPage : InfuusTherapie.FotoPage
    {
    }

    public class DocumentenPage : InfuusTherapie.DocumentenPage
    {
    }
}
