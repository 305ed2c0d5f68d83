// Stand-in for the namespaces the game names only in a `using` (plug-ins and modules not shipped here), and for
// UnityEngine.Rendering.SortingGroup, the one type of those namespaces the game uses.
namespace TMPro { sealed class Named { } }
namespace Spine.Unity { sealed class Named { } }
namespace DentedPixel { sealed class Named { } }
namespace UnityEngine.UI.Extensions { sealed class Named { } }
namespace Core { sealed class Named { } }
namespace Module { sealed class Named { } }
namespace LOOK { sealed class Named { } }
namespace MagicTokenModel { sealed class Named { } }
namespace com.alrirel.adlib { sealed class Named { } }
namespace UnityEngine.SocialPlatforms { sealed class Named { } }
namespace UnityEngine.Assertions { sealed class Named { } }

namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        public string sortingLayerName = "Default";
    }
}
