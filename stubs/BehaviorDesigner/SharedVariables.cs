// Stand-in for Behavior Designer (BehaviorDesigner.Runtime): shared (blackboard) variables, the generic base and the built-in kinds.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    /// <summary>A named value a task field can share with its Behavior's variables (IsShared + Name bind it to them).</summary>
    public abstract class SharedVariable
    {
        public string Name { get; set; }
        public bool IsShared { get; set; }
        public abstract object GetValue();
        public abstract void SetValue(object value);
        internal abstract SharedVariable CloneVariable();
    }

    public abstract class SharedVariable<T> : SharedVariable
    {
        protected T mValue;
        public T Value { get { return mValue; } set { mValue = value; } }
        public override object GetValue() { return mValue; }
        public override void SetValue(object value) { mValue = value == null ? default(T) : (T)value; }
        public override string ToString() { return mValue == null ? "(null)" : mValue.ToString(); }

        internal override SharedVariable CloneVariable()
        {
            var copy = (SharedVariable<T>)MemberwiseClone();
            if (mValue is IList list && !(mValue is Array))
            {
                var items = (IList)Activator.CreateInstance(list.GetType());
                foreach (var item in list) items.Add(item);
                copy.mValue = (T)items;
            }
            return copy;
        }
    }

    public class SharedBool : SharedVariable<bool> { public static implicit operator SharedBool(bool value) { return new SharedBool { mValue = value }; } }
    public class SharedInt : SharedVariable<int> { public static implicit operator SharedInt(int value) { return new SharedInt { mValue = value }; } }
    public class SharedFloat : SharedVariable<float> { public static implicit operator SharedFloat(float value) { return new SharedFloat { mValue = value }; } }
    public class SharedString : SharedVariable<string> { public static implicit operator SharedString(string value) { return new SharedString { mValue = value }; } }
    public class SharedVector2 : SharedVariable<Vector2> { public static implicit operator SharedVector2(Vector2 value) { return new SharedVector2 { mValue = value }; } }
    public class SharedVector3 : SharedVariable<Vector3> { public static implicit operator SharedVector3(Vector3 value) { return new SharedVector3 { mValue = value }; } }
    public class SharedGameObject : SharedVariable<GameObject> { public static implicit operator SharedGameObject(GameObject value) { return new SharedGameObject { mValue = value }; } }

    /// <summary>Starts with an empty list, so tasks can Clear/Add without a null check.</summary>
    public class SharedGameObjectList : SharedVariable<List<GameObject>>
    {
        public SharedGameObjectList() { mValue = new List<GameObject>(); }
        public static implicit operator SharedGameObjectList(List<GameObject> value) { return new SharedGameObjectList { mValue = value }; }
    }
}
