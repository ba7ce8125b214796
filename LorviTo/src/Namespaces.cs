// Namespaces the first commit's files import and take no type from.
namespace Wjfs.Shared { }
namespace MINOZA.Core { }
namespace LorviTo.Utils { }
namespace LorviTo.IconHandler { }
namespace DSAPI { }
