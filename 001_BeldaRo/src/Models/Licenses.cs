namespace BeldaRo.Models
{
    /// <summary>
    /// A third-party library and its licence; UrlInfo is opened only when HasInfo is true.
    /// </summary>
    public class Licenses
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string Licence { get; set; }
        public string UrlInfo { get; set; }
        public bool HasInfo { get; set; }
    }
}
