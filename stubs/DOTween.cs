// Stand-in for DOTween: PiperGame.cs imports DG.Tweening and calls nothing in it, so one empty
// type makes the namespace exist.
namespace DG.Tweening
{
    public static class DOTween
    {
    }
}
