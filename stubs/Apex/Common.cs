// Stand-in for Apex Path (Apex.Common): attribute masks and the positioned/attributed entity interfaces; Apex.AI and Apex.Analytics are only imported by the game.
using System;
using UnityEngine;

namespace Apex.Common
{
    /// <summary>A set of up to 32 unit/cell attributes, one bit each.</summary>
    [Serializable]
    public struct AttributeMask : IEquatable<AttributeMask>
    {
        public static readonly AttributeMask None = new AttributeMask(0);

        public int value;

        public AttributeMask(int value) { this.value = value; }

        public static AttributeMask operator &(AttributeMask a, AttributeMask b) { return new AttributeMask(a.value & b.value); }
        public static bool operator ==(AttributeMask a, AttributeMask b) { return a.value == b.value; }
        public static bool operator !=(AttributeMask a, AttributeMask b) { return a.value != b.value; }
        public bool Equals(AttributeMask other) { return value == other.value; }
        public override bool Equals(object obj) { return obj is AttributeMask m && m.value == value; }
        public override int GetHashCode() { return value; }
        public override string ToString() { return "AttributeMask(" + value + ")"; }
    }

    public interface IPositioned
    {
        Vector3 position { get; }
    }

    public interface IHaveAttributes
    {
        AttributeMask attributes { get; }
    }
}

// The game imports these namespaces without naming anything in them.
namespace Apex.AI { internal static class NamespaceAnchor { } }
namespace Apex.Analytics { internal static class NamespaceAnchor { } }
