using UnityEngine;

namespace Fenlemex
{
    /// <summary>Puts an instance of Prefab under itself on Awake (prefabs could not nest in the Unity of the time).</summary>
    public class NestedPrefab : MonoBehaviour
    {
        public GameObject Prefab;

        protected GameObject _nestedPrefabInstance;

        public GameObject Instance
        {
            get { return _nestedPrefabInstance; }
        }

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

            _nestedPrefabInstance = Instantiate(Prefab, transform, false);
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
    /// <summary>A nested prefab whose root component of type T is handed to PostProcess.</summary>
    public class GenericNestedPrefab<T> : NestedPrefab where T : Component
    {
        protected T _item;

        public T Item
        {
            get
            {
                if (_item == null)
                {
                    Expand();
                }
                return _item;
            }
        }

        protected override void OnExpanded(GameObject instance)
        {
            _item = instance.GetComponent<T>();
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
