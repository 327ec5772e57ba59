// Stand-in for DOTween (namespace DG.Tweening). The game's files only import the namespace
// (`using DG.Tweening;`) and call nothing from it, so the namespace is all this stand-in provides.
namespace DG.Tweening
{
    public static class DOTween
    {
    }
}
