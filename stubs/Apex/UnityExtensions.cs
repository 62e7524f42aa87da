// Stand-in for Apex Path's UnityExtensions class, named by EnemySpawner through an alias (a plain call, not an extension, so as not to clash with the global GetUnitFacade).
using Apex.Units;
using UnityEngine;

namespace Apex
{
    public static class UnityExtensions
    {
        public static IUnitFacade GetUnitFacade(GameObject gameObject, bool createIfMissing = true)
        {
            return ApexUnityExtensions.GetUnitFacade(gameObject, createIfMissing);
        }

        public static IUnitFacade GetUnitFacade(Component component, bool createIfMissing = true)
        {
            return ApexUnityExtensions.GetUnitFacade(component, createIfMissing);
        }
    }
}
