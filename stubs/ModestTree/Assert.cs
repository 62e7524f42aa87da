// Stand-in for Zenject's ModestTree utilities (ModestTree): the namespace only. src imports it (PossessableActorBrain) but calls nothing from it.
namespace ModestTree
{
    public static class Assert { }
}
