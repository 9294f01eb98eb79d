/*
 * Two demo push actions; ActionA is zero, the default.
 */
namespace BeldaRo.Models
{
    public enum PushDemoAction
    {
        ActionA,
        ActionB,
    }
}
