// Stand-in for the Odin inspector attributes (Sirenix.OdinInspector): not the real package.
using System;

namespace Sirenix.OdinInspector
{
    // Editor display hints only; at run time they do nothing.
    public class BoxGroupAttribute : Attribute
    {
        public BoxGroupAttribute(string group, bool showLabel = true, bool centerLabel = false, float order = 0)
        {
        }
    }

    public class ReadOnlyAttribute : Attribute
    {
    }

    public class AssetsOnlyAttribute : Attribute
    {
    }

    public class ShowInInspectorAttribute : Attribute
    {
    }

    public class PropertyOrderAttribute : Attribute
    {
        public PropertyOrderAttribute(float order)
        {
        }
    }

    public enum ButtonSizes
    {
        Large
    }

    public class ButtonAttribute : Attribute
    {
        public ButtonAttribute()
        {
        }

        public ButtonAttribute(ButtonSizes size)
        {
        }
    }
}
