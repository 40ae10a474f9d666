// Stand-in of the Eco server's attributes on game types (Eco.Shared, Eco.Shared.Networking, Eco.Shared.Localization,
// Eco.Shared.Serialization): the stand-in only keeps what they say.
namespace Eco.Shared
{
    public partial class RelatedFeatureAttribute(string feature, bool enabled) : Attribute
    {
        public string Feature { get; } = feature;
        public bool Enabled { get; } = enabled;
    }
}

namespace Eco.Shared.Networking
{
    public partial class EcoAttribute(bool shown = true) : Attribute
    {
        public bool Shown { get; } = shown;
        public bool Serialized { get; set; } = true;
    }

    public partial class DerivesAttribute(Type type) : Attribute
    {
        public Type Type { get; } = type;
    }
}

namespace Eco.Shared.Localization
{
    public partial class LocCategoryAttribute(string category) : Attribute
    {
        public string Category { get; } = category;
    }

    public partial class LocDisplayNameAttribute(string name) : Attribute
    {
        public string Name { get; } = name;
    }

    public partial class LocDescriptionAttribute(string description) : Attribute
    {
        public string Description { get; } = description;
    }
}

namespace Eco.Shared.Serialization
{
    public partial class JsonIgnoreAttribute : Attribute { }
}
