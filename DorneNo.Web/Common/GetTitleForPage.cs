namespace DorneNo.Web.Common
{
    public static class GetTitleForPage
    {
        /// <summary>
        /// The tab name of a dossier section id: "medicatie_info" gives "Medicatie info".
        /// </summary>
        public static string ExtractTabblad(string onderdeelId)
        {
            var tabblad = onderdeelId.Replace("_", " ").ToLower();
            return char.ToUpper(tabblad[0]) + tabblad.Substring(1);
        }
    }
}
