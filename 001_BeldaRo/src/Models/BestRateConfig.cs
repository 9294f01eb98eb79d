namespace BeldaRo.Models
{
    /// <summary>
    /// Settings of the best-rates list; no setting is read yet.
    /// </summary>
    public class BestRateConfig
    {
    }
}
