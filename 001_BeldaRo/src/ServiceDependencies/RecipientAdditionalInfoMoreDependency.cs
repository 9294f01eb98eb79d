// Stand-in for the missing dependency bundle handed to RecipientAdditionalInfoMoreViewModel.
namespace BeldaRo.ServiceDependencies
{
    /// <summary>
    /// What RecipientAdditionalInfoMoreViewModel needs from outside; nothing is read from it yet.
    /// </summary>
    public class RecipientAdditionalInfoMoreDependency
    {
    }
}
