// Namespaces of the maker's framework and libraries that the game's files import with `using` but
// that hold none of the types those files use. Each is declared here once, empty, so the using
// directives bind; a namespace that later receives a class keeps working the same way.

namespace Beltelio { }

namespace beltelio { }

namespace Deco.Util { }

namespace Http { }

namespace KWFramework.PhotoSystem { }

namespace KWorld.Account { }

namespace KWorld.Module.Ads { }

namespace KatLib.Utility { }

namespace TimeSync { }

namespace gtMessage { }

namespace gtSystem { }

namespace gtUtility { }

namespace materialCollection.Utility { }

namespace pellaNo.Animation { }

namespace pellaNo.AssetBundles { }

namespace pellaNo.Audio { }

namespace pellaNo.Cache { }

namespace pellaNo.Clothing { }

namespace pellaNo.CommonUI { }

namespace pellaNo.Components.UI.Extensions { }

namespace pellaNo.Data { }

namespace pellaNo.Extensions { }

namespace pellaNo.GameSystems.Conditioning { }

namespace pellaNo.Helpers { }

namespace pellaNo.Managers { }

namespace pellaNo.Maths { }

namespace pellaNo.Model { }

namespace pellaNo.Networking { }

namespace pellaNo.Objects.Interfaces { }

namespace pellaNo.Recognize { }

namespace pellaNo.Sound { }

namespace pellaNo.Tools { }

namespace pellaNo.UI.Input { }

namespace pellaNo.Utility { }

namespace pellaNo.Variable { }

namespace pellaNo.iOS { }
