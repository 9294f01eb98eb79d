// Stand-in for PaymentsProcessor: a namespace the code only imports.
namespace PaymentsProcessor.Models.Inputs.v1.Senders
{
    // A namespace exists in an assembly only through a type in it.
    internal static class NamespaceMarker
    {
    }
}
