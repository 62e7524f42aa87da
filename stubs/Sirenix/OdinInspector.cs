// Stand-in for Odin Inspector (Sirenix.OdinInspector): the namespace only. src imports it (SummaryScreen) but uses none of its attributes.
using System;

namespace Sirenix.OdinInspector
{
    public sealed class ShowInInspectorAttribute : Attribute { }
}
