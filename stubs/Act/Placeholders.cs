// Stand-in for the host CRM's SDK, written from the plug-in's calls. The plug-in imports these
// namespaces but uses no type from them; each holds one empty placeholder so that the imports
// resolve.
namespace Act.Framework.Logging
{
    public class LoggingPlaceholder { }
}

namespace Act.Framework.MutableEntities
{
    public class MutableEntitiesPlaceholder { }
}

namespace Act.Shared
{
    public class SharedPlaceholder { }
}

namespace Act.Shared.Collections
{
    public class CollectionsPlaceholder { }
}

namespace Act.UI.UIInterop
{
    public class UIInteropPlaceholder { }
}
