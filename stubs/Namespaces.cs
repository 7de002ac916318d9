// Stand-in for the DOTween and Unity IAP packages (DG.Tweening, UnityEngine.Purchasing.Extension):
// their namespaces alone, which src/WordsArePower's usings name and nothing calls.
namespace DG.Tweening
{
    internal static class Namespace
    {
    }
}

namespace UnityEngine.Purchasing.Extension
{
    internal static class Namespace
    {
    }
}
