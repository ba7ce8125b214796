// A namespace the first commit's WPS_DisableAllInOne imports and takes no type from.
namespace LorviTo.SFConfig { }
