// Stand-in for the Facebook SDK (Facebook.Unity) and I2 Localization (I2.Loc): scripts import these namespaces and
// call nothing in them.
namespace Facebook.Unity { internal static class Namespace { } }
namespace I2.Loc { internal static class Namespace { } }
