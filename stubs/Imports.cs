// Stand-ins for two outside libraries the screen imports but does not use: empty namespaces.
namespace DG.Tweening { }

namespace SimpleFileBrowser { }
