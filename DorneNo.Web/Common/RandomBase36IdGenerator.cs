namespace DorneNo.Web.Common
{
    public static class RandomBase36IdGenerator
    {
        private const string Chars = "0123456789abcdefghijklmnopqrstuvwxyz";

        /// <summary>
        /// A random id of 10 base-36 characters, e.g. "k3x09qz7ab".
        /// </summary>
        public static string CreateRandomId()
        {
            return new string(Enumerable.Range(0, 10).Select(_ => Chars[Random.Shared.Next(Chars.Length)]).ToArray());
        }
    }
}
