// Stand-in for the tweening library (DG.Tweening): the scripts name the namespace and use none of it.
namespace DG.Tweening
{
}
