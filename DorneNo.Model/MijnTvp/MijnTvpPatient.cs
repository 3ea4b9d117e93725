/*
 * A patient as the second backend's search and list calls return it.
 */
namespace DorneNo.Model.MijnTvp
{
    public class MijnTvpPatient
    {
        public string Id { get; set; }
        public string Insz { get; set; }
        public string Voornaam { get; set; }
        public string Naam { get; set; }
    }
}
