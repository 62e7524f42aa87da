using UnityEngine;

namespace Fenlemex
{
    /// <summary>Places an instance of Prefab under itself on Awake, so a prefab can hold another prefab.</summary>
    public class NestedPrefab : MonoBehaviour
    {
        public GameObject Prefab;

        protected GameObject _nestedPrefabInstance;

        public GameObject Instance { get { return _nestedPrefabInstance; } }

        protected virtual void Awake()
        {
            Expand();
        }

        public virtual void Expand()
        {
            if (_nestedPrefabInstance != null || Prefab == null)
            {
                return;
            }
            _nestedPrefabInstance = Instantiate(Prefab, transform.position, transform.rotation, transform);
            _nestedPrefabInstance.name = Prefab.name;
            OnExpanded(_nestedPrefabInstance);
        }

        protected virtual void OnExpanded(GameObject instance)
        {
        }
    }
}

namespace Fenlemex.PlatformFramework
{
    /// <summary>A nested prefab whose instance carries a T, handed to PostProcess once placed.</summary>
    public class GenericNestedPrefab<T> : NestedPrefab where T : Component
    {
        protected T _item;

        public T Item { get { return _item; } }

        protected override void OnExpanded(GameObject instance)
        {
            _item = instance.GetComponentInChildren<T>(true);
            if (_item != null)
            {
                PostProcess(_item);
            }
        }

        protected virtual void PostProcess(T item)
        {
        }
    }
}
